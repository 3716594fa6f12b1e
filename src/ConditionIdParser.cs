using CSVTool;

// The unlock conditions, keyed by condition id ("monster_" + monster id for the monster bars).
public static class ConditionIdParser
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/ConditionIdParser");

    public static Row Parse(string conditionId) => table.Get(conditionId);

    // type: an UnlockCondition.UnlockConditionType name; target: the monster id it counts, if any; value: threshold.
    public class Row : CsvRow
    {
        public string GetLabel() => Cell("label");
        public string GetTypeName() => Cell("type");
        public string GetTargetId() => Cell("target");
        public string GetValue() => Cell("value");
    }
}
