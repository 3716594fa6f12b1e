using CSVTool;

// A hot level of ConfigTable. "stage" is the challenge that ends the level (StringTable.BossStageType /
// DefenseStageType); "boss" is its boss monster id, or on a defense stage the defense wave id (DefenseData,
// TownFormulas). The boss_* stats override the boss's own ("-1" keeps it).
public class ConfigRow : CsvRow
{
    public string GetStageType() => Cell("stage");

    public string GetBossMonsterId() => Cell("boss");
    public string GetGuardianId() => GetBossMonsterId();
    public string GetAutoBossValue() => GetBossMonsterId();
    public string GetDefenseId() => GetBossMonsterId();
    public string GetFormulaId() => GetBossMonsterId();

    public string GetBossTime() => Cell("boss_time");
    public string GetBossTimeLimit() => GetBossTime();
    public string GetBossDuration() => GetBossTime();

    public string GetNeedHot() => Cell("need_hot");

    public string GetTalk() => Cell("talk");
    public string GetMonsterIds() => Cell("monsters");
    public string GetMonsterLimit() => Cell("monster_limit");
    public string GetMaxMonsters() => GetMonsterLimit();
    public string GetMonsterGenerateSpeed() => Cell("gen_speed");
    public string GetSpawnRate() => GetMonsterGenerateSpeed();

    public string GetBossHp() => Cell("boss_hp");
    public string GetBossAttack() => Cell("boss_attack");
    public string GetBossAttackSpeed() => Cell("boss_attack_speed");
    public string GetBossBuffChance() => Cell("boss_buff_chance");
    public string GetHpRate() => Cell("hp_rate");
    public string GetThiefHonor() => Cell("thief_honor");
    public string GetMerchantValue() => Cell("merchant_value");
}
