/*
 * One row of the per-level monster stat table. Each getter returns a raw cell as a string, so
 * numbers still need parsing. The columns cover combat stats, drops (exp, coin, honor, hot),
 * horizontal and vertical knockback force, mass and buff chance. The key column ties the row to
 * its monster and level.
 */
using CSVTool;

// A monster's stats at one level (MonsterDataSource).
public class MonsterData : CsvRow
{
    public string GetKey() => Cell("key");
    public string GetMonsterId() => Cell("id");
    public string GetHp() => Cell("hp");
    public string GetAttack() => Cell("attack");
    public string GetAttackRange() => Cell("attack_range");
    public string GetMoveSpeed() => Cell("move_speed");
    public string GetAttackSpeed() => Cell("attack_speed");
    public string GetDropExp() => Cell("exp");
    public string GetDropCoin() => Cell("coin");
    public string GetDropHonor() => Cell("honor");
    public string GetDropHot() => Cell("hot");
    public string GetHorForce() => Cell("hor_force");
    public string GetVerForce() => Cell("ver_force");
    public string GetMass() => Cell("mass");
    public string GetBuffChance() => Cell("buff_chance");
}
