// Named strings of the spells: buff types and contexts given to Buff.CreateBuff, and log formats.
public static class ScriptLocalization
{
    public static class bossstuff
    {
        /// <summary>
        /// Expression-bodied, so each read of slow_down calls the string table again instead of
        /// keeping the text.
        /// </summary>
        public static string slow_down => Strings.StringTable.GetString198();
    }

    public static class buff
    {
        public static string slow_down => Strings.StringTable.GetString197();
    }

    public static class warn
    {
        /// <summary>
        /// Format with three arguments in order: duration in seconds, burn interval in seconds,
        /// paralyse chance in percent.
        /// </summary>
        public static string no_comment_surname => "Fire wall: lasts {0} s, burns every {1} s, paralyse chance {2}%";
        public static string no_comment_worry => "Fire wall finished";
    }

    public static class war
    {
        public static string no_comment_snow => "Fire wall burns {0} for {1}";
    }

    public static class atk
    {
        public static string firewall_radius => "Fire wall particle {0} widened for radius {1}";
    }
}
