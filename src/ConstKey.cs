/// <summary>
/// 怪物购买栏用到的键与文字
/// </summary>
public static class ConstKey
{
    public const string ckp = "召唤次数已用完。";
    public const string ckq = "red";
    public const string ckr = "点击城镇放置怪物。";
    public const string cks = "Close";
    /// <summary>
    /// Same prefix as the monster condition ids that ConditionIdParser's table is keyed by.
    /// </summary>
    public const string ebg = "monster_";
    /// <summary>
    /// Prefix of a per-monster red-dot key.
    /// </summary>
    public const string ebt = "MonsterRedDot_";
    public const string ebw = "monster";
    public const string ebp = "x";
    public const string ej = "";
    public const string eu = "BarMonsterPurchase: monster_id is empty";
}
