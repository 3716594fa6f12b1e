/*
 * Reads one row of base hero stats; each getter is one Cell lookup by column name and returns the
 * raw text, so callers parse numbers themselves and must handle an empty or malformed cell.
 */
using CSVTool;

// A hero's base stats at one level (StatDatabase).
public class StatRecord : CsvRow
{
    public string GetBaseHp() => Cell("hp");
    public string GetBaseStamina() => Cell("stamina");
    public string GetPatrolView() => Cell("patrol_view");
    public string GetAttackRange() => Cell("attack_range");
    public string GetBaseCooldown() => Cell("cooldown");
    public string GetBaseCombo() => Cell("combo");
    public string GetBaseGrowth() => Cell("growth");
    public string GetBaseProduction() => Cell("production");
    public string GetBaseRecovery() => Cell("recovery");
    public string GetBaseShield() => Cell("shield");
    public string GetBaseSpirit() => Cell("spirit");
    public string GetDefenseRatio() => Cell("defense_ratio");
    public string GetMaxStack() => Cell("max_stack");
    public string GetTrainingRate() => Cell("training_rate");
}
