/*
 * Wraps the Data/PrefabCatalog CSV table: Get returns the row for an id, and a row's GetPath reads
 * its path cell.
 */
using CSVTool;

// Prefab paths by object id (the eggs).
public static class PrefabCatalog
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/PrefabCatalog");

    public static void Load() => table.Load();

    public static Row Get(string id) => table.Get(id);
    /// <summary>
    /// Returns exactly the same row as Get.
    /// </summary>
    public static Row CreateMonsterBase(string id) => Get(id);

    public class Row : CsvRow
    {
        public string GetPath() => Cell("path");
        public string getPath() => GetPath();
    }
}
