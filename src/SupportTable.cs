using CSVTool;

// A table that DataRegistry.PreloadAll loads and nothing reads.
public static class SupportTable
{
    private static readonly CsvTable<CsvRow> table = new CsvTable<CsvRow>("Data/SupportTable");

    public static void Load() => table.Load();
}
