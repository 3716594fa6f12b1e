using Strings;

// Animation names the wait-to-register task plays.
public static class A
{
    public static readonly string move = StringTable.WalkAnimName();
    public static readonly string idle = StringTable.CachedString1930();
}
