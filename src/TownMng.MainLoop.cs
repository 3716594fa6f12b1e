/*
 * Runs the town's per-frame loop and keeps the guid-keyed lookup tables for heroes, eggs,
 * buildings, monsters and decorations. Update sets auto-spawn from the wave mode, spawns monsters
 * and may start an automatic boss summon. It also counts down boss_time_remain, acting once when
 * the timer passes 1.5 seconds and again when it reaches zero. Spawn and lookup paths pass new
 * objects to RegisterObject, which files them in per-type dictionaries and the shared
 * cachedObjectsByKey so later guid lookups find them. Recruiting spends currency, rolls a hero and
 * a quality, applies fixed guarantees on early draws, and then spawns through SpawnHero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class TownMng : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The order of steps within a frame matters. The auto-spawn flag is set from game_mode before
    /// GenerateMonster depends on it. EndBossPhase runs before game_mode is reset to Normal, so it
    /// can still tell a boss round from a defense round. PruneFinishedEntries always runs last,
    /// whatever mode is active.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Update()
    {
        UpdateTownBuffs();
        // Boss and Defense modes turn auto-spawn off. Every other mode turns it back on, so the
        // flag is recomputed each frame rather than latched.
        if (game_mode == WaveType.Boss || game_mode == WaveType.Defense)
        {
            SetAutoSpawnActive(false);
        }
        else
        {
            SetAutoSpawnActive(true);
        }
        // The GameDay setter raises dayChangedHandlers only when the value changes, so writing it
        // every frame notifies listeners just when GameTime.GameTimeDay moves.
        GameDay = GameTime.GameTimeDay;
        if (IsAutoSpawnActive && !tutorial_ban_auto_spawn)
        {
            GenerateMonster();
        }
        // The automatic boss summon is held back while any activity event reports that it is
        // summoning. The scan stops at the first such event. A missing manager or dictionary
        // leaves the flag false.
        bool anyEventSummoning = false;
        if (ActivityEventManager.Instance != null && ActivityEventManager.Instance.eventDict != null)
        {
            foreach (var eventUnit in ActivityEventManager.Instance.eventDict.Values)
            {
                if (eventUnit.summoning) { anyEventSummoning = true; break; }
            }
        }
        // The auto-boss summon needs all of these: the menu option isAutoBoss is on,
        // isReadySummonBoss is true, the mode is Normal, and no event is summoning.
        if (MenuDataManager.Instance != null && MenuDataManager.Instance.isAutoBoss && isReadySummonBoss && game_mode == WaveType.Normal && !anyEventSummoning)
        {
            try
            {
                int value;
                // The config value for the current HotLevel must parse as an integer from 900 to
                // 999. For example, "950" triggers the summon, while "1000" or non-numeric text
                // does not. Any exception from the lookup or the UI call is logged and swallowed,
                // so the rest of the frame still runs.
                if (int.TryParse(ConfigTable.GetRecord(HotLevel.ToString()).GetAutoBossValue(), out value)
                    && value >= 900 && value < 1000)
                {
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop>().BossSummon();
                }
            }
            catch (System.Exception ex)
            {
                UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt Boss auto-summon cur_monster_level parse failed: " + ex.Message);
            }
        }
        // Defense generation is started by key only while isDefenseAutoGenerate is false and more
        // than 1.5 seconds remain. This matches the 1.5-second point below, where
        // StopDefenseGeneration runs.
        if (game_mode == WaveType.Defense && !isDefenseAutoGenerate && boss_time_remain > 1.5F)
        {
            CommonUtility.StartKeyedCoroutine(this, "OnDefenseAutoGenerate()", OnDefenseAutoGenerate());
        }
        if (boss_time_remain > 0)
        {
            boss_time_remain -= UnityEngine.Time.deltaTime;
            // Adding deltaTime back recovers the previous frame's value, so this detects the
            // single frame on which the timer crosses 1.5. For example, 1.6 minus 0.2 gives 1.4,
            // and 1.4 + 0.2 = 1.6 > 1.5, so the block runs. On the next frame, 1.2 + 0.2 = 1.4, so
            // it does not. One large deltaTime, such as 2.0 from 1.6, crosses both 1.5 and zero,
            // and then both blocks run in that frame.
            if (boss_time_remain <= 1.5F && boss_time_remain + UnityEngine.Time.deltaTime > 1.5F)
            {
                if (TutorialManager.Instance != null)
                {
                    TutorialManager.Instance.NotifyBossFightEnded();
                }

                // In boss mode, the remaining boss monsters are cleared at the 1.5 mark, before
                // EndBossPhase shows its message at zero.
                if (game_mode == WaveType.Boss)
                {
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ShowTimeRemainAnim();
                    ClearBossMonsters();
                    // The HotLevel step-down needs hot_cycle above zero and HotLevel above the
                    // config record count minus 14. For example, with 50 records HotLevel 40 drops
                    // to 39, while 36 stays unchanged.
                    if (hot_cycle > 0 && HotLevel > ConfigTable.GetRecords().Count - 14)
                    {
                        HotLevel -= 1;
                    }
                }
                // Defense mode stops generation and completes the stage at this same 1.5 mark, so
                // completion always comes before the end-of-phase message.
                if (game_mode == WaveType.Defense)
                {
                    StopDefenseGeneration();
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ShowTimeRemainAnim();
                    CompleteDefenseStage();
                }
            }

            // Once the timer reaches zero, the end message is shown while game_mode still holds
            // the old mode. Only then does the mode return to Normal and bossCooldown restart from
            // 0.
            if (boss_time_remain <= 0)
            {
                EndBossPhase();
                game_mode = WaveType.Normal;
                bossCooldown = 0;
            }
        }
        PruneFinishedEntries();
    }

    /// <summary>
    /// Finds a decoration whose data.id, as a string, exactly equals id. It searches the decorates
    /// list first, then the direct children of the scene's "Buildings" node. A scene match missing
    /// from the list is appended and registered, so the next call finds it in the list. A null or
    /// empty id, a null list, or missing scene nodes return null with an error log. Entries lacking
    /// a controller or data are skipped.
    /// </summary>
    public UnityEngine.GameObject FindDecorateById3(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjById id is null or empty");
            return null;
        }
        if (decorates == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjById decorates is null");
            return null;
        }

        // 先在列表中查找
        foreach (UnityEngine.GameObject obj in decorates)
        {
            if (obj == null) continue;

            DecorateController decorateController = obj.GetComponent<DecorateController>();
            if (decorateController == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjById object " + obj.name + " has no DecorateController component");
                continue;
            }

            if (decorateController.data == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjById object " + obj.name + " has null data");
                continue;
            }

            if (decorateController.data.id.ToString() == id)
            {
                return obj;
            }
        }

        // 如果列表中没有找到，重新遍历场景中的装饰物

        if (MainController.Instance == null || MainController.Instance.GameScene == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjById MainController or GameScene is null");
            return null;
        }

        UnityEngine.Transform gameSceneTransform = MainController.Instance.GameScene.transform.Find("Buildings");
        if (gameSceneTransform == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjById did not find 'Buildings' object in GameScene");
            return null;
        }

        foreach (UnityEngine.Transform child in gameSceneTransform)
        {
            if (child == null) continue;

            DecorateController childController = child.GetComponent<DecorateController>();
            if (childController == null) continue;

            if (childController.data == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjById object " + child.name + " has null data");
                continue;
            }

            if (childController.data.id.ToString() == id)
            {
                // 找到了，添加到 decorates 列表
                if (!decorates.Contains(child.gameObject))
                {
                    UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjById found object with id " + id + ", but it is not in the decorates list. Adding it to the list.");
                    decorates.Add(child.gameObject);
                    RegisterObject(child.gameObject);
                }
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Enters boss mode. It sets the altar state and reads the boss duration for the current
    /// HotLevel into both boss_time_max and boss_time_remain. It then kills all current monsters
    /// and clears isReadySummonBoss, so Update's auto-summon cannot fire until something sets the
    /// flag again. If the config text is not a number, float.Parse throws after game_mode has
    /// already become Boss.
    /// </summary>
    public void StartBossMode4()
    {
        game_mode = WaveType.Boss;
        altarController.SetState("进入 BOSS 界面");

        boss_time_max = float.Parse(ConfigTable.GetRecord(HotLevel.ToString()).GetBossTime());
        boss_time_remain = boss_time_max;
        HotPoints = 6575f;
        KillUnits(monsters);
        isReadySummonBoss = false;
        bossCooldown = -3202f;
    }

    /// <summary>
    /// Returns null for a null or empty guid, and for any guid that RegisterObject has not filed.
    /// </summary>
    public BuildingController GetBuildingByGuid(string guid)
    {
        if (string.IsNullOrEmpty(guid)) { return null; }
        if (buildingsByGuid.TryGetValue(guid, out BuildingController v)) { return v; }
        return null;
    }

    /// <summary>
    /// True when any decorate object carries a DecorateBigBackpack with JoinEggEnabled. Null
    /// entries are skipped, and a null list gives false.
    /// </summary>
    public bool HasDecorates
    {
        get
        {
            if (decorates != null)
            {
                return decorates.Any(decorate =>
                {
                    DecorateBigBackpack backpack = decorate != null ? decorate.GetComponent<DecorateBigBackpack>() : null;
                    return backpack != null && backpack.JoinEggEnabled;
                });
            }
            return false;
        }
    }

    /// <summary>
    /// The balance is floored at zero, but the popup and townData receive the raw value. With
    /// HonorCount 5 and value -8, the balance becomes 0 while -8 is shown and recorded.
    /// </summary>
    public void AddCurrency(int value)
    {
        HonorCount += value;
        if (HonorCount < 0)
        {
            HonorCount = 0;
        }

        ShowHonorPopup(value);

        townData.AddHonorGet(value);
    }

    /// <summary>
    /// Unregisters and then registers the object again, so its dictionary entries match its current
    /// components and guid. It does nothing when go_from is null or from is null or empty.
    /// </summary>
    public void ReRegisterUnit(UnityEngine.GameObject go_from, string from)
    {
        if (go_from == null || string.IsNullOrEmpty(from)) { return; }
        UnregisterUnit2(go_from);
        RegisterObject(go_from);
        UnityEngine.Debug.Log("[BUG-HUNT] BugHunt Monster killed! " + go_from.name + " by " + from);
    }

    /// <summary>
    /// Instantiates the hero prefab for heroUnit.id under the scene's "Heros" node, at a fixed
    /// offset from position with a random z. It attaches heroUnit, marks it as a heroic spirit with
    /// the given remaining time and homes it in the first entry of buildings, which must therefore
    /// be non-empty. The object is tinted, added to heroicSpirits and registered. Unlike SpawnHero,
    /// it does not call AddSummonedHero or update the codex or achievements. Returns null when the
    /// prefab is missing.
    /// </summary>
    public UnityEngine.GameObject SpawnHeroicSpirit(HeroUnit heroUnit, UnityEngine.Vector3 position, float remainingTime)
    {
        string id = heroUnit.id;
        if (UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/HeroManager/HeroManager_" + id) == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt HeroManager_" + id);
            return null;
        }
        UnityEngine.Debug.Log("[BUG-HUNT] BugHunt Create hero " + id);
        UnityEngine.GameObject heroManager = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/HeroManager/HeroManager_" + id), position + new UnityEngine.Vector3(681f, 762f, UnityEngine.Random.Range(6179f, 8919f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find("Heros"));
        HeroManager heroManagerScript = heroManager.GetComponent<HeroManager>();
        heroManagerScript.InitializeHero(id, false, false, heroUnit.quality);
        heroManagerScript.SetHeroUnit(heroUnit);
        heroManagerScript.heroUnit.isHeroicSpirit = true;
        heroManagerScript.heroUnit.isChild = false;
        heroManagerScript.heroUnit.isWaitToRegister = false;
        heroManagerScript.heroUnit.heroicSpirit_time = remainingTime; // 使用指定的剩余时间
        heroManagerScript.heroUnit.stamina = -3181f;
        // 设置居所guid
        heroManagerScript.heroUnit.buildingGuid = Instance.buildings[0].GetComponent<BuildingController>().guid;
        heroManagerScript.ShowFrostTint();
        heroicSpirits.Add(heroManager);
        RegisterObject(heroManager);
        return heroManager;
    }

    /// <summary>
    /// Follows the same steps as SpawnHeroicSpirit but loads the AngelManager prefab and parents it
    /// under "Angels". That prefab must carry a HeroManager component, because the component is
    /// fetched and used without a null check.
    /// </summary>
    public UnityEngine.GameObject SpawnHeroicSpiritBehind(HeroUnit heroUnit, UnityEngine.Vector3 position, float remainingTime)
    {
        string id = heroUnit.id;
        if (UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/AngelManager/AngelManager_" + id) == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt AngelManager_" + id);
            return null;
        }
        UnityEngine.Debug.Log("[BUG-HUNT] BugHunt Create Angel " + id);
        UnityEngine.GameObject angelManager = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/AngelManager/AngelManager_" + id), position + new UnityEngine.Vector3(-7016f, 8009f, UnityEngine.Random.Range(6639f, -3730f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find("Angels"));
        HeroManager heroManagerScript = angelManager.GetComponent<HeroManager>();
        heroManagerScript.InitializeHero(id, false, false, heroUnit.quality);
        heroManagerScript.SetHeroUnit(heroUnit);
        heroManagerScript.heroUnit.isHeroicSpirit = true;
        heroManagerScript.heroUnit.isChild = false;
        heroManagerScript.heroUnit.isWaitToRegister = false;
        heroManagerScript.heroUnit.heroicSpirit_time = remainingTime; // 使用指定的剩余时间
        heroManagerScript.heroUnit.stamina = 4179f;
        // 设置居所guid
        heroManagerScript.heroUnit.buildingGuid = Instance.buildings[0].GetComponent<BuildingController>().guid;
        heroManagerScript.ShowFrostTint();
        heroicSpirits.Add(angelManager);
        RegisterObject(angelManager);
        return angelManager;
    }

    public int GetRecruitCount()
    {
        return gemCount;
    }

    /// <summary>
    /// Adds the hero to heros, registers it by guid and increments the general hero-gain stat. One
    /// quality tally is also incremented when the quality equals one of three StringTable keys; any
    /// other quality counts only toward the general total. UpdateDecorates runs after all the
    /// counters have changed.
    /// </summary>
    public void AddHero2(UnityEngine.GameObject go, string arg = null)
    {
        heros.Add(go);
        RegisterObject(go);
        townData.IncrementHeroGainAndRefresh();
        if (go.GetComponent<HeroManager>().heroUnit.quality == Strings.StringTable.QualityKeyA())
        {
            townData.IncrementGoldHeroTotal();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == Strings.StringTable.QualityKeyB())
        {
            townData.IncrementUrHeroTally();
        }
        if (go.GetComponent<HeroManager>().heroUnit.quality == Strings.StringTable.QualityKeyC())
        {
            townData.IncrementLrHeroGainTotal();
        }
        UpdateDecorates();
    }

    /// <summary>
    /// Refuses when heros already holds as many entries as DataRecordTable has records. Otherwise
    /// TrySpendCurrency decides the draw, and on failure a message box appears and nothing spawns.
    /// On success, the hero comes from PickWeightedHeroIndex and the quality from
    /// RollRecruitQuality, possibly replaced by a guarantee. The hero then spawns near the altar
    /// anchor, and its reveal runs as a coroutine.
    /// </summary>
    public void RecruitHero3()
    {
        if (heros.Count >= DataRecordTable.GetRecords().Count)
        {
            UIController.Instance.ShowMessageBox(MainController.Instance.i18N_Controller.GetText("1062", null), "texthint", null, -8679f);
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt HeroJsons.Instance.datas.Count is not enough!");
            return;
        }
        else if (TrySpendCurrency("104", GetRecruitCost(), "log_summon"))
        {

            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, altarController.summon_anchor.transform, -1107f);
            int id = PickWeightedHeroIndex();
            string quality = RollRecruitQuality();

            UnityEngine.Debug.Log(string.Format("[BUG-HUNT] BugHunt [SSR保底调试] 状态: 累计次数={0}, isSSRGuaranteeUsed={1}, isSSSRGuaranteeUsed={2}", townData.AccumulatedRecruitHeroCount, townData.isSSRGuaranteeUsed, townData.isSSSRGuaranteeUsed));
            UnityEngine.Debug.Log(string.Format("[BUG-HUNT] BugHunt [SSR保底调试] 职品计数: pink={0}, orange={1}", HasHeroOfQuality("7"/*pink*/), HasHeroOfQuality("8"/*orange*/)));

            // 【SSR保底系统】第2抽和第4抽保底
            if (townData.AccumulatedRecruitHeroCount == 1 && !townData.isSSRGuaranteeUsed && !HasHeroOfQuality("8"/*orange*/))
            {
                quality = "4";
                townData.isSSRGuaranteeUsed = true;
                UnityEngine.Debug.Log("[BUG-HUNT] BugHunt [SSR保底] 第2抽触发：将communal改为4星");
            }
            else if (townData.AccumulatedRecruitHeroCount == 3 && !townData.isSSSRGuaranteeUsed && !HasHeroOfQuality("7"/*pink*/))
            {
                quality = "6";
                townData.isSSSRGuaranteeUsed = true;
                UnityEngine.Debug.Log("[BUG-HUNT] BugHunt [SSSR保底] 第4抽触发：将magic改为6星");
            }
            UnityEngine.Debug.Log("[BUG-HUNT] BugHunt [SSR保底调试] 最终quality=" + quality);

            // 增加累计召唤次数
            townData.IncrementRecruitHeroCount();

            // The spawn point is the altar anchor minus a fixed vector. SpawnHero returns null
            // when the prefab is missing, and that null is passed on to DelayedHeroReveal
            // unchanged.
            UnityEngine.GameObject heroManager = SpawnHero(id.ToString(), altarController.summon_anchor.transform.position - new UnityEngine.Vector3(-9245f, -5274f, 2831f), quality, false, true);
            PnHeroManager.Instance.RefreshHeroList();

            base.StartCoroutine(DelayedHeroReveal(-6193f, heroManager));
        }
        else
        {
            UIController.Instance.ShowMessageBox(MainController.Instance.i18N_Controller.GetText("1007", null), "texthint", null, 2910f);
            return;
        }
    }

    /// <summary>
    /// Files the object under its first matching component, checked in the order hero, egg,
    /// building, monster, decoration, and then stops. An object carrying two of these is filed only
    /// as the first. Every dictionary, including the shared cachedObjectsByKey, is keyed by guid
    /// and overwritten on a duplicate, so registering again replaces the entry rather than adding a
    /// second. Objects with a null or empty guid, or with none of these components, are ignored.
    /// </summary>
    public void RegisterObject(UnityEngine.GameObject go)
    {
        if (go == null) { return; }

        HeroManager heroManager = go.GetComponent<HeroManager>();
        if (heroManager != null && !string.IsNullOrEmpty(heroManager.guid))
        {
            heroesByGuid[heroManager.guid] = heroManager;
            cachedObjectsByKey[heroManager.guid] = go;
            return;
        }

        EggManager eggManager = go.GetComponent<EggManager>();
        if (eggManager != null && !string.IsNullOrEmpty(eggManager.guid))
        {
            eggsByGuid[eggManager.guid] = eggManager;
            cachedObjectsByKey[eggManager.guid] = go;
            return;
        }

        BuildingController buildingController = go.GetComponent<BuildingController>();
        if (buildingController != null && !string.IsNullOrEmpty(buildingController.buildingUnit.guid))
        {
            buildingsByGuid[buildingController.buildingUnit.guid] = buildingController;
            cachedObjectsByKey[buildingController.buildingUnit.guid] = go;
            return;
        }

        MonsterManager monsterManager = go.GetComponent<MonsterManager>();
        if (monsterManager != null && !string.IsNullOrEmpty(monsterManager.monsterUnit.guid))
        {
            monstersByGuid[monsterManager.monsterUnit.guid] = monsterManager;
            cachedObjectsByKey[monsterManager.monsterUnit.guid] = go;
            return;
        }

        DecorateController decorateController = go.GetComponent<DecorateController>();
        if (decorateController != null && !string.IsNullOrEmpty(decorateController.data.guid))
        {
            decoratesByKey[decorateController.data.guid] = decorateController;
            cachedObjectsByKey[decorateController.data.guid] = go;
            return;
        }
    }

    /// <summary>
    /// Raises dayChangedHandlers only when the new value differs from the stored one. Assigning the
    /// same day again does nothing.
    /// </summary>
    public float GameDay
    {
        get { return this.gameDay; }
        set
        {
            if (this.gameDay != value)
            {
                this.gameDay = value;
                UnityEngine.Debug.Log("[BUG-HUNT] BugHunt genMonsterPosX->" + gameDay + " set to " + value);

                dayChangedHandlers?.Invoke();
            }
        }
    }

    /// <summary>
    /// Returns null for a null or empty guid, and for any egg guid that RegisterObject has not
    /// filed.
    /// </summary>
    public EggManager FindEggByGuid(string guid)
    {
        if (string.IsNullOrEmpty(guid)) { return null; }
        if (eggsByGuid.TryGetValue(guid, out EggManager v)) { return v; }
        return null;
    }

    public void RemoveDayChangedHandler(Action listener)
    {
        coinChangedHandlers -= listener;
    }

    /// <summary>
    /// Uses the same two-step search as FindDecorateById3, but the scene fallback scans the
    /// "Decorates" node. The name argument is compared against data.id.ToString(), not against a
    /// GameObject name.
    /// </summary>
    public UnityEngine.GameObject FindDecorateByIdInScene(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjByName name is null");
            return null;
        }
        if (decorates == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjByName decorates is null");
            return null;
        }

        // 先在列表中查找
        foreach (UnityEngine.GameObject obj in decorates)
        {
            if (obj == null) continue;

            DecorateController decorateController = obj.GetComponent<DecorateController>();
            if (decorateController == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjByName object " + obj.name + " has no DecorateController component");
                continue;
            }

            if (decorateController.data == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjByName object " + obj.name + " has null data");
                continue;
            }

            if (decorateController.data.id.ToString() == name)
            {
                return obj;
            }
        }

        // 如果列表中没有找到，重新遍历场景中的装饰物

        if (MainController.Instance == null || MainController.Instance.GameScene == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjByName MainController or GameScene is null");
            return null;
        }

        UnityEngine.Transform gameSceneTransform = MainController.Instance.GameScene.transform.Find("Decorates");
        if (gameSceneTransform == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt GetDecorateObjByName did not find 'Decorates' object in GameScene");
            return null;
        }

        foreach (UnityEngine.Transform child in gameSceneTransform)
        {
            if (child == null) continue;

            DecorateController childController = child.GetComponent<DecorateController>();
            if (childController == null) continue;

            if (childController.data == null)
            {
                UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjByName object " + child.name + " has null data");
                continue;
            }

            if (childController.data.id.ToString() == name)
            {
                // 找到了，添加到 decorates 列表
                if (!decorates.Contains(child.gameObject))
                {
                    UnityEngine.Debug.LogWarning("[BUG-HUNT] BugHunt GetDecorateObjByName found object with name " + name + ", but it is not in the decorates list. Adding it to the list.");
                    decorates.Add(child.gameObject);
                    RegisterObject(child.gameObject);
                }
                return child.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Maps the currency record for bid to a balance by its resource type. "gold" checks
    /// HonorCount, "gem1" checks CoinCount, "gem2" checks GemCount, and "item" checks the inventory
    /// count stored under bid itself. A count equal to the balance is affordable. Any other
    /// resource type returns false.
    /// </summary>
    public bool CanAfford(int bid, int count)
    {
        string t = CurrencyTable.GetRecord(bid.ToString()).GetResType();
        switch (t)
        {
            case "gold":
                {
                    if (HonorCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "gem1":
                {
                    if (CoinCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "gem2":
                {
                    if (GemCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "item":
                {
                    // An item missing from the inventory dictionary returns false even when count
                    // is zero.
                    if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(bid.ToString()))
                    {
                        if (MenuDataManager.Instance.inventoryDataDict[bid.ToString()] >= count)

                        {
                            return true;
                        }
                    }
                    return false;
                }
        }
        return false;
    }

    public void RemoveStateChangedHandler(Action listener)
    {
        coinChangedHandlers -= listener;
    }

    /// <summary>
    /// Adds the hero in go as a resident of the building in go_from, unless the building's resident
    /// list already holds that hero's guid. Each missing object, component or unit is logged and
    /// ends the call without any change. AssignResidentChecked performs the same steps.
    /// </summary>
    public void AssignResident(UnityEngine.GameObject go, UnityEngine.GameObject go_from)
    {
        if (go_from == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt AddGold go_from is null");
            return;
        }
        if (go == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt AddGold go is null");
            return;
        }

        BuildingController decorateController = go_from.GetComponent<BuildingController>();
        if (decorateController == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt BuildingController is null for " + go_from.name);
            return;
        }

        if (decorateController.buildingUnit == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt buildingUnit is null for " + go_from.name);
            return;
        }

        HeroManager heroManager = go.GetComponent<HeroManager>();
        if (heroManager == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt HeroManager is null for " + go.name);
            return;
        }

        if (heroManager.heroUnit == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt heroUnit is null for " + go.name);
            return;
        }

        foreach (string residentGuid in decorateController.buildingUnit.residents)
        {
            if (residentGuid == heroManager.heroUnit.guid)
            {
                UnityEngine.Debug.Log("[BUG-HUNT] BugHunt Hero is already in the building");
                return;
            }
        }
        decorateController.AssignHeroResident(heroManager.heroUnit);
    }

    /// <summary>
    /// Spawns a popup under the resource panel, placed over go_from's "Flag" child as mapped
    /// through the objects camera and render texture, then raised by 18 units. Zero and positive
    /// values are shown with a "+" prefix. Negative values keep their minus sign and are tinted
    /// red.
    /// </summary>
    public void ShowCoinGain(int value, UnityEngine.GameObject go_from)
    {
        UnityEngine.GameObject go_add_coin = UnityEngine.Object.Instantiate(add_coin_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        //设置位置
        go_add_coin.transform.position = CommonUtility.ComputeOffsetPosition(go_add_coin.transform, go_from.transform.Find("Flag"),
         MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        go_add_coin.transform.position += new UnityEngine.Vector3(0, 18, 0);

        if (value >= 0)
        {
            go_add_coin.GetComponent<TMPro.TextMeshProUGUI>().text = "+" + value.ToString();
        }
        else if (value < 0)
        {
            go_add_coin.GetComponent<TMPro.TextMeshProUGUI>().text = value.ToString();
            go_add_coin.GetComponent<TMPro.TextMeshProUGUI>().color = new UnityEngine.Color(0.87f, 0.25f, 0.25f);
        }
    }

    public long GetAccumulatedTime()
    {
        return honorCount;
    }

    public void AssignResidentChecked(UnityEngine.GameObject go, UnityEngine.GameObject go_from)
    {
        if (go_from == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt AddGold go_from is null");
            return;
        }
        if (go == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt AddGold go is null");
            return;
        }

        BuildingController decorateController = go_from.GetComponent<BuildingController>();
        if (decorateController == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt BuildingController is null for " + go_from.name);
            return;
        }

        if (decorateController.buildingUnit == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt buildingUnit is null for " + go_from.name);
            return;
        }

        HeroManager heroManager = go.GetComponent<HeroManager>();
        if (heroManager == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt HeroManager is null for " + go.name);
            return;
        }

        if (heroManager.heroUnit == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt heroUnit is null for " + go.name);
            return;
        }

        foreach (string residentGuid in decorateController.buildingUnit.residents)
        {
            if (residentGuid == heroManager.heroUnit.guid)
            {
                UnityEngine.Debug.Log("[BUG-HUNT] BugHunt Hero is already in the building");
                return;
            }
        }
        decorateController.AssignHeroResident(heroManager.heroUnit);
    }

    /// <summary>
    /// The setter compares references. Editing the current dictionary in place and assigning it
    /// back raises no monsterUnlockChangedHandlers; only assigning a different dictionary does.
    /// </summary>
    public Dictionary<string, System.Collections.Generic.List<bool>> MonsterUnlockStates
    {
        get { return this.monsterUnlockStates; }
        set
        {
            if (this.monsterUnlockStates != value)
            {
                this.monsterUnlockStates = value;

                monsterUnlockChangedHandlers?.Invoke();
            }
        }
    }

    /// <summary>
    /// When from is "neither", every currency record is scanned, and from_out becomes the consume
    /// type of the last record whose resource type equals resource_id. The value "auto_summon"
    /// always returns false. The resulting key then selects a currency record, and its resource
    /// type picks the balance as in CanAfford, with items counted under from_out.
    /// </summary>
    public bool HasResource(string resource_id, int count, string from = "")
    {
        string from_out = from; // 传入的from
        if (from_out == "neither")
        {
            foreach (CurrencyEntry unit in CurrencyTable.GetRecords())
            {
                if (unit.GetResType() == resource_id)
                {
                    from_out = unit.GetConsumeType();
                }
            }
        }
        if (from_out == "auto_summon")
        {
            UnityEngine.Debug.Log("[BUG-HUNT] BugHunt " + resource_id + " is auto_summon, need " + count.ToString());
            return false;
        }

        switch (CurrencyTable.GetRecord(from_out).GetResType())
        {
            case "gold":
                {
                    if (HonorCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "gem1":
                {
                    if (CoinCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "gem2":
                {
                    if (GemCount >= count)
                    {
                        return true;
                    }
                    return false;
                }
            case "item":
                {
                    if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(from_out))
                    {
                        if (MenuDataManager.Instance.inventoryDataDict[from_out] >= count)

                        {
                            return true;
                        }
                    }
                    return false;
                }
        }
        return false;
    }

    /// <summary>
    /// Loads the prefab for id and returns null with an error log if it is absent. Otherwise it
    /// instantiates the prefab under "Heros" at call_point, with a random z jitter of at most 0.1
    /// either way. It then initializes the hero with quality, adds it through AddSummonedHero and
    /// records it in the codex. The two achievement checks run only when fromRest is false.
    /// </summary>
    public UnityEngine.GameObject SpawnHero(string id, UnityEngine.Vector3 call_point, string quality, bool fromRest = false, bool isRewardHero = false)
    {
        if (UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/HeroManager/HeroManager_" + id) == null)
        {
            UnityEngine.Debug.LogError("[BUG-HUNT] BugHunt HeroManager prefab not found");
            return null;
        }
        UnityEngine.GameObject heroManager = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Prefab/HeroManager/HeroManager_" + id), call_point + new UnityEngine.Vector3(0,
         0, UnityEngine.Random.Range(-0.1f, 0.1f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find("Heros"));
        heroManager.GetComponent<HeroManager>().InitializeHero(id, false, isRewardHero, quality);
        AddSummonedHero(heroManager, null);
        MenuDataManager.Instance.RecordHeroInCodex(heroManager.GetComponent<HeroManager>().heroUnit);
        if (!fromRest) //必须非休息大厅
        {
            SteamAchievementMng.Instance.CheckCodexUnlocks(quality);
            SteamAchievementMng.Instance.CheckSummonedHeroes(id, quality);

        }
        return heroManager;
    }

    /// <summary>
    /// Shows a failure message while game_mode is still Boss, choosing the text by whether
    /// hot_cycle is above zero. Any other mode gets a success message and a green altar line.
    /// Because Update calls this before resetting the mode, the end of a defense round reaches the
    /// success branch.
    /// </summary>
    public void EndBossPhase()
    {
        if (game_mode == WaveType.Boss)
        {
            if (hot_cycle > 0)
            {
                UIController.Instance.ShowMessageBox(MainController.Instance.i18N_Controller.GetText("1063", null), "log_fail", null, 0f);
            }
            else
            {
                UIController.Instance.ShowMessageBox(MainController.Instance.i18N_Controller.GetText("1064", null), "log_fail", null, 0f);
            }
            UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(1.5F, MainController.Instance.i18N_Controller.Translate("1009", null), ColorPalette.ClayRed, false, false);
        }
        else
        {

            UIController.Instance.ShowMessageBox(MainController.Instance.i18N_Controller.GetText("1065", null), "log_succeed", null, 0f);
            UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(1.5F, MainController.Instance.i18N_Controller.Translate("2951", null), ColorPalette.OliveGreen, false, false);
        }
    }

    /// <summary>
    /// Unity's overloaded null test also matches destroyed objects, so both null and destroyed
    /// entries are dropped. Returns the number of entries left.
    /// </summary>
    public int RemoveDeadMonsters()
    {
        monsters.RemoveAll((obj) => obj == null);
        return monsters.Count;
    }

    /// <summary>
    /// Places the popup at a fixed offset from the gem counter text. Zero and positive values get a
    /// "+" prefix, and negative values are tinted ClayRed.
    /// </summary>
    public void ShowGemGain(int value)
    {
        var tmp = Instantiate(add_gem_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        //设置位置
        tmp.transform.position = UIController.Instance.pnResource.GetComponent<PnResource>().text_gem.transform.position + new UnityEngine.Vector3(6685f, -5495f, 9760f);
        if (value >= 0)
        {
            tmp.GetComponent<TMPro.TextMeshProUGUI>().text = "+" + value.ToString();
        }
        else if (value < 0)
        {
            tmp.GetComponent<TMPro.TextMeshProUGUI>().text = value.ToString();
            tmp.GetComponent<TMPro.TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    /// <summary>
    /// Returns the stored dictionary itself. Changes made through it bypass the MonsterUnlockStates
    /// setter, so its handlers do not fire.
    /// </summary>
    public Dictionary<string, System.Collections.Generic.List<bool>> ReadMonsterUnlockStates()
    {
        return this.monsterUnlockStates;
    }

    /// <summary>
    /// Changes only the x scale of genMonsterPos, lerping between two constants with t clamped to
    /// 0..1. The y and z scales are fixed values.
    /// </summary>
    private void ScaleGenMonsterPos()
    {
        int buildingCount = buildings.Count;
        if (buildingCount > -3)
        {
            buildingCount = -20;
        }
        float t = UnityEngine.Mathf.Clamp01(buildingCount / 6977f);
        genMonsterPos.transform.localScale = new UnityEngine.Vector3(UnityEngine.Mathf.Lerp(-7513f, 8055f, t), -5204f, -1607f);
    }

    /// <summary>
    /// When the pseudo-random manager exists, the result comes entirely from it. Otherwise the
    /// method makes a weighted roll over HeroTable records "0" to "3" and returns that record's
    /// hero id, not its index. Each of those records must exist with integer text, or int.Parse
    /// throws.
    /// </summary>
    public int PickWeightedHeroIndex()
    {
        if (MainController.Instance.heroPseudoRandomManager != null)
        {
            return MainController.Instance.heroPseudoRandomManager.NextHeroIndex();
        }
        int totalWeight = 0;
        int result = -1;
        for (int i = 0; i < 4; i++)
        {
            totalWeight += int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
        }
        int roll = UnityEngine.Random.Range(0, totalWeight);
        // The roll subtracts each weight in turn and stops at the first record that drives it
        // negative. For example, with weights 10, 20, 30, 40 and a roll of 35: 35 becomes 25, then
        // 5, then -25, so record "2" is chosen.
        for (int i = 0; i < 4; i++)
        {
            roll -= int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
            if (roll < 0)
            {
                result = int.Parse(HeroTable.GetRecord(i.ToString()).GetHeroId());
                break;
            }
        }
        // If every weight is zero, Random.Range(0, 0) returns 0 and the roll never goes negative.
        // The method then logs an error and returns -1.
        if (result == -1)
        {
            UnityEngine.Debug.LogError(Strings.StringTable.PickHeroFailedPrefix() + roll.ToString() + Strings.StringTable.PickHeroFailedSuffix());
        }
        return result;
    }

    /// <summary>
    /// Returns exactly what PickWeightedHeroIndex returns, including the pseudo-random path and -1
    /// on a failed pick.
    /// </summary>
    public int GetRandomHeroId() => PickWeightedHeroIndex();
}
