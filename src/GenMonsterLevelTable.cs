/*
 * Wraps one CSV table whose rows are the monster generator's levels in file order. Each row
 * returns its cells as raw strings, so callers parse them.
 */
using System.Collections.Generic;
using CSVTool;

// The monster generator's levels, indexed by GenMonsterData.level: upgrade cost, capacity, speed.
public static class GenMonsterLevelTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/GenMonsterLevelTable");

    public static void Load() => table.Load();

    public static List<Row> GetRows() => table.Rows;
    public static List<Row> GetLevelData() => GetRows();

    /// <summary>
    /// GetGenCount and MaxCount both read the max_count column.
    /// </summary>
    public class Row : CsvRow
    {
        public string GetCost() => Cell("cost");
        public string GetGenCount() => Cell("max_count");
        public string MaxCount => GetGenCount();
        public string GenMonsterSpeedPerSec => Cell("speed");
    }
}
