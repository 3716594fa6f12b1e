/*
 * Serializable holder for a town's saved state: honor, coin and gem balances, heat with its level
 * and cycle, town level, team count, automation toggles, wave mode, tutorial progress, boss timer,
 * town data and buffs. It carries no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class TownSaveData
{
    [DoNotRename] public long honor;
    [DoNotRename] public long coin;
    [DoNotRename] public int gem;
    [DoNotRename] public float hot;
    [DoNotRename] public int hot_level;
    [DoNotRename] public int hot_cycle;
    [DoNotRename] public int town_level;
    [DoNotRename] public int teamNum;
    [DoNotRename] public bool IsAutoSpawnActive;
    [DoNotRename] public bool isDefenseAutoGenerate;
    [DoNotRename] public WaveType game_mode;
    [DoNotRename] public bool isTutorialCompleted;
    [DoNotRename] public bool isAdvancedTutorialCompleted;
    /// <summary>
    /// Nested tutorial progress, whose completion flags are fields separate from the two above.
    /// </summary>
    [DoNotRename] public TutorialSaveData tutorialSaveData;
    [DoNotRename] public float boss_time_remain;
    [DoNotRename] public float boss_time_max;
    [DoNotRename] public bool isAutoBoss;

    [DoNotRename] public TownData townData;
    [DoNotRename] public List<TownBuff> townBuffs;
}
