using CSVTool;

// A hero ability of AbilityDatabase: title format key, name key, stat label, and its AbilityType name.
public class AbilityData : CsvRow
{
    public string gsu() => Cell("title");
    public string gso() => Cell("name");
    public string gss() => Cell("stat");
    public string gsq() => Cell("type");
}
