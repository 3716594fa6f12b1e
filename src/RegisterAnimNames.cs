using Strings;

// Animation names the wait-to-register task plays.
public static class RegisterAnimNames
{
    public static readonly string move = StringTable.WalkAnimName();
    public static readonly string idle = StringTable.CachedString1930();
}
