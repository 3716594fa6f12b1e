using CSVTool;

// A row of ProbabilityTable: pool, hero quality, weight.
public class ProbabilityEntry : CsvRow
{
    public string GetGroup() => Cell("group");
    public string GetQuality() => Cell("quality");
    public string GetWeight() => Cell("weight");
}
