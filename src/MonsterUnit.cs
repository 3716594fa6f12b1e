/*
 * Holds one monster's combat stats, drop settings and control-effect resistance. InitFromTables
 * fills the stats from the monster record and from a per-level data row. That row comes from a
 * static index built once and shared by every instance. Stats are read through ComputeScaledStat,
 * which applies the base class's summed modifiers to the field value. Drop properties merge table
 * text with per-instance extra drops. Resistance to three control buffs grows each time
 * IncreaseCcResistance is called, and a dead unit ignores new modifiers and buffs.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Strings;

/// <summary>
/// 通用战斗数值单位
/// </summary>
[System.Serializable]
public class MonsterUnit : MemberUnit
{

    #region 变量

    /// <summary>
    /// Counts per control buff id, created lazily by GetCcResistance or IncreaseCcResistance. The
    /// field is excluded from serialization, so counts are not saved with the unit.
    /// </summary>
    [System.NonSerialized]
    public Dictionary<string, int> ccBuffResistanceCount = new Dictionary<string, int>();

    /// <summary>
    /// The only buff ids that build resistance. ScaleBossCcDuration also tests these same three
    /// ids.
    /// </summary>
    private static readonly HashSet<string> ccBuffIds = new HashSet<string>
    {
        StringTable.GetString202(),
        StringTable.GetString207(),
        StringTable.GetString203()
    };

    /// <summary>
    /// Static, so all instances share it. It stays null until the first FindMonsterData call builds
    /// it.
    /// </summary>
    private static Dictionary<string, MonsterData> monsterDataByKey;
    #endregion

    #region 宠物属性
    public bool isGeneral = true;
    public string level = "1";
    public string bindGuid;
    /// <summary>
    ///  售价
    /// </summary>
    public int price;
    public string monsterName;
    public string monsterRaceStr;
    public bool isFighting;
    public float hp;
    public float maxHp;
    public float attack;
    public float attackRange;
    public float nearAttackRange;
    public float movespeed;
    public float attackSpeed;
    public float hor_force;
    public float ver_force;
    public float mass;
    [Header("[选填]")]
    public string default_buff_id;
    public float buff_chance;
    public bool is_buff_active;
    public bool isDead;
    public int drop_exp;
    public int drop_coin;
    public int drop_honor;
    public int drop_hot;
    public bool isDenfenseGeneral;
    public bool isBoss;
    public float rage_count;
    public float rage_count_max = 100;
    public bool is_dropped_honor;
    public int extraDropItemQuantity;
    /// <summary>
    /// Only read by QuantityKey, where it pairs with extraDropItemQuantity.
    /// </summary>
    private int baseDropQuantity = 1;
    #endregion



    #region 奖励相关数据
    public string extraDropItemId = "";
    public string extraDropItemRate = "";
    public float extraDropRate = 1;
    public bool isSlave;
    public bool isCharm;
    #endregion

    #region 数据表字段
    /// <summary>
    /// Each read of this and the following table properties does a fresh record lookup by the
    /// current id.
    /// </summary>
    public string DecorateDropIdText
    {
        get
        {
            return MonsterDataLookup.GetRecord(id).GetStringParams();
        }
    }

    public string DecorateDropRateText
    {
        get
        {
            return MonsterDataLookup.GetRecord(id).GetFloatParams();
        }
    }

    public string DecorateDropKillText
    {
        get
        {
            return MonsterDataLookup.GetRecord(id).GetIntParams();
        }
    }

    private string DropItemIdText
    {
        get
        {
            return MonsterDataLookup.GetRecord(id).GetDropItemId();
        }
    }

    private string DropItemRateText
    {
        get
        {
            return MonsterDataLookup.GetRecord(id).GetDropItemRate();
        }
    }

    /// <summary>
    /// 表中掉落物品与额外掉落物品合并
    /// </summary>
    public string DropIdCombined
    {
        get
        {
            // Without extra drops, the table text is returned unchanged, even when it is empty or
            // the sentinel.
            if (string.IsNullOrEmpty(extraDropItemId))
            {
                return DropItemIdText;
            }
            // A table value that is empty or equals the sentinel string counts as having no drops,
            // so only the extra ids are returned, with no leading separator.
            if (DropItemIdText == StringTable.StringAt5036() || string.IsNullOrEmpty(DropItemIdText))
            {
                return extraDropItemId;
            }
            return DropItemIdText + StringTable.StringAt3924() + extraDropItemId;
        }
    }

    /// <summary>
    /// 表中掉落概率与额外掉落概率合并
    /// </summary>
    public string DropRateCombined
    {
        get
        {
            if (string.IsNullOrEmpty(extraDropItemRate))
            {
                return DropItemRateText;
            }
            if (DropItemRateText == StringTable.StringAt5036() || string.IsNullOrEmpty(DropItemRateText))
            {
                return extraDropItemRate;
            }
            return DropItemRateText + StringTable.StringAt3924() + extraDropItemRate;
        }
    }

    /// <summary>
    /// Joins the base quantity and the extra quantity with the same separator as the drop lists.
    /// With an extra quantity of 3 this is "1", separator, "3".
    /// </summary>
    public string QuantityKey
    {
        get
        {
            return baseDropQuantity.ToString() + StringTable.StringAt3924() + extraDropItemQuantity.ToString();
        }
    }

    public string[] GetDecorateDropIds()
    {
        // The sentinel or empty text yields an empty array, so callers can loop without a null
        // check.
        if (DecorateDropIdText == StringTable.StringAt5036() || string.IsNullOrEmpty(DecorateDropIdText))
        {
            return new string[0];
        }
        return DecorateDropIdText.Split('|');
    }

    public float[] GetDecorateDropRates()
    {
        if (DecorateDropRateText == StringTable.StringAt5036() || string.IsNullOrEmpty(DecorateDropRateText))
        {
            return new float[0];
        }
        string[] parts = DecorateDropRateText.Split('|');
        float[] values = new float[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // Throws FormatException if any '|'-separated piece is not a number. A trailing '|'
            // gives an empty piece and throws.
            values[i] = float.Parse(parts[i]);
        }
        return values;
    }

    public int[] GetDecorateDropKillCounts()
    {
        if (DecorateDropKillText == StringTable.StringAt5036() || string.IsNullOrEmpty(DecorateDropKillText))
        {
            return new int[0];
        }
        string[] parts = DecorateDropKillText.Split('|');
        int[] values = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // Same parsing rule as the rates: every piece must be an integer.
            values[i] = int.Parse(parts[i]);
        }
        return values;
    }
    #endregion

    #region 初始化
    /// <summary>
    /// Fields are set in order, and parsing failures (int.Parse, bool.Parse, float.Parse) throw
    /// partway, leaving earlier fields already assigned.
    /// </summary>
    public void InitFromTables(string monsterId, string monsterLevel)
    {
        MonsterRecord record = MonsterDataLookup.GetRecord(monsterId);
        id = monsterId;
        monsterName = record.GetName();
        // Each call gives a new guid, even when re-initialising an existing unit.
        guid = System.Guid.NewGuid().ToString();
        price = int.Parse(record.GetPrice());
        isBoss = bool.Parse(record.GetIsBoss());
        level = monsterLevel;
        MonsterData data = FindMonsterData(monsterId, monsterLevel);
        // Town bonus scales base HP. For example, 200 base with a rate of 0.1 gives 220, and hp
        // starts full at that value.
        maxHp = float.Parse(data.GetHp()) * (1f + TownMng.Instance.GetParamRate(StringTable.StringAt8973()));
        hp = maxHp;
        attack = float.Parse(data.GetAttack());
        attackRange = float.Parse(data.GetAttackRange());
        movespeed = float.Parse(data.GetMoveSpeed());
        attackSpeed = float.Parse(data.GetAttackSpeed());
        drop_exp = Mathf.FloorToInt(int.Parse(data.GetDropExp()) * (1f + TownMng.Instance.GetParamRate(StringTable.GetString595())));
        drop_coin = int.Parse(data.GetDropCoin());
        drop_honor = int.Parse(data.GetDropHonor());
        // One rate raises and one lowers the drop. For example, 10 base with rates 0.5 and 0.2
        // gives 10 × 1.5 × 0.8 = 12, floored to an int.
        drop_hot = Mathf.FloorToInt(int.Parse(data.GetDropHot())
            * (1f + TownMng.Instance.GetParamRate(StringTable.StringAt3787()))
            * (1f - TownMng.Instance.GetParamRate(StringTable.StringAt8974())));
        hor_force = float.Parse(data.GetHorForce());
        ver_force = float.Parse(data.GetVerForce());
        mass = float.Parse(data.GetMass());
        buff_chance = float.Parse(data.GetBuffChance());
        default_buff_id = record.GetDefaultBuffId();
        // Buff chance only counts in ComputeScaledStat while this flag is true.
        is_buff_active = true;
    }

    /// <summary>
    /// 按 怪物ID + 等级 查找数值表
    /// </summary>
    public MonsterData FindMonsterData(string monsterId, string monsterLevel)
    {
        if (monsterDataByKey == null)
        {
            BuildMonsterDataIndex();
        }
        // Key format must match BuildMonsterDataIndex: monster id, separator, then the level text
        // as given.
        string key = monsterId + StringTable.StringAt3924() + monsterLevel;
        MonsterData data;
        if (monsterDataByKey.TryGetValue(key, out data))
        {
            return data;
        }
        // On a miss, a warning is logged and null is returned instead of throwing.
        Debug.LogWarning(StringTable.StringAt8997() + monsterId + StringTable.StringAt8998() + monsterLevel);
        return null;
    }

    private static void BuildMonsterDataIndex()
    {
        // Guards against rebuilding if called directly after the index exists.
        if (monsterDataByKey != null)
        {
            return;
        }
        monsterDataByKey = new Dictionary<string, MonsterData>();
        foreach (MonsterData data in MonsterDataSource.GetAll())
        {
            string rowKey = data.GetKey();
            // Tries the last 1, 2 and 3 characters of the row key. Each suffix matching the table
            // pattern is registered as a level for that monster id. Keys shorter than 3 characters
            // stop at their own length.
            for (int length = 1; length <= rowKey.Length && length <= 3; length++)
            {
                string suffix = rowKey.Substring(rowKey.Length - length);
                if (Regex.IsMatch(suffix, StringTable.StringAt8946()))
                {
                    string key = data.GetMonsterId() + StringTable.StringAt3924() + suffix;
                    // On duplicate keys the first row wins, and later rows are ignored.
                    if (!monsterDataByKey.ContainsKey(key))
                    {
                        monsterDataByKey[key] = data;
                    }
                }
            }
        }
        Debug.Log(string.Format(StringTable.StringAt8947(), monsterDataByKey.Count));
    }
    #endregion

    #region 数值
    /// <summary>
    /// Maps a stat name to its raw field. Unknown names return 0, so modifiers on them have no
    /// effect in ComputeScaledStat.
    /// </summary>
    protected override float GetBaseValue(string statName)
    {
        if (statName == StringTable.StringAt3650())
        {
            return hp;
        }
        if (statName == StringTable.StringAt761())
        {
            return maxHp;
        }
        if (statName == StringTable.GetString358())
        {
            return attack;
        }
        if (statName == StringTable.GetString293())
        {
            return movespeed;
        }
        if (statName == StringTable.GetString294())
        {
            return attackSpeed;
        }
        if (statName == StringTable.StringAt3651())
        {
            return hor_force;
        }
        if (statName == StringTable.StringAt3652())
        {
            return ver_force;
        }
        if (statName == StringTable.StringAt3299())
        {
            return buff_chance;
        }
        return 0f;
    }

    public override float ComputeScaledStat(string statName)
    {
        float value = GetBaseValue(statName);
        if (statName == StringTable.StringAt3299())
        {
            // With buffs inactive, buff chance becomes 0 before modifiers, so any percentage
            // modifier still yields 0.
            value *= is_buff_active ? 1 : 0;
        }
        float modifier = SumModifiers(statName);
        // Modifiers are summed fractions applied once. For example, base 100 with a modifier of
        // 0.25 gives 125, and -1 gives 0.
        if (modifier != 0f)
        {
            return value * (1f + modifier);
        }
        return value;
    }
    /// <summary>
    /// Both names are plain aliases of ComputeScaledStat.
    /// </summary>
    public float FindAttrOfKeyType(string statName) => ComputeScaledStat(statName);
    public float GetValue(string statName) => ComputeScaledStat(statName);

    /// <summary>
    /// Boss 对控制类效果的数值修正
    /// </summary>
    public float ScaleBossCcDuration(string statName, float value)
    {
        if (!isBoss)
        {
            return value;
        }
        // The name is lowercased before being compared with the control ids.
        string key = statName.ToLower();
        if (key == StringTable.GetString207())
        {
            // For these two effects a boss gets a fixed value, and the incoming value is
            // discarded.
            return 0.8f;
        }
        if (key == StringTable.GetString202())
        {
            return 1.3f;
        }
        if (key == StringTable.GetString203())
        {
            // The third effect keeps 20% of the incoming value. For example, 5 becomes 1.
            return value * 0.2f;
        }
        return value;
    }

    public override void AddCappedModifier(string statName, float value, BuffSource source, string sourceId = "")
    {
        // Dead units accept no new modifiers. RemoveExactModifier has no such guard, so removals
        // still apply after death.
        if (isDead)
        {
            return;
        }
        base.AddCappedModifier(statName, value, source, sourceId);
    }

    public override void RemoveExactModifier(string statName, float value, BuffSource source, string sourceId = "")
    {
        base.RemoveExactModifier(statName, value, source, sourceId);
        // After removal, logs when effective move speed has dropped to zero or below.
        if (statName == StringTable.GetString293() && ComputeScaledStat(StringTable.GetString293()) <= 0f)
        {
            Debug.Log(monsterName + StringTable.StringAt3717());
        }
    }
    #endregion

    #region Buff
    public override void SetBuff(string buffId, Buff buff)
    {
        // Buffs are not applied to dead units. The other buff overrides forward to the base
        // unchanged.
        if (isDead)
        {
            return;
        }
        base.SetBuff(buffId, buff);
    }

    public override bool IsBuffActive(string buffId)
    {
        return base.IsBuffActive(buffId);
    }

    public override Buff GetBuffOrNull(string buffId)
    {
        return base.GetBuffOrNull(buffId);
    }

    public override void ClearBuff(string buffId)
    {
        base.ClearBuff(buffId);
    }

    public override IEnumerable<Buff> GetBuffs()
    {
        return base.GetBuffs();
    }
    #endregion

    #region 控制抗性
    /// <summary>
    /// 是否为受递减抗性影响的控制类 Buff
    /// </summary>
    public bool IsCcBuff(string buffId)
    {
        return ccBuffIds.Contains(buffId);
    }

    /// <summary>
    /// 当前对该控制效果的抗性，最多 10 层，上限 80%
    /// </summary>
    public float GetCcResistance(string buffId)
    {
        // Non-control buffs always report zero resistance and are not added to the counter map.
        if (!IsCcBuff(buffId))
        {
            return 0f;
        }
        if (!ccBuffResistanceCount.ContainsKey(buffId))
        {
            ccBuffResistanceCount[buffId] = 0;
        }
        int count = ccBuffResistanceCount[buffId];
        // Only the first 10 stacks matter, and further increases do not raise resistance.
        count = Mathf.Min(count, 10);
        if (count == 0)
        {
            return 0f;
        }
        // Exponential approach to 0.8: 1 stack gives 0.8 × (1 − e^−0.4) ≈ 0.264, and 10 stacks
        // gives 0.8 × (1 − e^−4) ≈ 0.785. The clamp keeps the result within 0–0.8.
        return Mathf.Clamp(0.8f * (1f - Mathf.Exp(-count / 2.5f)), 0f, 0.8f);
    }

    public void IncreaseCcResistance(string buffId)
    {
        if (!IsCcBuff(buffId))
        {
            return;
        }
        if (!ccBuffResistanceCount.ContainsKey(buffId))
        {
            ccBuffResistanceCount[buffId] = 0;
        }
        // No upper limit on the stored count. The cap is applied when reading.
        ccBuffResistanceCount[buffId]++;
    }
    /// <summary>
    /// These three members are aliases of IsCcBuff, GetCcResistance and IncreaseCcResistance. The
    /// remove-named one increases resistance.
    /// </summary>
    public bool HasEpitaph(string buffId) => IsCcBuff(buffId);
    public float GetEpitaph(string buffId) => GetCcResistance(buffId);
    public void RemoveMonsterEpitaph(string buffId) => IncreaseCcResistance(buffId);
    #endregion
}
