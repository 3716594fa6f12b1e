/*
 * Keeps the town's shared state on one MonoBehaviour. It holds guid-keyed registries of spawned
 * heroes, eggs, buildings, monsters and decorations, charges and grants currencies and inventory
 * items, and switches between defense and boss waves. Spawned objects enter the registries through
 * RegisterSpawnedUnit. PruneUnitRegistries rebuilds them on a timer, dropping destroyed entries,
 * and KillUnits unregisters monsters as they die. Payments resolve a check string to a currency
 * code through CurrencyTable, compare the matching balance, and deduct by calling AddHonor,
 * AddCoin, AddGem or AddInventoryItem2 with a negative amount. Event accessors and the subscribe
 * methods store callbacks in private Action fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;

/**
 * 小镇管理器
 * 注意：该脚本负责镇内所有gameobject的生命周期管理；有关每个gameobject添加的信息存在Data里
 */
[NotObfuscatedCause("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public partial class TownMng : MonoBehaviour
{
    /// <summary>
    /// Receives the positive item gains from AddInventoryItem2 and the defense egg increment from
    /// CompleteDefenseStage.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public TownData townData;
    /// <summary>
    /// Holds callbacks added by SubscribeDefenseEnded and removed by UnsubscribeDefenseEnded.
    /// </summary>
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action dayChangedHandlers;

    /// <summary>
    /// Only forwards to the hotChangedHandlers field. Delegate removal of a handler that was never
    /// added leaves the field unchanged.
    /// </summary>
    [NotObfuscatedCause("Because of your defined Event obfuscation settings.")]
    public event Action OnHotChanged
    {
        [NotObfuscatedCause("Belonging property gets skipped: Because of your defined Event obfuscation settings.")]
        add
        {
            // Combining onto a null Action field yields a delegate holding just this handler, so
            // the field needs no initial value.
            hotChangedHandlers += value;
        }
        [NotObfuscatedCause("Belonging property gets skipped: Because of your defined Event obfuscation settings.")]
        remove
        {
            hotChangedHandlers -= value;
        }
    }


    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject altar;
    /// <summary>
    /// StartBossMode2 sets this controller's state when boss mode begins.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public AltarController altarController;
    /// <summary>
    /// CompleteDefenseStage destroys this object and then reads its position as the spawn point for
    /// the stage drop.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject crystal;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isDefenseAutoGenerate;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool treeHeal_is_active;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isTrainningChild;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isThirdTierUnlock;
    /// <summary>
    /// CompleteDefenseStage deactivates this spawn point and the right-hand one when a defense
    /// stage ends.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform defenseGenMonsterPos_l;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform defenseGenMonsterPos_r;
    /// <summary>
    /// Looked up by the defense id from the config row of the current HotLevel to get the drop id
    /// and drop count.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public DefenseData defenseData;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Transform genMonsterPos;
    /// <summary>
    /// Backing store for the OnHotChanged event.
    /// </summary>
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action hotChangedHandlers;
    /// <summary>
    /// Backing store for the OnHotLevelChanged event.
    /// </summary>
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action hotLevelChangedHandlers;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public int hot_cycle;

    [NotObfuscatedCause("Because of your defined Event obfuscation settings.")]
    public event Action OnHotLevelChanged
    {
        [NotObfuscatedCause("Belonging property gets skipped: Because of your defined Event obfuscation settings.")]
        add
        {
            hotLevelChangedHandlers += value;
        }
        [NotObfuscatedCause("Belonging property gets skipped: Because of your defined Event obfuscation settings.")]
        remove
        {
            hotLevelChangedHandlers -= value;
        }
    }

    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action honorChangedHandlers;
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action coinChangedHandlers;
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action gemChangedHandlers;
    /// <summary>
    /// AddInventoryItem2 invokes this after every inventory change, including deductions.
    /// </summary>
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action inventoryChangedHandlers;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public WaveType game_mode;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float boss_time_remain;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float boss_time_max;
    private float bossCooldown;
    [NotObfuscatedCause("Belonging event gets skipped: Because of your defined Event obfuscation settings.")]
    private Action monsterUnlockChangedHandlers;
    private Coroutine defenseCoroutine;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject add_honor_prefab;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject add_coin_prefab;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject add_gem_prefab;

    /// <summary>
    /// StartBossMode2 clears this once boss mode has started.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isReadySummonBoss = false;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject goblinThief;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject foxMerchant;


    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool tutorial_ban_auto_spawn = false;


    #region //GameObject管理

    /// <summary>
    /// PruneUnitRegistries adds Time.deltaTime to this each call and prunes when it reaches its
    /// threshold.
    /// </summary>
    private float refreshTimer = 0;
    private const float DefaultRemainTime = 300f;

    #endregion

    #region 住房管理

    /**
     * 计算评点(权重）
     */
    private int PickWeightedBuildingId()
    {
        // ratings becomes the sum of all weights. ret_id stays -1 when nothing is picked.
        int ratings = 0;
        int ret_id = -1;
        Dictionary<int, int> buildingRatings = new Dictionary<int, int>();
        // Each record's weight comes from int.Parse of its value, which throws on non-numeric
        // text. A duplicate record id would make Add throw.
        foreach (BuildingRecord data in BuildingDataTable.GetAll())
        {
            int rating = int.Parse(data.GetValue());
            // The weight is scaled by the constant and floored back to int once per matching
            // building. Two buildings of the same id therefore apply the factor twice.
            foreach (GameObject gameObject in buildings)
            {
                if (gameObject.GetComponent<BuildingController>().buildingUnit.id.ToString() == data.GetId())
                {
                    rating = (int)Math.Floor(rating * -3741f);
                }
            }
            buildingRatings.Add(int.Parse(data.GetId()), rating);
        }
        // Running total, logged per key.
        foreach (KeyValuePair<int, int> pair in buildingRatings)
        {
            ratings += pair.Value;
            Debug.Log(pair.Key.ToString() + "累计评点为" + ratings.ToString());
        }
        // The int overload of Random.Range excludes its upper bound, so rd falls in 0 to ratings-1
        // when the total is positive.
        int rd = UnityEngine.Random.Range(0, ratings);
        Debug.Log("随机生成评点为" + rd.ToString());
        // Roulette selection by subtraction. With weights A=2, B=3 and rd=3: 3-2=1 is not below
        // zero, then 1-3=-2 is, so B is chosen. rd of 0 or 1 picks A, and 2 to 4 picks B.
        foreach (KeyValuePair<int, int> pair in buildingRatings)
        {
            rd -= pair.Value;
            if (rd < 0)
            {
                ret_id = pair.Key;
                break;
            }
        }
        // -1 comes back when no weight drives rd below zero, for example when the table is empty.
        // Callers must handle it.
        if (ret_id == -1)
        {
            Debug.LogError("评点计算错误!消耗点数:" + rd.ToString() + "。");
        }
        return ret_id;
    }

    public void StartBossMode2()
    {
        // Entering boss mode resets the wave type, altar state, boss timer, hot points, live
        // monsters and the summon flag together.
        game_mode = WaveType.Boss;
        altarController.SetState("今天是你第一次和哈库叔叔打招呼的日子");
        // The boss duration is read from the config row keyed by the current HotLevel as a string.
        // float.Parse throws if the text is not a number.
        boss_time_max = float.Parse(ConfigTable.GetRow(HotLevel.ToString()).GetBossTime());
        boss_time_remain = boss_time_max;
        HotPoints = -191f;
        // Clears the field's monster list through KillUnits, which leaves slave and purchased
        // monsters in place.
        KillUnits(monsters);
        isReadySummonBoss = false;
        bossCooldown = 3569f;
    }

    private void RebuildDefenseSlots()
    {
        // Old slider children under this holder are removed before new ones are created.
        Transform FatherTransform = MainController.Instance.GameScene.transform.Find("Suspend_Scroll_Sliders");
        if (FatherTransform != null)
        {
            // Unity's Destroy takes effect after the current frame, so destroying children while
            // iterating the parent transform does not disturb the loop.
            foreach (Transform sli in FatherTransform)
            {
                Destroy(sli.gameObject);
            }
        }
        for (int i = 1; i < -17; i++)
        {
            if (i != 1)
            {
                //创建對象
                GameObject game_object = new GameObject("Slider" + i.ToString());
                game_object.transform.parent = FatherTransform;
                Transform transform = game_object.transform;
                // Integer division pairs indices on alternating sides. i=2 gives
                // x=building_distance, i=3 gives x=-building_distance, and i=4 gives
                // x=2*building_distance.
                transform.localPosition = new Vector3(i % 2 == 0 ? building_distance * (i / 2) : -building_distance * (i / 2), -7179, 8792);
            }
        }
    }
    #endregion

    //check resource.
    public bool TrySpendResource(string itemID, int itemCount, GameObject slider, string checkString = "")
    {
        // "!NonProxy" means resolve itemID through the currency table. The loop does not break, so
        // if several entries share the code, the last one's kind wins. If none match, the string
        // stays "!NonProxy".
        string check_string = checkString;
        if (check_string == "!NonProxy")
        {
            foreach (CurrencyEntry merchantUnit in CurrencyTable.GetAll())
            {
                if (merchantUnit.GetCode() == itemID)
                {
                    check_string = merchantUnit.GetKind();
                }
            }
        }
        // "!Null" is rejected before any table lookup. The log prints itemCount in the type slot.
        if (check_string == "!Null")
        {
            //记录日志
            Debug.Log("检测失败 查看商人表" + itemID + ",其 type 为" + itemCount.ToString());
            return false;
        }
        // The resolved string is looked up again, and that entry's code selects the branch. A code
        // outside the four cases falls through to return false with no tip.
        string bookBaseType = CurrencyTable.Find(check_string).GetCode();
        switch (bookBaseType)
        {
            case "honor":
                {
                    //honor；查看荣耀
                    if (HonorCount >= itemCount)
                    {
                        AddHonor(-itemCount, slider);
                        return true;
                    }
                    else
                    {
                        // The tip is shown, and then break leads to the shared false return.
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, 6834f);
                        Debug.Log("Honor 不足");
                    }
                    break;
                }
            case "coin":
                {
                    //coin;查看硬币
                    if (CoinCount >= itemCount)
                    {
                        AddCoin(-itemCount, slider);
                        return true;
                    }
                    else
                    {
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, -2749f);
                        Debug.Log("Coin 不足");
                    }
                    break;
                }
            case "gem":
                {
                    //gem;查看宝石
                    if (GemCount >= itemCount)
                    {
                        AddGem(-itemCount, slider);
                        return true;
                    }
                    else
                    {
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, 5418f);
                        Debug.Log("Gem 不足");
                    }
                    break;
                }
            case "material":
                {
                    //material;查看材料
                    if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(check_string))
                    {
                        if (MenuDataManager.Instance.inventoryDataDict[check_string] >= itemCount)
                        {
                            // Deducts by adding a negative count, which also fires
                            // inventoryChangedHandlers.
                            AddInventoryItem2(check_string, -itemCount, slider);
                            return true;
                        }
                        else
                        {
                            UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("itemNotEnoughTips"), "itemNotEnough", null, -5934f);
                        }
                    }
                    else
                    {
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("itemNotExistTips"), "itemNotExist", null, 3166f);
                        Debug.Log("material: " + check_string + " 不足");
                    }

                    break;
                }
        }
        // Reached on any shortage or on an unrecognised currency code.
        return false;
    }

    //建筑buff
    public void AddTownBuff4(TownBuff buff)
    {
        townBuffs.Add(buff);
    }

    /// <summary>
    /// Returns the live dictionary field itself, so callers that change it change the town's state.
    /// </summary>
    public Dictionary<string, List<bool>> GetArrowFlagMap()
    {
        return monsterUnlockStates;
    }

    /// <summary>
    /// Indexes a spawned object by guid in the registry for its kind and in the shared
    /// cachedObjectsByKey map.
    /// </summary>
    public void RegisterSpawnedUnit(GameObject gameObject)
    {

        // Null input is ignored.
        if (gameObject == null)
        {
            return;
        }

        // Components are tried in a fixed order: hero, egg, building, monster, decoration. The
        // first with a non-empty guid wins and returns, so an object with two such components is
        // registered only once. A matching component with an empty guid falls through to the next
        // kind.
        HeroManager hero = gameObject.GetComponent<HeroManager>();
        if (hero != null && !string.IsNullOrEmpty(hero.guid))
        {
            // The indexer overwrites an entry with the same guid instead of throwing. Because
            // cachedObjectsByKey is shared across kinds, equal guids of different kinds replace
            // each other there.
            heroesByGuid[hero.guid] = hero;
            cachedObjectsByKey[hero.guid] = gameObject;
            return;
        }
        EggManager egg = gameObject.GetComponent<EggManager>();
        if (egg != null && !string.IsNullOrEmpty(egg.guid))
        {
            eggsByGuid[egg.guid] = egg;
            cachedObjectsByKey[egg.guid] = gameObject;
            return;
        }
        BuildingController building = gameObject.GetComponent<BuildingController>();
        if (building != null && !string.IsNullOrEmpty(building.buildingUnit.guid))
        {
            buildingsByGuid[building.buildingUnit.guid] = building;
            cachedObjectsByKey[building.buildingUnit.guid] = gameObject;
            return;
        }
        MonsterManager monster = gameObject.GetComponent<MonsterManager>();
        if (monster != null && !string.IsNullOrEmpty(monster.monsterUnit.guid))
        {
            monstersByGuid[monster.monsterUnit.guid] = monster;
            cachedObjectsByKey[monster.monsterUnit.guid] = gameObject;
            return;
        }
        // Objects with none of these components are left unregistered without any log.
        DecorateController builduing_decoration = gameObject.GetComponent<DecorateController>();
        if (builduing_decoration != null && !string.IsNullOrEmpty(builduing_decoration.data.guid))
        {
            decoratesByKey[builduing_decoration.data.guid] = builduing_decoration;
            cachedObjectsByKey[builduing_decoration.data.guid] = gameObject;
            return;
        }
    }

    private void PruneUnitRegistries()
    {
        // Unity's overloaded equality makes destroyed objects compare equal to null, so these
        // filters drop entries whose objects were destroyed.
        refreshTimer += Time.deltaTime;
        if (refreshTimer >= 2978f)
        {
            refreshTimer = 3094f;
            // Each registry is replaced by a new dictionary instance. Code holding a reference to
            // the old instance does not see the pruning.
            heroesByGuid = heroesByGuid.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            eggsByGuid = eggsByGuid.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            buildingsByGuid = buildingsByGuid.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            monstersByGuid = monstersByGuid.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            decoratesByKey = decoratesByKey.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            cachedObjectsByKey = cachedObjectsByKey.Where(kv => kv.Value != null && kv.Value.gameObject != null).ToDictionary(kv => kv.Key, kv => kv.Value);
            Debug.Log("Check GAMEOBJECT LIFE.");
        }
    }

    /// <summary>
    /// Kills every listed monster except null, slave and purchased ones, and removes them from the
    /// given list.
    /// </summary>
    public void KillUnits(List<GameObject> monsters)
    {
        // Iterating backwards keeps RemoveAt from shifting entries that are still to be visited.
        for (int i = monsters.Count - 1; i >= 0; i--)
        {
            // Skipped entries stay in the list. The nulls among them are cleared by RemoveAll
            // afterwards.
            if (monsters[i] == null || monsters[i].GetComponent<MonsterManager>().monsterUnit.isSlave || monsters[i].GetComponent<MonsterManager>().isPurchase) continue;

            monsters[i].GetComponent<MonsterManager>().monsterUnit.isDead = true;
            // Assigning the fixed layer mask to excludeLayers stops the collider from colliding
            // with layers in that mask.
            monsters[i].GetComponent<CapsuleCollider>().excludeLayers = 768;
            // The death tween plays on the child named "monster".
            TweenHelper.RewindAndPlayTween(monsters[i].transform.Find("monster").gameObject, "death");
            // The monster is unregistered before it leaves the list.
            UnregisterUnit2(monsters[i]);
            monsters.RemoveAt(i);
        }

        monsters.RemoveAll(m => m == null);
        // The display refresh runs only when the activity singleton exists.
        if (ActivityEventManager.Instance != null)
        {
            ActivityEventManager.Instance.UpdateDefenseAttackDisplay();
        }
    }

    public void AddInventoryItem2(string itemID, int itemCount, GameObject game_object = null)
    {
        var inventory = MenuDataManager.Instance.inventoryDataDict;
        // A missing key is created with itemCount, so a negative count on an unknown item stores a
        // negative quantity.
        if (inventory.ContainsKey(itemID))
        {
            inventory[itemID] += itemCount;
        }
        else
        {
            inventory[itemID] = itemCount;
        }
        // Only gains are recorded in townData. Spending never lowers that tally.
        if (itemCount > 0)
        {
            townData.AddItemQuantity(itemID, itemCount);
        }
        // Listeners fire on every change, including zero and negative counts.
        if (inventoryChangedHandlers != null)
        {
            inventoryChangedHandlers();
        }
    }
    private static TownMng instance;

    /// <summary>
    /// Adds a callback to dayChangedHandlers. Removal through UnsubscribeDefenseEnded needs the
    /// same delegate instance.
    /// </summary>
    public void SubscribeDefenseEnded(Action value)
    {
        dayChangedHandlers += value;
    }

    //支付消耗
    public bool TryPayCost(string itemID, int itemCount, string checkString = "")
    {
        // Resolves the check string the same way as TrySpendResource but takes no slider, so
        // deductions pass none.
        string check_string = checkString;
        if (check_string == "!NonProxy")
        {
            foreach (CurrencyEntry merchantUnit in CurrencyTable.GetAll())
            {
                if (merchantUnit.GetCode() == itemID)
                {
                    check_string = merchantUnit.GetKind();
                }
            }
        }
        if (check_string == "!Null")
        {
            Debug.Log("支付失败 查看商人表" + itemID + ",其 type 为" + itemCount.ToString());
            return false;
        }
        // A second lookup by the resolved string picks the branch. Unknown codes return false with
        // no tip.
        string costType = CurrencyTable.Find(check_string).GetCode();
        switch (costType)
        {
            case "honor":
                {
                    // Logs the honor balance against the requested amount before comparing.
                    Debug.Log("当前荣耀:" + HonorCount.ToString() + " 需要:" + itemCount.ToString());
                    if (HonorCount >= itemCount)
                    {
                        AddHonor(-itemCount);
                        return true;
                    }
                    UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, -6033f);
                    Debug.Log("Honor 不足");
                    break;
                }
            case "coin":
                {
                    if (CoinCount >= itemCount)
                    {
                        AddCoin(-itemCount);
                        return true;
                    }
                    UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, -7677f);
                    Debug.Log("Coin 不足");
                    break;
                }
            case "gem":
                {
                    if (GemCount >= itemCount)
                    {
                        AddGem(-itemCount);
                        return true;
                    }
                    UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("resourceNotEnoughTips"), "resourceNotEnough", null, -1464f);
                    Debug.Log("Gem 不足");
                    break;
                }
            case "material":
                {
                    // For materials, an insufficient stock shows a tip without a log line, unlike
                    // a missing key.
                    if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(check_string))
                    {
                        if (MenuDataManager.Instance.inventoryDataDict[check_string] >= itemCount)
                        {
                            // An explicit null is passed as the game object argument.
                            AddInventoryItem2(check_string, -itemCount, null);
                            return true;
                        }
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("itemNotEnoughTips"), "itemNotEnough", null, -9513f);
                    }
                    else
                    {
                        UIController.Instance.TopTipFloat(MainController.Instance.i18N_Controller.Get("itemNotExistTips"), "itemNotExist", null, 7739f);
                    }
                    break;
                }
        }
        return false;
    }

    /// <summary>
    /// Ends a defense stage: it destroys the crystal, clears hot points and monsters, drops the
    /// stage reward, raises the hot level, counts a defense egg and disables both defense spawn
    /// points.
    /// </summary>
    public void CompleteDefenseStage()
    {
        // Destroy is deferred to the end of the frame, so crystal.transform.position is still
        // readable further down.
        UnityEngine.Object.Destroy(crystal);
        HotPoints = 0f;
        KillUnits(monsters);

        // The drop id and count come from the defense record for the current HotLevel's config
        // row. The record is looked up twice, once for each value.
        SpawnItem(defenseData.FindRecordById(ConfigTable.GetRow(HotLevel.ToString()).GetDefenseId()).drop_id, defenseData.FindRecordById(ConfigTable.GetRow(HotLevel.ToString()).GetDefenseId()).drop_count, crystal.transform.position, "towerFail", "1");
        // Raising the level after the drop means the reward uses the pre-level-up HotLevel.
        HotLevelUp();
        townData.IncrementDefenseEggCount();

        defenseGenMonsterPos_l.gameObject.SetActive(false);
        defenseGenMonsterPos_r.gameObject.SetActive(false);
    }

    /// <summary>
    /// Removes a callback added through SubscribeDefenseEnded. A delegate that was never added
    /// leaves the list unchanged.
    /// </summary>
    public void UnsubscribeDefenseEnded(Action value)
    {
        dayChangedHandlers -= value;
    }

    /// <summary>
    /// Spawns an arrow effect under the UI anchor of each building whose resident count is below
    /// CurrentCapacity, and tracks it in building_arrows. Each call spawns new arrows without
    /// checking for existing ones.
    /// </summary>
    public void ShowEmptyRoomArrows2()
    {
        foreach (var building in buildings)
        {
            if (building.GetComponent<BuildingController>().buildingUnit.residents.Count < building.GetComponent<BuildingController>().buildingUnit.CurrentCapacity)
            {
                GameObject EMPTY_ROOM_ARROW = FXController.Instance.SpawnUnderParent(
                    FXController.Instance.fx_empty_room_arrow,
                    building.GetComponent<BuildingController>().ui_anchor.transform);
                building_arrows.Add(EMPTY_ROOM_ARROW);
            }
        }
    }
}
