using CSVTool;

// A skill level of BuffDataTable: name, level, three parameters (duration, attack and attack-speed multipliers, or
// the skill's own), cooldown, damage, forces and cast radius.
public class BuffDataRow : CsvRow
{
    public string GetSkillName() => Cell("name");
    public string GetLevel() => Cell("level");
    public string GetDuration() => Cell("param1");
    public string GetAttackMultiplier() => Cell("param2");
    public string GetAttackSpeedMultiplier() => Cell("param3");
    public string GetCooldown() => Cell("cooldown");
    public string GetDamage() => Cell("damage");
    public string GetHorForce() => Cell("hor_force");
    public string GetVerForce() => Cell("ver_force");
    public string GetRadius() => Cell("radius");
}
