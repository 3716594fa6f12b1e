// The number format that the inventory uses for counts (TortaVio.FormatAbbreviatedNumber mode).
public class UILanguageTable
{
    public static UILanguageTable instance = new UILanguageTable();

    public string ConvertChinese() => Strings.StringTable.srg();
}
