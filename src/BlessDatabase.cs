using CSVTool;

// The bless genes, keyed by gene (StringTable.BlessGeneA..H): value per bless and its growth, and its limits.
public static class BlessDatabase
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/BlessDatabase");

    public static void Load() => table.Load();

    public static Row Get(string gene) => table.Get(gene);
    public static Row GetConfig(string gene) => Get(gene);

    public class Row : CsvRow
    {
        public string GetBaseValue() => Cell("base");
        public string GetGrowth() => Cell("growth");
        public string GetUpperLimit() => Cell("upper");
        public string GetLowerLimit() => Cell("lower");
    }
}
