/*
 * Each getter returns the raw text of one multiplier column in this quality's row, so callers must
 * parse the number themselves.
 */
using CSVTool;

// The multipliers of one hero quality (QualityDatabase).
public class QualityRecord : CsvRow
{
    public string GetHpMultiplier() => Cell("hp");
    public string GetComboMultiplier() => Cell("combo");
    public string GetCooldownMultiplier() => Cell("cooldown");
    public string GetProductionMultiplier() => Cell("production");
    public string GetSpiritMultiplier() => Cell("spirit");
}
