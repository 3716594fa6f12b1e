/*
 * Exposes one CSV row of monster data as string getters, each reading a named column through Cell.
 * Callers must parse the numbers and split the lists themselves.
 */
using CSVTool;

// A monster of MonsterDataLookup. Lists are "|"-separated; "0" means none. Rates are per mille. The decoration drops
// (blueprints) come with the kill count that each needs; the item drops are what the kill spawns.
public class MonsterRecord : CsvRow
{
    public string GetId() => Cell("id");
    /// <summary>
    /// GetIndex, GetSlotKey and monster_id all return the id column.
    /// </summary>
    public string GetIndex() => GetId();
    public string GetSlotKey() => GetId();
    public string monster_id => GetId();

    public string GetName() => Cell("name");
    /// <summary>
    /// name and show_name both return the name column.
    /// </summary>
    public string name => GetName();
    public string show_name => GetName();

    public string GetPrice() => Cell("price");
    public string GetSlotPrice() => Cell("slot_price");
    public string GetIsBoss() => Cell("boss");
    public string GetDefaultBuffId() => Cell("buff");
    public string GetFirst_ACTION() => Cell("first_action");

    public string GetPrefabPath() => Cell("prefab");
    public string GetPrefabName() => GetPrefabPath();
    /// <summary>
    /// GetIcon and GetPrefabName return the prefab column, not a separate icon column.
    /// </summary>
    public string GetIcon() => GetPrefabPath();
    public string GetSpritePath() => Cell("sprite");

    public string GetDrops() => Cell("drop_decorate");
    public string drop_decorate_id => GetDrops();
    /// <summary>
    /// description and GetStringParams return the drop_decorate column, so they hold the decoration
    /// drop list rather than prose.
    /// </summary>
    public string description => GetDrops();
    public string GetStringParams() => GetDrops();
    public string GetFloatParams() => Cell("drop_decorate_rate");
    public string decorate_drop_map => GetFloatParams();
    public string GetIntParams() => Cell("drop_decorate_kill");
    public string decorate_drop_map_kill_count => GetIntParams();

    public string GetDropItemId() => Cell("drop_item");
    public string drop_item_id => GetDropItemId();
    /// <summary>
    /// talent returns the drop_item column.
    /// </summary>
    public string talent => GetDropItemId();
    public string GetDropItemRate() => Cell("drop_item_rate");
    public string drop_probability => GetDropItemRate();

    public string coin_drop_min => Cell("coin_min");
    public string coin_drop_max => Cell("coin_max");
}
