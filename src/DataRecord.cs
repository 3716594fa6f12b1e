using CSVTool;

// A row of DataRecordTable: the recruit cost at this hero count, the hot level it needs, the next building's cost.
public class DataRecord : CsvRow
{
    public string GetValue() => Cell("value");
    public string GetThreshold() => Cell("threshold");
    public string GetBuildingCost() => Cell("building_cost");
}
