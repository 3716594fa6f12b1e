using CSVTool;

// The activity events, keyed by event id.
public static class ActivityEvent
{
    private static readonly CsvTable<ActivityEventExcelData> table = new CsvTable<ActivityEventExcelData>("Data/ActivityEvent");

    public static ActivityEventExcelData ActivityEventExcelDataDict(string eventId) => table.Get(eventId);

    // Durations in seconds: the wait before the event ("min|max"), its summon time; the count and interval of spawns;
    // the monster ids it summons ('|'-separated).
    public class ActivityEventExcelData : CsvRow
    {
        public string _Activity_Event_Duration => Cell("duration");
        public string _Activity_Event_SummonDuration => Cell("summon_duration");
        public string _Activity_Event_Count => Cell("count");
        public string _Activity_Event_SpawnInterval => Cell("spawn_interval");
        public string _Activity_Event_MonsterId => Cell("monster");
        public string _OnGui_Text => Cell("text");
    }
}
