/*
 * Typed access to one row of the hero CSV: each getter reads a named column as a string, and
 * several getters are aliases for the same column.
 */
using System.Collections.Generic;
using CSVTool;

// A hero of HeroTable: id, name and description keys, summon weight, race, category, art and codex fields.
public class HeroCodex : CsvRow
{
    public string GetHeroId() => Cell("id");
    public string GetId() => GetHeroId();
    /// <summary>
    /// Returns the id column, the same value as GetHeroId.
    /// </summary>
    public string GetRarityType() => GetHeroId();

    public string GetName() => Cell("name");
    public string GetNameKey() => GetName();
    public string Name => GetName();
    public string name => GetName();

    public string GetDescriptionKey() => Cell("desc");
    public string GetWeight() => Cell("weight");
    public string GetRaceLabel() => Cell("race");
    /// <summary>
    /// Splits the cell on '|': "A|B" gives ["A", "B"], and an empty cell text gives a one-element
    /// list holding an empty string.
    /// </summary>
    public List<string> GetRaces() => new List<string>(Cell("races").Split('|'));
    public string GetCategory() => Cell("category");
    public string GetPortraitPath() => Cell("portrait");
    public string GetGenes() => Cell("genes");
    public string GetRecommendedDecor() => Cell("decor");
    public string GroupExternal => Cell("group");
    public string quality => Cell("quality");
}
