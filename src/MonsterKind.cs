/// <summary>
/// Lists five monster kinds, where normal is 0 and so the default.
/// </summary>
public enum MonsterKind
{
    normal,
    theif,
    slime,
    boss,
    fox
}
