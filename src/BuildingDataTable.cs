/*
 * Loads the house table on Load or on first use, and looks up a row by building id under six
 * names; it also gives the full row list.
 */
using System.Collections.Generic;
using CSVTool;

// The houses, keyed by building id: prefab, random-build weight and per-level values.
public static class BuildingDataTable
{
    private static readonly CsvTable<BuildingRecord> table = new CsvTable<BuildingRecord>("Data/BuildingDataTable");

    public static void Load() => table.Load();

    /// <summary>
    /// A null or unknown id gives null.
    /// </summary>
    public static BuildingRecord Get(string id) => table.Get(id);
    public static BuildingRecord Find(string id) => Get(id);
    public static BuildingRecord GetById(string id) => Get(id);
    public static BuildingRecord GetData(string id) => Get(id);
    public static BuildingRecord GetItem(string id) => Get(id);
    public static BuildingRecord GetBuildingByID(string id) => Get(id);

    public static List<BuildingRecord> GetAll() => table.Rows;
}
