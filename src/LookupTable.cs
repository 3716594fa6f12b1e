using CSVTool;

// Names of other ids, read by DataRegistry.ResolveName after the item table.
public static class LookupTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/LookupTable");

    public static void Load() => table.Load();

    public static Row Get(string id) => table.Get(id);

    public class Row : CsvRow
    {
        public string GetName() => Cell("name");
    }
}
