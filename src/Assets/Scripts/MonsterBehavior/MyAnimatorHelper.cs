/// <summary>
/// 怪物动画状态名
/// </summary>
public static class MyAnimatorHelper
{
    public const string HashWalk = "Walk";
}
