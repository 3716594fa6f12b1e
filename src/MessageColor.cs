/// <summary>
/// 浮动消息的类型（UISceneMsg 按类型换颜色）
/// </summary>
public static class MessageColor
{
    // 红色：失败、不足
    public const string Red = "red";
    // 绿色：成功、获得
    public const string Green = "green";
    // 默认颜色
    public const string Normal = "normal";
}
