/// <summary>
/// 任务类型
/// </summary>
public enum NpcBehavior
{
    /// <summary>
    /// 入睡任务
    /// </summary>
    sleep,
    /// <summary>
    /// 住院任务
    /// </summary>
    heal,
    /// <summary>
    /// 战斗任务
    /// </summary>
    fight,
    /// <summary>
    /// 巡逻
    /// </summary>
    patrol,
    /// <summary>
    /// 升级任务
    /// </summary>
    levelup,
    
    /// <summary>
    /// 建造
    /// </summary>
    build,
    /// <summary>
    /// 上手
    /// </summary>
    grab,
    /// <summary>
    /// 跟随任务
    /// </summary>
    follow,
    /// <summary>
    /// 育儿任务
    /// </summary>
    child,
    /// <summary>
    /// 献祭
    /// </summary>
    ritual,
    
    /// <summary>
    /// 等待住院任务
    /// </summary>
    WaitToRegister,
    /// <summary>
  /// 待命状态 - 等待ready命令
  /// </summary>
  fight_ready,
  /// <summary>
  /// 阵型状态 - 按预设位置巡逻
  /// </summary>
  formation, 
 
 fear
}
