/*
 * Starts stages and spawns units for the TownMng singleton. It makes weighted random picks for
 * building ids and hero rarities, summons heroes with one-off quality guarantees, generates
 * monsters each frame under a configured limit, enters boss and defense stages, spends currency
 * and shows floating reward text. The ConfigTable row selected by HotLevel supplies the boss id,
 * stage type, monster ids, limit and spawn speed. SetGuidsToKact enters objects into the guid
 * dictionaries that GetCachedObject reads back and UnregisterUnit2 clears. StartStageChallenge
 * picks the boss or defense path, and the debug spawners take their input from the debug panel's
 * text fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using Strings;

public partial class TownMng : MonoBehaviour
{
    /// <summary>
    /// Picks a building id with probability proportional to its pool size. Each existing building
    /// with the same id cuts that weight to a tenth, rounded down, once per copy: a pool of 50
    /// becomes 5 with one copy and 0 with two. When nothing is picked, as happens when all weights
    /// are 0, it logs an error and returns -1.
    /// </summary>
    int WeightedLottery()
    {
        int randomValue = 0;
        int selectedId = -1;

        //ID와 풀 size를 Dictionary구조에 담기
        Dictionary<int, int> idToSize = new Dictionary<int, int>();

        foreach (BuildingRecord item in BuildingDataTable.GetAll())
        {
            int poolSize = int.Parse(item.GetPoolSize());
            foreach (GameObject building in buildings)
            {
                if (building.GetComponent<BuildingController>().buildingUnit.id.ToString() == item.GetId())
                {
                    poolSize = (int)Math.Floor((poolSize * 0.1f));
                }
            }

            // Dictionary.Add throws if two records share an id.
            idToSize.Add(int.Parse(item.GetId()), poolSize);
        }
        foreach (KeyValuePair<int, int> pair in idToSize)
        {
            randomValue += pair.Value;
            UnityEngine.Debug.Log(pair.Key.ToString() + StringTable.LotteryPoolLogSeparator() + randomValue.ToString());
        }

        //weight random
        randomValue = UnityEngine.Random.Range(0, randomValue);
        UnityEngine.Debug.Log(StringTable.LotteryRollLogPrefix() + randomValue.ToString());

        // The int overload of Range excludes its maximum, so the roll runs from 0 to total-1.
        // Example: weights 5, 20 and 10 give a total of 35; a roll of 22 becomes 17 and then -3,
        // which selects the second id.
        foreach (KeyValuePair<int, int> pair in idToSize)
        {
            randomValue -= pair.Value;
            if (randomValue < 0)
            {
                selectedId = pair.Key;
                break;
            }
        }
        if (selectedId == -1)
        {
            UnityEngine.Debug.LogError(StringTable.WeightedPickErrorPrefix() + randomValue.ToString() + StringTable.LotteryErrorSuffix());
        }
        return selectedId;

    }

    /// <summary>
    /// The add and remove accessors forward to inventoryChangedHandlers, the delegate that
    /// AddTownChangedHandler also adds to.
    /// </summary>
    public event Action OnItemChanged
    {
        add
        {
            inventoryChangedHandlers += value;
        }
        remove
        {
            inventoryChangedHandlers -= value;
        }
    }

    /// <summary>
    /// Registers an object under its guid. Components are checked in the order hero, egg, building,
    /// monster, decorate, and the first one with a non-empty guid goes into its type dictionary and
    /// into cachedObjectsByKey. The indexer overwrites an existing entry, so registering twice does
    /// not throw; objects without a guid are ignored.
    /// </summary>
    public void SetGuidsToKact(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        // HeroManager 확인
        HeroManager hero = obj.GetComponent<HeroManager>();
        if (hero != null && !string.IsNullOrEmpty(hero.guid))
        {
            heroesByGuid[hero.guid] = hero;
            cachedObjectsByKey[hero.guid] = obj;
            return;
        }

        // EggManager 확인
        EggManager egg = obj.GetComponent<EggManager>();
        if (egg != null && !string.IsNullOrEmpty(egg.guid))
        {
            eggsByGuid[egg.guid] = egg;
            cachedObjectsByKey[egg.guid] = obj;
            return;
        }

        // BuildingController 확인
        BuildingController building = obj.GetComponent<BuildingController>();
        // Building, monster and decorate guids are read through their unit or data object, which
        // must not be null.
        if (building != null && !string.IsNullOrEmpty(building.buildingUnit.guid))
        {
            buildingsByGuid[building.buildingUnit.guid] = building;
            cachedObjectsByKey[building.buildingUnit.guid] = obj;
            return;
        }

        // MonsterManager 확인
        MonsterManager monster = obj.GetComponent<MonsterManager>();
        if (monster != null && !string.IsNullOrEmpty(monster.monsterUnit.guid))
        {
            monstersByGuid[monster.monsterUnit.guid] = monster;
            cachedObjectsByKey[monster.monsterUnit.guid] = obj;
            return;
        }

        // DecorateController 확인
        DecorateController decorateController = obj.GetComponent<DecorateController>();
        if (decorateController != null && !string.IsNullOrEmpty(decorateController.data.guid))
        {
            decoratesByKey[decorateController.data.guid] = decorateController;
            cachedObjectsByKey[decorateController.data.guid] = obj;
            return;
        }
    }

    public void ClearBuilding_arrows()
    {
        if (building_arrows.Count == 0)
        {
            return;
        }

        foreach (GameObject arrow in building_arrows)
        {
            Destroy(arrow);
        }
        building_arrows.Clear();
    }

    public void StopGenerateDefenseMonsters()
    {
        isDefenseAutoGenerate = false;
        StopCoroutine(defenseCoroutine);
    }

    /// <summary>
    /// Spawns a monster for debugging from the debug panel. The id must parse as an int, which also
    /// rejects numbers outside int range such as 3000000000, and must exist in MonsterDataLookup;
    /// otherwise a toast is shown and nothing spawns. Optional hp and attack overrides follow.
    /// </summary>
    public void SpawnMonster()
    {
        string monsterId = UIController.instance.pnDebug.GetComponent<DebugController>().monster_ID_input.GetComponent<TMP_InputField>().text;
        string monsterHp = UIController.instance.pnDebug.GetComponent<DebugController>().monster_hp_input.GetComponent<TMP_InputField>().text;
        string monsterAtk = UIController.instance.pnDebug.GetComponent<DebugController>().monster_atk_input.GetComponent<TMP_InputField>().text;

        int id;

        // Validate monster ID
        if (monsterId == StringTable.EmptyMonsterIdInput() || !int.TryParse(monsterId, out id))
        {
            UIController.instance.CreateToastMessage(StringTable.InvalidMonsterIdText(), StringTable.InvalidMonsterIdTag(), null, 1326f);
            return;
        }

        GameObject monster;

        // Check monster data
        if (MonsterDataLookup.Find(monsterId) != null)
        {
            monster = SpawnMonster2($"{monsterId}", StringTable.DebugMonsterLevel());
        }
        else
        {
            UIController.instance.CreateToastMessage(StringTable.UnknownMonsterText(), StringTable.UnknownMonsterTag(), null, -4360f);
            return;
        }

        // Validate monster HP
        int hp;
        // A non-numeric hp shows a toast but does not return, so the attack override is still
        // applied. A valid hp such as 500 sets both maxHp and hp to 500, so the monster starts at
        // full health.
        if (monsterHp != StringTable.EmptyMonsterHpInput() && !int.TryParse(monsterHp, out hp))
        {
            UIController.instance.CreateToastMessage(StringTable.InvalidMonsterHpText(), StringTable.InvalidMonsterHpTag(), null, 7924f);
        }
        else if (monsterHp != StringTable.EmptyMonsterHpInput2())
        {
            monster.GetComponent<MonsterManager>().monsterUnit.maxHp = int.Parse(monsterHp);
            monster.GetComponent<MonsterManager>().monsterUnit.hp = int.Parse(monsterHp);
        }

        // Validate monster ATK
        int atk;
        // An invalid attack value returns after the toast, leaving the spawned monster with its
        // default attack.
        if (monsterAtk != StringTable.EmptyMonsterAtkInput() && !int.TryParse(monsterAtk, out atk))
        {
            UIController.instance.CreateToastMessage(StringTable.InvalidMonsterAtkText(), StringTable.InvalidMonsterAtkTag(), null, -6465f);
            return;
        }

        if (monsterAtk != StringTable.EmptyMonsterAtkInput2())
        {
            monster.GetComponent<MonsterManager>().monsterUnit.attack = int.Parse(monsterAtk);
        }
    }

    /// <summary>
    /// Uses the pseudo-random manager when there is one. Otherwise it sums the weights of HeroTable
    /// records 0 to 3, rolls below the sum and subtracts the weights in order. Example: weights 70,
    /// 20, 8 and 2 with a roll of 85 give 15 and then -5, so record 1's id is returned. A zero sum
    /// yields -1 with an error log. CalculateOpenHeroRandomValueByWeight is the same apart from its
    /// log text.
    /// </summary>
    public int CalculateGenHeroRandomValueByWeight()
    {
        if (MainController.Instance.heroPseudoRandomManager != null)
        {
            return MainController.Instance.heroPseudoRandomManager.GenerateBornRarity();
        }
        else
        {
            int weightSum = 0;
            int selectedId = -1;
            int randomValue;

            for (int i = 0; i < 4; i++)
            {
                weightSum += int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
            }


            randomValue = UnityEngine.Random.Range(0, weightSum);

            for (int i = 0; i < 4; i++)
            {
                randomValue -= int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
                if (randomValue < 0)
                {
                    selectedId = int.Parse(HeroTable.GetRecord(i.ToString()).GetId());
                    break;
                }
            }

            if (selectedId == -1)
            {
                UnityEngine.Debug.LogError(StringTable.WeightedPickErrorPrefix() + randomValue.ToString() + StringTable.GenRarityErrorSuffix());
            }
            return selectedId;
        }
    }

    public int CalculateOpenHeroRandomValueByWeight()
    {
        if (MainController.Instance.heroPseudoRandomManager != null)
        {
            return MainController.Instance.heroPseudoRandomManager.GenerateBornRarity();
        }
        else
        {
            int weightSum = 0;
            int selectedId = -1;
            int randomValue;

            for (int i = 0; i < 4; i++)
            {
                weightSum += int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
            }


            randomValue = UnityEngine.Random.Range(0, weightSum);

            for (int i = 0; i < 4; i++)
            {
                randomValue -= int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
                if (randomValue < 0)
                {
                    selectedId = int.Parse(HeroTable.GetRecord(i.ToString()).GetId());
                    break;
                }
            }

            if (selectedId == -1)
            {
                UnityEngine.Debug.LogError(StringTable.OpenRarityErrorPrefix() + randomValue.ToString() + StringTable.OpenRarityErrorSuffix());
            }
            return selectedId;
        }
    }

    public void StopGenerateMonsters()
    {
        isDefenseAutoGenerate = false;
        StopCoroutine(defenseCoroutine);        
    }
    /// <summary>
    /// Rolls an int from 0 to 133 and maps it to a tier by band: 0-99 covers 100 of the 134 rolls,
    /// 100-119 covers 20, 120-129 covers 10, 130-132 covers 3 and 133 covers 1. An error log is
    /// written on every call.
    /// </summary>
    string RollFallbackQuality()
    {
        UnityEngine.Debug.LogError(StringTable.BossIdRollLog());
        int bossId = UnityEngine.Random.Range(0, 134);
        
        if (bossId < 100)
        {
            return StringTable.StringAt1019();
        }
        else if (bossId < 120)
        {
            return StringTable.BossIdTier2();
        }
        else if (bossId < 130)
        {
            return StringTable.BossIdTier3();
        }
        else if (bossId < 133)
        {
            return StringTable.BossIdTier4();
        }
        else if (bossId < 134)
        {
            return StringTable.BossIdTier5();
        }
        else
        {
            return StringTable.StringAt1019();
        }
    }

    /// <summary>
    /// Enters the defense stage that StartStageChallenge uses. Unlike EnterDefenseMode, it takes
    /// the duration from the defense record found by the row's boss monster id and restarts
    /// HotPoints at 0; live monsters are killed and both defense spawn points enabled.
    /// </summary>
    public void StartDefenseStage()
    {
        game_mode = WaveType.Defense;

        altarController.ChangeAltarDefenseState(StringTable.AltarDefenseStateBoss());

        boss_time_max = defenseData.GetByCategory(ConfigTable.GetRow(HotLevel.ToString()).GetBossMonsterId()).duration;
        boss_time_remain = boss_time_max;

        HotPoints = 0f;

        KillUnits(monsters);

        isReadySummonBoss = false;
        defenseGenMonsterPos_l.gameObject.SetActive(true);
        defenseGenMonsterPos_r.gameObject.SetActive(true);
    }
    /// <summary>
    /// Reads the BuildingDataLookup row keyed by the current building count, for example row 2 with
    /// two buildings, and parses its value.
    /// </summary>
    private int LookupValueByBuildingCount()
    {
        return int.Parse(BuildingDataLookup.Find(buildings.Count.ToString()).GetValue());
    }

    /// <summary>
    /// Summons a hero when heros.Count is below the DataRecordTable row count and the recruit cost
    /// can be paid. Rarity and hero id are rolled separately and a guarantee may replace the id.
    /// The counter is then raised, and the hero spawns offset from the summon anchor before a
    /// delayed reveal.
    /// </summary>
    public void SummonHero()
    {
        if (heros.Count >= DataRecordTable.GetAll().Count)
        {
            UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.HeroBookFullKey(), null), StringTable.HeroBookFullTag(), null, -8191f);
            UnityEngine.Debug.LogError(StringTable.HeroBookFullLog());
            return;
        }
        if (TrySpendCurrency(StringTable.SummonCostType(), GetRecruitCost(), StringTable.SummonCostTag()))
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, altarController.summon_anchor.transform, 119f);

            int rarity = CalculateGenHeroRandomValueByWeight();
            string heroId = RollRecruitQuality();

            // 누적 소환이 1회이고, SSR 천장이 발동되지 않았을 때
            
            UnityEngine.Debug.Log(string.Format(StringTable.RecruitCounterLogFormat(), townData.AccumulatedRecruitHeroCount, townData.isSSRGuaranteeUsed, townData.isSSSRGuaranteeUsed));
            UnityEngine.Debug.Log(string.Format(StringTable.GuaranteeUnlockLogFormat(), HasHeroOfQuality(StringTable.SsrQualityForLog()), HasHeroOfQuality(StringTable.SssrQualityForLog())));
                                    
            // The counter is read before IncrementRecruitHeroCount, so it holds the number of
            // earlier summons. Each guarantee applies only while its used flag is false and
            // HasHeroOfQuality returns false. Setting the flag stops the branch from firing again,
            // and the else-if allows at most one guarantee per summon.
            if (townData.AccumulatedRecruitHeroCount == 1 && !townData.isSSRGuaranteeUsed && !HasHeroOfQuality(StringTable.SsrQuality()))
            {
                heroId = StringTable.SsrGuaranteedHeroId();
                townData.isSSRGuaranteeUsed = true;
                UnityEngine.Debug.Log(StringTable.SsrGuaranteeLog());
            }
            // 누적 소환이 3회이고, SSSR 천장이 발동되지 않았을 때
            else if (townData.AccumulatedRecruitHeroCount == 3 && !townData.isSSSRGuaranteeUsed && !HasHeroOfQuality(StringTable.SssrQuality()))
            {
                heroId = StringTable.SssrGuaranteedHeroId();
                townData.isSSSRGuaranteeUsed = true;
                UnityEngine.Debug.Log(StringTable.SssrGuaranteeLog());
            }

            // SAVE Value in TownData Class
            UnityEngine.Debug.Log(StringTable.SummonedHeroLogPrefix() + heroId);
            townData.IncrementRecruitHeroCount();

            // rarity is passed as the first argument and heroId as the third, so an id forced by a
            // guarantee leaves the rolled rarity unchanged.
            GameObject hero = SpawnHero(rarity.ToString(), altarController.summon_anchor.transform.position - new Vector3(-5769f, -3034f, 9492f), heroId, false, true);

            PnHeroManager.Instance.RefreshHeroList();
                        
            StartCoroutine(DelayedHeroReveal(-8335f, hero));
        }
        else
        {

            UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.SummonCostShortKey(), null), StringTable.SummonCostShortTag(), null, 3604f);
        }
    }

    /// <summary>
    /// Shows a floating gem amount over target's anchor. The popup is placed in the resource panel
    /// through ComputeOffsetPosition, using the objects camera and render texture transforms, and
    /// then shifted by a fixed offset.
    /// </summary>
    public void ShowGemEffect(int value, GameObject target)
    {

        // 멤버 변수를 로컬 변수로 캐싱
        GameObject localAddHonorPrefab = add_gem_prefab;
        Transform localShowAnchor = target.transform.Find(StringTable.GemEffectAnchorName());

        GameObject localAddGemPrefab = Instantiate(localAddHonorPrefab, UIController.instance.pnResource.GetComponent<PnResource>().transform);
        localAddGemPrefab.transform.position = CommonUtility.ComputeOffsetPosition(localAddGemPrefab.transform, localShowAnchor, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        localAddGemPrefab.transform.position += new Vector3(7244f, -9636f, 7386f);

        // Zero and positive values get the prefix, so 5 shows as the prefix followed by 5.
        // Negative values already carry their minus sign from ToString, so -5 shows as -5, and
        // they are tinted ClayRed.
        if (value >= 0)
        {
            localAddGemPrefab.GetComponent<TextMeshProUGUI>().text = StringTable.PositivePrefixGem() + value.ToString();
        }
        else if (value < 0)
        {
            localAddGemPrefab.GetComponent<TextMeshProUGUI>().text = value.ToString();
            localAddGemPrefab.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    /// <summary>
    /// Ends a dungeon run like ExitDefenseMode, but also stops the town music and sets both the
    /// boss timer and HotPoints to zero.
    /// </summary>
    public void DungeonClear()
    {
        KillUnits(monsters);
        StopDefenseGeneration();

        //town bgm stop
        UIController.instance.uISceneTop.GetComponent<UISceneTop>().StopBgm();
        UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.DungeonClearKey(), null), StringTable.GetString154(), null, 0f);

        UIController.instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(1.5f, MainController.Instance.i18N_Controller.Translate(StringTable.DungeonClearTalkKey(), null), ColorPalette.ClayRed, false, false);
                
                
        game_mode = WaveType.Normal;

        boss_time_remain = 0f;
        HotPoints = 0f;
        defenseGenMonsterPos_l.gameObject.SetActive(false);
        defenseGenMonsterPos_r.gameObject.SetActive(false);
    }

    /// <summary>
    /// Spawns the boss for the current HotLevel row. When hot_cycle is positive, max hp grows by
    /// 15% and attack by 14% per cycle, and hp is refilled to the new max: with hot_cycle 2, a
    /// maxHp of 1000 becomes 1300 and an attack of 100 becomes 128.
    /// </summary>
    public void BossSummon()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_boss_born, altarController.summon_anchor.transform, 15f);

        GameObject boss = SpawnMonster(ConfigTable.GetRow(HotLevel.ToString()).GetBossMonsterId(), StringTable.DefaultMonsterLevel());
        if (hot_cycle > 0)
        {
            boss.GetComponent<MonsterManager>().monsterUnit.maxHp = boss.GetComponent<MonsterManager>().monsterUnit.maxHp * (1 + 0.15f * hot_cycle);
            boss.GetComponent<MonsterManager>().monsterUnit.hp = boss.GetComponent<MonsterManager>().monsterUnit.maxHp;
            boss.GetComponent<MonsterManager>().monsterUnit.attack = boss.GetComponent<MonsterManager>().monsterUnit.attack * (1 + 0.14f * hot_cycle);
        }
        // The boss is marked as not grounded and moved 1000 units below the summon anchor, keeping
        // its z; SpawnDelayed takes over after 3.5 seconds.
        boss.GetComponent<MonsterManager>().isGround = false;
        boss.transform.position = new Vector3(altarController.summon_anchor.transform.position.x, altarController.summon_anchor.transform.position.y - 1000, boss.transform.position.z);
        StartCoroutine(SpawnDelayed(3.5f, boss));
    }

    /// <summary>
    /// Adds to coinChangedHandlers.
    /// </summary>
    public void AddHeroSpawnedHandler(Action value)
    {
        coinChangedHandlers += value;
    }

    /// <summary>
    /// Returns true as soon as one building has positive tax or one DecorateField is off cooldown,
    /// the same conditions CollectTaxes acts on; it returns false at once when both lists are
    /// empty.
    /// </summary>
    public bool HasIncome()
    {
        if (buildings.Count == 0 && decorates.Count == 0)
        {
            return false;
        }

        foreach (GameObject building in buildings)
        {
            if (building != null && building.GetComponent<BuildingController>().buildingUnit.tax > 0)
            {
                return true;
            }
        }

        foreach (GameObject decorate in decorates)
        {
            if (decorate != null)
            {
                DecorateField decorateField = decorate.GetComponent<DecorateField>();
                if (decorateField != null && !decorateField.is_cd)
                {
                    return true;
                }
            }
        }

        return false;
    }



    public int GetActiveBuildingsCount()
    {
        buildings.RemoveAll(building => building == null);
        return buildings.Count;
    }

    public void RemoveEvent(Action value)
    {
        monsterUnlockChangedHandlers -= value;
    }
   
    /// <summary>
    /// Sums the free slots over non-null buildings and counts only positive gaps: capacity 4 with 1
    /// resident adds 3, while capacity 2 with 3 residents adds 0 rather than -1.
    /// GetAvailableResidentCount does exactly the same.
    /// </summary>
    public int GetVacantBuildingSlotCount()
    {
        int vacancy = 0;
        foreach (GameObject building in buildings)
        {
            if (building == null)
            {
                continue;
            }
            if (building.GetComponent<BuildingController>().buildingUnit.capacity - building.GetComponent<BuildingController>().buildingUnit.residents.Count > 0)
            {
                vacancy += building.GetComponent<BuildingController>().buildingUnit.capacity - building.GetComponent<BuildingController>().buildingUnit.residents.Count;
            }
        }
        return vacancy;
    }

    /// <summary>
    /// Returns true when any non-null building has fewer residents than its capacity; the loop
    /// keeps scanning after a hit, but the result stays true.
    /// </summary>
    public bool IsHouseVacancy()
    {
        bool isVacancy = false;

        foreach (GameObject building in buildings)
        {
            if (building == null)
            {
                continue;
            }
            if (building.GetComponent<BuildingController>().buildingUnit.residents.Count < building.GetComponent<BuildingController>().buildingUnit.capacity)
            {
                isVacancy = true;
            }
        }

        return isVacancy;
    }

    /// <summary>
    /// Clamps the same way as AddGem(int), but the popup appears at target through ShowGemPopupAt.
    /// </summary>
    public void AddGem(int value, GameObject target)
    {
        GemCount += value;
        if (GemCount < 0)
        {
            GemCount = 0;
        }
        ShowGemPopupAt(value, target);

        // SAVE Value in TownData Class
        townData.AddGemGet(value);
    }

    /// <summary>
    /// Does the same lookup as GetMemberUnit2 and GetMemberUnitByGuid: hero before monster before
    /// egg, and null for anything else.
    /// </summary>
    public MemberUnit ReturnUnitByGuid(string guid)
    {
        if (GetCachedObject(guid) == null)
        {
            return null;
        }

        if (GetCachedObject(guid).GetComponent<HeroManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<HeroManager>().heroUnit;
        }
        else if (GetCachedObject(guid).GetComponent<MonsterManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<MonsterManager>().monsterUnit;
        }
        else if (GetCachedObject(guid).GetComponent<EggManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<EggManager>().eggUnit;
        }

        else
        {
            return null;
        }

    }

    /// <summary>
    /// Spawns a building for debugging. The id must parse as an int and exist in BuildingDataTable,
    /// otherwise a toast is shown. The building appears at the named anchor with true as the third
    /// argument, whereas TryBuildBuilding passes false.
    /// </summary>
    public void SpawnBuilding()
    {
        string building_id = UIController.instance.pnDebug.GetComponent<DebugController>().building_ID_input.GetComponent<TMP_InputField>().text;

        int building_int_id;
        if (building_id == StringTable.EmptyBuildingIdInput() || !int.TryParse(building_id, out building_int_id))
        {
            UIController.instance.CreateToastMessage(StringTable.InvalidBuildingIdText(), StringTable.InvalidBuildingIdTag(), null, 5215f);
            return;
        }


        if (BuildingDataTable.Find(building_id) != null)
        {
            SpawnBuilding(building_id, MainController.Instance.GameScene.transform.Find(StringTable.BuildingSpawnAnchorName()).position, true);
        }
        else
        {
            UIController.instance.CreateToastMessage(StringTable.UnknownBuildingText(), StringTable.UnknownBuildingTag(), null, 9276f);
        }

    }

    /// <summary>
    /// A null list counts as having no decorate field.
    /// </summary>
    public bool IsAnyDecorateField()
    {
        if (decorates != null)
            return decorates.Any(decorate => decorate != null && decorate.GetComponent<DecorateField>() != null);

        return false;
    }

    /// <summary>
    /// Runs the thief and merchant ticks on every call. Only while the live monster count from
    /// RemoveDeadMonsters is below the row's limit does it accumulate genTime and spawn one monster
    /// each time an interval passes; at the limit, genTime keeps its value.
    /// </summary>
    public void GenerateMonster()
    {
        // HotLevel is clamped to the last row index, so 12 becomes 9 when there are 10 rows, and
        // the row lookups below always find a row.
        if (HotLevel >= ConfigTable.GetAllRows().Count - 1)
        {
            HotLevel = ConfigTable.GetAllRows().Count - 1;
        }

        monsterSpawner.TickThiefSpawn(monsters, altar, genMonsterPos, HotLevel);
        goblinThief = monsterSpawner.GetThief();
        monsterSpawner.TickMerchantSpawn(monsters, altar, genMonsterPos, HotLevel);
        foxMerchant = monsterSpawner.GetMerchant();

        // 몬스터 갯수 제한 알고리즘
        if (RemoveDeadMonsters() < int.Parse(ConfigTable.GetRow(HotLevel.ToString()).GetMonsterLimit()))
        {
            genTime += Time.deltaTime;

            // 자동 생성 모드 시작
            if (MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode)
            {
                // The interval is 60 divided by the spawn rate, so the rate counts spawns per
                // minute. Auto mode adds the difficulty bonus before the multiplier. Example:
                // speed 30 plus a difficulty bonus of 10, with a parameter rate of 0.5, gives 60 /
                // 60 = 1 second.
                if (genTime > 60 / ((float.Parse(ConfigTable.GetRow(HotLevel.ToString()).GetMonsterGenerateSpeed()) + MenuDataManager.Instance.autoGenMonsterData.GetDifLevelSpeed(MenuDataManager.Instance.autoGenMonsterData.dif_level)) * (1 + GetParamRate(StringTable.MonsterGenRateParam()))))
                {
                    genTime = 0;

                    UpdateGenMonsterScale2();

                    List<string> monsterIdList = new List<string>();

                    foreach (var slotMonster in MenuDataManager.Instance.autoGenMonsterData.slot_monster_id)
                    {
                        // Slots holding the GetString114 value are skipped. If no slot holds a
                        // monster, the call returns after genTime has been reset, so nothing
                        // spawns in this interval.
                        if (slotMonster.Value != StringTable.GetString114())
                        {
                            monsterIdList.Add(slotMonster.Value);
                        }
                    }

                    // 생성 리스트가 만약 몬스터가 하나도 없다면 생성 종료
                    if (monsterIdList.Count == 0)
                    {
                        return;
                    }

                    // Auto-mode monsters use the difficulty level and get
                    // ApplyGeneralMonsterBoost, which the normal path does not apply.
                    GameObject monster = SpawnMonster(monsterIdList[UnityEngine.Random.Range(0, monsterIdList.Count)], MenuDataManager.Instance.autoGenMonsterData.dif_level.ToString());
                    ApplyGeneralMonsterBoost(monster);

                    monster.transform.position = GetRandomMonsterPosition();

                    // 몬스터가 생성 이펙트
                    FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, monster.transform, 15f);

                }

            }
            else
            {
                if (genTime > 60 / (float.Parse(ConfigTable.GetRow(HotLevel.ToString()).GetMonsterGenerateSpeed()) * (1 + GetParamRate(StringTable.MonsterGenRateParam()))))
                {
                    genTime = 0;

                    UpdateGenMonsterScale2();

                    List<string> monsterIdList = new List<string>();
                    // Normal mode draws from the row's monster ids, which are separated by '|'.
                    // Each id is equally likely and spawns at the default level.
                    monsterIdList.AddRange(ConfigTable.GetRow(HotLevel.ToString()).GetMonsterIds().Split('|'));

                    GameObject monster = SpawnMonster(monsterIdList[UnityEngine.Random.Range(0, monsterIdList.Count)], StringTable.DefaultMonsterLevel());

                    monster.transform.position = GetRandomMonsterPosition();

                    // 몬스터가 생성 이펙트
                    FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, monster.transform, 15f);
                }
            }
        }
    }

    public int GetAvailableResidentCount()
    {
        int vacancy = 0;
        foreach (GameObject building in buildings)
        {
            if (building == null)
            {
                continue;
            }
            if (building.GetComponent<BuildingController>().buildingUnit.capacity - building.GetComponent<BuildingController>().buildingUnit.residents.Count > 0)
            {
                vacancy += building.GetComponent<BuildingController>().buildingUnit.capacity - building.GetComponent<BuildingController>().buildingUnit.residents.Count;
            }
        }
        return vacancy;
    }

    /// <summary>
    /// Sets each hero's hp to its scaled max-hp stat; every entry in heros must be non-null.
    /// </summary>
    public void HealHeros100Percent()
    {
        foreach (GameObject hero in heros)
        {
            hero.GetComponent<HeroManager>().heroUnit.hp = hero.GetComponent<HeroManager>().heroUnit.ComputeScaledStat(StringTable.MaxHpStatKey());
        }
    }

    /// <summary>
    /// Keeps the first instance; a later TownMng leaves Instance unchanged and is not destroyed.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Works like ShowGemEffect but uses the honor prefix and adds no extra offset.
    /// </summary>
    public void ShowHonorEffect(int value, GameObject target)
    {

        // 멤버 변수를 로컬 변수로 캐싱
        GameObject localAddHonorPrefab = add_honor_prefab;
        Transform localShowAnchor = target.transform.Find(StringTable.HonorEffectAnchorName());

        GameObject show_honor = Instantiate(localAddHonorPrefab, UIController.instance.pnResource.GetComponent<PnResource>().transform);
        show_honor.transform.position = CommonUtility.ComputeOffsetPosition(show_honor.transform, localShowAnchor, MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);        

        if (value >= 0)
        {
            show_honor.GetComponent<TextMeshProUGUI>().text = StringTable.PositivePrefixHonor() + value.ToString();
        }
        else if (value < 0)
        {
            show_honor.GetComponent<TextMeshProUGUI>().text = value.ToString();
            show_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    /// <summary>
    /// List.Find returns the first buff whose TBuffId matches, or null when none does.
    /// </summary>
    public TownBuff FindTownBuffInstanceData(string specific_Buff_Id)
    {
        // TownBuffs안에 있는 TownBufferData ID와 일치하는 지 확인
        return townBuffs.Find(townbuff => townbuff.TBuffId == specific_Buff_Id);
    }

    public TownBuff FindTownBuff(string specific_Buff_Id) => FindTownBuffInstanceData(specific_Buff_Id);


    /// <summary>
    /// Holds the hero in Idle for time seconds while the shared food icon shows 2 units in front of
    /// it on z, then sets Move and hides the icon. All calls share one icon, so the first call to
    /// finish hides it for the rest.
    /// </summary>
    IEnumerator FoodConsumption(float time, GameObject hero)
    {
        hero.GetComponent<HeroManager>().state = StateType.Idle;
        UIController.instance.foodConsumption_Object.transform.position = hero.transform.position + new Vector3(0, 0, -2);

        UIController.instance.foodConsumption_Object.SetActive(true);

        yield return new WaitForSeconds(time);

        hero.GetComponent<HeroManager>().state = StateType.Move;
        UIController.instance.foodConsumption_Object.SetActive(false);
    }

    /// <summary>
    /// Starts a stage only in Normal mode. It chooses boss or defense by the current row's stage
    /// type and forms the heroes between entering the mode and spawning. The summon counter and the
    /// tutorial event fire on every call, whatever the mode.
    /// </summary>
    public void StartStageChallenge()
    {
        if (game_mode == WaveType.Normal)
        {
            if (ConfigTable.GetRow(HotLevel.ToString()).GetStageType() == StringTable.BossStageType())
            {
                StartBossMode();
                HeroFormationManager.Instance.FormHeroes();
                BossSummon();
            }
            if (ConfigTable.GetRow(HotLevel.ToString()).GetStageType() == StringTable.DefenseStageType())
            {
                StartDefenseStage();
                HeroFormationManager.Instance.FormHeroes();
                SpawnCrystal();
                ReservedHook();
            }
        }
        townData.IncrementBossSummoned();
        TutorialManager.Instance.InvokeEvent(StringTable.StageChallengeTutorialEvent());
    }

    /// <summary>
    /// Places the honor popup at the honor text in the resource panel plus a fixed offset; the
    /// value is formatted as in ShowHonorEffect.
    /// </summary>
    public void ShowHonorAtResourcePanel(int value)
    {
        GameObject show_honor = Instantiate(add_honor_prefab, UIController.instance.pnResource.GetComponent<PnResource>().transform);
        show_honor.transform.position = UIController.instance.pnResource.GetComponent<PnResource>().text_honor.transform.position + new Vector3(1603f, 1228f, 6427f);

        if (value >= 0)
        {
            show_honor.GetComponent<TextMeshProUGUI>().text = StringTable.PositivePrefixHonorPanel() + value.ToString();
        }
        else if (value < 0)
        {
            show_honor.GetComponent<TextMeshProUGUI>().text = value.ToString();
            show_honor.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    /// <summary>
    /// Enters defense like StartDefenseStage, differing only in the altar state key and the
    /// HotPoints value; DefenseStage1 differs again only in those two.
    /// </summary>
    public void DefenseStage()
    {
        game_mode = WaveType.Defense;

        altarController.ChangeAltarDefenseState(StringTable.AltarDefenseStateDefense());

        boss_time_max = defenseData.GetByCategory(ConfigTable.GetRow(HotLevel.ToString()).GetBossMonsterId()).duration;
        boss_time_remain = boss_time_max;

        HotPoints = 8297f;

        KillUnits(monsters);

        isReadySummonBoss = false;
        defenseGenMonsterPos_l.gameObject.SetActive(true);
        defenseGenMonsterPos_r.gameObject.SetActive(true);
    }
    public void DefenseStage1()
    {
        game_mode = WaveType.Defense;

        altarController.ChangeAltarDefenseState(StringTable.AltarDefenseStateDefenseHalf());

        boss_time_max = defenseData.GetByCategory(ConfigTable.GetRow(HotLevel.ToString()).GetBossMonsterId()).duration;
        boss_time_remain = boss_time_max;

        HotPoints = 4558f;

        KillUnits(monsters);

        isReadySummonBoss = false;
        defenseGenMonsterPos_l.gameObject.SetActive(true);
        defenseGenMonsterPos_r.gameObject.SetActive(true);
    }
    /// <summary>
    /// Removes from honorChangedHandlers.
    /// </summary>
    public void RemoveTownLoadedHandler(Action value)
    {
        honorChangedHandlers -= value;
    }


    /// <summary>
    /// Spends value of currency id, with the branch chosen by the record's value method. Each
    /// branch checks the balance, deducts through the matching Add call with -value and returns
    /// true; a shortfall shows a toast and returns false. Example: 10 gems and a value of 4 leave
    /// 6. An unknown method returns false without a toast.
    /// </summary>
    public bool TrySpendCostById(int id, int value)
    {
        string value_method = CurrencyTable.GetRecord(id.ToString()).GetValueMethod();

        if (value_method == StringTable.StringAt1017())
        {
            if (HonorCount >= value)
            {
                AddHonor(-value);
                return true;
            }
            else
            {
                UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.NotEnoughHonorKey(), null), StringTable.NotEnoughTag(), null, 0f);
                UnityEngine.Debug.Log(StringTable.NotEnoughHonorLog());
                return false;
            }
        }
        else if (value_method == StringTable.ValueMethodCoin())
        {
            if (CoinCount >= value)
            {
                AddCoin(-value);
                return true;
            }
            else
            {
                UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.NotEnoughCoinKey(), null), StringTable.NotEnoughTag(), null, 0f);
                UnityEngine.Debug.Log(StringTable.NotEnoughCoinLog());
                return false;
            }

        }
        else if (value_method == StringTable.ValueMethodGem())
        {
            if (GemCount >= value)
            {
                AddGem(-value);
                return true;
            }
            else
            {
                UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.NotEnoughGemKey(), null), StringTable.NotEnoughTag(), null, 0f);
                UnityEngine.Debug.Log(StringTable.NotEnoughGemLog());
                return false;
            }

        }
        else if (value_method == StringTable.ValueMethodItem())
        {
            // Items are spent through AddReward with a negative amount; a missing key or a short
            // count falls through to the final false.
            if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(id.ToString()))
            {
                if (MenuDataManager.Instance.inventoryDataDict[id.ToString()] >= value)
                {
                    AddReward(id.ToString(), -value);
                    return true;
                }
                else
                {
                    UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.NotEnoughItemKey(), null), StringTable.NotEnoughTag(), null, 0f);
                }
            }
            else
            {
            	UIController.instance.CreateToastMessage(MainController.Instance.i18N_Controller.GetLocalizedString(StringTable.NotEnoughItemKey(), null), StringTable.NotEnoughTag(), null, 0f);
            	UnityEngine.Debug.Log(StringTable.NotEnoughItemKey());
            }
            
        }
        return false;
    }

    /// <summary>
    /// Works like SpawnCrystal, but loads the prefab from CrystalPrefabPath and places it at a
    /// fixed z.
    /// </summary>
    public void PlaceAltarCrystal()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, altarController.summon_anchor.transform, -566f);

        GameObject herb = Resources.Load<GameObject>(StringTable.CrystalPrefabPath());
        crystal = Instantiate(herb, new Vector3(altar.transform.position.x, altar.transform.position.y - 496f, 2411f), Quaternion.identity);

        StartCoroutine(PlaceCrystalDelayed());
    }

    public MemberUnit GetMemberUnitByGuid(string guid)
    {
        if (GetCachedObject(guid) == null)
        {
            return null;
        }

        if (GetCachedObject(guid).GetComponent<HeroManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<HeroManager>().heroUnit;
        }
        else if (GetCachedObject(guid).GetComponent<MonsterManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<MonsterManager>().monsterUnit;
        }
        else if (GetCachedObject(guid).GetComponent<EggManager>() != null)
        {
            return GetCachedObject(guid).GetComponent<EggManager>().eggUnit;
        }

        else
        {
            return null;
        }
    }

    /// <summary>
    /// Counts the same way as CountFreeLanes.
    /// </summary>
    public int GetLockedMemberCount()
    {
        int result = 0;
        foreach (KeyValuePair<string, List<bool>> guidList in MonsterUnlockStates)
        {
            if (!guidList.Value[0] && !guidList.Value[1])
            {
                result++;
            }
        }

        return result;
    }

    /// <summary>
    /// Writes honorCount and raises honorChangedHandlers only when the value changes.
    /// </summary>
    public void UpdatePreviousCoinCount(long value)
    {
        if (honorCount != value)
        {
            honorCount = value;
            honorChangedHandlers?.Invoke();
        }
    }
}
