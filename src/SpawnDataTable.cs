using System.Collections.Generic;
using CSVTool;

// The auto-generation difficulties, indexed by difficulty (and by altar level for select_level, the highest
// difficulty that altar level unlocks): name key, spawn-speed bonus, coin rate, extra drop rate.
public static class SpawnDataTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/SpawnDataTable");

    public static List<Row> GetLevelData() => table.Rows;

    public class Row : CsvRow
    {
        public string name => Cell("name");
        public string mps => Cell("mps");
        public string attr => Cell("attr");
        public string attr_multi => Cell("attr_multi");
        public string select_level => Cell("select_level");
    }
}
