using CSVTool;

// A table that DataRegistry.PreloadAll loads and nothing reads.
public static class ExtraTable
{
    private static readonly CsvTable<CsvRow> table = new CsvTable<CsvRow>("Data/ExtraTable");

    public static void Load() => table.Load();
}
