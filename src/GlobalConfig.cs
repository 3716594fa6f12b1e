using Strings;

// Item ids that CoinObject drops (coins and glory) and the empty decoration id.
public static class GlobalConfig
{
    public static string stringCoin => StringTable.GetString284();
    public static string stringGlory => ItemNo.金币;
    public static string stringNull => StringTable.GetString114();
}
