// UI text keys of the sun button.
public static class LanguageKey
{
    public const string CoinInfo = "CoinInfo";
}
