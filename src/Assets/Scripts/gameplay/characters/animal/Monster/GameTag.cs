/// <summary>
/// 小偷用到的标签与子物体名
/// </summary>
public static class GameTag
{
    public const string fruit = "Item";
    public const string Cat = "Visual";
    public const string Game01 = "FX_Point_Top";
    public const string Game = "";
}
