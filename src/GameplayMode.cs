/// <summary>
/// 包含所有主要游戏模式（场景 + 构建）的枚举。
/// </summary>
public enum GameplayMode
{
    /// <summary>
    /// 场景模式 (游戏漫游)
    /// </summary>
    SceneMode,

    /// <summary>
    /// 建造模式 (摆放建筑)
    /// </summary>
    BuildMode
}
