using CSVTool;

// The build order: the id of the next building, keyed by the current building count "0".."N".
public static class BuildingDataLookup
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/BuildingDataLookup");

    public static void Load() => table.Load();

    public static Row Find(string count) => table.Get(count);
    public static Row GetRecord(string count) => Find(count);
    public static Row Wrap(string count) => Find(count);

    public class Row : CsvRow
    {
        public string GetBuildingId() => Cell("building");
        public string GetValue() => GetBuildingId();
        public string Unwrap() => GetBuildingId();
    }
}
