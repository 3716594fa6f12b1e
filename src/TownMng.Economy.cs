/*
 * Holds the town's economy and registry helpers. These cover currency counters with change events,
 * and table-driven cost and capacity lookups keyed by hero count and HotLevel. Rewards and
 * spending are dispatched on a CurrencyTable resource type, and heroes, buildings and monsters are
 * kept in lists with guid-keyed dictionaries. Spawning and adding methods append to the heros,
 * buildings and monsters lists and register objects through RegisterObject. Spending checks the
 * balance and then deducts by calling AddCoin, AddHonor, AddGem or AddReward with a negative
 * amount. StartBossMode3 enters boss mode and sets the timer that the per-frame update counts
 * down.
 */
using System.Collections.Generic;
using System.Linq;
using Strings;
using TMPro;
using UnityEngine;

public partial class TownMng : MonoBehaviour
{
    /// <summary>
    /// Only forwards add and remove to monsterUnlockChangedHandlers; the event is never raised
    /// here.
    /// </summary>
    public event System.Action OnMonsterCanBeUnlockChanged
    {
        add
        {
            monsterUnlockChangedHandlers += value;
        }
        remove
        {
            monsterUnlockChangedHandlers -= value;
        }
    }

    /// <summary>
    /// Picks a recruit cost from DataRecordTable, starting at the row keyed by the current hero
    /// count. With 15 or more heroes and HotLevel at least 130, that row's value is used. With
    /// fewer heroes and HotLevel at least 130, the fixed row "130" is used if present. Otherwise
    /// the threshold test below decides.
    /// </summary>
    public int GetRecruitCost()
    {
        int keyInt = Instance.heros.Count;
        int helpNum = Instance.HotLevel;
        int examKey = keyInt;
        var exam = DataRecordTable.Get(examKey.ToString());

        // A missing row for the hero count gives a cost of 0 and an error log instead of an
        // exception.
        if (exam == null)
        {
            Debug.LogError(string.Format(
            "Failed to find options level data for city level: {0}", examKey));
            return 0;

        }


        if (keyInt >= 15 && helpNum >= 130)
        {
            return int.Parse(exam.GetValue());
        }
        else if (keyInt < 15 && helpNum >= 130)
        {
            var valueData = DataRecordTable.Get("130");
            if (valueData != null)
            {
                return int.Parse(valueData.GetValue());
            }
        }

        // Thresholds and values go through int.Parse, so non-numeric table data throws
        // FormatException.
        int max = int.Parse(exam.GetThreshold());
        if (helpNum < max)
        {
            return int.Parse(exam.GetValue());
        }
        else
        {
            // The hero-count row already failed the threshold test, so the first pass only moves
            // on and the result always comes from a row at or above the hero count. Example: 3
            // heroes, HotLevel 40, thresholds 30, 35, 50 for rows 3, 4, 5. Row 5's 50 is the first
            // above 40, so row 4's value is returned.
            for (int i = keyInt; i < 1000; i++)
            {
                var levelData = DataRecordTable.Get(i.ToString());
                // Running past the last row returns the value of the last existing row.
                if (levelData == null)
                {
                    var levelData_pre = DataRecordTable.Get((i - 1).ToString());
                    if (levelData_pre == null)
                    {
                        break;
                    }
                    Debug.Log(string.Format("Found city level {0}, using data for level {1}: ", i, (i - 1)) + levelData_pre.GetValue());
                    return int.Parse(levelData_pre.GetValue());
                }

                int levelMax = int.Parse(levelData.GetThreshold());
                if (helpNum < levelMax)
                {
                    var levelData_pre = DataRecordTable.Get((i - 1).ToString());
                    if (levelData_pre == null)
                    {
                        break;
                    }
                    Debug.Log(string.Format("Found city level data for {0}: ", (i - 1)) + levelData_pre.GetValue());
                    return int.Parse(levelData_pre.GetValue());
                }
            }
        }

        // Reached when the scan gets to 1000 without a match; falls back to the hero-count row.
        Debug.Log("No matching city level data found, using default level: " + exam.GetValue());
        return int.Parse(exam.GetValue());

    }
    /// <summary>
    /// Spawns a hero at the "Arch" anchor and a building at the child of "Heros" whose index is the
    /// building count taken before this spawn. For example, 2 buildings means child 2, so that
    /// child must exist. The hero becomes a resident, moves to the building's x, and the building's
    /// final position is stored in build_pos.
    /// </summary>
    public void PlaceBuildingAndHero(string heroId, string buildingId, string heroQuality)
    {
        GameObject hero = SpawnHero(heroId, MainController.Instance.GameScene.transform.Find("Arch").position, heroQuality, false, false);

        PnHeroManager.Instance.RefreshHeroList();
        GameObject building = SpawnBuilding(buildingId, MainController.Instance.GameScene.transform.Find("Heros").GetChild(CountBuildings()).position, true);
        AssignResidentChecked(hero, building);
        hero.transform.position = new Vector3(building.transform.position.x, hero.transform.position.y, hero.transform.position.z);
        building.transform.parent = MainController.Instance.GameScene.transform.Find("Heros");
        building.GetComponent<BuildingController>().buildingUnit.build_pos = building.transform.position;
    }


    /// <summary>
    /// Dispatches on the item's resource type: 2001 coin, 2002 honor, 2003 gem, 2004 inventory
    /// item. Any other type grants nothing. pos is passed through to the add method, and the
    /// CurrencyTable lookup result is used without a null check.
    /// </summary>
    public void GrantRewardWithObject(string itemId, int value, GameObject pos)
    {
        var dropListID = CurrencyTable.Get(itemId);

        switch (dropListID.GetResType())
        {
            case "2001":
                AddCoin(value, pos);
                break;
            case "2002":
                AddHonor(value, pos);
                break;
            case "2003":
                AddGem(value, pos);
                break;
            case "2004":
                AddInventoryItem2(itemId, value, pos);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same dispatch as GrantRewardWithObject without a source object; inventory items get null for
    /// it.
    /// </summary>
    public void GrantReward(string itemId, int value)
    {
        var dropListID = CurrencyTable.Get(itemId);

        switch (dropListID.GetResType())
        {
            case "2001":
                AddCoin(value);
                break;
            case "2002":
                AddHonor(value);
                break;
            case "2003":
                AddGem(value);
                break;
            case "2004":
                AddInventoryItem2(itemId, value, null);
                break;
            default:
                break;
        }
    }

    public int GetTier()
    {
        return gemCount;
    }

    /// <summary>
    /// Clearing the flag lets UpdateTownState start the defense generator coroutine again on its
    /// next pass while still in Defense mode.
    /// </summary>
    public void StopDefenseAutoGenerate()
    {
        isDefenseAutoGenerate = false;
        StopCoroutine(defenseCoroutine);
    }

    /// <summary>
    /// Walks backwards so RemoveAt never shifts an unvisited entry. Purchased monsters stay even if
    /// they are bosses. Each removed boss gets collisions excluded for layers 0, 4 and 6, is marked
    /// dead, plays its hp_0 tween and is unregistered. The final RemoveAll drops null entries.
    /// </summary>
    public void RemoveBossMonsters()
    {
        for (int i = monsters.Count - 1; i >= 0; i--)
        {
            if (monsters[i] == null)
                continue;
            if (monsters[i].GetComponent<MonsterManager>().isPurchase == true)
                continue;
            if (monsters[i].GetComponent<MonsterManager>().monsterUnit.isBoss == true)
            {
                monsters[i].GetComponent<CapsuleCollider>().excludeLayers = 1 << 6 | 1 << 4 | 1;
                monsters[i].GetComponent<MonsterManager>().monsterUnit.isDead = true;
                TweenHelper.RewindAndPlayTween(monsters[i].transform.Find("hp").gameObject, "hp_0");
                UnregisterUnit2(monsters[i]);
                monsters.RemoveAt(i);
            }
        }
        monsters.RemoveAll(item => item == null);
    }
    /// <summary>
    /// Picks a quality by weight from ProbabilityTable rows whose group equals the recruit group of
    /// the altar's current level.
    /// </summary>
    private string RollWeightedEntry()
    {
        var level = AltarLevelTable.GetConfig(Instance.altar.GetComponent<AltarController>().altarUnit.level.ToString());
        string type = level.GetRecruitGroup();
        Debug.Log("Boss pool for level " + type);

        Dictionary<string, int> dayPeakMonsters = new Dictionary<string, int>();

        //遍历boss池并添加过滤出的boss到字典
        foreach (var dayPeakMonster in ProbabilityTable.GetAll())
        {
            if (dayPeakMonster.GetGroup() == type)
            {
                // Rows sharing a quality overwrite one another, so only the last one's weight
                // counts.
                dayPeakMonsters[dayPeakMonster.GetQuality()] = int.Parse(dayPeakMonster.GetWeight());
            }
        }

        // No rows, or a total weight of zero or less, falls back to RollFallbackQuality.
        if (dayPeakMonsters.Count == 0 || dayPeakMonsters.Values.Sum() <= 0)
        {
            Debug.LogWarning("Not found boss pool, return random pool!");
            return RollFallbackQuality();
        }
        //生成随机数，判断结果落在哪一段区间
        int randomValue = UnityEngine.Random.Range(0, dayPeakMonsters.Values.Sum());
        int cumulativeWeight = 0; // 用于逐步累加概率区间

        //逐步展开
        foreach (var dayPeakMonster in dayPeakMonsters)
        {
            // 使用 int.TryParse 防止数据格式问题并捕获错误
            if (int.TryParse(dayPeakMonster.Value.ToString(), out int probability))
            {
                cumulativeWeight += probability; //逐步累加概率区间，一旦随机数落在某个区间就返回

                if (randomValue < cumulativeWeight)
                {
                    Debug.Log(string.Format("Boss pool ID:{0}; cumulativeWeight:{1}; dayPeakMonsters:{2}; randomValue:{3}", dayPeakMonster.Key, cumulativeWeight, dayPeakMonsters.Values.Sum(), randomValue));
                    return dayPeakMonster.Key;
                }
            }
        }

        // Reached only if no running total exceeds the roll, which requires negative weights; the
        // last key is then returned.
        if (dayPeakMonsters.Count > 0)
        {
            Debug.LogError("Random selection failed, returning last probability item!");
            return dayPeakMonsters.Keys.Last(); 
        }

        // 如果字典为空（虽然之前已经加了保护，但仍然留个保底机制）
        return RollFallbackQuality();
    }

    /// <summary>
    /// Null or empty guid returns null without a lookup; unknown guids also return null.
    /// </summary>
    public EggManager FindEgg2(string guid)
    {
        if (string.IsNullOrEmpty(guid))
        {
            return null;
        }

        EggManager eggManager;
        if (eggsByGuid.TryGetValue(guid, out eggManager))
        {
            return eggManager;
        }
        return null;
    }
    /// <summary>
    /// Destroyed GameObjects compare equal to null in Unity, so pruning first makes the count cover
    /// only live buildings.
    /// </summary>
    public int CountBuildings2()
    {
        buildings.RemoveAll(item => item == null);
        return buildings.Count;
    }

    /// <summary>
    /// Registers the object under the first component with a non-empty guid, checked in the order
    /// hero, egg, building, monster, decorate. It goes into that component's dictionary and into
    /// cachedObjectsByKey. A repeated guid replaces the earlier entry, and an object matching none
    /// of these is ignored.
    /// </summary>
    public void RegisterObject2(GameObject go)
    {
        if (go == null)
            return;

        HeroManager hero = go.GetComponent<HeroManager>();
        if (hero != null && !string.IsNullOrEmpty(hero.guid))
        {
            heroesByGuid[hero.guid] = hero;
            cachedObjectsByKey[hero.guid] = go;
            return;
        }

        EggManager egg = go.GetComponent<EggManager>();
        if (egg != null && !string.IsNullOrEmpty(egg.guid))
        {
            eggsByGuid[egg.guid] = egg;
            cachedObjectsByKey[egg.guid] = go;
            return;
        }

        BuildingController building = go.GetComponent<BuildingController>();
        if (building != null && !string.IsNullOrEmpty(building.buildingUnit.guid))
        {
            buildingsByGuid[building.buildingUnit.guid] = building;
            cachedObjectsByKey[building.buildingUnit.guid] = go;
            return;
        }

        MonsterManager monster = go.GetComponent<MonsterManager>();
        if (monster != null && !string.IsNullOrEmpty(monster.monsterUnit.guid))
        {
            monstersByGuid[monster.monsterUnit.guid] = monster;
            cachedObjectsByKey[monster.monsterUnit.guid] = go;
            return;
        }

        DecorateController decorate = go.GetComponent<DecorateController>();
        if (decorate != null && !string.IsNullOrEmpty(decorate.data.guid))
        {
            decoratesByKey[decorate.data.guid] = decorate;
            cachedObjectsByKey[decorate.data.guid] = go;
            return;
        }


    }

    /// <summary>
    /// Returns true as soon as any hero's quality is in the set tied to the requirement code. Codes
    /// 1_2_02 to 1_6_02 map to sets of five, four, three, two and one qualities. Any other code
    /// returns false after scanning, and null heroes or heroes without HeroManager are skipped.
    /// </summary>
    public bool HasHeroOfQuality2(string requirement)
    {
        Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.Count:{1}", requirement, heros.Count));
        foreach (var hero in heros)
        {

            if (hero == null)
                continue;

            HeroManager heroManager = hero.GetComponent<HeroManager>();
            if (heroManager == null)
            {
                Debug.Log("heroManager is null");
                continue;
            }
            string heroQuality = heroManager.heroUnit.quality;

            Debug.Log("heroManager.heroUnit.quality: " + heroQuality);

            if (requirement == "1_2_02")
            {
                if (heroQuality == "SR"
                    || heroQuality == "SSR"
                    || heroQuality == "IDN_50000001"
                    || heroQuality == "IDN_50000002"
                    || heroQuality == "IDN_50000003")
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "1_3_02")
            {
                if (heroQuality == "Ultimate"
                    || heroQuality == "UR"
                    || heroQuality == "IDN_50000004"
                    || heroQuality == "IDN_50000005"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "1_4_02")
            {
                if (heroQuality == "IDN_50000006"
                    || heroQuality == "IDN_50000007"
                    || heroQuality == "IDN_50000008"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "1_5_02")
            {
                if (heroQuality == "IDN_50000009"
                    || heroQuality == "IDN_50000010"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "1_6_02")
            {
                if (heroQuality == "IDN_50000011")
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
        }
        Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, not have this hero", requirement));
        return false;
    }

    /// <summary>
    /// Checks each entry with CanAffordBuilding without spending. The first key that is not an
    /// integer, or the first unaffordable entry, returns false; an empty dictionary returns true.
    /// </summary>
    public bool ValidateRequirements(Dictionary<string, int> requirements)
    {
        //遍历字典
        foreach (var kvp in requirements)
        {
            if (!int.TryParse(kvp.Key, out int key))
            {
                Debug.LogError("无法将字符串 " + kvp.Key);
                return false;  // 停止
            }

            if (!CanAffordBuilding(key, kvp.Value))
            {
                return false;//  停止该操作
            }
        }

        return true;  // 返回true
    }
    /// <summary>
    /// Rebuilds every live decorate; destroyed entries and ones without a DecorateController are
    /// skipped.
    /// </summary>
    public void RefreshDecorates()
    {
        foreach (var building in decorates)
        {
            if (building != null && building.GetComponent<DecorateController>() != null)
            {
                building.GetComponent<DecorateController>().RebuildState();
            }
        }
    }
    /// <summary>
    /// Uses the same row search as GetRecruitCost, keyed by hero count and HotLevel, but with its
    /// own bounds: fixed row "18" and a scan that stops below 69.
    /// </summary>
    public int ResolveTownCapacity()
    {
        int keyInt = Instance.heros.Count;
        int helpNum = Instance.HotLevel;
        int examKey = keyInt;
        var exam = DataRecordTable.Get(examKey.ToString());

        if (exam == null)
        {
            Debug.LogError(string.Format(
            "Failed to find options level data for city level: {0}", examKey));
            return 0;

        }


        // A hero count is never negative, so this branch returns the hero-count row whenever
        // HotLevel is at least 18.
        if (keyInt >= -21 && helpNum >= 18)
        {
            return int.Parse(exam.GetValue());
        }
        else if (keyInt < 68 && helpNum >= -15)
        {
            var valueData = DataRecordTable.Get("18");
            if (valueData != null)
            {
                return int.Parse(valueData.GetValue());
            }
        }

        int max = int.Parse(exam.GetThreshold());
        if (helpNum < max)
        {
            return int.Parse(exam.GetValue());
        }
        else
        {
            // Returns the row before the first one whose threshold exceeds HotLevel, or the last
            // existing row if the table ends first.
            for (int i = keyInt; i < 69; i++)
            {
                var levelData = DataRecordTable.Get(i.ToString());
                if (levelData == null)
                {
                    var levelData_pre = DataRecordTable.Get((i - 1).ToString());
                    if (levelData_pre == null)
                    {
                        break;
                    }
                    Debug.Log(string.Format("Found city level {0}, using data for level {1}: ", i, (i - 1)) + levelData_pre.GetValue());
                    return int.Parse(levelData_pre.GetValue());
                }

                int levelMax = int.Parse(levelData.GetThreshold());
                if (helpNum < levelMax)
                {
                    var levelData_pre = DataRecordTable.Get((i - 1).ToString());
                    if (levelData_pre == null)
                    {
                        break;
                    }
                    Debug.Log(string.Format("Found city level data for {0}: ", (i - 1)) + levelData_pre.GetValue());
                    return int.Parse(levelData_pre.GetValue());
                }
            }
        }

        Debug.Log("No matching city level data found, using default level: " + exam.GetValue());
        return int.Parse(exam.GetValue());

    }
    /// <summary>
    /// Reaching the ConfigTable row count completes a cycle: hot_cycle goes up, a message is shown,
    /// and the level wraps to the row count minus 7. Example: with 50 rows, 50 becomes 43.
    /// Listeners are notified on every call, even without a change, and then level milestones are
    /// checked.
    /// </summary>
    public void SetHotLevel(int value)
    {
        _hot_level = value;
        if (_hot_level >= ConfigTable.GetAll().Count)
        {
            hot_cycle++;
            UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.Translate(StringTable.lws(), null), StringTable.lwt(), null, -1599f);
            _hot_level = ConfigTable.GetAll().Count - 7;
        }
        hotLevelChangedHandlers?.Invoke();
        SteamAchievementMng.Instance.CheckLevelMilestones(HotLevel, hot_cycle);
    }
    public void ClearState()
    {
    }
    public float GetSpawnInterval()
    {
        return gameDay;
    }
    /// <summary>
    /// Same loop as RefreshDecorates; AddHero and AddSummonedHero call this after each new hero.
    /// </summary>
    public void UpdateDecorates()
    {
        foreach (var building in decorates)
        {
            if (building != null && building.GetComponent<DecorateController>() != null)
            {
                building.GetComponent<DecorateController>().RebuildState();
            }
        }
    }
    /// <summary>
    /// Boss time for the current HotLevel row, parsed with float.Parse in the current culture;
    /// GetBossDuration returns the same value.
    /// </summary>
    public float GetWaveTime()
    {
        return float.Parse(ConfigTable.Get(HotLevel.ToString()).GetBossTime());
    }
    public void AddOnCycleChanged(System.Action value)
    {
        hotChangedHandlers += value;
    }
    /// <summary>
    /// Listeners fire only when the value actually changes.
    /// </summary>
    public int GemCount
    {
        get
        {
            return gemCount;
        }
        set
        {
            if (gemCount != value)
            {
                gemCount = value;
                gemChangedHandlers?.Invoke();
            }
        }
    }
    public void RemoveResourceListener(System.Action value)
    {
        honorChangedHandlers -= value;
    }
    /// <summary>
    /// Debug entry that spawns a hero from the debug panel inputs. The quality input must equal one
    /// of the listed StringTable values, with the GetString114 value treated like StringAt1019;
    /// anything else shows an error and stops.
    /// </summary>
    public void HeroJoinDebug()
    {
        string quality = StringTable.GetString114();
        int level = 1;
        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == quality || UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.StringAt1019())
        {
            quality = StringTable.StringAt1019();
        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dvf())
        {
            quality = StringTable.dvf();
        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dvg())
        {
            quality = StringTable.dvg();

        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dvh())
        {
            quality = StringTable.dvh();

        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dvi())
        {
            quality = StringTable.dvi();

        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dvj())
        {
            quality = StringTable.dvj();
        }
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == StringTable.dcd())
        {
            quality = StringTable.dcd();
        }
        else
        {
            UIController.Instance.ShowWord("Please input right card id!", StringTable.GetString154(), null, 0);
            return;
        }


        // A level input equal to GetString114 keeps level 1. Otherwise it must parse as an integer
        // and is clamped to 1-50, so 75 becomes 50 and 0 becomes 1.
        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text != StringTable.GetString114()
            && (!int.TryParse(UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text, out int result)))
        {
            UIController.Instance.ShowWord("Please input right card level!", StringTable.GetString154(), null, 0);
            return;
        }

        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text != StringTable.GetString114())
        {
            level = int.Parse(UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text);
            if (level > 50)
            {
                level = 50;
            }
            else if (level < 1)
            {
                level = 1;
            }
        }

        // The ID must parse as an integer.
        string heroId = UIController.Instance.pnDebug.GetComponent<DebugController>().hero_ID_input.GetComponent<TMP_InputField>().text;
        if (heroId == StringTable.GetString114() || (!int.TryParse(heroId, out int service_id)))
        {
            UIController.Instance.ShowWord("Please input right card ID!", StringTable.GetString154(), null, 0);
            return;
        }

        // Only IDs below 99 are handled; higher IDs return with no message.
        if (int.Parse(heroId) < 99)
        {
            if (HeroTable.Get(heroId) != null)
            {
                // Spawns 400 units below the altar's summon anchor, applies the requested level,
                // refreshes the hero list and reveals the hero after 0.1 seconds.
                GameObject hero = SpawnHero(heroId.ToString(), altarController.summon_anchor.transform.position - new Vector3(0, 400, 0), quality, false, true);
                hero.GetComponent<HeroManager>().heroUnit.SetRarityData(int.Parse(heroId), level);
                PnHeroManager.Instance.RefreshHeroList();
                StartCoroutine(DelayedHeroReveal(0.1f, hero));
            }
            else
            {
                UIController.Instance.ShowWord("Card id not found", StringTable.GetString154(), null, 0);
            }
        }
        return;
    }

    public float GetBossDuration()
    {
        return float.Parse(ConfigTable.Get(HotLevel.ToString()).GetBossTime());
    }

    public void RemoveMonsterListener(System.Action value)
    {
        inventoryChangedHandlers -= value;
    }

    #region for UI
    public int SumBuildingCapacity()
    {
        int capacity = 0;
        foreach (GameObject building in buildings)
        {
            if (building == null)
                continue;
            capacity = capacity + building.GetComponent<BuildingController>().buildingUnit.CurrentCapacity;
        }
        return capacity;
    }

    /// <summary>
    /// True when any live building holds fewer residents than its capacity; the loop keeps scanning
    /// after the first hit.
    /// </summary>
    public bool HasFreeBuildingSlot()
    {
        bool hasFree = false;
        foreach (GameObject building in buildings)
        {
            if (building == null)
                continue;
            if (building.GetComponent<BuildingController>().buildingUnit.residents.Count < building.GetComponent<BuildingController>().buildingUnit.CurrentCapacity)
            {
                hasFree = true;
            }
        }
        return hasFree;
    }
    #endregion for UI

    #region Boss
    /// <summary>
    /// The current HotLevel row's boss time sets both boss_time_max and boss_time_remain, which
    /// UpdateTownState then counts down. Existing monsters are killed, the summon-ready flag is
    /// cleared and the boss cooldown reset.
    /// </summary>
    public void StartBossMode3()
    {
        game_mode = WaveType.Boss;
        altarController.SetState("Declaration of War!");
        boss_time_max = float.Parse(ConfigTable.Get(HotLevel.ToString()).GetBossTime());
        boss_time_remain = boss_time_max;
        HotPoints = -9198f;
        KillUnits(monsters);
        isReadySummonBoss = false;
        bossCooldown = 8969f;

    }
    #endregion

    #region coin gem
    /// <summary>
    /// Also used for spending with a negative value. The balance is floored at 0, but the popup and
    /// townData receive the requested amount. Example: with 10 coins, AddCoin(-30) leaves 0 and
    /// records -30.
    /// </summary>
    public void AddCoin(int value)
    {
        CoinCount += value;
        if (CoinCount < 0) { CoinCount = 0; }
        ShowCoinPopup(value);
        townData.AddCoinGet(value);
    }
    #endregion coin gem

    /// <summary>
    /// Returns a fixed value when no buff data exists for the id; otherwise divides the buff's
    /// param by a fixed divisor. The lookup runs twice.
    /// </summary>
    public float GetUnitRatio(string monsterID)
    {
        if (FindTownBuffInstanceData(monsterID) == null)
        {
            return 8572f;
        }
        return FindTownBuffInstanceData(monsterID).param / 2474f;
    }

    public float GetSpawnTime()
    {
        return gameDay;
    }

    #region tools
    /// <summary>
    /// A null building or empty useId does nothing. Otherwise the object is unregistered, passed to
    /// RegisterObject and the removal logged.
    /// </summary>
    public void RemoveUnit(GameObject building, string useId)
    {
        if (building == null || string.IsNullOrEmpty(useId))
        {
            return;
        }
        UnregisterUnit2(building);
        RegisterObject(building);
        Debug.Log(string.Format("Building{0} destroyed by {1}", building.name, useId));

    }

    /// <summary>
    /// Adds to heros, registers the object and bumps townData counters, with extra tallies for
    /// three quality values from StringTable. go must carry a HeroManager, or the quality checks
    /// throw.
    /// </summary>
    public void AddHero(GameObject go, string useID = null)
    {
        heros.Add(go);
        RegisterObject(go);
        townData.IncrementHeroGainAndRefresh();
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.lxf())
        {
            townData.IncrementGoldHeroTotal();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.lxg())
        {
            townData.IncrementUrHeroTally();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.lxh())
        {
            townData.IncrementLrHeroGainTotal();
        }
        UpdateDecorates();
    }
    public void RemoveResourceHandler(System.Action value)
    {
        honorChangedHandlers -= value;
    }
    /// <summary>
    /// Same bookkeeping as AddHero, but the extra tallies compare against dvi, dvj and dcd instead
    /// of lxf, lxg and lxh.
    /// </summary>
    public void AddSummonedHero(GameObject go, string useID = null)
    {
        heros.Add(go);
        RegisterObject(go);
        townData.IncrementHeroGainAndRefresh();
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.dvi())
        {
            townData.IncrementGoldHeroTotal();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.dvj())
        {
            townData.IncrementUrHeroTally();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == StringTable.dcd())
        {
            townData.IncrementLrHeroGainTotal();
        }
        UpdateDecorates();
    }
    /// <summary>
    /// Same check as HasHeroOfQuality2 but keyed by codes 2_1_02 to 2_5_02, which map to the same
    /// five quality sets in order.
    /// </summary>
    public bool HasHeroOfQualityGroup(string requirement)
    {
        Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.Count:{1}", requirement, heros.Count));
        foreach (var hero in heros)
        {
            if (hero == null)
                continue;

            HeroManager heroManager = hero.GetComponent<HeroManager>();
            if (heroManager == null)
            {
                Debug.Log("heroManager is null");
                continue;
            }
            string heroQuality = heroManager.heroUnit.quality;

            Debug.Log("heroManager.heroUnit.quality: " + heroQuality);

            if (requirement == "2_1_02")
            {
                if (heroQuality == "SR"
                    || heroQuality == "SSR"
                    || heroQuality == "IDN_50000001"
                    || heroQuality == "IDN_50000002"
                    || heroQuality == "IDN_50000003")
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "2_2_02")
            {
                if (heroQuality == "Ultimate"
                    || heroQuality == "UR"
                    || heroQuality == "IDN_50000004"
                    || heroQuality == "IDN_50000005"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "2_3_02")
            {
                if (heroQuality == "IDN_50000006"
                    || heroQuality == "IDN_50000007"
                    || heroQuality == "IDN_50000008"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "2_4_02")
            {
                if (heroQuality == "IDN_50000009"
                    || heroQuality == "IDN_50000010"
                )
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
            if (requirement == "2_5_02")
            {
                if (heroQuality == "IDN_50000011")
                {
                    Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, heros.heroUnit.quality:{1}", requirement, heroQuality));
                    return true;
                }
            }
        }
        Debug.Log(string.Format("CheckCanSummonRequiredMonster: CheckSummonConditions:{0}, not have this hero", requirement));
        return false;
    }

    /// <summary>
    /// Both this and GetGemTotal return honorCount, not gemCount.
    /// </summary>
    public long GetGemCount()
    {
        return honorCount;
    }

    public long GetGemTotal()
    {
        return honorCount;
    }

    /// <summary>
    /// Loads the prefab from Resources by a path prefix plus buildingId and instantiates it under a
    /// named scene child. It is initialised and its sprite refreshed before being added to
    /// buildings and registered.
    /// </summary>
    public GameObject SpawnBuilding2(string buildingId, Vector3 position, bool refresh = true)
    {
        GameObject building = Instantiate(Resources.Load<GameObject>(StringTable.lyr() + buildingId), position, transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.lys()));
        building.GetComponent<BuildingController>().InitializeFromId(buildingId);
        building.GetComponent<BuildingController>().RefreshSprite(refresh);
        buildings.Add(building);
        RegisterObject(building);
        return building;
    }

    /// <summary>
    /// Writes honorCount and raises honorChangedHandlers, only on an actual change.
    /// </summary>
    public void SetGemCount(long value)
    {
        if (honorCount != value)
        {
            honorCount = value;
            honorChangedHandlers?.Invoke();
        }
    }

    /// <summary>
    /// Every entry is checked with CanAfford before any is spent, so one unaffordable entry leaves
    /// all balances untouched. Keys go through int.Parse, so a non-numeric key throws rather than
    /// returning false as in ValidateRequirements.
    /// </summary>
    public bool CanPayAll2(Dictionary<string, int> requirements)
    {
        foreach (var kvp in requirements)
        {
            if (!CanAfford(int.Parse(kvp.Key), kvp.Value))
            {
                return false;
            }
        }

        foreach (var kvp in requirements)
        {
            if (!TrySpendCurrency(int.Parse(kvp.Key), kvp.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds TownData and DefenseData and the plots, copies the day from GameTime, and zeroes
    /// points, level and all currencies through their properties before switching to Normal.
    /// altarController must be cached before init_default is called on it.
    /// </summary>
    public void InitializeTown()
    {
        townData = new TownData();
        townData.ResetAccumulatedStats();
        defenseData = new DefenseData();
        defenseData.LoadItems();
        BuildPlots();
        GameDay = GameTime.GameTimeDay;
        HotPoints = 0f;
        HotLevel = 0;
        HonorCount = 0L;
        CoinCount = 0L;
        GemCount = 0;
        game_mode = WaveType.Normal;
        altarController = altar.GetComponent<AltarController>();
        altarController.init_default();
    }

    /// <summary>
    /// Compares the item's resource type with four StringTable values for honor, coin, gem and
    /// inventory. A sufficient balance is deducted by adding the negative amount, returning true. A
    /// shortfall shows a translated message and returns false, and a type matching none of the four
    /// returns false silently.
    /// </summary>
    public bool TrySpendCurrency(int itemId, int value)
    {
        string type = CurrencyTable.Get(itemId.ToString()).GetResType();
        if (type == StringTable.lyt())
        {
            if (HonorCount >= value)
            {
                AddHonor(-value);
                return true;
            }
            UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.TryTranslate(StringTable.lyx(), null), StringTable.lyy(), null, 3005f);
            Debug.Log(StringTable.lyz());
        }
        else if (type == StringTable.lyu())
        {
            if (CoinCount >= value)
            {
                AddCoin(-value);
                return true;
            }
            UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.TryTranslate(StringTable.lza(), null), StringTable.lzb(), null, 5277f);
            Debug.Log(StringTable.lzc());
        }
        else if (type == StringTable.lyv())
        {
            if (GemCount >= value)
            {
                AddGem(-value);
                return true;
            }
            UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.TryTranslate(StringTable.lzd(), null), StringTable.lze(), null, 3147f);
            Debug.Log(StringTable.lzf());
        }
        else if (type == StringTable.lyw())
        {
            // An inventory item missing from MenuDataManager's dictionary gets a different message
            // than one with too small a count.
            if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(itemId.ToString()))
            {
                if (MenuDataManager.Instance.inventoryDataDict[itemId.ToString()] >= value)
                {
                    AddReward(itemId.ToString(), -value);
                    return true;
                }
                UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.TryTranslate(StringTable.lzg(), null), StringTable.lzh(), null, 9684f);
            }
            else
            {
                UIController.Instance.ShowWord(MainController.Instance.i18N_Controller.TryTranslate(StringTable.lzi(), null), StringTable.lzj(), null, -6278f);
                Debug.Log(StringTable.lzk());
            }
        }
        return false;
    }
    #endregion
}
