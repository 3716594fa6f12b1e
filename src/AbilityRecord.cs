using CSVTool;

// A decoration level of AbilityTable: the decoration and level, max level, tablet cost of the next level, the items
// and counts it needs ("|"), description key, and five parameters that each decoration reads in its own way
// (DecorateData.ReadEntryStatsA: scale, buff key or cooldown, kind, detail A, detail B).
public class AbilityRecord : CsvRow
{
    public string GetKey() => Cell("key");
    public string key => GetKey();
    public string GetDecorateId() => Cell("decorate");
    public string GetLevel() => Cell("lv");
    public string GetMaxLevel() => Cell("max_lv");
    public string GetCost() => Cell("cost");
    public string GetItems() => Cell("items");
    public string GetItemCounts() => Cell("item_counts");
    public string GetDesc() => Cell("desc");
    public string GetParam1() => Cell("p1");
    public string GetParam2() => Cell("p2");
    public string GetParam3() => Cell("p3");
    public string GetParam4() => Cell("p4");
    public string GetParam5() => Cell("p5");
}
