/// <summary>
/// 炮弹用到的标签
/// </summary>
public static class ConstValue
{
    /// <summary>
    /// Unity tag names; each must exist in the project's tag list.
    /// </summary>
    public const string MONSTER_TAG = "Monster";
    public const string BUILDING_TAG = "Building";
}
