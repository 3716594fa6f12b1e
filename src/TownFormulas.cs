using System.Collections.Generic;
using CSVTool;

// The defense waves (DefenseData), keyed by defense id: the monsters (one "id,level,weight" a line), spawn rate,
// amount, duration, crystal hp (also its max hp) and reward.
public static class TownFormulas
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/TownFormulas");

    public static void Load() => table.Load();

    public static Row Get(string id) => table.Get(id);
    public static List<Row> GetAll() => table.Rows;

    public class Row : CsvRow
    {
        public string GetId() => Cell("id");
        public string GetMonsters() => Cell("monsters");
        public string GetRate() => Cell("rate");
        public string GetAmount() => Cell("amount");
        public string GetDuration() => Cell("duration");
        public string GetCrystalHp() => Cell("crystal_hp");
        public string GetDropId() => Cell("drop_id");
        public string GetDropCount() => Cell("drop_count");
        public string GetValue() => Cell("crystal_hp");
    }
}
