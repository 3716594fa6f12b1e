/// <summary>
/// 攻击动画状态名
/// </summary>
public static class UnitAniStateName
{
    /// <summary>
    /// Each value is spelled exactly as its constant's name, lower case included.
    /// </summary>
    public const string attack1 = "attack1";
    public const string attack2 = "attack2";
    public const string attack3 = "attack3";
}
