/// <summary>
/// 小偷用到的标签与子物体名
/// </summary>
public static class GameTag
{
    /// <summary>
    /// Compile-time constants, so their literal values are copied into every place that uses them.
    /// </summary>
    public const string ItemTag = "Item";
    public const string VisualChild = "Visual";
    public const string FxPointTop = "FX_Point_Top";
    public const string EmptyGuid = "";
}
