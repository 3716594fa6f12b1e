// Localisation keys of the common texts that the decoration rows show.
public static class CommonStr
{
    /// <summary>
    /// Each value equals its constant's name exactly, spelling included, so lookups use these keys;
    /// editing a value changes which text is fetched while the identifier stays the same.
    /// </summary>
    public const string tear_ornament = "tear_ornament";
    public const string place_ornament = "place_ornament";
    public const string building_upgrate_fail_has_max = "building_upgrate_fail_has_max";
    public const string resources_not_enough = "resources_not_enough";
    public const string register_blueprint_success = "register_blueprint_success";
    public const string repair_not_enough = "repair_not_enough";
    public const string tablets_no_enough = "tablets_no_enough";
    public const string clean_board_has_board = "clean_board_has_board";
    public const string building_start_build = "building_start_build";
}
