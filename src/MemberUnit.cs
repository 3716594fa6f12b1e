/*
 * Tracks a unit's active buffs by key and, per stat name, a list of modifiers tagged with a source
 * and optional sourceId. Modifiers are added (merged when source and sourceId match), removed by
 * exact value or by source, and summed. ComputeScaledStat scales the base value that a subclass
 * supplies by one plus that sum. Removal drops a stat's key once its list empties. The modifier
 * dictionary is excluded from JSON, unlike activeBuffs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject(ItemTypeNameHandling = TypeNameHandling.All)]
public class MemberUnit
{
    public string id;
    public string guid;
    public Dictionary<string, Buff> activeBuffs = new Dictionary<string, Buff>();
    //新增：显式属性修改器记录，分别记录各属性的多个加成及其来源
    [JsonIgnore]
    public Dictionary<string, List<StatModifier>> statModifiersNew = new Dictionary<string, List<StatModifier>>();

    protected virtual float GetBaseValue(string stat)
    {
        // Subclasses override this; a base of 0 makes ComputeScaledStat return 0 whatever the
        // modifiers are.
        Debug.LogWarning($"[MemberUnit.GetBaseStat] Stat '{stat}' not defined in base class.");
        return 0f;
    }

    //移除某个属性中第一个匹配的修改器（通过 value、source 和 sourceId 匹配）
    public virtual void RemoveExactModifier(string stat, float value, BuffSource source, string sourceId = "")
    {
        if (!statModifiersNew.ContainsKey(stat))
            return;

        // Values match within float tolerance, an empty sourceId matches any sourceId, and only
        // the first match is removed.
        var toDelete = statModifiersNew[stat].FirstOrDefault(m =>
            Mathf.Approximately(m.value, value) && m.source == source && (string.IsNullOrEmpty(sourceId) || m.sourceId == sourceId));
        if (toDelete != null)
        {
            statModifiersNew[stat].Remove(toDelete);
            if (statModifiersNew[stat].Count == 0)
                statModifiersNew.Remove(stat);
        }
    }
    public void RemoveModifiersFromSource(BuffSource source)
    {
        // Keys are copied first because RemoveModifiersBySource may delete dictionary entries
        // during the loop.
        foreach (var key in statModifiersNew.Keys.ToList())
        {
            RemoveModifiersBySource(key, source);
        }
    }

    public virtual void ClearBuff(string key)
    {
        activeBuffs.Remove(key);
    }
    /// <summary>
    /// 计算纯加成值（不包含基础属性）
    /// </summary>
    public float SumModifiers(string stat)
    {
        float totalModifier = 0;
        if (statModifiersNew.ContainsKey(stat))
        {
            foreach (var mod in statModifiersNew[stat])
            {
                totalModifier += mod.value;
            }
        }
        return totalModifier;
    }

    public virtual Buff GetBuffOrNull(string key)
    {
        if (!activeBuffs.ContainsKey(key))
            return null;
        // Returns null for a missing key, so callers must check.
        return activeBuffs[key];
    }

    public virtual void SetBuff(string key, Buff buff)
    {
        // Overwrites any buff already stored under the same key.
        activeBuffs[key] = buff;
    }
    public virtual IEnumerable<Buff> GetBuffs()
    {

        return activeBuffs.Values;
    }
    public virtual bool IsBuffActive(string key)
    {
        return activeBuffs.ContainsKey(key);
    }

    // 新的移除接口，只删除来自特定 source 的加成（可选指定 sourceId）
    public virtual void RemoveModifiersBySource(string stat, BuffSource source, string sourceId = "")
    {
        if (!statModifiersNew.ContainsKey(stat))
            return;

        // Unlike RemoveExactModifier, this removes every matching entry, not just the first.
        statModifiersNew[stat].RemoveAll(m =>
            m.source == source && (string.IsNullOrEmpty(sourceId) || m.sourceId == sourceId));
        if (statModifiersNew[stat].Count == 0)
            statModifiersNew.Remove(stat);
    }

    /// <summary>
    /// 从指定来源添加属性加成
    /// </summary>
    public virtual void AddCappedModifier(string stat, float value, BuffSource source, string sourceId = "")
    {
        // 特殊处理：如果是 Blessed 来源的 EVA 加成，强制限制 ≤ 6
        if (source == BuffSource.Blessed && stat == "EVA")
        {
            // Example: an existing Blessed EVA of 4 plus a new 5 gives 5 here, then 9, which is
            // capped to 6 below.
            value = Mathf.Min(value, 6f);
        }
        if (!statModifiersNew.ContainsKey(stat))
        {
            statModifiersNew[stat] = new List<StatModifier>();
        }
        // 查找是否已有相同 source 和 sourceId 的加成
        StatModifier existing = statModifiersNew[stat].FirstOrDefault(m => m.source == source && m.sourceId == sourceId);
        if (existing != null)
        {
            existing.value += value;

            // 对 EVA 再次限制总值 ≤ 6
            if (source == BuffSource.Blessed && stat == "EVA")
            {
                existing.value = Mathf.Min(existing.value, 6f);
            }
        }
        else
        {
            statModifiersNew[stat].Add(new StatModifier(value, source, sourceId));
        }
    }

    /// <summary>
    /// 获取动态属性总值：基础属性（从子类 GetBaseValue()）乘以（1 + 所有加成之和）， 实际属性加成系统的总入口
    /// </summary>
    //获取属性实际值 每个属性独立读取（攻击/防御/暴击/恢复率/命中 等）统一
    public virtual float ComputeScaledStat(string stat)
    {
        float baseVal = GetBaseValue(stat);
        float pctModifier = SumModifiers(stat);
        // Modifiers act as fractions of the base: base 100 with 0.2 and -0.05 gives 100 + 100 ×
        // 0.15 = 115.
        return baseVal + (baseVal * pctModifier);

    }

    public float SumStatBySource(string stat, BuffSource source)
    {
        if (!statModifiersNew.ContainsKey(stat))
            return 0f;
        // Sums across all sourceIds for the given source.
        return statModifiersNew[stat].Where(m => m.source == source).Sum(m => m.value);
    }

}
