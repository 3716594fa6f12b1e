using Strings;

// Animation names the child's wander plays.
public static class AnimEventListen
{
    public static readonly string Anim_walk = StringTable.WalkAnimName();
    public static readonly string Anim_idle = StringTable.CachedString1930();
}
