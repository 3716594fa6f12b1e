// Hero classes as the formation places them: Safe (the healer) keeps near the altar in a boss fight and stands out
// front in a defence.
public static class Heroes
{
    public static class AttackType
    {
        public const AbilityKind Safe = AbilityKind.heal;
    }
}
