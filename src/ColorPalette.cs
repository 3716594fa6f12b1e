/*
 * Shared named colours plus four string-keyed lookups. Each lookup maps its seven labels, in
 * order, onto DefaultGray, GrassGreen, CobaltBlue, Orchid, LemonYellow, Tangerine and Coral, and
 * returns DefaultGray for any other string. The fields are mutable statics, so reassigning one
 * changes what every later lookup returns.
 */
using UnityEngine;

public static class ColorPalette
{
    /// <summary>
    /// The six colours from ClayRed through AmberOrange are not returned by any of the lookups
    /// below.
    /// </summary>
    public static Color ClayRed = new Color(0.827f, 0.427f, 0.427f, 1f); // RGB(211, 109, 109)
    public static Color OliveGreen = new Color(0.537f, 0.69f, 0.337f, 1f); // RGB(137, 176, 86)
    public static Color SilverGray = new Color(0.86f, 0.85f, 0.88f, 1f); // RGB(219, 217, 224)
    public static Color GoldenYellow = new Color(0.96f, 0.8f, 0.01f, 1f); // RGB(245, 204, 3)
    public static Color VividRed = new Color(1f, 0.2f, 0f, 1f); // RGB(255, 51, 0)
    public static Color AmberOrange = new Color(1f, 0.5f, 0f, 1f); // RGB(255, 128, 0)
    // 灰色
    public static Color DefaultGray = new Color(0.86f, 0.86f, 0.86f, 1f); // RGB(219, 219, 219)
    // 绿色
    public static Color GrassGreen = new Color(0.335f, 0.8f, 0.2f, 1f); // RGB(85, 204, 51)
    // 蓝色
    public static Color CobaltBlue = new Color(0.2f, 0.433f, 0.8f, 1f); // RGB(51, 110, 204)
    // 紫色
    public static Color Orchid = new Color(0.8f, 0.2f, 0.8f, 1f); // RGB(204, 51, 204)
    // 金色
    public static Color LemonYellow = new Color(1f, 0.86f, 0.15f, 1f); // RGB(255, 219, 38)
    // 橙色
    public static Color Tangerine = new Color(1f, 0.58f, 0.24f, 1f); // RGB(255, 148, 61)
    // 红色
    public static Color Coral = new Color(1f, 0.24f, 0.337f, 1f); // RGB(255, 61, 86)
    // 白色
    public static Color PureWhite = new Color(1f, 1f, 1f, 1f); // RGB(255, 255, 255)
    // 暗色
    public static Color WarmBrown = new Color(0.465f, 0.4f, 0.384f, 1f); // RGB(119, 102, 98)

    /// <summary>
    /// Matching is exact and case-sensitive. A null or unknown label falls through to DefaultGray,
    /// the same colour as the first tier.
    /// </summary>
    public static Color ColorForLabel(string label)
    {
        switch (label)
        {
            case "普通" : return ColorPalette.DefaultGray;
            case "良好" : return ColorPalette.GrassGreen;
            case "精良" : return ColorPalette.CobaltBlue;
            case "完美" : return ColorPalette.Orchid;
            case "非凡" : return ColorPalette.LemonYellow;
            case "史诗" : return ColorPalette.Tangerine;
            case "传说" : return ColorPalette.Coral;
        }
        return ColorPalette.DefaultGray;
    }

    /// <summary>
    /// Same seven-colour order as ColorForLabel, keyed by category name, so category and label
    /// tiers of equal rank share a colour.
    /// </summary>
    public static Color ColorForCategory(string category)
    {
        switch (category)
        {
            case "邪恶" : return ColorPalette.DefaultGray;
            case "扭曲" : return ColorPalette.GrassGreen;
            case "低语" : return ColorPalette.CobaltBlue;
            case "枯萎" : return ColorPalette.Orchid;
            case "腐化" : return ColorPalette.LemonYellow;
            case "深渊" : return ColorPalette.Tangerine;
            case "虚无" : return ColorPalette.Coral;
        }
        return ColorPalette.DefaultGray;
    }

    /// <summary>
    /// Quality keys are matched exactly, so a different casing such as "Brave" yields DefaultGray.
    /// </summary>
    public static Color ColorForQuality(string quality)
    {
        switch (quality)
        {
            case "brave" : return ColorPalette.DefaultGray;
            case "hero" : return ColorPalette.GrassGreen;
            case "brave3" : return ColorPalette.CobaltBlue;
            case "hero3" : return ColorPalette.Orchid;
            case "warrior3" : return ColorPalette.LemonYellow;
            case "warrior2" : return ColorPalette.Tangerine;
            case "goldEmpire" : return ColorPalette.Coral;
        }
        return ColorPalette.DefaultGray;
    }

    /// <summary>
    /// Level keys use the same ladder; an unmatched key is indistinguishable from the first entry
    /// because both return DefaultGray.
    /// </summary>
    public static Color ColorForLevel(string level)
    {
        switch (level)
        {
            case "库存餐被超额" : return ColorPalette.DefaultGray;
            case "销售超出" : return ColorPalette.GrassGreen;
            case "扩展剩余时间" : return ColorPalette.CobaltBlue;
            case "扩展剩余带子时间" : return ColorPalette.Orchid;
            case "扩展剩余熔炉时间" : return ColorPalette.LemonYellow;
            case "扩展剩余TV" : return ColorPalette.Tangerine;
            case "扩展剩余宾客" : return ColorPalette.Coral;
        }
        return ColorPalette.DefaultGray;
    }
}
