using System.Collections.Generic;
using CSVTool;

// Costs by count, keyed "0".."N" (the current hero count, or building count); the row count is the hero cap.
public static class DataRecordTable
{
    private static readonly CsvTable<DataRecord> table = new CsvTable<DataRecord>("Data/DataRecordTable");

    public static void Load() => table.Load();

    public static DataRecord Get(string count) => table.Get(count);
    public static DataRecord GetBui(string count) => Get(count);

    public static List<DataRecord> GetAll() => table.Rows;
    public static List<DataRecord> GetRecords() => GetAll();
    public static List<DataRecord> GetHeroLevels() => GetAll();
}
