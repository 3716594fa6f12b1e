/// <summary>
/// 怪物动画状态名
/// </summary>
public static class MonsterMoveNames
{
    public const string Walk = "Walk";
}
