/// <summary>
/// 怪物动画状态名
/// </summary>
public static class AnimationName
{
    public const string sit = "Idle";
    public const string walk = "Walk";
}
