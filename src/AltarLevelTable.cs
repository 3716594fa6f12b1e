/*
 * Loads the altar level rows from Data/AltarLevelTable and looks them up by level string. Format
 * and ForLevel do the same lookup as GetConfig. Each Row returns its cells as raw strings, which
 * callers parse themselves.
 */
using System.Collections.Generic;
using CSVTool;

// The altar levels, keyed "0".."N" (AltarUnit.level): rites, upgrade cost, recruit pool, layout.
public static class AltarLevelTable
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/AltarLevelTable");

    public static void Load() => table.Load();

    public static Row GetConfig(string level) => table.Get(level);
    public static Row Format(string level) => GetConfig(level);
    public static Row ForLevel(string level) => GetConfig(level);

    /// <summary>
    /// Returns the table's own row list, so changes to that list reach the table.
    /// </summary>
    public static List<Row> GetAllConfigs() => table.Rows;

    // GetRiteState: rite state ("1" open); GetRiteFlag: "1" when heroes may enter the altar; GetLevelUpCost: the level-up cost.
    public class Row : CsvRow
    {
        public string GetRiteTime() => Cell("rite_time");
        public string GetRiteState() => Cell("rite_state");
        public string GetRiteCd() => Cell("rite_cd");
        public string GetRiteCount() => Cell("rite_count");
        public string GetRiteLimit() => Cell("rite_limit");
        public string GetRiteData() => Cell("rite_data");
        public string GetRiteFlag() => Cell("rite_flag");
        public string GetRiteSlot() => Cell("rite_slot");
        public string GetLevelUpCost() => Cell("cost");
        public string GetRiteHeight() => Cell("height");
        public string GetMonsterBornDelay() => Cell("born_delay");
        public string GetRecruitGroup() => Cell("recruit_group");
        public string GetWallScale() => Cell("wall");
    }
}
