/*
 * Keeps running tallies for a town session as public serializable fields: resources gained, kills,
 * hero events, rites, and per-id counts in string-keyed dictionaries. It also holds the check that
 * can drop a goblin egg. Game code calls the small increment and add methods, and many of them are
 * interchangeable names for the same counter. ResetAccumulatedStats zeroes most counters and
 * reseeds the monster dictionaries with one zero entry per record from MonsterDataLookup. The
 * quality refresh and the goblin check read the hero and egg lists on TownMng.Instance, so that
 * singleton must exist before they run.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class TownData
{
    public int AccumulatedHonorGet;

    public int AccumulatedCoinGet;

    public int AccumulatedGemGet;

    public int AccumulatedRecruitHeroCount;

    public int AccumulatedMonsterKilled;

    /// <summary>
    /// Per-monster-id totals. Reset seeds every known id with 0, but no method in this class writes
    /// to it.
    /// </summary>
    public SerializableDictionary<string, int> AccumulatedMonsterIdPurchaseCost;

    /// <summary>
    /// Per-monster-id kill counts. Reset seeds every known id with 0; an id not seeded there is
    /// added with a count of 1 on its first kill.
    /// </summary>
    public SerializableDictionary<string, int> AccumulatedMonsterIdKilled;

    public int AccumulatedBossKilled;

    public int AccumulatedBossSummoned;

    public int AccumulatedRiteCount;

    /// <summary>
    /// Only reset here; nothing in this class sets it to any other value.
    /// </summary>
    public int coin_per_min;

    public int hero_gain_count;

    public int gold_hero_gain_count;

    public int ur_hero_gain_count;

    public int lr_hero_gain_count;

    public int sacrifice_hero_count;

    public int bury_hero_count;

    public int hero_dead_count;

    public int egg_hatch_count;

    public int AccumulatedDefenseEggCount;

    public int AccumulatedMagicUse;

    public SerializableDictionary<string, int> AccumulatedItemId;

    public SerializableDictionary<string, int> AccumulatedHeroIdSacrifice;

    public int AccumulatedEvent;

    public int CatchGoblin;

    public int GoblinKilled;

    /// <summary>
    /// Neither reset nor written by any method in this class.
    /// </summary>
    public bool hasGoblinEggDropped;

    public int BlessedHeroCount;

    public int BlessRiteCount;

    public int RedQualityCount;

    public int OrangeQualityCount;

    public int AccumulatedSummonHeroCount;

    /// <summary>
    /// Starts false and goes back to false on reset; nothing in this class sets it to true.
    /// </summary>
    public bool isSSRGuaranteeUsed = false;

    public bool isSSSRGuaranteeUsed = false;

    /// <summary>
    /// Unlike the other dictionaries, reset keeps this one's contents and only creates it when it
    /// is null.
    /// </summary>
    public SerializableDictionary<string, int> RareHeroGuaranteeCount;

    /// <summary>
    /// Replaces the four dictionaries with new, empty instances, so any reference held elsewhere
    /// keeps the old data. AccumulatedGemGet, AccumulatedBossSummoned, AccumulatedMagicUse,
    /// bury_hero_count and hasGoblinEggDropped keep their values through this reset.
    /// </summary>
    public void ResetAccumulatedStats()
    {
        AccumulatedHonorGet = 0;
        AccumulatedCoinGet = 0;
        AccumulatedRecruitHeroCount = 0;
        AccumulatedMonsterKilled = 0;

        AccumulatedMonsterIdPurchaseCost = new SerializableDictionary<string, int>();
        AccumulatedMonsterIdKilled = new SerializableDictionary<string, int>();
        AccumulatedBossKilled = 0;
        AccumulatedRiteCount = 0;
        AccumulatedItemId = new SerializableDictionary<string, int>();
        AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        // Seeds both monster dictionaries with a 0 entry per known record, so readers can index by
        // any known id without a key check. Two records with the same id simply write the same key
        // twice.
        foreach (MonsterRecord record in MonsterDataLookup.GetAll())
        {
            AccumulatedMonsterIdPurchaseCost[record.GetId()] = 0;
            AccumulatedMonsterIdKilled[record.GetId()] = 0;
        }

        coin_per_min = 0;
        hero_gain_count = 0;
        gold_hero_gain_count = 0;
        ur_hero_gain_count = 0;
        lr_hero_gain_count = 0;
        sacrifice_hero_count = 0;
        hero_dead_count = 0;
        egg_hatch_count = 0;
        AccumulatedDefenseEggCount = 0;
        AccumulatedEvent = 0;
        CatchGoblin = 0;
        GoblinKilled = 0;
        BlessedHeroCount = 0;
        BlessRiteCount = 0;
        RedQualityCount = 0;
        OrangeQualityCount = 0;
        AccumulatedSummonHeroCount = 0;
        isSSRGuaranteeUsed = false;
        isSSSRGuaranteeUsed = false;

        if (RareHeroGuaranteeCount == null)
        {
            RareHeroGuaranteeCount = new SerializableDictionary<string, int>();
        }
    }

    /// <summary>
    /// Same as ResetAccumulatedStats; the next method is as well.
    /// </summary>
    public void ResetAccumulatedTallies()
    {
        ResetAccumulatedStats();
    }

    public void ResetStatsSnapshot()
    {
        ResetAccumulatedStats();
    }

    public void IncrementUrHeroCount()
    {
        ur_hero_gain_count++;
    }

    public void IncrementUrHeroGain()
    {
        ur_hero_gain_count++;
    }

    public void IncrementUrHeroTally()
    {
        ur_hero_gain_count++;
    }

    public void IncrementUrHeroGainTally()
    {
        ur_hero_gain_count++;
    }

    public void IncrementGoldHeroGain()
    {
        gold_hero_gain_count++;
    }

    public void IncrementGoldHeroTally()
    {
        gold_hero_gain_count++;
    }

    public void IncrementGoldHeroCount()
    {
        gold_hero_gain_count++;
    }

    public void IncrementGoldHeroTotal()
    {
        gold_hero_gain_count++;
    }

    public void IncrementGoldHeroGainTally()
    {
        gold_hero_gain_count++;
    }

    public void IncrementLrHeroGain()
    {
        lr_hero_gain_count++;
    }

    public void IncrementLrHeroTally()
    {
        lr_hero_gain_count++;
    }

    public void IncrementLrHeroGainTotal()
    {
        lr_hero_gain_count++;
    }

    public void IncrementLrHeroCountAlt()
    {
        lr_hero_gain_count++;
    }

    /// <summary>
    /// Recounts qualities after each gain using the "1"/"2" comparison of
    /// RefreshHeroQualityCountsB, not the "R"/"SR" one.
    /// </summary>
    public void IncrementHeroGainAndRefresh()
    {
        hero_gain_count++;
        RefreshHeroQualityCountsB();
    }

    public void IncrementRecruitHeroCount()
    {
        AccumulatedRecruitHeroCount++;
    }

    public void IncrementSummonHeroCount()
    {
        AccumulatedSummonHeroCount++;
    }

    /// <summary>
    /// Has no positive-count guard, so a negative count lowers the total. Sums wrap silently on int
    /// overflow, because C# arithmetic is unchecked by default.
    /// </summary>
    public void AddSacrificeHeroCount(int count)
    {
        sacrifice_hero_count += count;
    }

    /// <summary>
    /// Adds to sacrifice_hero_count instead of replacing it. Two calls with 3 leave 6 more than
    /// before.
    /// </summary>
    public void SetHeroNum(int count) => AddSacrificeHeroCount(count);

    public void IncrementHeroDeadCount()
    {
        hero_dead_count++;
    }

    public void IncrementHeroDeadTally()
    {
        hero_dead_count++;
    }

    public void IncrementHeroDeathCount()
    {
        hero_dead_count++;
    }

    public void IncrementEggHatchCount()
    {
        egg_hatch_count++;
    }

    public void IncrementEggHatchTally()
    {
        egg_hatch_count++;
    }

    public void IncrementEggHatchTotal()
    {
        egg_hatch_count++;
    }

    public void IncrementDefenseEggCount()
    {
        AccumulatedDefenseEggCount++;
    }

    public void IncrementDefenseEggTally()
    {
        AccumulatedDefenseEggCount++;
    }

    public void RecordMagicUse()
    {
        AccumulatedMagicUse++;
    }

    public void IncrementMagicUseTally()
    {
        AccumulatedMagicUse++;
    }

    public void IncrementMagicUseTotal()
    {
        AccumulatedMagicUse++;
    }

    public void IncrementEventCount()
    {
        AccumulatedEvent++;
    }

    public void IncrementEventTally()
    {
        AccumulatedEvent++;
    }

    public void IncrementBossKilled()
    {
        AccumulatedBossKilled++;
    }

    public void IncrementBossKillTally()
    {
        AccumulatedBossKilled++;
    }

    public void IncrementBossSummoned()
    {
        AccumulatedBossSummoned++;
    }

    public void IncrementGoblinKilled()
    {
        GoblinKilled++;
    }

    public void IncrementBlessedHeroCounter()
    {
        BlessedHeroCount++;
    }

    public void IncrementBlessedHeroCount()
    {
        BlessedHeroCount++;
    }

    /// <summary>
    /// Ignores zero and negative amounts, so honor only grows. AddHonorGet, AddHonorGain,
    /// AddHonorPoints and AddHonorTotal do the same.
    /// </summary>
    public void AddHonorAmount(int count)
    {
        if (count > 0)
        {
            AccumulatedHonorGet += count;
        }
    }

    public void IncrementBlessedHeroTally()
    {
        BlessedHeroCount++;
    }

    public void AddHonorGet(int count)
    {
        if (count > 0)
        {
            AccumulatedHonorGet += count;
        }
    }

    public void AddHonorGain(int count)
    {
        if (count > 0)
        {
            AccumulatedHonorGet += count;
        }
    }

    public void AddHonorPoints(int count)
    {
        if (count > 0)
        {
            AccumulatedHonorGet += count;
        }
    }

    /// <summary>
    /// Same positive-only rule as the honor adders: AddCoinGet(-5) leaves the total unchanged.
    /// </summary>
    public void AddCoinGet(int count)
    {
        if (count > 0)
        {
            AccumulatedCoinGet += count;
        }
    }

    public void AddGemGet(int count)
    {
        if (count > 0)
        {
            AccumulatedGemGet += count;
        }
    }

    #region IdKilled

    /// <summary>
    /// Each of the five RecordMonsterKill variants raises the overall kill count and the per-id
    /// count together, so the total equals the sum of all per-id entries added since reset.
    /// </summary>
    public void RecordMonsterKillEntry(string monsterId)
    {
        AccumulatedMonsterKilled++;
        IncrementMonsterIdKilled(monsterId);
    }

    public void RecordMonsterKill(string monsterId)
    {
        AccumulatedMonsterKilled++;
        IncrementMonsterIdKilled(monsterId);
    }
    
    public void RecordMonsterKillById(string monsterId)
    {
        AccumulatedMonsterKilled++;
        IncrementMonsterIdKilled(monsterId);
    }

    public void RecordMonsterKillEntryAlt(string monsterId)
    {
        AccumulatedMonsterKilled++;
        IncrementMonsterIdKilled(monsterId);
    }

    public void RecordMonsterKillTotal(string monsterId)
    {
        AccumulatedMonsterKilled++;
        IncrementMonsterIdKilled(monsterId);
    }


    /// <summary>
    /// Creates the dictionary if it is null. Then an unseen id starts at 1 and a known id goes up
    /// by 1. After reset seeds "m1" with 0, two kills give 2.
    /// </summary>
    private void IncrementMonsterIdKilled(string monsterId)
    {
        if (AccumulatedMonsterIdKilled == null)
        {
            AccumulatedMonsterIdKilled = new SerializableDictionary<string, int>();
        }

        if (AccumulatedMonsterIdKilled.ContainsKey(monsterId))
        {
            AccumulatedMonsterIdKilled[monsterId]++;
        }
        else
        {
            AccumulatedMonsterIdKilled[monsterId] = 1;
        }
    }

    #endregion

    public void IncrementGoblinCatch()
    {
        CatchGoblin++;
    }

    public void CountGoblinCatch()
    {
        CatchGoblin++;
    }

    public void IncrementCatchGoblin()
    {
        CatchGoblin++;
    }

    public void TallyGoblinCatch()
    {
        CatchGoblin++;
    }

    public void IncrementBlessRiteCounter()
    {
        BlessRiteCount++;
    }

    public void IncrementBlessRiteHits()
    {
        BlessRiteCount++;
    }

    public void IncrementBlessRiteTally()
    {
        BlessRiteCount++;
    }

    public void IncrementBlessRiteTotal()
    {
        BlessRiteCount++;
    }

    public void IncrementBlessRiteCount()
    {
        BlessRiteCount++;
    }

    /// <summary>
    /// Clears both quality counts and recounts them from every hero in TownMng.Instance.heros. Here
    /// quality "1" counts as red and "2" as orange. Each hero object must carry a HeroManager.
    /// </summary>
    public void RefreshHeroQualityCountsB()
    {
        RedQualityCount = 0;
        OrangeQualityCount = 0;
        foreach (GameObject heroGo in TownMng.Instance.heros)
        {
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "1")
            {
                RedQualityCount++;
            }

            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "2")
            {
                OrangeQualityCount++;
            }
        }
    }

    /// <summary>
    /// Same recount, but it compares the quality against "R" for red and "SR" for orange. D below
    /// uses this rule as well, while C uses "1"/"2".
    /// </summary>
    public void RefreshHeroQualityCounts()
    {
        RedQualityCount = 0;
        OrangeQualityCount = 0;
        foreach (GameObject heroGo in TownMng.Instance.heros)
        {
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "R")
            {
                RedQualityCount++;
            }

            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "SR")
            {
                OrangeQualityCount++;
            }
        }
    }

    public void RefreshHeroQualityCountsC()
    {
        RedQualityCount = 0;
        OrangeQualityCount = 0;
        foreach (GameObject heroGo in TownMng.Instance.heros)
        {
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "1")
            {
                RedQualityCount++;
            }
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "2")
            {
                OrangeQualityCount++;
            }
        }
    }

    public void RefreshHeroQualityCountsD()
    {
        RedQualityCount = 0;
        OrangeQualityCount = 0;
        foreach (GameObject heroGo in TownMng.Instance.heros)
        {
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "R")
            {
                RedQualityCount++;
            }
            if (heroGo.GetComponent<HeroManager>().heroUnit.quality == "SR")
            {
                OrangeQualityCount++;
            }
        }
    }

    public void IncrementBlessedHeroGain()
    {
        BlessedHeroCount++;
    }

    public void IncrementBlessedHeroTotal()
    {
        BlessedHeroCount++;
    }

    public void AddHonorTotal(int count)
    {
        if (count > 0)
        {
            AccumulatedHonorGet += count;
        }
    }

    /// <summary>
    /// Adds 1 to the count for this hero id, creating the dictionary if it is null. The Tally,
    /// Count, Add and Increment variants below behave the same way.
    /// </summary>
    public void RecordHeroSacrificeById(string heroId)
    {
        if (AccumulatedHeroIdSacrifice == null)
        {
            AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        }

        if (AccumulatedHeroIdSacrifice.ContainsKey(heroId))
        {
            AccumulatedHeroIdSacrifice[heroId]++;
        }
        else
        {
            AccumulatedHeroIdSacrifice[heroId] = 1;
        }
    }

    /// <summary>
    /// Despite its name, this removes nothing. It adds one sacrifice for the given id.
    /// </summary>
    public void RemoveHeroGuid(string heroId) => RecordHeroSacrificeById(heroId);

    public void TallyHeroSacrificeById(string heroId)
    {
        if (AccumulatedHeroIdSacrifice == null)
        {
            AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        }

        if (AccumulatedHeroIdSacrifice.ContainsKey(heroId))
        {
            AccumulatedHeroIdSacrifice[heroId]++;
        }
        else
        {
            AccumulatedHeroIdSacrifice[heroId] = 1;
        }
    }

    public void CountHeroSacrificeById(string heroId)
    {
        if (AccumulatedHeroIdSacrifice == null)
        {
            AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        }

        if (AccumulatedHeroIdSacrifice.ContainsKey(heroId))
        {
            AccumulatedHeroIdSacrifice[heroId]++;
        }
        else
        {
            AccumulatedHeroIdSacrifice[heroId] = 1;
        }
    }

    public void AddHeroSacrificeCount(string heroId)
    {
        if (AccumulatedHeroIdSacrifice == null)
        {
            AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        }

        if (AccumulatedHeroIdSacrifice.ContainsKey(heroId))
        {
            AccumulatedHeroIdSacrifice[heroId]++;
        }
        else
        {
            AccumulatedHeroIdSacrifice[heroId] = 1;
        }
    }

    public void IncrementHeroSacrificeById(string heroId)
    {
        if (AccumulatedHeroIdSacrifice == null)
        {
            AccumulatedHeroIdSacrifice = new SerializableDictionary<string, int>();
        }

        if (AccumulatedHeroIdSacrifice.ContainsKey(heroId))
        {
            AccumulatedHeroIdSacrifice[heroId]++;
        }
        else
        {
            AccumulatedHeroIdSacrifice[heroId] = 1;
        }
    }

    public void IncrementRiteCount()
    {
        AccumulatedRiteCount++;
    }

    public void IncrementRiteTally()
    {
        AccumulatedRiteCount++;
    }

    public void IncrementRiteCountAlt()
    {
        AccumulatedRiteCount++;
    }

    /// <summary>
    /// The count check comes before the null check, so a zero or negative count leaves a null
    /// dictionary null. Amounts add up per id: ("x",3) then ("x",2) gives 5. AddItemAmount,
    /// AddItemStock and AddItemQuantity are the same.
    /// </summary>
    public void AddItemGain(string itemId, int count)
    {
        if (count > 0)
        {
            if (AccumulatedItemId == null)
            {
                AccumulatedItemId = new SerializableDictionary<string, int>();
            }

            if (AccumulatedItemId.ContainsKey(itemId))
            {
                AccumulatedItemId[itemId] += count;
            }
            else
            {
                AccumulatedItemId[itemId] = count;
            }
        }
    }

    public void AddItemAmount(string itemId, int count)
    {
        if (count > 0)
        {
            if (AccumulatedItemId == null)
            {
                AccumulatedItemId = new SerializableDictionary<string, int>();
            }

            if (AccumulatedItemId.ContainsKey(itemId))
            {
                AccumulatedItemId[itemId] += count;
            }
            else
            {
                AccumulatedItemId[itemId] = count;
            }
        }
    }

    public void AddItemStock(string itemId, int count)
    {
        if (count > 0)
        {
            if (AccumulatedItemId == null)
            {
                AccumulatedItemId = new SerializableDictionary<string, int>();
            }

            if (AccumulatedItemId.ContainsKey(itemId))
            {
                AccumulatedItemId[itemId] += count;
            }
            else
            {
                AccumulatedItemId[itemId] = count;
            }
        }
    }

    public void AddItemQuantity(string itemId, int count)
    {
        if (count > 0)
        {
            if (AccumulatedItemId == null)
            {
                AccumulatedItemId = new SerializableDictionary<string, int>();
            }

            if (AccumulatedItemId.ContainsKey(itemId))
            {
                AccumulatedItemId[itemId] += count;
            }
            else
            {
                AccumulatedItemId[itemId] = count;
            }
        }
    }

    #region AddEgg

    /// <summary>
    /// Returns true only when it spawns a goblin egg. It returns false if a goblin egg is already
    /// in the egg list, if the goblin hero is in the hero list, or if HotLevel is below 120.
    /// </summary>
    public bool TrySpawnGoblin(Vector3 position, float dropRate)
    {
        foreach (var item in TownMng.Instance.eggs)
        {
            // Finds any egg already spawned by SpawnGoblinEgg, which adds its egg to this list.
            // This keeps two goblin eggs from existing at once while the first one stays listed.
            if (item != null && item.GetComponent<EggManager>() != null && item.GetComponent<EggManager>().eggUnit.id == "I-Egg-G")
            {
                return false;
            }
        }
        foreach (var item in TownMng.Instance.heros)
        {
            if (item != null && item.GetComponent<HeroManager>() != null && item.GetComponent<HeroManager>().heroUnit.id == "I-D-Hero-G")
            {
                return false;
            }
        }
        if (TownMng.Instance.HotLevel < 120)
        {
            return false;
        }
        // The roll is only allowed after 100 goblin kills or 10 catches. Either one is enough: 100
        // kills with 0 catches qualifies.
        if (GoblinKilled >= 100 || CatchGoblin >= 10)
        {
            // Random.value lies between 0 and 1, so a dropRate of 0 or less never spawns. With
            // dropRate 0.05, a roll of 0.03 spawns and 0.07 does not.
            float random = UnityEngine.Random.value;
            if (random < dropRate)
            {
                Debug.Log(string.Format("GoblinKilled: {0}, goblinEggDropRate: {1}", GoblinKilled, random));
                SpawnGoblinEgg(position);
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Loads the egg prefab through the path from PrefabCatalog, instantiates it and sets its id.
    /// It parents the egg under EggContainer in the game scene and places it 20 units above the
    /// given position. It then adds the egg to the town's list, registers it and plays the monster
    /// birth effect at depth 15 on it.
    /// </summary>
    private void SpawnGoblinEgg(Vector3 position)
    {
        string eggId = "I-Egg-G";
        GameObject eggGo = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(eggId).GetPath()));
        eggGo.GetComponent<EggManager>().SetEgg(eggId);
        eggGo.transform.SetParent(MainController.Instance.GameScene.transform.Find("EggContainer"));
        eggGo.transform.position = position + new Vector3(0, 20, 0);
        // This list entry is what the duplicate check in TrySpawnGoblin looks for on later calls.
        TownMng.Instance.eggs.Add(eggGo);

        TownMng.Instance.RegisterObject(eggGo);

        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, eggGo.transform, 15);
        Debug.Log("GOBLIN+S+DROP:” J+G+S+10+Egg.fx.see");
    }

    #endregion
}
