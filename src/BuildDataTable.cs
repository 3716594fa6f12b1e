using CSVTool;

// The decorations, keyed by decoration id: cost, materials, prefabs, sprite, name.
public static class BuildDataTable
{
    private static readonly CsvTable<BuildDefinition> table = new CsvTable<BuildDefinition>("Data/BuildDataTable");

    public static void Load() => table.Load();

    public static BuildDefinition Get(string id) => table.Get(id);
    public static BuildDefinition Find(string id) => Get(id);
    public static BuildDefinition GetById(string id) => Get(id);
    public static BuildDefinition GetDecorateByDecorateId(string id) => Get(id);
}
