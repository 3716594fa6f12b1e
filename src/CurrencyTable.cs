/*
 * Static lookups over the CSV table at Data/CurrencyTable: each single-row alias forwards to Get
 * with an item id, and each list alias returns table.Rows through GetAll.
 */
using System.Collections.Generic;
using CSVTool;

// Items and currencies (coin, honor, gem, tablets, materials...), keyed by item id.
public static class CurrencyTable
{
    private static readonly CsvTable<CurrencyEntry> table = new CsvTable<CurrencyEntry>("Data/CurrencyTable");

    public static void Load() => table.Load();

    /// <summary>
    /// DataRegistry.ResolveName tries this table first, before the other tables.
    /// </summary>
    public static CurrencyEntry Get(string id) => table.Get(id);
    public static CurrencyEntry Find(string id) => Get(id);
    public static CurrencyEntry GetById(string id) => Get(id);
    public static CurrencyEntry GetData(string id) => Get(id);
    public static CurrencyEntry GetDataById(string id) => Get(id);
    public static CurrencyEntry GetRecord(string id) => Get(id);
    public static CurrencyEntry GetResource(string id) => Get(id);
    public static CurrencyEntry GetItemData(string id) => Get(id);
    public static CurrencyEntry GetItemByItemId(string id) => Get(id);
    public static CurrencyEntry GetItemBaseBasicData(string id) => Get(id);

    /// <summary>
    /// GetRecords and GetAllTemData are plain aliases with no filtering.
    /// </summary>
    public static List<CurrencyEntry> GetAll() => table.Rows;
    public static List<CurrencyEntry> GetRecords() => GetAll();
    public static List<CurrencyEntry> GetAllTemData() => GetAll();
}
