using System.Collections.Generic;

// Fixed texts by number: 3258 the minutes:seconds timer format, 4537 the prefix of the bar-data error log.
public static class ZZStrData
{
    static readonly Dictionary<int, string> texts = new Dictionary<int, string>
    {
        { 3258, "{0:00}:{1:00}" },
        { 4537, "DecorateBar: no data for " },
    };

    public static string Str(int id)
    {
        return texts.TryGetValue(id, out string text) ? text : "";
    }
}
