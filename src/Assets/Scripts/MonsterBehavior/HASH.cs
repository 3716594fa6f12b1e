/// <summary>
/// 怪物属性键
/// </summary>
public static class HASH
{
    public const string MoveSpeed = "speedMove";
}
