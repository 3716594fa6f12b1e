/// <summary>
/// 怪物动画状态名
/// </summary>
public static class AnimationName
{
    public const string Idle = "Idle";
    public const string walk = "Walk";
}
