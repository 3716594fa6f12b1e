using Strings;

// Stat keys the hero wait tasks read (HeroUnit.ComputeScaledStat).
public static class HeroStatKey
{
    public static readonly string attackSpeed = StringTable.GetString294();
    public static readonly string maxHp = StringTable.StringAt761();
    public static readonly string moveSpeed = StringTable.GetString293();
}
