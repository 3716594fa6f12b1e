// Keys and literals of the town manager's spending, popup and challenge code; const so that they serve as case labels.
public static class I18NKey
{
    public const string book = "";
    /// <summary>
    /// The three type_ values are distinct literals, so they can label separate cases of one
    /// switch.
    /// </summary>
    public const string type_honor = "demon_power";
    public const string type_coin = "money";
    public const string type_gem = "diamond";
    public const string source = "material";
    /// <summary>
    /// Its value equals its own name, as with the TipHot and challenge keys below, so the
    /// constant's name is also the text looked up.
    /// </summary>
    public const string TipNotifySpentResourceTitle = "TipNotifySpentResourceTitle";
    /// <summary>
    /// These four text_ constants share one literal, so no two of them can label cases in the same
    /// switch, and a lookup by any of them reaches the same entry.
    /// </summary>
    public const string text_honor = "class_damage";
    public const string text_gold_coin = "class_damage";
    public const string text_gem = "class_damage";
    public const string text_target_spirit = "class_damage";
    public const string gold_ui_anchor = "Flag";
    /// <summary>
    /// type_add and plus hold the same literal, as do quality_back and quality_back_R, so the same
    /// case-label clash applies to each pair.
    /// </summary>
    public const string type_add = "+";
    public const string plus = "+";
    public const string hero_spawn_anchor = "Arch";
    public const string spawn_anchor = "Buildings";
    public const string quality_R = "brave";
    public const string quality_SR = "hero";
    public const string quality_SSR = "brave3";
    public const string quality_UR = "goldEmpire";
    public const string quality_back = "hero3";
    public const string quality_back_R = "hero3";
    public const string quality_back_SR = "warrior3";
    public const string quality_back_SSR = "warrior2";
    /// <summary>
    /// Unlike the key-like values above, these two hold whole English sentences.
    /// </summary>
    public const string BuildingIdInvalidTip = "Please input right building id!";
    public const string BuildingIdNotFoundTip = "Building id not found";
    public const string TipHot29 = "TipHot29";
    public const string TipHot30 = "TipHot30";
    public const string TipFastChallenge = "TipFastChallenge";
    public const string TipSlowChallenge = "TipSlowChallenge";
}
