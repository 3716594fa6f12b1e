/*
 * Derives a hero's stats from two lookup records: a StatDatabase row keyed by the hero id joined
 * to its level, and a QualityDatabase row keyed by the canonical form of its quality string. Each
 * stat property parses text fields from those rows. When a row is missing or a field does not
 * parse, it logs a warning and returns a fixed constant. GetBaseValue routes stat keys to those
 * properties or to stored fields, and ComputeScaledStat adds ability sums, a town parameter and
 * buff modifiers on top. Gene blessing counts become modifiers through RefreshBlessings, and the
 * many alias members all lead into these same few computations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Strings;
using UnityEngine;

[Serializable]
[JsonObject(ItemTypeNameHandling = TypeNameHandling.All)]
public class HeroUnit : MemberUnit
{
    public string custom_name = StringTable.GetString114();
    public string heroName;
    public int level;
    [JsonIgnore]
    private StatRecord cachedStatRecord;
    [JsonIgnore]
    private QualityRecord cachedQualityRecord;
    [JsonIgnore]
    private string cachedStatKey;
    [JsonIgnore]
    private string cachedQualityKey;
    [JsonIgnore]
    private float cachedCrystalBonus = -1;
    [JsonIgnore]
    private bool hasCrystalBonus = false;
    [JsonIgnore]
    private float cachedComboRate = -1;
    [JsonIgnore]
    private bool hasComboRate = false;
    [JsonIgnore]
    private float cachedCooldownScale = -1;
    [JsonIgnore]
    private bool hasCooldownScale = false;
    [JsonIgnore]
    private float cachedSpiritRate = -1;
    [JsonIgnore]
    private bool hasSpiritRate = false;
    public string buildingGuid;
    public string heroRaceStr;
    public bool isFighting = false;
    public bool isBlessed = false;
    public string quality;
    /// <summary>
    /// SetupWithDefaultName and ReloadLevelStats set this to the row's base hp times the quality hp
    /// multiplier. GetBaseValue returns it for HpStatKey, and CrystalBonus falls back to it.
    /// </summary>
    public float hp;
    public float stamina;
    public bool isDead;
    public bool isSleeping;
    public int exp;
    public int coin;
    public float interactRange = 20f;
    public bool isTeamLeader = false;
    public bool isInHouse = false;
    public bool isInBar = false;
    public bool isChild = false;
    public bool isHeroicSpirit;
    public float heroicSpirit_time = 0;
    public bool isCrystal = false;
    public bool isInAltar = false;
    public string targetTeamHeroGuid = StringTable.GetString114();
    public int teamId = -1;
    public float rage_count = 0;
    public float rage_count_max = 100;
    public bool isWaitToRegister = false;
    public float bullet_speed = 50;
    [JsonIgnore]
    public List<SpecialAbility> abilityUnits = new List<SpecialAbility>();
    /// <summary>
    /// Serialized blessing counts per gene. EnsureBlessKeys seeds missing genes with 0, and
    /// ApplyBlessings turns positive counts into modifiers.
    /// </summary>
    public Dictionary<string, int> geneBlessCount = new Dictionary<string, int>();
    public float patrolView;
    public bool celibacy_period = false;
    public string portrait_img_path;
    public double born_time;
    public int age;
    public float buff_chance = 0;

    public HeroUnit()
    {
    }

    /// <summary>
    /// Rounded product of (1 + scaled DefenseRatio key), the scaled ComboRate key and the scaled
    /// SpiritRate key. With no modifiers or abilities, a defense ratio of 0.25, combo of 10 and
    /// spirit of 1.5 give 1.25 * 10 * 1.5 = 18.75, which Mathf.Round turns into 19.
    /// </summary>
    public float BlessedMultiplier
    {
        get
        {
            return Mathf.Round((1f + ComputeScaledStat(StringTable.StringAt760()) * 1f) * ComputeScaledStat(StringTable.GetString358()) * ComputeScaledStat(StringTable.GetString294()));
        }
    }
    [JsonIgnore] public float bathos => BlessedMultiplier;

    /// <summary>
    /// Reads the race label from the hero's HeroTable row on every access; the four properties
    /// below are aliases of it.
    /// </summary>
    public string RaceLabel
    {
        get
        {
            return HeroTable.Get(id).GetRaceLabel();
        }
    }
    [JsonIgnore] public string germ => RaceLabel;
    [JsonIgnore] public string contraband_map => RaceLabel;
    [JsonIgnore] public string geneTable => RaceLabel;
    [JsonIgnore] public string tag => RaceLabel;

    /// <summary>
    /// Parsed from the level row on every access, with no caching. A missing row or an unparsable
    /// field yields 50.
    /// </summary>
    public float RecoveryRate
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetBaseRecovery());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.RecoveryRateWarning(), this.id, level, e.Message));
                }
            }
            return 50f;
        }
    }

    /// <summary>
    /// Same pattern as RecoveryRate but with int.Parse, so a decimal text such as "12.5" throws and
    /// the fallback 100 is returned.
    /// </summary>
    public int MaxStack
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return int.Parse(@char.GetMaxStack());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.MaxStackWarning(), this.id, level, e.Message));
                }
            }
            return 100;
        }
    }

    /// <summary>
    /// Integer base production from the level row times the quality multiplier, truncated by the
    /// cast: 25 * 1.5 = 37.5 becomes 37. Both rows must exist, otherwise 50 is returned.
    /// EnterBuildingCoin and SalaryNumber return this same value.
    /// </summary>
    public int ProductionRate
    {
        get
        {
            var @char = GetLevelRecord();
            var quality_entry = GetQualityRecord();
            if (@char != null && quality_entry != null)
            {
                try
                {
                    return (int)(int.Parse(@char.GetBaseProduction()) * float.Parse(quality_entry.GetProductionMultiplier()));
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.ProductionRateWarning(), this.id, level, e.Message));
                }
            }
            return 50;
        }
    }
    [JsonIgnore] public int EnterBuildingCoin => ProductionRate;
    [JsonIgnore] public int SalaryNumber => ProductionRate;

    /// <summary>
    /// Raw, unmodified value for a stat key, read by ComputeScaledStat. hp, stamina and buff_chance
    /// return the stored current values; the other keys come from the level and quality rows. The
    /// max-hp key resolves to CrystalBonus and ReachStatKey to MaxStamina. Any unlisted key gives
    /// 0, so modifiers on it scale zero and stay zero.
    /// </summary>
    protected override float GetBaseValue(string x)
    {
        if (x == StringTable.HpStatKey())
            return hp;
        if (x == StringTable.StringAt761())
            return CrystalBonus;
        if (x == StringTable.GetString358())
            return ComboRate;
        if (x == StringTable.GetString293())
            return CooldownScale;
        if (x == StringTable.GetString294())
            return SpiritRate;
        if (x == StringTable.ShieldStatKey())
            return ShieldValue;
        if (x == StringTable.GrowthStatKey())
            return GrowthRate;
        if (x == StringTable.StaminaStatKey())
            return stamina;
        if (x == StringTable.ReachStatKey())
            return MaxStamina;
        if (x == StringTable.BuffChanceStatKey())
            return buff_chance;
        if (x == StringTable.TrainingStatKey())
            return TrainingRate;
        if (x == StringTable.StringAt760())
            return DefenseRatio;
        return 0f;
    }

    /// <summary>
    /// Dead and child heroes silently ignore new modifiers. Code that must add a modifier
    /// regardless calls base.AddCappedModifier directly, as ApplyBlessings does.
    /// </summary>
    public override void AddCappedModifier(string x, float v, BuffSource v2, string v3 = "")
    {
        if (isDead) return;
        if (isChild) return;
        base.AddCappedModifier(x, v, v2, v3);
    }

    /// <summary>
    /// Level-row base cooldown times the quality cooldown multiplier, cached. The cached value is
    /// used only while the flag is set and both shared keys still match the current id-level string
    /// and canonical quality. On any failure the flag is cleared and 50 is returned uncached, so
    /// the lookup and parse run again on the next read.
    /// </summary>
    public float CooldownScale
    {
        get
        {
            string key = this.id + StringTable.LevelKeySeparator() + level;
            string qualityKey = CanonicalQuality(quality);
            if (hasCooldownScale && cachedStatKey == key && cachedQualityKey == qualityKey)
                return cachedCooldownScale;
            var @char = GetLevelRecord();
            var quality_entry = GetQualityRecord();
            if (@char != null && quality_entry != null)
            {
                try
                {
                    cachedCooldownScale = float.Parse(@char.GetBaseCooldown()) * float.Parse(quality_entry.GetCooldownMultiplier());
                    cachedStatKey = key;
                    cachedQualityKey = qualityKey;
                    hasCooldownScale = true;
                    return cachedCooldownScale;
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.CooldownScaleWarning(), this.id, level, e.Message));
                }
            }
            hasCooldownScale = false;
            return 50f;
        }
    }

    /// <summary>
    /// For each gene with a positive count and a mapped stat, the earlier modifier tagged with that
    /// gene's source string is removed before the new one is added. Calling this again therefore
    /// replaces a blessing rather than stacking it. A value of 0 or less removes the old modifier
    /// and adds nothing.
    /// </summary>
    private void ApplyBlessings()
    {
        foreach (KeyValuePair<string, int> pair in geneBlessCount)
        {
            string gene = pair.Key;
            int count = pair.Value;
            if (count > 0)
            {
                string stat = BlessKeyToStat(gene);
                if (!string.IsNullOrEmpty(stat))
                {
                    RemoveModifiersBySource(stat, BuffSource.Blessed, StringTable.BlessSourcePrefix() + gene);
                    float value = BlessValue(gene, count);
                    if (value > 0f)
                    {
                        // BlessValue is a percent, so a value of 15 becomes a 0.15 modifier.
                        // Calling the base method also skips the child check in this class's
                        // override.
                        float rate = value / 100f;
                        base.AddCappedModifier(stat, rate, BuffSource.Blessed, StringTable.BlessSourcePrefix() + gene);   // a blessing stays while knocked out
                        Debug.Log(string.Format(StringTable.BlessAppliedLogFormat(), heroName, gene, stat, value, count));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A missing row gives 0, which ApplyBlessings skips. Both fields are parsed without a guard,
    /// so malformed data throws out of RefreshBlessings. The count v goes to TieredGeometricSum
    /// together with the parsed base and growth.
    /// </summary>
    private float BlessValue(string s, int v)
    {
        var state = BlessDatabase.Get(s);

        if (state == null)
            return 0f;

        float a = float.Parse(state.GetBaseValue());
        float b = float.Parse(state.GetGrowth());

        return TieredFormulaLibrary.TieredGeometricSum(a, b, v);
    }

    /// <summary>
    /// Only genes A to D map to a stat: the keys GetBaseValue resolves to ComboRate, DefenseRatio,
    /// SpiritRate and CrystalBonus. Genes E to H and any other string return
    /// StringTable.GetString114().
    /// </summary>
    private string BlessKeyToStat(string x)
    {
        if (x == StringTable.BlessGeneA())
            return StringTable.GetString358();
        if (x == StringTable.BlessGeneB())
            return StringTable.StringAt760();
        if (x == StringTable.BlessGeneC())
            return StringTable.GetString294();
        if (x == StringTable.BlessGeneD())
            return StringTable.StringAt761();
        return StringTable.GetString114();
    }

    /// <summary>
    /// Each ability's chance is cast to int before summing, so two matching abilities with chance
    /// 1.7 total 2, not 3. GetAddBulletNum returns the same value.
    /// </summary>
    public int TotalChildAbilityCount()
    {
        return this.abilityUnits.Where((a) => a.id == StringTable.ChildAbilityId()).Sum((s) => (int)s.chance);
    }
    public int GetAddBulletNum() => TotalChildAbilityCount();

    /// <summary>
    /// EnsureBlessKeys runs first so geneBlessCount exists before ApplyBlessings iterates it.
    /// </summary>
    public void RefreshBlessings()
    {
        EnsureBlessKeys();
        ApplyBlessings();
    }

    public override bool IsBuffActive(string x)
    {
        return base.IsBuffActive(x);
    }

    /// <summary>
    /// After the base removal, the scaled cooldown is checked and a message is logged if it is zero
    /// or below. Nothing else changes.
    /// </summary>
    public override void RemoveExactModifier(string x, float v, BuffSource v2, string v3 = "")
    {
        base.RemoveExactModifier(x, v, v2, v3);
        if (x == StringTable.GetString293() && ComputeScaledStat(StringTable.GetString293()) <= 0f)
        {
            Debug.Log(heroName + StringTable.CooldownDepletedMessage());
        }
    }

    public override Buff GetBuffOrNull(string v0)
    {
        return base.GetBuffOrNull(v0);
    }

    /// <summary>
    /// Fallback 0.05. ComputeScaledStat adds AbilityRatioLow to this and caps the final result at
    /// 1.
    /// </summary>
    public float DefenseRatio
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetDefenseRatio());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.DefenseRatioWarning(), this.id, level, e.Message));
                }
            }
            return 0.05f;
        }
    }

    /// <summary>
    /// Fallback 0, so without a level row only AbilityRatioHigh, scaled by modifiers, reaches the
    /// training stat.
    /// </summary>
    public float TrainingRate
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetTrainingRate());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.TrainingRateWarning(), this.id, level, e.Message));
                }
            }
            return 0f;
        }
    }

    /// <summary>
    /// A null dictionary is first rebuilt with the eight zeroed genes. Keys outside that set return
    /// 0 and are not added.
    /// </summary>
    public int GetBlessCount(string x)
    {
        if (geneBlessCount == null)
            EnsureBlessKeys();
        if (!geneBlessCount.ContainsKey(x))
            return 0;
        return geneBlessCount[x];
    }

    /// <summary>
    /// Sets up hero id x at level 1 with quality v2. Caches are cleared before any lookup, so no
    /// record from a previous id survives. Stats come from the base-level row (id plus
    /// BaseLevelKeySuffix), not from the id-level key that GetLevelRecord builds. hp starts at base
    /// hp times the quality hp multiplier. No null checks or guarded parses are used, so a missing
    /// row throws partway through, after some fields have already changed.
    /// </summary>
    public void SetupWithDefaultName(string x, bool v1 = false, string v2 = "N")
    {
        id = x;
        quality = v2;
        level = 1;
        ResetAllCaches();
        var memberData = HeroTable.Get(x);
        var key = x + StringTable.BaseLevelKeySuffix();
        var speData = StatDatabase.Get(key);
        heroName = memberData.GetName();
        custom_name = StringTable.GetString114();
        var q = CanonicalQuality(v2);
        var q_stat = QualityDatabase.Get(q);
        hp = float.Parse(speData.GetBaseHp()) * float.Parse(q_stat.GetHpMultiplier());
        stamina = float.Parse(speData.GetBaseStamina());
        patrolView = float.Parse(speData.GetPatrolView());
        portrait_img_path = memberData.GetPortraitPath();
        isWaitToRegister = v1;
        EnsureBlessKeys();
    }

    /// <summary>
    /// Adds each of the eight known genes with count 0 when absent. Existing counts are kept,
    /// including counts for genes outside this list.
    /// </summary>
    private void EnsureBlessKeys()
    {
        if (geneBlessCount == null)
            geneBlessCount = new Dictionary<string, int>();
        foreach (string gene in new string[] { StringTable.BlessGeneA(), StringTable.BlessGeneB(), StringTable.BlessGeneC(), StringTable.BlessGeneD(), StringTable.BlessGeneE(), StringTable.BlessGeneF(), StringTable.BlessGeneG(), StringTable.BlessGeneH() })
        {
            if (!geneBlessCount.ContainsKey(gene))
                geneBlessCount[gene] = 0;
        }
    }

    /// <summary>
    /// Uncached parse-or-fallback pattern; returns 100 when the row or field is unusable.
    /// </summary>
    public float GrowthRate
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetBaseGrowth());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.GrowthRateWarning(), this.id, level, e.Message));
                }
            }
            return 100f;
        }
    }

    /// <summary>
    /// Same uncached pattern as GrowthRate, with a fallback of 100.
    /// </summary>
    public float ShieldValue
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetBaseShield());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.ShieldValueWarning(), this.id, level, e.Message));
                }
            }
            return 100f;
        }
    }

    public override void ClearBuff(string x)
    {
        base.ClearBuff(x);
    }

    /// <summary>
    /// Fetches the level row again only when nothing is cached or the id-level key has changed. A
    /// missing row is stored as null, so it is looked up again on every call. Writing cachedStatKey
    /// here also updates the key that the cached float properties compare against.
    /// </summary>
    private StatRecord GetLevelRecord()
    {
        var key = id + StringTable.LevelKeySeparator() + level;
        if (cachedStatRecord == null || cachedStatKey != key)
        {
            cachedStatRecord = StatDatabase.Get(key);
            cachedStatKey = key;
        }
        return cachedStatRecord;
    }

    /// <summary>
    /// Chance values of fight abilities are summed as floats and divided by 100: chances 5 and 7.5
    /// give 0.125. ComputeScaledStat adds this to the DefenseRatio key.
    /// </summary>
    public float AbilityRatioLow()
    {
        return abilityUnits.Where((SpecialAbility b) => b.id == StringTable.FightAbilityId()).Sum((SpecialAbility a) => a.chance) / 100f;
    }

    /// <summary>
    /// Same caching and failure handling as CooldownScale, with a fallback of 1.
    /// </summary>
    public float SpiritRate
    {
        get
        {
            string key = this.id + StringTable.LevelKeySeparator() + level;
            string qualityKey = CanonicalQuality(quality);
            if (hasSpiritRate && cachedStatKey == key && cachedQualityKey == qualityKey)
                return cachedSpiritRate;
            var @char = GetLevelRecord();
            var quality_entry = GetQualityRecord();
            if (@char != null && quality_entry != null)
            {
                try
                {
                    cachedSpiritRate = float.Parse(@char.GetBaseSpirit()) * float.Parse(quality_entry.GetSpiritMultiplier());
                    cachedStatKey = key;
                    cachedQualityKey = qualityKey;
                    hasSpiritRate = true;
                    return cachedSpiritRate;
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.SpiritRateWarning(), this.id, level, e.Message));
                }
            }
            hasSpiritRate = false;
            return 1f;
        }
    }

    /// <summary>
    /// For the crystal hero while isCrystal is set, the value comes from town configuration at
    /// TownMng.Instance.HotLevel. It is the referenced formula's value when that stage has the
    /// crystal building type, and 1 otherwise; this branch is neither cached nor guarded. Every
    /// other hero gets level hp times the quality hp multiplier, cached like CooldownScale, falling
    /// back to the current hp field.
    /// </summary>
    public float CrystalBonus
    {
        get
        {
            if (id == StringTable.CrystalHeroId() && isCrystal)
            {
                if (ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetStageType() == StringTable.CrystalBuildingType())
                {
                    return float.Parse(TownFormulas.Get(ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetFormulaId()).GetValue());
                }
                return 1f;
            }
            string key = this.id + StringTable.LevelKeySeparator() + level;
            string qualityKey = CanonicalQuality(quality);
            if (hasCrystalBonus && cachedStatKey == key && cachedQualityKey == qualityKey)
                return cachedCrystalBonus;
            var @char = GetLevelRecord();
            var quality_entry = GetQualityRecord();
            try
            {
                if (@char != null && quality_entry != null)
                {
                    cachedCrystalBonus = float.Parse(@char.GetBaseHp()) * float.Parse(quality_entry.GetHpMultiplier());
                    cachedStatKey = key;
                    cachedQualityKey = qualityKey;
                    hasCrystalBonus = true;
                    return cachedCrystalBonus;
                }
            } catch (Exception e) {
                Debug.LogWarning(string.Format(StringTable.CrystalBonusWarning(), this.id, level, e.Message));
            }
            hasCrystalBonus = false;
            return hp;
        }
    }

    /// <summary>
    /// Dead heroes ignore every buff. Children ignore only the two listed buff keys and log the
    /// refusal.
    /// </summary>
    public override void SetBuff(string x, Buff v2)
    {
        if (isDead) return;
        if (isChild && (x == StringTable.GetString205() || x == StringTable.ChildBlockedBuffKey()))
        {
            Debug.Log(heroName + StringTable.ChildBuffBlockedPrefix() + x + StringTable.ChildBuffBlockedSuffix());
            return;
        }
        base.SetBuff(x, v2);
    }

    /// <summary>
    /// Same percent sum as AbilityRatioLow, but for bless abilities; ComputeScaledStat adds it to
    /// TrainingStatKey.
    /// </summary>
    public float AbilityRatioHigh()
    {
        return abilityUnits.Where((SpecialAbility b) => b.id == StringTable.BlessAbilityId()).Sum((SpecialAbility a) => a.chance) / 100f;
    }

    /// <summary>
    /// Same caching and failure handling as CooldownScale, with a fallback of 10.
    /// </summary>
    public float ComboRate
    {
        get
        {
            string key = this.id + StringTable.LevelKeySeparator() + level;
            string qualityKey = CanonicalQuality(quality);
            if (hasComboRate && cachedStatKey == key && cachedQualityKey == qualityKey)
                return cachedComboRate;
            var @char = GetLevelRecord();
            var quality_entry = GetQualityRecord();
            if (@char != null && quality_entry != null)
            {
                try
                {
                    cachedComboRate = float.Parse(@char.GetBaseCombo()) * float.Parse(quality_entry.GetComboMultiplier());
                    cachedStatKey = key;
                    cachedQualityKey = qualityKey;
                    hasComboRate = true;
                    return cachedComboRate;
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.ComboRateWarning(), this.id, level, e.Message));
                }
            }
            hasComboRate = false;
            return 10f;
        }
    }

    /// <summary>
    /// Maps the seven accepted quality strings to database codes. Anything else, null included,
    /// falls back to QualityCode1, the code the first input also gets, so an unrecognised quality
    /// reads the first quality row instead of failing.
    /// </summary>
    public string CanonicalQuality(string x)
    {
        if (x == StringTable.StringAt1019())
            return StringTable.QualityCode1();
        if (x == StringTable.QualityInput1())
            return StringTable.QualityCode2();
        if (x == StringTable.QualityInput2())
            return StringTable.QualityCode3();
        if (x == StringTable.QualityInput3())
            return StringTable.StringAt1059();
        if (x == StringTable.QualityInput4())
            return StringTable.QualityCode5();
        if (x == StringTable.QualityInput5())
            return StringTable.QualityCode6();
        if (x == StringTable.QualityInput6())
            return StringTable.QualityCode7();
        return StringTable.QualityCode1();
    }

    /// <summary>
    /// Takes the base value from GetBaseValue and adds ability sums for two keys. It then reduces
    /// the cooldown key by a town rate and multiplies by 1 plus SumModifiers when that sum is
    /// non-zero. Example for cooldown: base 50 with a town rate of 0.2 becomes 40, and a modifier
    /// sum of 0.5 makes it 60. No lower bound is applied, so a modifier sum below -1 gives a
    /// negative result.
    /// </summary>
    public override float ComputeScaledStat(string x)
    {
        var num = GetBaseValue(x);
        if (x == StringTable.TrainingStatKey())
        {
            num += AbilityRatioHigh();
        }
        if (x == StringTable.StringAt760())
        {
            num += AbilityRatioLow();
        }
        if (x == StringTable.GetString293())
        {
            num *= 1f - TownMng.Instance.GetParamRate(StringTable.SkillEffectParamKey());
        }
        var extraChance = SumModifiers(x);
        if (extraChance != 0f)
        {
            var formula = num * (1 + extraChance);
            // The DefenseRatio key is capped at 1 on both branches. Example: 0.05 defense plus 0.1
            // from fight abilities is 0.15; with a modifier sum of 10 it becomes 1.65 and is
            // capped to 1.
            if (x == StringTable.StringAt760() && formula > 1f)
            {
                formula = 1f;
            }
            return formula;
        }
        if (x == StringTable.StringAt760() && num > 1f)
        {
            num = 1f;
        }
        return num;
    }
    /// <summary>
    /// Each alias here returns the scaled value of the key passed in; GetHpMax ignores its
    /// argument.
    /// </summary>
    public float GetStat(string x) => ComputeScaledStat(x);
    public float GetAttribute(string x) => ComputeScaledStat(x);
    public float returnAttrByLevel(string x) => ComputeScaledStat(x);
    public float GetProperty(string x) => ComputeScaledStat(x);
    public float GetPropertyValue(string x) => ComputeScaledStat(x);
    public float GetAttributeValue(string x) => ComputeScaledStat(x);
    public float GetUnitValue(string x) => ComputeScaledStat(x);
    public float GetSpeedValue(string x) => ComputeScaledStat(x);
    public float GetValue(string x) => ComputeScaledStat(x);
    public float GetFinalValue(string x) => ComputeScaledStat(x);
    public float GetAttr(string x) => ComputeScaledStat(x);
    public float getLuck(string x) => ComputeScaledStat(x);
    public float GetHpMax(string unused) => ComputeScaledStat(StringTable.StringAt761());
    /// <summary>
    /// The max-hp key resolves to CrystalBonus in GetBaseValue. MaxHp is therefore level hp times
    /// the quality multiplier, scaled by modifiers, not the current hp field.
    /// </summary>
    [JsonIgnore] public float MaxHp => ComputeScaledStat(StringTable.StringAt761());
    [JsonIgnore] public float maxhp => MaxHp;
    [JsonIgnore] public float posi => MaxHp;
    [JsonIgnore] public float Attack => ComputeScaledStat(StringTable.GetString358());
    [JsonIgnore] public float power => Attack;
    public float GetAddAttack(string unused) => Attack;
    [JsonIgnore] public float attackSpeed => ComputeScaledStat(StringTable.GetString294());

    // How near a target must be for the hero's attack, heal or shield to reach it (StatDatabase "attack_range").
    [JsonIgnore] public float attackRange => float.TryParse(GetLevelRecord()?.GetAttackRange(), out float range) ? range : 30f;
    /// <summary>
    /// A missing level row makes the ?. call yield null, which TryParse rejects, so the range
    /// becomes 30. The three properties here are aliases.
    /// </summary>
    [JsonIgnore] public float AttackRange => attackRange;
    [JsonIgnore] public float healAttackDistance => attackRange;
    [JsonIgnore] public float summonRange => attackRange;

    /// <summary>
    /// Clears both records, both shared keys and all four has* flags. The cached floats keep their
    /// old numbers but cannot be returned until recomputed. ReloadLevelStats and
    /// SetupWithDefaultName call this before their lookups.
    /// </summary>
    public void ResetAllCaches()
    {
        this.cachedStatRecord = null;
        this.cachedQualityRecord = null;
        this.cachedStatKey = null;
        this.cachedQualityKey = null;
        this.hasCrystalBonus = false;
        this.hasComboRate = false;
        this.hasCooldownScale = false;
        this.hasSpiritRate = false;
    }

    /// <summary>
    /// Sets level to y and reloads from the row keyed by x and y. x is used only for this key and
    /// id is not changed, so later property reads use id with the new level. hp and stamina are
    /// overwritten with the row's full values. Nothing is guarded, so a bad row throws after level
    /// and caches have already changed. The three methods below are aliases.
    /// </summary>
    public void ReloadLevelStats(int x, int y)
    {
        level = y;
        ResetAllCaches();
        var key = x + StringTable.LevelKeySeparator() + y;
        var memberData = StatDatabase.Get(key);
        var q = CanonicalQuality(quality);
        var q_stat = QualityDatabase.Get(q);
        hp = float.Parse(memberData.GetBaseHp()) * float.Parse(q_stat.GetHpMultiplier());
        stamina = float.Parse(memberData.GetBaseStamina());
        patrolView = float.Parse(memberData.GetPatrolView());
    }
    public void SetupLevel(int x, int y) => ReloadLevelStats(x, y);
    public void SetRarityData(int x, int y) => ReloadLevelStats(x, y);
    public void InitHero(int x, int y) => ReloadLevelStats(x, y);

    /// <summary>
    /// Truncates each chance the same way as TotalChildAbilityCount; the two aliases below return
    /// this value.
    /// </summary>
    public int TotalHouseAbilityPower()
    {
        return this.abilityUnits.Where((a) => a.id == StringTable.HouseAbilityId()).Sum((s) => (int)s.chance);
    }
    public int GetSummonLevelValue() => TotalHouseAbilityPower();
    public int GetAddMinionSummonLimit() => TotalHouseAbilityPower();

    /// <summary>
    /// Caches the same way as GetLevelRecord, keyed by the canonical quality code.
    /// </summary>
    private QualityRecord GetQualityRecord()
    {
        string n = CanonicalQuality(quality);
        if (cachedQualityRecord == null || cachedQualityKey != n)
        {
            cachedQualityRecord = QualityDatabase.Get(n);
            cachedQualityKey = n;
        }
        return cachedQualityRecord;
    }

    /// <summary>
    /// Base stamina from the level row, returned by GetBaseValue for ReachStatKey. The stamina
    /// field holds the current amount. Fallback 100.
    /// </summary>
    public float MaxStamina
    {
        get
        {
            var @char = GetLevelRecord();
            if (@char != null)
            {
                try
                {
                    return float.Parse(@char.GetBaseStamina());
                } catch (Exception e) {
                    Debug.LogWarning(string.Format(StringTable.ReachRangeWarning(), this.id, level, e.Message));
                }
            }
            return 100f;
        }
    }

    /// <summary>
    /// Compares the category in the hero's HeroTable row on every access, with no null check on the
    /// row.
    /// </summary>
    public bool IsCivilian
    {
        get
        {
            return HeroTable.Get(id).GetCategory() == StringTable.CivilianCategory();
        }
    }

    public override IEnumerable<Buff> GetBuffs()
    {
        return base.GetBuffs();
    }
}
