/// <summary>
/// 教程奖励的掉落物ID
/// </summary>
public static class TutorialReward
{
    // 建造完成和升级房屋时奖励的荣誉掉落物：建房和升级房屋要花荣誉
    public const string HonorItemId = "1002";
}
