using Strings;

// Stat keys the child's wander reads.
public static class Tag
{
    public static readonly string move = StringTable.GetString293();
}
