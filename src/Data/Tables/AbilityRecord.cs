using CSVTool;

// A decoration level of AbilityTable: the decoration and level, max level, tablet cost of the next level, the items
// and counts it needs ("|"), description key, and five parameters that each decoration reads in its own way
// (DecorateData.ReadEntryStatsA: scale, buff key or cooldown, kind, detail A, detail B).
public class AbilityRecord : CsvRow
{
    public string fqi() => Cell("key");
    public string key => fqi();
    public string fqq() => Cell("decorate");
    public string fqm() => Cell("lv");
    public string fqo() => Cell("max_lv");
    public string fqs() => Cell("cost");
    public string fqu() => Cell("items");
    public string fqw() => Cell("item_counts");
    public string fqy() => Cell("desc");
    public string fra() => Cell("p1");
    public string frc() => Cell("p2");
    public string fre() => Cell("p3");
    public string frg() => Cell("p4");
    public string fri() => Cell("p5");
}
