/// <summary>
/// 活动事件按钮的ID和名称
/// </summary>
public static class ActivityEventLabel
{
    public static class Localization
    {
        public static Entry GetString(string activityEventId)
        {
            // A missing table row does not fail: the entry's name falls back to the event id
            // itself.
            ActivityEvent.ActivityEventExcelData data = ActivityEvent.ActivityEventExcelDataDict(activityEventId);
            return new Entry { Id = activityEventId, Name = data != null ? data._OnGui_Text : activityEventId };
        }
    }

    public class Entry
    {
        // eventDict 的Key
        public string Id;
        // 名称的多语言key
        public string Name;
    }
}
