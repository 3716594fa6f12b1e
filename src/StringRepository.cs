using System.Collections.Generic;
using CSVTool;

// The UI text table, Resources/Localization/UIText.csv, read by I18N_Controller (loaded in DataRegistry.PreloadAll).
public static class StringRepository
{
    private static readonly CsvTable<LocalizedString> table = new CsvTable<LocalizedString>("Localization/UIText");

    public static void Load() => table.Load();

    public static List<LocalizedString> GetAllData() => table.Rows;
    public static List<LocalizedString> GetStrings() => GetAllData();
}
