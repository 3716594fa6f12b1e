using CSVTool;

// A row of the localised image table (EntryRepository): the image id in Target and its Resources path per language.
public class LocalizedEntry : CsvRow
{
    public string Target => Cell("Target");
    public string English => Cell("English");
    public string Japanese => Cell("Japanese");
    public string Chinese_Simplified => Cell("Chinese_Simplified");
    public string Chinese_Traditional => Cell("Chinese_Traditional");
}
