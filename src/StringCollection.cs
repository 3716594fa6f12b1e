using Strings;

// Tags, stat keys and the animation name the follow task uses.
public static class StringCollection
{
    public static readonly string MonsterTag = StringTable.MonsterTag();
    public static readonly string HeroTag = StringTable.HeroTag();
    public static readonly string HP = StringTable.StringAt761();
    public static readonly string MOVESPEED = StringTable.GetString293();
    public static readonly string walkAni = StringTable.WalkAnimName();
}
