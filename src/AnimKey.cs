/// <summary>
/// 动画触发器名
/// </summary>
public static class AnimKey
{
    public const string Fall = "Fall";
}
