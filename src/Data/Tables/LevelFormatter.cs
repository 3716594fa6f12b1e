using System.Collections.Generic;
using CSVTool;

// The altar levels, keyed "0".."N" (AltarUnit.level): rites, upgrade cost, recruit pool, layout.
public static class LevelFormatter
{
    private static readonly CsvTable<Row> table = new CsvTable<Row>("Data/LevelFormatter");

    public static void Load() => table.Load();

    public static Row GetConfig(string level) => table.Get(level);
    public static Row fkm(string level) => GetConfig(level);
    public static Row fkl(string level) => GetConfig(level);
    public static Row Format(string level) => GetConfig(level);
    public static Row ForLevel(string level) => GetConfig(level);
    public static Row ChangeToSE(string level) => GetConfig(level);

    public static List<Row> GetAllConfigs() => table.Rows;

    // fjr: rite state ("1" open); fjj: "1" when heroes may enter the altar; fjx: the level-up cost.
    public class Row : CsvRow
    {
        public string fjt() => Cell("rite_time");
        public string fjr() => Cell("rite_state");
        public string fjz() => Cell("rite_cd");
        public string fjv() => Cell("rite_count");
        public string fkb() => Cell("rite_limit");
        public string fkf() => Cell("rite_data");
        public string fjj() => Cell("rite_flag");
        public string fjh() => Cell("rite_slot");
        public string fjx() => Cell("cost");
        public string GetRiteHeight() => Cell("height");
        public string GetMonsterBornDelay() => Cell("born_delay");
        public string Head() => GetMonsterBornDelay();
        public string GetRecruitGroup() => Cell("recruit_group");
        public string fkd() => GetRecruitGroup();
        public string calc() => Cell("wall");
    }
}
