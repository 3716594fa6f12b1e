using System.Collections.Generic;
using CSVTool;

// The decoration-capacity levels (PnDecorateData), keyed "0".."N" (level - 1): capacity and the next level's costs.
public static class LevelTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/LevelTable");

    public static void Load() => table.Load();

    public static Row Get(string index) => table.Get(index);
    public static List<Row> GetAll() => table.Rows;

    public class Row : CsvRow
    {
        public string GetCapacity() => Cell("capacity");
        public string GetCoinCost() => Cell("coin");
        public string GetTabletCost() => Cell("tablet");
        public string GetGemCost() => Cell("gem");
    }
}
