/// <summary>
/// 怪物攻击方式
/// </summary>
public static class MonsterAttackType
{
    public const AbilityKind Ground = AbilityKind.melee;
}
