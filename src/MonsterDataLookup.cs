/*
 * Loads the monster base table from Data/MonsterDataLookup into a CsvTable and exposes it. Every
 * Get-style method forwards to the same id lookup, and every GetAll-style method returns the same
 * row list.
 */
using System.Collections.Generic;
using CSVTool;

// The monster base table, keyed by monster id: name, price, prefab, drops.
public static class MonsterDataLookup
{
    private static readonly CsvTable<MonsterRecord> table = new CsvTable<MonsterRecord>("Data/MonsterDataLookup");

    public static void Load() => table.Load();

    /// <summary>
    /// What a missing id yields is left to CsvTable.Get; nothing is checked here.
    /// </summary>
    public static MonsterRecord Get(string id) => table.Get(id);
    public static MonsterRecord Find(string id) => Get(id);
    public static MonsterRecord GetById(string id) => Get(id);
    public static MonsterRecord GetData(string id) => Get(id);
    public static MonsterRecord GetRecord(string id) => Get(id);
    public static MonsterRecord GetMonster(string id) => Get(id);
    public static MonsterRecord GetMonsterDataByMonsterId(string id) => Get(id);

    public static List<MonsterRecord> GetAll() => table.Rows;
    public static List<MonsterRecord> GetAllRecords() => GetAll();
    public static List<MonsterRecord> GetAllMonsterData() => GetAll();
    public static List<MonsterRecord> GetAllMonsterDatas() => GetAll();
}
