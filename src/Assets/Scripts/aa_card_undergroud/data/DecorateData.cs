using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

[Serializable]
public class DecorateData
{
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
        get { return MonsterDataLookup.GetAll().FirstOrDefault(MatchesId)?.gkq() ?? Strings.StringTable.GetString114(); }
    }

    public string LevelDescription
    {
        get { return this.GetEntryDescription(this.lv); }
    }

    public float LevelScale
    {
        get { return float.Parse(AbilityTable.frm(this.GetEntryKey(this.id, this.lv)).fra()); }
    }

    private static Dictionary<string, AbilityRecord> entryCache = new Dictionary<string, AbilityRecord>();
    private static Dictionary<string, int> maxLevelCache = new Dictionary<string, int>();
    private static bool cacheBuilt = false;

    private static void BuildCache()
    {
        if (cacheBuilt)
            return;
            
        entryCache.Clear();
        maxLevelCache.Clear();
        var rows = AbilityTable.fro();
        foreach (var row in rows)
        {
            string compositeKey = row.fqq() + Strings.StringTable.fgm() + row.fqm();
            entryCache[compositeKey] = row;
            int lvValue = int.Parse(row.fqm());
            if (!maxLevelCache.ContainsKey(row.fqq()) || maxLevelCache[row.fqq()] < lvValue)
            {
                maxLevelCache[row.fqq()] = lvValue;
            }
        }
        
        cacheBuilt = true;
    }

    private static AbilityRecord GetCachedEntry(int a, int b)
    {
        BuildCache();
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
            string[] strArray = row.fqu().Split('|');
            string[] strArray2 = row.fqw().Split('|');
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
        string[] strArray = AbilityTable.frm(this.GetEntryKey(this.id, a)).fqu().Split('|');
        string[] strArray2 = AbilityTable.frm(this.GetEntryKey(this.id, a)).fqw().Split('|');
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

    private bool MatchesId(DropRecord a)
    {
        return a.gmg() == this.id.ToString();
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

        AbilityRecord row = AbilityTable.frm(entryKey);
        if (row == null)
        {
            UnityEngine.Debug.LogError(Strings.StringTable.jgp() + entryKey);
            return Strings.StringTable.ww();
        }
        
        return row.fqs();
    }

    public int ReadMaxLevelInt()
    {
        BuildCache();
        string idStr = this.id.ToString();
        if (maxLevelCache.TryGetValue(idStr, out int maxLv))
        {
            return maxLv;
        }
        
        UnityEngine.Debug.LogWarning(Strings.StringTable.jgg() + idStr);
        return 0;
    }

    public string GetEntryDescription(int a)
    {
        return GetCachedEntry(this.id, a)?.fqy() ?? Strings.StringTable.ggp();
    }

    public int MaxLevel
    {
        get
        {
            AbilityRecord item = GetCachedEntry(this.id, this.lv);
            if (item != null && !string.IsNullOrEmpty(item.fqo()))
            {
                return int.Parse(item.fqo());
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
            scaleText = row.fra();
            buffKey = row.frc();
            kind = row.fre();
            detailA = row.frg();
            detailB = row.fri();
        }
        if (kind == Strings.StringTable.GetString212())
        {
            kind = BuffDataTable.gki(buffKey).GetAttackMultiplier();
            detailA = BuffDataTable.gki(buffKey).GetAttackSpeedMultiplier();
            detailB = BuffDataTable.gki(buffKey).GetCooldown();
            buffKey = BuffDataTable.gki(buffKey).GetDuration();
        }
        return new string[] { scaleText, buffKey, kind, detailA, detailB };
    }

    [Newtonsoft.Json.JsonIgnore] public float range => ReadScaledValueC();

    public float ReadScaledValueC()
    {
        return float.Parse(BuffDataTable.gki(AbilityTable.frm(this.GetEntryKey(this.id, this.lv)).frc()).GetRadius()) * 50f;
    }

    public string GetEntryKey(int a, int b)
    {
        return GetCachedEntry(a, b)?.fqi() ?? Strings.StringTable.ggp();
    }

    public AbilityRecord FindLevelEntry(int a, int b)
    {
        return GetCachedEntry(a, b);
    }
}


[Serializable]
public class DecorateSlimePaotaiData
{
    public bool is_attack_time;
    public float shoot_time;
    public string current_type = Strings.StringTable.GetString114();
    public int bullet_num = 1;
    public float shoot_interval = 3f;
}

[Serializable]
public class DecorateBigBackpackData
{
    public bool isJoinEgg = true;
}


[Serializable]
public class DecorateBarData
{
    public List<string> residents = new List<string>();
}
