/*
 * Holds one ability of a unit, known by id and level, and reads its display data on demand from
 * AbilityDatabase and AbilityTable. The description is found by scanning the table and is cached,
 * empty results included, until id or level changes or ResetCache is called.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SpecialAbility
{
    public enum AbilityType
    {
        attack_buff,
        self_buff,
        house_buff,
        relate_buff,
        /// <summary>
        /// After_Attack shares the value of attack_buff, so a kind string with either name parses
        /// to the same member.
        /// </summary>
        After_Attack = attack_buff
    }

    public string id;

    public string stat_name;

    public int level;

    public string sourceId;

    /// <summary>
    /// The cache fields are excluded from JSON, so they are neither saved nor restored with the
    /// ability.
    /// </summary>
    [JsonIgnore]
    private string cachedDescription;

    [JsonIgnore]
    private string cachedDescriptionFileLevel;

    public float chance;

    public SpecialAbility(string id, float chance, int level, string stat_name = "", string sourceId = "")
    {
        this.id = id;
        this.chance = chance;
        // Levels below 1 are stored as 1, but the warning below reports the original value, so
        // level 0 logs 0 and stores 1.
        this.level = ((level < 1) ? 1 : level);
        this.stat_name = stat_name;
        this.sourceId = sourceId;
        if (level <= 0)
        {
            Debug.LogWarning(string.Format("SpecialAbility: {0} has invalid level: {1}", id, level));
        }
        ResetCache();
    }

    public string AbilityTitle => AbilityDatabase.Get(id).GetTitle();

    public string LocalizedName => MainController.Instance.i18N_Controller.Translate(AbilityDatabase.Get(id).GetName(), null);

    public void ResetCache()
    {
        cachedDescription = null;
        cachedDescriptionFileLevel = null;
    }

    public string StatLabel => AbilityDatabase.Get(id).GetStat();

    public string Description
    {
        get
        {
            // The key combines id and level, so changing either field makes the cache stale
            // without a call to ResetCache; id fire at level 2 gives fire_capacity_level_2.
            string text = $"{id}_capacity_level_{level}";
            if (cachedDescription != null && cachedDescriptionFileLevel == text)
            {
                return cachedDescription;
            }
            try
            {
                foreach (AbilityRecord record in AbilityTable.GetAll())
                {
                    // Param3 is matched by substring, so the first record in table order whose
                    // param3 contains the id and whose level text equals the level wins; only the
                    // part of param4 before the first '|' is returned.
                    if (record.GetParam3().Contains(id) && record.GetLevel() == level.ToString())
                    {
                        cachedDescription = record.GetParam4().Split('|')[0];
                        cachedDescriptionFileLevel = text;
                        return cachedDescription;
                    }
                }
                cachedDescription = "";
                cachedDescriptionFileLevel = text;
                return cachedDescription;
            }
            catch (Exception ex)
            {
                Debug.LogError("Nothing found for " + id + " Exception: " + ex.Message);
                cachedDescription = "";
                cachedDescriptionFileLevel = text;
                return cachedDescription;
            }
        }
    }

    /// <summary>
    /// Enum.Parse throws if the database kind is not one of the enum names.
    /// </summary>
    public AbilityType Kind => (AbilityType)Enum.Parse(typeof(AbilityType), AbilityDatabase.Get(id).GetKind());
}
