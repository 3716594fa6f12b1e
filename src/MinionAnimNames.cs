/// <summary>
/// 召唤物动画状态名
/// </summary>
public static class MinionAnimNames
{
    /// <summary>
    /// Each returns a fixed state name, which must match a state in the summon's Animator.
    /// </summary>
    public static string Move() => "Walk";
    public static string Attack() => "Attack";
    public static string Idle() => "Idle";
    public static string Death() => "Death";
    public static string Born() => "Born";
}
