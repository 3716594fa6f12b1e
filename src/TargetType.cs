/// <summary>
/// 目标的标签
/// </summary>
public static class TargetType
{
    public const string playerTag = "Hero";
    public const string monsterTag = "Monster";
}
