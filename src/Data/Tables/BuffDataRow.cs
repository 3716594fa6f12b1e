using CSVTool;

// A skill level of BuffDataTable: name, level, three parameters (duration, attack and attack-speed multipliers, or
// the skill's own), cooldown, damage, forces and cast radius.
public class BuffDataRow : CsvRow
{
    public string GetSkillName() => Cell("name");
    public string gjm() => GetSkillName();
    public string translate => GetSkillName();
    public string GetLevel() => Cell("level");
    public string gjo() => GetLevel();
    public string GetDuration() => Cell("param1");
    public string gjq() => GetDuration();
    public string GetAttackMultiplier() => Cell("param2");
    public string gjs() => GetAttackMultiplier();
    public string GetAttackSpeedMultiplier() => Cell("param3");
    public string gju() => GetAttackSpeedMultiplier();
    public string gjw() => Cell("cooldown");
    public string value => gjw();
    public string gjy() => Cell("damage");
    public string getDamage() => gjy();
    public string gka() => Cell("hor_force");
    public string gkc() => Cell("ver_force");
    public string gke() => Cell("radius");
}
