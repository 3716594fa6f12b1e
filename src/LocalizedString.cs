using CSVTool;

// A row of the UI text table (StringRepository): the key in Target and its text in each language.
public class LocalizedString : CsvRow
{
    public string Target => Cell("Target");
    public string English => Cell("English");
    public string Chinese_Simplified => Cell("Chinese_Simplified");
    public string Chinese_Traditional => Cell("Chinese_Traditional");
    public string Japanese => Cell("Japanese");
    public string Russian => Cell("Russian");
    public string Spanish => Cell("Spanish");
    public string Portuguese => Cell("Portuguese");
    public string German => Cell("German");
    public string French => Cell("French");
    public string Polish => Cell("Polish");
    public string Korean => Cell("Korean");
    public string Italian => Cell("Italian");
}
