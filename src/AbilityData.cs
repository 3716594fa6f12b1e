using CSVTool;

// A hero ability of AbilityDatabase: title format key, name key, stat label, and its AbilityType name.
public class AbilityData : CsvRow
{
    public string GetTitle() => Cell("title");
    public string GetName() => Cell("name");
    public string GetStat() => Cell("stat");
    public string GetKind() => Cell("type");
}
