using CSVTool;

// A row of DataRecordTable: the recruit cost at this hero count, the hot level it needs, the next building's cost.
public class DataRecord : CsvRow
{
    public string GetValue() => Cell("value");
    public string gcf() => GetValue();
    public string GetThreshold() => Cell("threshold");
    public string gch() => GetThreshold();
    public string GetBuildingCost() => Cell("building_cost");
    public string gcd() => GetBuildingCost();
}
