using CSVTool;

// A row of ProbabilityTable: pool, hero quality, weight.
public class ProbabilityEntry : CsvRow
{
    public string GetGroup() => Cell("group");
    public string ghc() => GetGroup();
    public string GetHeroId() => Cell("quality");
    public string gha() => GetHeroId();
    public string GetWeight() => Cell("weight");
    public string ghe() => GetWeight();
}
