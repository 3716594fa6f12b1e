// Item ids (CurrencyTable) of the dropped items that ItemManager treats apart, and the Animator triggers of their
// drop animations.
public static class ItemNo
{
    public const string 金币 = "1002";
    public const string 灵知之盐 = "1004";
    public const string 加速 = "1005";
    public const string 上引导光 = "1006";
    public const string 下引导光 = "1007";

    public const string 上金币动画 = "上金币动画";
    public const string 上灵知动画 = "上灵知动画";
    public const string 上加速动画 = "上加速动画";
    public const string 排箫动画 = "排箫动画";
}
