/// <summary>
/// 英雄武器碰撞用到的标签
/// </summary>
public static class TagManager
{
    /// <summary>
    /// Tags compare as exact, case-sensitive strings, so each must match the object's tag.
    /// </summary>
    public const string MONSTER = "Monster";
    public const string GROUND = "Ground";
    public const string PLAYER = "Hero";
}
