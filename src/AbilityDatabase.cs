using CSVTool;

// The heroes' special abilities, keyed by ability id.
public static class AbilityDatabase
{
    private static readonly CsvTable<AbilityData> table = new CsvTable<AbilityData>("Data/AbilityDatabase");

    public static void Load() => table.Load();

    public static AbilityData Get(string id) => table.Get(id);
}
