/// <summary>
/// 怪物动画状态名
/// </summary>
public static class AnimatorParameter
{
    public const string Run = "Run";
    public const string Death = "Death";
}
