///  <summary>
///  怪物类型枚举
/// </summary>
public enum WaveType
{
  /// <summary>
  /// 普通怪物 
  /// </summary>
  Normal,
  
  Boss,
  
  /// <summary>
  /// 地宫
  /// </summary>
  Defense
}
