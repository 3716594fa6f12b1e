// Shader property names set on materials.
public static class PropertyID
{
    // the altar's boss-summon progress bar
    public const string SummonProgress = "_SummonProgress";
}
