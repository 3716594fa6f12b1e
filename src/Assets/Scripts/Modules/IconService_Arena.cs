/// <summary>
/// 教程奖励的掉落物ID
/// </summary>
public static class IconService_Arena
{
    // 建造完成和升级房屋时奖励的金币掉落物
    public const string MONSTER_ID_MASTEROFARTS = "1001";
}
