using System.Collections.Generic;
using CSVTool;

// The town buffs, keyed by buff id, which is the parameter id that TownMng.GetParamRate looks up.
public static class BuffRepository
{
    private static readonly CsvTable<BuffDefinition> table = new CsvTable<BuffDefinition>("Data/BuffRepository");

    public static void Load() => table.Load();

    public static BuffDefinition Get(string id) => table.Get(id);
    public static List<BuffDefinition> GetAllTemData() => table.Rows;
}
