using CSVTool;

// Hero stats by hero and level, keyed "heroId_level" (StringTable.LevelKeySeparator).
public static class StatDatabase
{
    private static readonly CsvTable<StatRecord> table = new CsvTable<StatRecord>("Data/StatDatabase");

    public static void Load() => table.Load();

    public static StatRecord Get(string key) => table.Get(key);
}
