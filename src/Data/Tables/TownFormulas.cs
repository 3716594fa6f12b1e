using System.Collections.Generic;
using CSVTool;

// The defense waves (DefenseData), keyed by defense id: the monsters (one "id,level,weight" a line), spawn rate,
// amount, duration, crystal hp, reward, and the crystal's bonus.
public static class TownFormulas
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/TownFormulas");

    public static void Load() => table.Load();

    public static Row Get(string id) => table.Get(id);
    public static List<Row> fsp() => table.Rows;

    public class Row : CsvRow
    {
        public string fru() => Cell("id");
        public string frw() => Cell("monsters");
        public string fry() => Cell("rate");
        public string fsa() => Cell("amount");
        public string fsc() => Cell("duration");
        public string fse() => Cell("crystal_hp");
        public string fsg() => Cell("drop_id");
        public string fsi() => Cell("drop_count");
        public string GetValue() => Cell("bonus");
    }
}
