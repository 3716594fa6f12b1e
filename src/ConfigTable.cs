/*
 * Static facade over the CSV table at Data/ConfigTable: each single-row method forwards to Get
 * with the hot level key, and each list method returns table.Rows through GetAll.
 */
using System.Collections.Generic;
using CSVTool;

// The town's hot levels (stages), one row per HotLevel "0".."N".
public static class ConfigTable
{
    private static readonly CsvTable<ConfigRow> table = new CsvTable<ConfigRow>("Data/ConfigTable");

    /// <summary>
    /// DataRegistry.PreloadAll calls this together with the other table loads.
    /// </summary>
    public static void Load() => table.Load();

    public static ConfigRow Get(string level) => table.Get(level);
    public static ConfigRow Find(string level) => Get(level);
    public static ConfigRow GetById(string level) => Get(level);
    public static ConfigRow GetLv(string level) => Get(level);
    public static ConfigRow GetLevel(string level) => Get(level);
    public static ConfigRow GetRow(string level) => Get(level);
    public static ConfigRow GetRecord(string level) => Get(level);
    public static ConfigRow useDataID(string level) => Get(level);

    public static List<ConfigRow> GetAll() => table.Rows;
    public static List<ConfigRow> GetRecords() => GetAll();
    public static List<ConfigRow> GetAllRows() => GetAll();
    public static List<ConfigRow> GetAllLevels() => GetAll();
    public static List<ConfigRow> GetAllTemData() => GetAll();
    /// <summary>
    /// GetBossLevels applies no filter; it returns the same rows as GetAll, not only the boss
    /// stages.
    /// </summary>
    public static List<ConfigRow> GetBossLevels() => GetAll();
}
