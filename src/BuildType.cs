/// <summary>
/// 建筑放置模式
/// </summary>
public enum BuildType
{
    /// <summary>
    /// 无
    /// </summary>
    None,

    /// <summary>
    /// 建筑物
    /// </summary>
    Building,
    
    /// <summary>
    /// 装饰物
    /// </summary>
    Decorate,
    
    /// <summary>
    /// 祭坛
    /// </summary>
    Altar
}
