/*
 * Wraps one decorate item's saved state (level, build position, card town buffs and sub-data) and
 * resolves its per-level properties from AbilityTable. All level lookups go through
 * GetCachedEntry, which fills two static caches on first use: rows by decorate id and level, and
 * the highest level number seen per decorate id. Level text, costs, item requirements and
 * parameter arrays are then read from the matching row. The caches are shared by every instance
 * and built once, so table changes made after the first lookup are not seen. Missing rows fall
 * back to default strings, zero or logged errors.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorateData
{
    /// <summary>
    /// Negative means no cooldown is running; InitializeDefault resets it to -1.
    /// </summary>
    public float cd_current = -1f;
    public DecorateSlimePaotaiData slime_paotai_data;
    public DecorateBigBackpackData big_backpack_data;
    public string guid;
    public int id;
    public bool is_unlock = false;
    public bool is_created = false;

    public int lv;
    public bool is_build;
    public Vector3 build_pos;
    public List<TownBuff> card1_townBuffs = new List<TownBuff>();
    public List<TownBuff> card2_townBuffs = new List<TownBuff>();
    public List<TownBuff> card3_townBuffs = new List<TownBuff>();

    public string monster_bind_guid;
    public int stealTotalCoin;

    /// <summary>
    /// Resets the object to a fresh level 1, unbuilt state for decorate id a and gives it a new
    /// random guid. is_created and the buff lists are left as they are.
    /// </summary>
    public void InitializeDefault(int a)
    {
        slime_paotai_data = new DecorateSlimePaotaiData();
        big_backpack_data = new DecorateBigBackpackData();
        big_backpack_data.isJoinEgg = true;
        this.id = a;
        guid = Guid.NewGuid().ToString();
        is_unlock = false;
        cd_current = -1;
        lv = 1;
        is_build = false;
        build_pos = new Vector3(0f, 0f, 0f);
    }

    [Newtonsoft.Json.JsonIgnore] public string bvr => id.ToString();

    public string Description
    {
        get { return DataRegistry.Instance.ResolveName(this.id.ToString()); }
    }

    public string ResidentName
    {
        // Takes the first monster whose drops value equals this id as text, or a default string
        // when none matches.
        get { return MonsterDataLookup.GetAll().FirstOrDefault(MatchesId)?.GetId() ?? Strings.StringTable.GetString114(); }
    }

    public string LevelDescription
    {
        get { return this.GetEntryDescription(this.lv); }
    }

    public float LevelScale
    {
        // Parses the first parameter of the current level's row as a float; this throws if that
        // text is not numeric.
        get { return float.Parse(AbilityTable.Get(this.GetEntryKey(this.id, this.lv)).GetParam1()); }
    }

    private static Dictionary<string, AbilityRecord> entryCache = new Dictionary<string, AbilityRecord>();
    private static Dictionary<string, int> maxLevelCache = new Dictionary<string, int>();
    /// <summary>
    /// Static and set only once, so BuildCache scans the table a single time per process for all
    /// instances.
    /// </summary>
    private static bool cacheBuilt = false;

    private static void BuildCache()
    {
        if (cacheBuilt)
            return;
            
        entryCache.Clear();
        maxLevelCache.Clear();
        var rows = AbilityTable.GetAll();
        foreach (var row in rows)
        {
            // A row with the same id and level as an earlier row replaces it in entryCache.
            string compositeKey = row.GetDecorateId() + Strings.StringTable.fgm() + row.GetLevel();
            entryCache[compositeKey] = row;
            // Each level must parse as an int, or the whole build throws before cacheBuilt is set.
            int lvValue = int.Parse(row.GetLevel());
            if (!maxLevelCache.ContainsKey(row.GetDecorateId()) || maxLevelCache[row.GetDecorateId()] < lvValue)
            {
                maxLevelCache[row.GetDecorateId()] = lvValue;
            }
        }
        
        cacheBuilt = true;
    }

    private static AbilityRecord GetCachedEntry(int a, int b)
    {
        BuildCache();
        // This key is built from a format string and must match the composite key built in
        // BuildCache for the lookup to succeed.
        string key = string.Format(Strings.StringTable.fux(), a, b);
        if (!entryCache.TryGetValue(key, out AbilityRecord item))
        {
            return null;
        }
        return item;
    }

    public Dictionary<string, int> ReadSplitCounts(int a, int b)
    {
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        AbilityRecord row = GetCachedEntry(a, b);
        if (row != null)
        {
            // Item names and counts are paired by index. For example, items "a||b" with counts
            // "3|0|5" give {a:3, b:5}, since empty names are skipped. Counts need at least as many
            // entries as items, and a repeated item name throws from Dictionary.Add.
            string[] strArray = row.GetItems().Split('|');
            string[] strArray2 = row.GetItemCounts().Split('|');
            for (int i = 0; i < strArray.Length; i++)
            {
                if (!string.IsNullOrEmpty(strArray[i]))
                {
                    dictionary.Add(strArray[i], int.Parse(strArray2[i]));
                }
            }
        }
        return dictionary;
    }

    public Dictionary<string, int> GetLevelUpRequirements(int a) => ReadPipeCounts(a);

    public Dictionary<string, int> ReadPipeCounts(int a)
    {
        // Same pairing as ReadSplitCounts, but this version looks the row up through the entry key
        // and AbilityTable rather than the cache.
        string[] strArray = AbilityTable.Get(this.GetEntryKey(this.id, a)).GetItems().Split('|');
        string[] strArray2 = AbilityTable.Get(this.GetEntryKey(this.id, a)).GetItemCounts().Split('|');
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        for (int i = 0; i < strArray.Length; i++)
        {
            if (!string.IsNullOrEmpty(strArray[i]))
            {
                dictionary.Add(strArray[i], int.Parse(strArray2[i]));
            }
        }
        return dictionary;
    }

    // 检查当前等级是否超过最大等级，如果超过则设置为最大等级
    public void ClampLevelOne()
    {
        // Zero means the id has no rows, and in that case the level is left unchanged. For
        // example, with lv 7 and a max of 5, lv becomes 5.
        int maxLev = this.ReadMaxLevelInt();
        if (maxLev > 0 && this.lv > maxLev)
        {
            UnityEngine.Debug.LogWarning(string.Format(Strings.StringTable.jgf(), this.id, this.lv, maxLev));
            this.lv = maxLev;
        }
    }

    public string GetMaxLevel() => GetMaxLevelLabel();

    public string GetMaxLevelLabel()
    {
        BuildCache();
        string idStr = this.id.ToString();
        if (maxLevelCache.TryGetValue(idStr, out int maxLv))
        {
            return maxLv.ToString();
        }
        
        UnityEngine.Debug.LogWarning(Strings.StringTable.jgg() + idStr);
        return Strings.StringTable.ww();
    }

    private bool MatchesId(MonsterRecord a)
    {
        return a.GetDrops() == this.id.ToString();
    }

    public string GetRequiredCoins(int a) => GetEntryTitle(a);

    public string GetEntryTitle(int a)
    {
        string entryKey = this.GetEntryKey(this.id, a);
        
        // 处理默认值
        if (entryKey == Strings.StringTable.ggp())
        {
            UnityEngine.Debug.LogError(string.Format(Strings.StringTable.jgo(), this.id, a));
            return Strings.StringTable.ww();
        }

        AbilityRecord row = AbilityTable.Get(entryKey);
        if (row == null)
        {
            UnityEngine.Debug.LogError(Strings.StringTable.jgp() + entryKey);
            return Strings.StringTable.ww();
        }
        
        return row.GetCost();
    }

    public int ReadMaxLevelInt()
    {
        BuildCache();
        string idStr = this.id.ToString();
        // The highest level number found for this id across all rows, not a value read from a
        // column.
        if (maxLevelCache.TryGetValue(idStr, out int maxLv))
        {
            return maxLv;
        }
        
        UnityEngine.Debug.LogWarning(Strings.StringTable.jgg() + idStr);
        return 0;
    }

    public string GetEntryDescription(int a)
    {
        return GetCachedEntry(this.id, a)?.GetDesc() ?? Strings.StringTable.ggp();
    }

    public int MaxLevel
    {
        get
        {
            // Unlike ReadMaxLevelInt, this reads the max level column of the row for the current
            // level, so it returns 0 when the current level has no row.
            AbilityRecord item = GetCachedEntry(this.id, this.lv);
            if (item != null && !string.IsNullOrEmpty(item.GetMaxLevel()))
            {
                return int.Parse(item.GetMaxLevel());
            }
            
            UnityEngine.Debug.LogError(string.Format(Strings.StringTable.jgz(), this.id, this.lv));
            return 0;
        }
    }

    public string[] GetParams() => ReadEntryStatsA();
    public string[] GetStealSettings() => ReadEntryStatsA();

    public string[] ReadEntryStatsA()
    {
        string scaleText = Strings.StringTable.GetString114();
        string buffKey = Strings.StringTable.GetString114();
        string kind = Strings.StringTable.GetString114();
        string detailA = Strings.StringTable.GetString114();
        string detailB = Strings.StringTable.GetString114();
        AbilityRecord row = GetCachedEntry(this.id, this.lv);
        if (row != null)
        {
            scaleText = row.GetParam1();
            buffKey = row.GetParam2();
            kind = row.GetParam3();
            detailA = row.GetParam4();
            detailB = row.GetParam5();
        }
        // For this marker kind, the parameter slots are replaced with values from the buff table,
        // looked up by the second parameter.
        if (kind == Strings.StringTable.GetString212())
        {
            kind = BuffDataTable.Get(buffKey).GetAttackMultiplier();
            detailA = BuffDataTable.Get(buffKey).GetAttackSpeedMultiplier();
            detailB = BuffDataTable.Get(buffKey).GetCooldown();
            // buffKey is overwritten last because the three lookups above still need its original
            // value.
            buffKey = BuffDataTable.Get(buffKey).GetDuration();
        }
        return new string[] { scaleText, buffKey, kind, detailA, detailB };
    }

    [Newtonsoft.Json.JsonIgnore] public float range => ReadScaledValueC();

    public float ReadScaledValueC()
    {
        // The radius from the buff named by the current row's second parameter, multiplied by 50;
        // for example, a radius of "2.5" gives 125.
        return float.Parse(BuffDataTable.Get(AbilityTable.Get(this.GetEntryKey(this.id, this.lv)).GetParam2()).GetRadius()) * 50f;
    }

    public string GetEntryKey(int a, int b)
    {
        return GetCachedEntry(a, b)?.GetKey() ?? Strings.StringTable.ggp();
    }

    public AbilityRecord FindLevelEntry(int a, int b)
    {
        return GetCachedEntry(a, b);
    }
}
