/*
 * Reads the image localisation CSV into a row list and a dictionary keyed by each row's Target.
 * Rows with an empty Target are kept only in the list, and a later row with the same Target
 * replaces an earlier one in the dictionary.
 */
using System.Collections.Generic;
using CSVTool;

// The localised image table, Resources/Localization/ImagePath.csv, read by I18N_Controller and I18N_Image
// (loaded in DataRegistry.PreloadAll).
public static class EntryRepository
{
    private static readonly CsvTable<LocalizedEntry> table = new CsvTable<LocalizedEntry>("Localization/ImagePath");
    private static readonly Dictionary<string, LocalizedEntry> entries = new Dictionary<string, LocalizedEntry>();

    public static void Load()
    {
        table.Load();
        entries.Clear();
        foreach (LocalizedEntry entry in table.Rows)
        {
            if (!string.IsNullOrEmpty(entry.Target)) entries[entry.Target] = entry;
        }
    }

    public static List<LocalizedEntry> LoadData() => table.Rows;
    public static List<LocalizedEntry> GetTables() => LoadData();
    public static int GetCount() => GetEntries().Count;
    public static bool HasKey(string key) => key != null && GetEntries().ContainsKey(key);

    public static Dictionary<string, LocalizedEntry> GetEntries()
    {
        // An empty dictionary triggers Load on every call, so a table without keyed rows is reread
        // each time.
        if (entries.Count == 0) Load();
        return entries;
    }
}
