using CSVTool;

// Hero quality multipliers, keyed by the canonical quality code (HeroUnit.CanonicalQuality).
public static class QualityDatabase
{
    private static readonly CsvTable<QualityRecord> table = new CsvTable<QualityRecord>("Data/QualityDatabase");

    public static void Load() => table.Load();

    public static QualityRecord Get(string quality) => table.Get(quality);
}
