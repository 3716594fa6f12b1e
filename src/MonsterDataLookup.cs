using System.Collections.Generic;
using CSVTool;

// The monster base table, keyed by monster id: name, price, prefab, drops.
public static class MonsterDataLookup
{
    private static readonly CsvTable<DropRecord> table = new CsvTable<DropRecord>("Data/MonsterDataLookup");

    public static void Load() => table.Load();

    public static DropRecord Get(string id) => table.Get(id);
    public static DropRecord Find(string id) => Get(id);
    public static DropRecord GetById(string id) => Get(id);
    public static DropRecord GetData(string id) => Get(id);
    public static DropRecord GetRecord(string id) => Get(id);
    public static DropRecord GetMonster(string id) => Get(id);
    public static DropRecord GetMonsterDataByMonsterId(string id) => Get(id);

    public static List<DropRecord> GetAll() => table.Rows;
    public static List<DropRecord> GetAllRecords() => GetAll();
    public static List<DropRecord> GetAllMonsterData() => GetAll();
    public static List<DropRecord> GetAllMonsterDatas() => GetAll();
}
