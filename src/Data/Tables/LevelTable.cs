using System.Collections.Generic;
using CSVTool;

// The decoration-capacity levels (PnDecorateData), keyed "0".."N" (level - 1): capacity and the next level's costs.
public static class LevelTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/LevelTable");

    public static void Load() => table.Load();

    public static Row fot(string index) => table.Get(index);
    public static List<Row> fov() => table.Rows;

    public class Row : CsvRow
    {
        public string fop() => Cell("capacity");
        public string foj() => Cell("coin");
        public string fol() => Cell("tablet");
        public string fon() => Cell("gem");
    }
}
