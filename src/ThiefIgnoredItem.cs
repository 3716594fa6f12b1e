/// <summary>
/// 不被小偷收集的道具（按名字比较）
/// </summary>
public enum ThiefIgnoredItem
{
    b_6g,
    b_6c,
    b_6d
}
