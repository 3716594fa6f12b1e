using System.Collections.Generic;
using CSVTool;

// Magic and skill balance by skill name and level. Keyed by the decoration ability key ("decorateId_lv") for the
// rows that a decoration casts, else by "name_lv".
public static class BuffDataTable
{
    private static readonly CsvTable<BuffDataRow> table = new CsvTable<BuffDataRow>("Data/BuffDataTable");

    public static void Load() => table.Load();

    public static BuffDataRow Get(string key) => table.Get(key);

    public static List<BuffDataRow> GetAll() => table.Rows;
}
