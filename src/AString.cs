using Strings;

// Tags the formation state scans for.
public static class AString
{
    public static readonly string EnemyTag = StringTable.MonsterTag();
}
