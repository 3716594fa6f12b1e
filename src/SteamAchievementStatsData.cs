/*
 * Serializable stat values keyed by name, split by value type into int, float and bool
 * dictionaries, each created empty so none starts null.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class SteamAchievementStatsData
{
    [DoNotRename] public Dictionary<string, int> intStats = new Dictionary<string, int>();
    [DoNotRename] public Dictionary<string, float> floatStats = new Dictionary<string, float>();
    [DoNotRename] public Dictionary<string, bool> boolStats = new Dictionary<string, bool>();
}
