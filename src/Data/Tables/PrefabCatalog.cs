using CSVTool;

// Prefab paths by object id (the eggs).
public static class PrefabCatalog
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/PrefabCatalog");

    public static void Load() => table.Load();

    public static Row fud(string id) => table.Get(id);
    public static Row CreateMonsterBase(string id) => fud(id);

    public class Row : CsvRow
    {
        public string ftv() => Cell("path");
        public string getPath() => ftv();
    }
}
