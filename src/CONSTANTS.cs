/// <summary>
/// 怪物动画状态名
/// </summary>
public static class CONSTANTS
{
    public const string RunAnimationName = "Run";
}
