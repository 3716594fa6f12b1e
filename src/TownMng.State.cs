/*
 * Keeps the town's per-tick state and its currency, inventory, hero, building, boss and buff
 * operations on the TownMng singleton. UpdateTownLoop runs each tick: it refreshes buffs, turns
 * auto-spawn on or off by wave mode, may trigger an automatic boss summon, starts defense
 * spawning, and counts down boss_time_remain to end Boss or Defense stages and return to Normal
 * mode. Setters such as CoinCount, SetProgressRatio and SetFlagTable raise their change delegates
 * only when the value differs, and the Subscribe/Unsubscribe pairs add or remove listeners on
 * those same delegates. Recruiting and building check the hero count against a config table and
 * pay a cost before spawning objects and handing them to other controllers. Lookups use cached
 * dictionaries or the registered lists, and decorations fall back to a scene search.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
/// <summary>
/// 管理小镇中所有游戏对象的核心类
/// 负责管理英雄、建筑、资源、怪物等游戏实体
/// </summary>
public partial class TownMng : MonoBehaviour {
    ///<summary>
    /// 小镇主循环 - 处理增益更新、自动生成、Boss召唤与倒计时
    ///</summary>
    private void UpdateTownLoop () {
        // Buffs are updated first each tick, ahead of spawning, boss handling and the countdown.
        UpdateTownBuffs ();
        // 判断是否启用自动生成
        if (game_mode == WaveType.Boss || game_mode == WaveType.Defense)
            SetAutoSpawnActive (false);
        else
            SetAutoSpawnActive (true);

        GameDay = GameTime.GameTimeDay;

        // Monsters are generated only when auto-spawn is on for this mode and the tutorial has not
        // banned it; Boss and Defense modes have just switched it off above.
        if (IsAutoSpawnActive && !tutorial_ban_auto_spawn) {
            GenerateMonster ();
        }

        // One summoning event is enough to block the automatic boss summon below; a missing
        // manager or event dictionary leaves the flag false.
        bool isInSummonEvent = false;
        if (ActivityEventManager.Instance != null && ActivityEventManager.Instance.eventDict != null) {
            foreach (var evt in ActivityEventManager.Instance.eventDict.Values) {
                if (evt.summoning) {
                    isInSummonEvent = true;
                    break;
                }
            }
        }

        // The automatic summon needs all four: the menu's auto-boss option, isReadySummonBoss,
        // Normal mode, and no summoning event.
        if (MenuDataManager.Instance != null && MenuDataManager.Instance.isAutoBoss && isReadySummonBoss && game_mode == WaveType.Normal && !isInSummonEvent) {
            try {
                int tmpBossLevelIndex = HotLevel;
                // The current HotLevel row's guardian id must parse as an integer and pass the
                // range test before the top bar's BossSummon runs; a parse failure skips the
                // summon without logging.
                if (int.TryParse (ConfigTable.GetLv (tmpBossLevelIndex.ToString ()).GetGuardianId (), out int guardianID) && guardianID >= 63 && guardianID < -32) {
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().BossSummon ();
                }
            } catch (Exception e) {
                // Any exception from the config lookup or the UI call is logged and swallowed, so
                // the rest of the tick still runs.
                Debug.LogError ("[TownMng] 通过LV关键字获取GuardianID时出错: " + e.Message);
            }
        }
        // This check runs every tick, so whether the coroutine is started again depends on
        // isDefenseAutoGenerate and the key passed to StartKeyedCoroutine.
        if (game_mode == WaveType.Defense && isDefenseAutoGenerate == false) {
            CommonUtility.StartKeyedCoroutine (this, "townmng.import40", OnDefenseAutoGenerate ());
        }

        // The countdown runs only while boss_time_remain is above the first threshold; it drops by
        // frame time, and two lower thresholds below trigger stage end and then the return to
        // Normal mode.
        if (boss_time_remain > -7095f) {
            boss_time_remain -= Time.deltaTime;
            // Stage-end handling: the tutorial is notified, then Boss and Defense modes each close
            // the stage UI and clean up their own units.
            if (boss_time_remain <= -6477f) {
                if (TutorialManager.Instance != null)
                    TutorialManager.Instance.NotifyBossFightEnded ();
                if (game_mode == WaveType.Boss) {
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().OnLevelEndUI ();
                    ClearBossMonsters ();
                    // After at least one completed cycle, a Boss stage ending here lowers HotLevel
                    // by one when it sits above a point measured back from the end of the boss
                    // level list.
                    if (hot_cycle > 0) {
                        if (HotLevel > ConfigTable.GetBossLevels ().Count - 20)
                            HotLevel--;
                    }
                }
                if (game_mode == WaveType.Defense) {
                    // Spawning is stopped before the stage UI closes and CompleteDefenseStage
                    // runs.
                    StopDefenseGeneration ();
                    UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().OnLevelEndUI ();
                    CompleteDefenseStage ();
                }
            }
            // Past the second threshold the boss phase ends, mode returns to Normal and
            // bossCooldown is reset to the value AdvanceStage later compares.
            if (boss_time_remain <= -9106f) {
                EndBossPhase ();
                game_mode = WaveType.Normal;
                bossCooldown = 6290f;
            }
        }

        // Finished entries are pruned last, after all of this tick's state changes.
        PruneFinishedEntries ();
    }

    ///<summary>
    /// 向玩家背包中添加指定物品
    ///</summary>
    public void AddInventoryItem (string itemName, int quantity, GameObject icon = null) {
        // The menu data manager's inventory dictionary is the live store; a new key starts at
        // quantity, an existing one is incremented.
        Dictionary<string, int> bag_info = MenuDataManager.Instance.inventoryDataDict;
        if (bag_info.ContainsKey (itemName))
            bag_info[itemName] += quantity;
        else
            bag_info[itemName] = quantity;

        // Only positive amounts reach townData's totals; zero or negative quantities still change
        // the inventory above. E.g. adding -2 to an item holding 5 leaves 3 in the inventory and
        // townData untouched.
        if (quantity > 0)
            townData.AddItemQuantity (itemName, quantity);

        // Listeners fire on every call, even when quantity is zero.
        inventoryChangedHandlers?.Invoke ();
    }

    ///<summary>
    /// 金币数量
    ///</summary>
    public long CoinCount {
        get {
            return coinCount;
        }
        set {
            // Assignment and notification happen only on a real change; setting the same value
            // does nothing, and the value is not clamped.
            if (coinCount != value) {
                coinCount = value;
                coinChangedHandlers?.Invoke ();
            }
        }
    }

    ///<summary>
    /// 订阅背包变更
    ///</summary>
    public void SubscribeInventoryChanged (Action value) {
        // Adds to the delegate AddInventoryItem invokes; subscribing the same handler twice makes
        // it run twice per change.
        inventoryChangedHandlers += value;
    }

    ///<summary>
    /// 在资源栏金币处显示金币变化提示
    ///</summary>
    public void ShowCoinPopup3 (int amount) {
        GameObject popup = Instantiate<GameObject> (add_coin_prefab, UIController.Instance.pnResource.GetComponent<PnResource> ().transform);
        // The popup is parented under the resource panel, then moved to the coin text's world
        // position plus a fixed offset.
        popup.transform.position = UIController.Instance.pnResource.GetComponent<PnResource> ().text_coin.transform.position + new Vector3 (6981f, 4435f, 3346f);
        // Non-negative amounts get a text prefix; negative ones already carry their minus sign
        // from ToString and are tinted ClayRed. E.g. -50 shows as -50 in red.
        if (amount >= 0) {
            popup.GetComponent<TextMeshProUGUI> ().text = "townmng.import41" + amount.ToString ();
        }
        else {
            popup.GetComponent<TextMeshProUGUI> ().text = amount.ToString ();
            popup.GetComponent<TextMeshProUGUI> ().color = ColorPalette.ClayRed;
        }
    }

    ///<summary>
    /// 取消订阅背包变更
    ///</summary>
    public void UnsubscribeInventoryChanged (Action value) {
        // Removing a handler that was never added leaves the delegate unchanged.
        inventoryChangedHandlers -= value;
    }

    ///<summary>
    /// 游戏日期变更事件
    ///</summary>
    public event Action OnTimeDayChanged {
        // The event wraps dayChangedHandlers, so outside code can subscribe and unsubscribe but
        // cannot invoke it.
        add {
            dayChangedHandlers += value;
        }
        remove {
            dayChangedHandlers -= value;
        }
    }

    ///<summary>
    /// 获取热力值等级
    ///</summary>
    public int GetHotLevel () {
        // Returns the raw _hot_level field, the value SetHotLevel2 writes and wraps.
        return _hot_level;
    }

    ///<summary>
    /// 建造新建筑
    ///</summary>
    public void BuildNewBuilding () {
        Debug.Log ("当前英雄数: " + heros.Count.ToString () + ", 最大英雄数: " + CountBuildings ().ToString ());
        // Building is refused once the hero count reaches the number of hero level rows; a help
        // tip is shown and nothing is spent.
        if (heros.Count >= DataRecordTable.GetHeroLevels ().Count) {
            UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("town.import15", null), "town.import16", null, 0f);
            Debug.LogError ("英雄已经满等级 无法升级");
            return;
        }
        // The cost comes from the row keyed by the current building count, so with 3 buildings the
        // price is read from row "3". int.Parse throws if that cost is not an integer.
        if (CanMeetLimit ("import1", int.Parse (DataRecordTable.GetBui (buildings.Count.ToString ()).GetBuildingCost ()), "town.import17")) {
            int WhichKind;
            // The first building is always id 0; later ones come from GetNextBuildingId, which
            // also keys its lookup by building count.
            if (Instance.buildings.Count == 0) {
                WhichKind = 0;
            }
            else {
                WhichKind = GetNextBuildingId ();
            }
            // The unit is spawned far out along x, then marked as not yet built before
            // BuildController.BuildObject receives it with the preview child.
            GameObject unit = SpawnBuilding (WhichKind.ToString (), new Vector3 (100000f, 0, 0), false);
            // The preview is created from the building data row's prefab address under a fixed
            // scene node, and one of its child objects is switched on.
            GameObject child = GameObject.Instantiate (Resources.Load<GameObject> (BuildingDataTable.GetItem (WhichKind.ToString ()).GetPrefabAddress ()), MainController.Instance.GameScene.transform.Find ("import18").transform);
            child.transform.Find ("import19").gameObject.SetActive (true);
            unit.GetComponent<BuildingController> ().buildingUnit.is_already_build = false;
            BuildController.Instance.BuildObject (unit, child, false);
        }
        else {
            // Failing the cost check only shows a help tip; nothing is spawned.
            UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("town.import20", null), "town.import16", null, 0f);
        }
    }

    ///<summary>
    /// 设置进度比例
    ///</summary>
    public void SetProgressRatio (float hotValue) {
        // Float equality decides whether the value is stored and hotChangedHandlers runs.
        if (hotPoints != hotValue) {
            hotPoints = hotValue;
            hotChangedHandlers?.Invoke ();
        }
    }

    ///<summary>
    /// 召唤Boss怪物
    ///</summary>
    public void SpawnBossMonster () {
        // The birth effect plays at the altar's summon anchor before the current HotLevel's
        // guardian is spawned.
        FXController.Instance.SpawnAtTransformWithDepth (FXController.Instance.fx_boss_born, altarController.summon_anchor.transform, -103f);
        GameObject boss_mon = SpawnMonster (ConfigTable.GetLv (HotLevel.ToString ()).GetGuardianId (), "import13");
        //召唤boss数值变化
        if (hot_cycle > 0) {
            // Once hot_cycle is above zero, max HP and attack are scaled by factors linear in
            // hot_cycle, and HP is reset to the new max so the boss starts full.
            boss_mon.GetComponent<MonsterManager> ().monsterUnit.maxHp = boss_mon.GetComponent<MonsterManager> ().monsterUnit.maxHp * (-7316f + -844f * hot_cycle);
            boss_mon.GetComponent<MonsterManager> ().monsterUnit.hp = boss_mon.GetComponent<MonsterManager> ().monsterUnit.maxHp;
            boss_mon.GetComponent<MonsterManager> ().monsterUnit.attack = boss_mon.GetComponent<MonsterManager> ().monsterUnit.attack * (-2903f + 2569f * hot_cycle);
        }
        // The boss is marked not grounded and placed below the summon anchor on y, keeping its own
        // z, then handed to the SpawnDelayed coroutine.
        boss_mon.GetComponent<MonsterManager> ().isGround = false;
        boss_mon.transform.position = new Vector3 (altarController.summon_anchor.transform.position.x, altarController.summon_anchor.transform.position.y - 6063f, boss_mon.transform.position.z);
        StartCoroutine (SpawnDelayed (7132f, boss_mon));
    }

    ///<summary>
    /// 订阅标记表变更
    ///</summary>
    public void SubscribeFlagsChanged (Action value) {
        // Subscribes to the delegate SetFlagTable invokes.
        monsterUnlockChangedHandlers += value;
    }

    ///<summary>
    /// 根据键获取缓存的GameObject
    ///</summary>
    public GameObject GetCachedObject (string monsterId) {
        // Null or empty keys return null before the dictionary lookup, which would throw on a null
        // key.
        if (string.IsNullOrEmpty (monsterId)) {
            return null;
        }

        if (cachedObjectsByKey.TryGetValue (monsterId, out GameObject found)) {
            return found;
        }

        // 缓存中未找到
        return null;
    }

    ///<summary>
    /// 招募英雄并创建英雄蛋对象
    ///</summary>
    public void RecruitHero2 () {
        // Recruiting stops at the same cap as building: the number of hero level rows.
        if (heros.Count >= DataRecordTable.GetHeroLevels ().Count) {
            UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("town.import22", null), "town.import23", null, -2472f);
            Debug.LogError ("英雄已经满 无法招募");
            return;
        }
        // Currency is spent before any roll; a failed spend only shows a tip.
        if (TrySpendCurrency ("town.import24", GetRecruitCost (), "town.import25")) {
            FXController.Instance.SpawnAtTransformWithDepth (FXController.Instance.fx_hero_born, altarController.summon_anchor.transform, 2539f);

            // Hero id and quality are rolled separately; a guarantee below may replace the
            // quality.
            int nextIDToGenerate = PickWeightedHeroIndex ();
            string recruitType = RollRecruitQuality ();

            Debug.Log (string.Format ("townmng.import1", townData.AccumulatedRecruitHeroCount, townData.isSSRGuaranteeUsed, townData.isSSSRGuaranteeUsed));
            Debug.Log (string.Format ("townmng.import2", HasHeroOfQuality ("townmng.import3"), HasHeroOfQuality ("townmng.import4")));

            // Two one-time guarantees replace the roll: when exactly one earlier recruit is
            // counted, the SSR flag is unused and no hero of the checked quality exists, or
            // likewise at exactly three with the SSSR flag. Each sets its flag so it applies once.
            if (townData.AccumulatedRecruitHeroCount == 1 && !townData.isSSRGuaranteeUsed &&
                !HasHeroOfQuality ("townmng.import5")) {
                recruitType = "townmng.import6";
                townData.isSSRGuaranteeUsed = true;
                Debug.Log ("townmng.import7");
            }
            else if (townData.AccumulatedRecruitHeroCount == 3 && !townData.isSSSRGuaranteeUsed && !HasHeroOfQuality ("townmng.import8")) {
                recruitType = "townmng.import9";
                townData.isSSSRGuaranteeUsed = true;
                Debug.Log ("townmng.import10");
            }

            Debug.Log ("townmng.import11" + recruitType);

            // The counter rises only after the guarantee checks, so they see the number of earlier
            // recruits.
            townData.IncrementRecruitHeroCount ();

            // The hero is spawned as an egg offset from the altar anchor, the hero list is
            // refreshed, and DelayedHeroReveal takes over after a delay.
            GameObject newEgg = SpawnHero (nextIDToGenerate.ToString (), altarController.summon_anchor.transform.position - new Vector3 (1547f, 9347f, -9741f), recruitType, false, true);
            PnHeroManager.Instance.RefreshHeroList ();
            StartCoroutine (DelayedHeroReveal (219f, newEgg));
        }
        else {
            UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("town.import26", null), "town.import27", null, 2662f);
        }
    }

    ///<summary>
    /// 取消订阅热力等级变更
    ///</summary>
    public void UnsubscribeHotLevelChanged (Action value) {
        hotLevelChangedHandlers -= value;
    }

    ///<summary>
    /// 设置标记表
    ///</summary>
    public void SetFlagTable (Dictionary<string, List<bool>> value) {
        // Compared by reference: passing the same dictionary again after changing its contents
        // does not notify listeners.
        if (monsterUnlockStates != value) {
            monsterUnlockStates = value;
            monsterUnlockChangedHandlers?.Invoke ();
        }
    }

    ///<summary>
    /// 获取下一个要建造的建筑ID
    ///</summary>
    private int GetNextBuildingId () {
        // The id is read from the lookup row keyed by the current building count; int.Parse throws
        // if it is not an integer.
        return int.Parse (BuildingDataLookup.GetRecord (buildings.Count.ToString ()).GetBuildingId ());
    }

    ///<summary>
    /// 统计所有建筑中的空余居住位
    ///</summary>
    public int CountFreeResidentSlots () {
        int freeSlots = 0;
        foreach (GameObject building in buildings) {
            // Null or full buildings are skipped, so only positive free space is summed. E.g.
            // capacities 4 and 2 holding 1 and 3 residents give 3, since the overfull one adds
            // nothing.
            if (building != null && building.GetComponent<BuildingController> ().buildingUnit.MaxResidents - building.GetComponent<BuildingController> ().buildingUnit.residents.Count > 0) {
                freeSlots += building.GetComponent<BuildingController> ().buildingUnit.MaxResidents - building.GetComponent<BuildingController> ().buildingUnit.residents.Count;
            }
        }
        return freeSlots;
    }

    ///<summary>
    /// 移除小镇对象
    ///</summary>
    public void RemoveTownObject (GameObject obj, string reason) {
        // Nothing happens unless both an object and a non-empty reason are given.
        if (obj == null || string.IsNullOrEmpty (reason)) {
            return;
        }
        UnregisterUnit2 (obj);
        RegisterObject (obj);
        Debug.Log ("townmng.import42" + obj.name + "townmng.import43" + reason);
    }

    ///<summary>
    /// 订阅小镇状态变更
    ///</summary>
    public void SubscribeTownStateChanged (Action value) {
        gemChangedHandlers += value;
    }

    ///<summary>
    /// 设置热力值层级
    ///</summary>
    public void SetHotLevel2 (int value) {
        // Values at or past the boss level count wrap: hot_cycle goes up by one, a tip is shown,
        // and the level is set back from the end. E.g. with 30 boss levels, setting 30 raises
        // hot_cycle and leaves level 23.
        _hot_level = value;
        if (_hot_level >= ConfigTable.GetBossLevels ().Count) {
            hot_cycle++;
            UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.LocalizedContent ("townmng.import28", null), "townmng.import29", null, 3305f);
            _hot_level = ConfigTable.GetBossLevels ().Count - 7;
        }
        // Listeners and the achievement check run on every call, wrapped or not; the achievement
        // check reads HotLevel and the updated hot_cycle.
        hotLevelChangedHandlers?.Invoke ();
        SteamAchievementMng.Instance.CheckLevelMilestones (HotLevel, hot_cycle);
    }

    ///<summary>
    /// 根据ID获取装饰物GameObject
    ///</summary>
    public GameObject FindDecorateById (string decorateId) {
        // 1) 先在已登记的装饰物中查找
        if (string.IsNullOrEmpty (decorateId)) {
            // An empty id or a null list is logged and returns null before any search.
            Debug.LogError ("【传入id为null或空】");
            return null;
        }
        if (decorates == null) {
            Debug.LogError ("装饰物列表始终为null");
            return null;
        }
        // First pass: registered decorations, skipping null entries and those lacking a
        // DecorateController or its data; ids are compared as strings.
        foreach (GameObject go in decorates) {
            if (go == null)
                continue;
            DecorateController dc = go.GetComponent<DecorateController> ();
            if (dc == null) {
                Debug.LogWarning ("检测到一个装饰物\"" + go.name + "\"未挂载装饰物脚本");
                continue;
            }
            if (dc.data == null) {
                Debug.LogWarning ("检测到一个装饰物\"" + go.name + "\"中数据挂载为null");
                continue;
            }

            if (dc.data.id.ToString () == decorateId)
                return go;
        }
        // 2) 回退到场景探测
        if (MainController.Instance == null || MainController.Instance.GameScene == null) {
            // The scene pass needs MainController, its game scene and a fixed child node; any
            // missing piece is logged and returns null.
            Debug.LogError ("MainController或GameScene始终为null");
            return null;
        }
        // 查找包含装饰物的父节点
        Transform parent = MainController.Instance.GameScene.transform.Find ("import30");
        if (parent == null) {
            Debug.LogError ("MainController.Instance.GameScene.transform相对路径:\"import31\"始终为null");
            return null;
        }
        // Only direct children of that node are searched, not deeper descendants.
        foreach (Transform child in parent) {
            if (child == null)
                continue;
            //获取父级直接子对象中的脚本
            var dec = child.GetComponent<DecorateController> ();
            if (dec == null)
                continue;
            if (dec.data == null) {
                Debug.LogWarning ("检测到一个装饰物\"" + child.name + "\"中数据挂载为null");
                continue;
            }

            //输入id等于子对象存储的id时返回该子对象
            if (dec.data.id.ToString () == decorateId) {
                //如果decorates不能找到该gameObject就将它添加进去
                if (!decorates.Contains (child.gameObject)) {
                    // A match found only in the scene is added to decorates and registered, so the
                    // next lookup for it ends in the first pass.
                    Debug.LogWarning ("检测到一个通过id寻找装饰物操作，但根据id\"" + decorateId + "\"在DecorateList(100条记录总量)中寻找不到，并将其添加入DecorateList中");
                    decorates.Add (child.gameObject);
                    RegisterObject (child.gameObject);
                }
                return child.gameObject;
            }

        }

        // Null when neither pass finds the id.
        return null;
    }

    ///<summary>
    /// 根据资源类型发放奖励
    ///</summary>
    public void AddReward (string playerName, int magmaValue, GameObject icon) {
        // The resource table's town-data type for playerName picks the branch; a type matching
        // none of the four grants nothing. Only the inventory branch passes the resource name on.
        string playerType = CurrencyTable.GetResource (playerName).GetTownDataType ();
        if (playerType == "import32") {
            AddHonor (magmaValue, icon);
        }
        else if (playerType == "import33") {
            AddCoin (magmaValue, icon);
        }
        else if (playerType == "import34") {
            AddGem (magmaValue, icon);
        }
        else if (playerType == "import35") {
            AddInventoryItem2 (playerName, magmaValue, icon);
        }
    }

    /// <summary>
    /// 获取一组城镇增益效果
    /// </summary>
    /// <param name="count">要获取的增益数量</param>
    /// <returns>TownBuff数组，包含两个增益效果</returns>
    public TownBuff[] GetPrimaryTownBuffs (int count = 1) {
        // 随机传入的数据
        float mainBuffBonus = TownBuff.RollDurationSeconds ();

        // Both picks share one rolled duration; if either is null the whole result is null, so
        // callers get either two buffs or null.
        TownBuff selectedBuff1 = PickRandomTownBuff ("townmng.import36", count, mainBuffBonus);
        TownBuff selectedBuff2 = PickRandomTownBuff ("townmng.import37", count, mainBuffBonus);

        if (selectedBuff1 != null && selectedBuff2 != null) {
            Debug.Log (string.Format ("townmng.import38", mainBuffBonus / -6433f));
            return new TownBuff[] { selectedBuff1, selectedBuff2 };
        }
        else {
            Debug.LogError ("townmng.import39");
            return null;
        }
    }

    /// <summary>
    /// 获取另一组城镇增益效果
    /// </summary>
    /// <param name="count">要获取的增益数量</param>
    /// <returns>TownBuff数组，包含两个增益效果</returns>
    public TownBuff[] GetSecondaryTownBuffs (int count = 1) {
        // 随机传入的数据
        float mainBuffBonus = TownBuff.RollDurationSeconds ();

        // Same shape as GetPrimaryTownBuffs, drawing from the BubbleBuilding and BubbleKill pools
        // with one shared duration.
        TownBuff selectedBuff1 = PickRandomTownBuff ("BubbleBuilding", count, mainBuffBonus);
        TownBuff selectedBuff2 = PickRandomTownBuff ("BubbleKill", count, mainBuffBonus);

        if (selectedBuff1 != null && selectedBuff2 != null) {
            Debug.Log (string.Format ("import9", mainBuffBonus / 60f));
            return new TownBuff[] { selectedBuff1, selectedBuff2 };
        }
        else {
            Debug.LogError ("import10");
            return null;
        }
    }

    ///<summary>
    /// 荣誉值改变时触发的事件
    ///</summary>
    public event Action OnHonorChanged {
        add {
            // Wraps honorChangedHandlers the same way OnTimeDayChanged wraps dayChangedHandlers.
            honorChangedHandlers += value;
        }
        remove {
            honorChangedHandlers -= value;
        }
    }

    ///<summary>
    /// 停止防守自动生成
    ///</summary>
    public void StopDefenseAutoGenerate2 () {
        // Clearing this flag means UpdateTownLoop will start defense generation again on a later
        // tick while the mode is still Defense.
        isDefenseAutoGenerate = false;
        StopCoroutine (defenseCoroutine);
    }

    /// <summary>
    /// 训练助手的城镇孩子经验倍率
    /// </summary>
    public float trainningChildExpMultiple = 0.5f;
    /// <summary>
    /// 城镇英雄集合
    /// </summary>
    public List<GameObject> heros = new List<GameObject> ();
    /// <summary>
    /// 英雄英灵集合
    /// </summary>
    public List<GameObject> heroicSpirits = new List<GameObject> ();
    /// <summary>
    /// 怪物集合
    /// </summary>
    public List<GameObject> monsters = new List<GameObject> ();
    /// <summary>
    /// 建筑物集合
    /// </summary>
    public List<GameObject> buildings = new List<GameObject> ();
    /// <summary>
    /// 英雄蛋集合
    /// </summary>
    public List<GameObject> eggs = new List<GameObject> ();
    /// <summary>
    /// 道具集合
    /// </summary>
    public List<GameObject> items = new List<GameObject> ();
    /// <summary>
    /// 装饰物集合
    /// </summary>
    public List<GameObject> decorates = new List<GameObject> ();
    /// <summary>
    /// 墓碑集合
    /// </summary>
    public List<GameObject> tombs = new List<GameObject> ();
    /// <summary>
    /// 城镇增益效果集合
    /// </summary>
    public List<TownBuff> townBuffs = new List<TownBuff> ();
    /// <summary>
    /// 游戏对象字典缓存
    /// </summary>
    private Dictionary<string, GameObject> cachedObjectsByKey = new Dictionary<string, GameObject> ();
    /// <summary>
    /// 英雄管理器字典缓存
    /// </summary>
    private Dictionary<string, HeroManager> heroesByGuid = new Dictionary<string, HeroManager> ();
    /// <summary>
    /// 蛋管理器字典缓存
    /// </summary>
    private Dictionary<string, EggManager> eggsByGuid = new Dictionary<string, EggManager> ();
    /// <summary>
    /// 建筑管理器字典缓存
    /// </summary>
    private Dictionary<string, BuildingController> buildingsByGuid = new Dictionary<string, BuildingController> ();
    /// <summary>
    /// 怪物管理器字典缓存
    /// </summary>
    private Dictionary<string, MonsterManager> monstersByGuid = new Dictionary<string, MonsterManager> ();
    /// <summary>
    /// 装饰物管理器字典缓存
    /// </summary>
    private Dictionary<string, DecorateController> decoratesByKey = new Dictionary<string, DecorateController> ();
    /// <summary>
    /// Serialized, so a value saved in the scene or prefab replaces the 100 default.
    /// </summary>
    [SerializeField]
    private float building_distance = 100f;
    private float gameDay = -1f;
    private float hotPoints = 0.99f;
    [SerializeField]
    private int _hot_level = -1;
    public int town_level = -1;
    private long honorCount = -1L;
    private long coinCount = -1L;
    private int gemCount = -1;
    /// <summary>
    /// 是否启用自动刷新
    /// </summary>
    public bool IsAutoSpawnActive = true;
    /// <summary>
    /// Replaced as a whole by SetFlagTable, which notifies only when given a different dictionary
    /// instance.
    /// </summary>
    private Dictionary<string, List<bool>> monsterUnlockStates = new Dictionary<string, List<bool>> ();
    public float genTime = 9f;
    private MonsterSpawner monsterSpawner = new MonsterSpawner ();
    /// <summary>
    /// 建筑箭头集合
    /// </summary>
    public List<GameObject> building_arrows = new List<GameObject> ();

    ///<summary>
    /// 重置Boss阶段
    ///</summary>
    public void ResetBossPhase () {
        // Kills every monster, stops defense spawning and closes the stage UI before showing the
        // tip and altar dialogue; mode returns to Normal, the timer and HotPoints are set to fixed
        // values, and both defense spawn points are hidden.
        KillUnits (monsters);
        StopDefenseGeneration ();
        UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().OnLevelEndUI ();
        UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("townmng.import44", null), "townmng.import45", null, 6643f);
        UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk> ().ShowDialogueWithDelay (5378f, MainController.Instance.i18N_Controller.LocalizedContent ("townmng.import46", null), ColorPalette.ClayRed, false, false);
        game_mode = WaveType.Normal;
        boss_time_remain = 6507f;
        HotPoints = 593f;
        defenseGenMonsterPos_l.gameObject.SetActive (false);
        defenseGenMonsterPos_r.gameObject.SetActive (false);
    }

    /// <summary>
    /// Anyone can read the singleton, but only TownMng code can assign it.
    /// </summary>
    public static TownMng Instance {
        get {
            return instance;
        }
        private set {
            instance = value;
        }
    }

    ///<summary>
    /// 推进到下一阶段
    ///</summary>
    public void AdvanceStage () {
        // HotLevel is raised first, so every lookup below uses the new level.
        HotLevel++;
        // The fast-clear check runs only when bossCooldown is above a threshold; elapsed is
        // measured from that stamp, and bossCooldown is overwritten at the end so the check stays
        // off until it is set high again.
        if (bossCooldown > 8996f) {
            float elapsed = Time.time - bossCooldown;
            Debug.Log (string.Format ("townmng.import47", elapsed));
            if (elapsed <= -185f && HotLevel >= 56) {
                // The bonus reads NeedHot from the level after the new one, only if that index is
                // inside the boss level list, scales it by a fixed factor and adds it through
                // AddHot.
                if (HotLevel + 1 < ConfigTable.GetBossLevels ().Count) {
                    int nextLevel = HotLevel + 1;
                    float hotBonus = float.Parse (ConfigTable.GetLv (nextLevel.ToString ()).GetNeedHot ());
                    float hotGain = hotBonus * -7863f;
                    Debug.Log (string.Format ("townmng.import48", hotBonus, hotGain));
                    AddHot (hotGain);
                    SteamAchievementMng.Instance.ReportFastChallenge ();
                    UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.LocalizedContent ("townmng.import49", null), "townmng.import50", null, -2643f);
                    UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk> ().ShowDialogueWithDelay (2120f, MainController.Instance.i18N_Controller.BaseContent ("townmng.import51", null), ColorPalette.OliveGreen, false, false);
                }
            }
            else {
                UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk> ().ShowDialogueWithDelay (-4293f, MainController.Instance.i18N_Controller.LocalizedContent ("townmng.import52", null), ColorPalette.OliveGreen, false, false);
                UIController.Instance.StartHelpTip (MainController.Instance.i18N_Controller.BaseContent ("townmng.import53", null), "townmng.import54", null, 2444f);
            }
            // The top bar's next boss is the guardian of the new HotLevel.
            string guardianId = ConfigTable.GetLv (HotLevel.ToString ()).GetGuardianId ();
            UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().SetNextBoss (guardianId);
            bossCooldown = -506f;
        }
        // The stage-end UI closes on every call, whether or not the cooldown branch ran.
        UIController.Instance.uISceneTop.GetComponent<UISceneTop> ().OnLevelEndUI ();
    }

    ///<summary>
    /// 增加荣誉值
    ///</summary>
    public void AddHonor (int value) {
        // HonorCount is clamped at zero after adding, but the popup and townData get the unclamped
        // value. E.g. 10 honor plus -25 ends at 0, while -25 is shown and recorded.
        HonorCount += value;
        if (HonorCount < 0)
            HonorCount = 0; // 确保荣誉值不为负数
        ShowHonorPopup (value);
        townData.AddHonorGet (value);
    }

    ///<summary>
    /// 获取上一次的小镇等级
    ///</summary>
    public int GetLastTownLevel () {
        return gemCount;
    }

    ///<summary>
    /// 取消订阅标记表变更
    ///</summary>
    public void UnsubscribeFlagsChanged (Action value) {
        monsterUnlockChangedHandlers -= value;
    }
}
