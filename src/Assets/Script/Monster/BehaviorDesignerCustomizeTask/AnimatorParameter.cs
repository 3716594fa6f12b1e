/// <summary>
/// 怪物动画状态名
/// </summary>
public static class AnimatorParameter
{
    public const string isRun = "Run";
    public const string isDead = "Death";
}
