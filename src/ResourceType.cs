/// <summary>
/// 货币类型枚举
/// </summary>
public enum ResourceType
{
    /// <summary>
    /// 荣誉点
    /// </summary>
    honor,
    /// <summary>
    /// 金币
    /// </summary>
    coin
}
