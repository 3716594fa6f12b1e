/// <summary>
/// 教程奖励的掉落物ID
/// </summary>
public static class IconService_Arena
{
    // 建造完成和升级房屋时奖励的荣誉掉落物：建房和升级房屋要花荣誉
    public const string MONSTER_ID_MASTEROFARTS = "1002";
}
