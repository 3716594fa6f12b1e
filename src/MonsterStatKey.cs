/// <summary>
/// 怪物属性键
/// </summary>
public static class MonsterStatKey
{
    public const string AttackSpeed = "speedAttack";
}
