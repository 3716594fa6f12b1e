using CSVTool;

// A row of ProbabilityTable: pool, hero quality, weight.
public class ProbabilityEntry : CsvRow
{
    public string GetGroup() => Cell("group");
    public string ghc() => GetGroup();
    public string GetQuality() => Cell("quality");
    public string gha() => GetQuality();
    public string GetWeight() => Cell("weight");
    public string ghe() => GetWeight();
}
