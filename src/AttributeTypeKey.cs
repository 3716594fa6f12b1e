using Strings;

// Stat keys the formation state reads.
public static class AttributeTypeKey
{
    public static readonly string Agi = StringTable.GetString293();
}
