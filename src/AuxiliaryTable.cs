using CSVTool;

// A table that DataRegistry.PreloadAll loads and nothing reads.
public static class AuxiliaryTable
{
    private static readonly CsvTable<CsvRow> table = new CsvTable<CsvRow>("Data/AuxiliaryTable");

    public static void Load() => table.Load();
}
