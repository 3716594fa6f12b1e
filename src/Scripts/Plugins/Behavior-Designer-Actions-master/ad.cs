// Attack kinds the blade task compares with (AbilityKind).
public static class ad
{
    public const AbilityKind melee = AbilityKind.melee;
}
