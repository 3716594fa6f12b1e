// The number format that the inventory uses for counts (CommonUtility.FormatAbbreviatedNumber mode).
public class UILanguageTable
{
    public static UILanguageTable instance = new UILanguageTable();

    public string ConvertChinese() => Strings.StringTable.srg();
}
