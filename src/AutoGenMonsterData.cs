/*
 * Holds the saved settings for automatic monster generation: a mode flag, the chosen difficulty
 * level and a map from slot to monster id. Difficulty-dependent numbers are not stored. Each call
 * reads them from SpawnDataTable rows indexed by a difficulty level and parses them from text
 * fields. Several pairs of methods are aliases that return the same value. The highest unlocked
 * difficulty comes from the row matching the town altar's level, while the absolute maximum comes
 * from the last row.
 */
using CSVTool;
using UnityEngine;

[System.Serializable]
public class AutoGenMonsterData
{
    public bool is_auto_gen_mode;

    public int dif_level;

    public SerializableDictionary<int, string> slot_monster_id;

    public void ResetDefaults()
    {
        //当前怪物生成策略为自适应
        dif_level = 1;
        // Fills four slots, keys 0 to 3, all with the same string table entry; is_auto_gen_mode is
        // not touched here, so it keeps whatever value it had before the reset.
        slot_monster_id = new SerializableDictionary<int, string>(){{0, Strings.StringTable.GetString114()}, {1, Strings.StringTable.GetString114()}, {2, Strings.StringTable.GetString114()}, {3, Strings.StringTable.GetString114()}};   
    }

    public int GetDifficultyLevel()
    {
        return dif_level;
    }

    public string GetDifficultyName(int select_dif_level)
    {
        return SpawnDataTable.GetLevelData()[select_dif_level].name;
    }
    public float GetSpawnSpeedBonus(int select_dif_level)
    {
        return float.Parse(SpawnDataTable.GetLevelData()[select_dif_level].mps);
    }
    /// <summary>
    /// Returns the same value as GetSpawnSpeedBonus; each alias pair below forwards to one parsing
    /// method, so a change to a table column only has to be made in the base method.
    /// </summary>
    public float GetDifLevelSpeed(int select_dif_level) => GetSpawnSpeedBonus(select_dif_level);
    public float GetDifficultyBonus(int select_dif_level) => GetSpawnSpeedBonus(select_dif_level);
    public float GetCoinMultiplier(int select_dif_level)
    {
        return float.Parse(SpawnDataTable.GetLevelData()[select_dif_level].attr);
    }
    public float GetDiffCoin(int select_dif_level) => GetCoinMultiplier(select_dif_level);
    public float GetCoinRate(int select_dif_level) => GetCoinMultiplier(select_dif_level);
    public float GetDropRateMultiplier(int select_dif_level)
    {
        return float.Parse(SpawnDataTable.GetLevelData()[select_dif_level].attr_multi);
    }
    public float GetDiffExtraDropRate(int select_dif_level) => GetDropRateMultiplier(select_dif_level);
    public float GetExtraDropRate(int select_dif_level) => GetDropRateMultiplier(select_dif_level);
    public int GetUnlockedMaxDifficulty()
    {
        // Makes two lookups: the altar's current level picks a row, and that row's select_level
        // text gives the highest selectable difficulty; this needs TownMng.Instance and an
        // AltarController on the altar object.
        return int.Parse(SpawnDataTable.GetLevelData()[TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level].select_level);
    }
    public int GetMaxGenMonsterLevel() => GetUnlockedMaxDifficulty();
    public int GetMaxDifficulty()
    {
        // Reads select_level from the last row, so the table's final row sets the ceiling whatever
        // the altar's progress.
        return int.Parse(SpawnDataTable.GetLevelData()[SpawnDataTable.GetLevelData().Count - 1].select_level);
    }
}
