/// <summary>
/// 怪物属性键
/// </summary>
public static class MonsterMoveStat
{
    public const string MoveSpeed = "speedMove";
}
