using CSVTool;

// A town buff of BuffRepository: its card type ("BubbleBuilding", "BubbleKill"), the town level it needs, the values
// it may roll ("|") with their weights ("|", summed for the buff's own weight), and its texts and icon.
public class BuffDefinition : CsvRow
{
    public string GetIndex() => Cell("id");
    public string GetTypes() => Cell("type");
    public string GetLevel() => Cell("level");
    public string GetWeight() => Cell("weights");
    public string GetParams() => Cell("params");
    public string GetName() => Cell("name");
    public string GetDescription() => Cell("desc");
    public string GetTooltip() => Cell("tooltip");
    public string GetIcon() => Cell("icon");
}
