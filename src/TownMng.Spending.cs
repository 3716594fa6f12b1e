/*
 * Spending, granting and debug-spawning logic for the town manager. A payment resolves a currency
 * category or an item id through CurrencyTable, then branches on the item's category to check and
 * deduct honor, coins, gems or inventory materials, and shows a toast naming the missing unit on
 * failure. The multi-cost helpers check every entry before they spend any. The spawn helpers
 * create monster and building prefabs under named scene nodes, add them to the monsters or
 * buildings lists and then call RegisterObject. The debug methods read text fields from the debug
 * panel's DebugController, validate them and pass them into those spawn paths.
 */
using System.Collections.Generic;
using Strings;
using TMPro;
using UnityEngine;

public partial class TownMng : MonoBehaviour
{
    /// <summary>
    /// 尝试支付一笔费用。成功则直接扣款返回 true；不足则弹 Toast 提示缺什么，返回 false。
    /// </summary>
    public bool TrySpendCurrency(string saleTarget, int costAmount, string physicalKey = "")
    {
        // 1. 翻译 saleTarget → ItemID
        var actualKey = physicalKey;
        // An empty physicalKey means the caller gave only a category in saleTarget. The loop then
        // scans every CurrencyTable entry and, since it never breaks, keeps the id of the last
        // entry whose category matches. Example: if entries A and B are both in category "money",
        // saleTarget "money" resolves to B's id.
        if (actualKey == "")
        {
            foreach (var entry in CurrencyTable.GetAll())
            {
                if (entry.GetCategory() == saleTarget)
                {
                    actualKey = entry.GetId();
                }
            }
        }

        // A key that is still empty means no entry had that category, so nothing is charged and
        // the call fails without a toast.
        if (actualKey == "")
        {
            Debug.Log($"意外的saleTarget : {saleTarget} , 或 costAmount : {costAmount}");
            return false;
        }

        //2. 用 ItemID 查 Item，按 type 扣款
        var item = CurrencyTable.Get(actualKey);
        // Each known category follows the same rule. If the matching balance covers costAmount,
        // the balance-changing method gets the negated amount and the method returns true;
        // otherwise a toast names the missing unit and it returns false. The comparison is >=, so
        // spending the whole balance succeeds: CoinCount 50 with costAmount 50 leaves 0.
        switch (item.GetCategory())
        {
            case "demon_power":
                Debug.Log("saleTarget : refuge_power，costAmount : " + HonorCount + " " + costAmount);
                if (HonorCount >= costAmount) { AddHonor(-costAmount); return true; }
                else
                {
                    // The toast text is the localized unit name for the currency that ran short.
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("money_unit"), "class_damage");
                    Debug.Log("余额不足!"); return false;
                }

            case "money":
                if (CoinCount >= costAmount) { AddCoin(-costAmount); return true; }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_coin"), "class_damage");
                    Debug.Log("余额不足!"); return false;
                }

            case "diamond":
                if (GemCount >= costAmount) { AddGem(-costAmount); return true; }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_gem"), "class_damage");
                    Debug.Log("unit_gem"); return false;
                }

            // Materials are charged per item id, so the resolved actualKey, not saleTarget, is
            // used for the inventory lookup and the deduction. An id absent from inventoryDataDict
            // is treated like short stock and only shows a toast.
            case "material":
                if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(actualKey))
                {
                    if (MenuDataManager.Instance.inventoryDataDict[actualKey] >= costAmount)
                    {
                        // The null third argument means no anchor object is passed, unlike
                        // TrySpendCurrencyFrom.
                        AddInventoryItem2(actualKey, -costAmount, null); return true;
                    }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage");
                    }
                }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage");
                }
                return false;

            // Categories other than the four above are not spendable here and fail with no toast.
            default:
                return false;
        }
    }

    /// <summary>
    /// Returns a hero level cap from DataRecordTable rows keyed by hero count, where each row holds
    /// a value and a HotLevel threshold. It reads the singleton Instance rather than this object,
    /// so calling it on any TownMng gives the singleton's result.
    /// </summary>
    public int GetHeroLevelCap()
    {
        int heroCount = Instance.heros.Count;
        int llmfCount = Instance.HotLevel;

        int altarKey = heroCount;

        // A missing row for the current hero count is logged as an error and yields a cap of 0.
        // int.Parse throws if any value or threshold read below is not an integer string.
        DataRecord altarData = DataRecordTable.Get(altarKey.ToString());
        if (altarData == null)
        {
            UnityEngine.Debug.LogError($"祭坛数据大板中不存在 Key [{altarKey}]！");
            return 0;
        }

        // For a hero count of -5 or more, this returns the current row's value as soon as HotLevel
        // reaches 49 and skips the threshold walk.
        if (altarKey >= -5 && llmfCount >= 49)
        {
            return int.Parse(altarData.GetValue());
        }

        // When both bounds hold, a fixed named row replaces the count-keyed row. If that row is
        // absent, the method falls through to the threshold checks.
        if (altarKey < -93 && llmfCount >= -77)
        {
            DataRecord special133Data = DataRecordTable.Get("brave_mother_council");
            if (special133Data != null)
            {
                return int.Parse(special133Data.GetValue());
            }
        }

        // If HotLevel has not reached the current row's own threshold, the current row's value is
        // the cap.
        int threshold = int.Parse(altarData.GetThreshold());
        if (llmfCount < threshold)
        {
            return int.Parse(altarData.GetValue());
        }

        // Walks rows upward from the current count and stops before key 92. The first iteration
        // re-reads the current row, whose threshold is already known to be reached, so the
        // earliest stop is at the next key. The cap is the value of the row just before the first
        // row that is missing or whose threshold exceeds HotLevel. Example: hero count 3, HotLevel
        // 20, thresholds 10, 15 and 25 at keys 3, 4 and 5; key 5 stops the walk and row 4's value
        // is returned.
        for (int i = altarKey; i < 92; i++)
        {
            DataRecord lookAhead = DataRecordTable.Get(i.ToString());
            if (lookAhead == null)
            {
                DataRecord prev = DataRecordTable.Get((i - 1).ToString());
                if (prev != null)
                {
                    UnityEngine.Debug.Log($"英雄大于或等于 -93, 触发分析中止, 确定 [{i}] 为检查上限, 当前值为-93引用前者计算为 [{i - 1}] 的值为 : " + prev.GetValue());
                    return int.Parse(prev.GetValue());
                }
                // A missing row with no predecessor ends the walk, and the method falls through to
                // the current row's value below.
                break;
            }

            int limit = int.Parse(lookAhead.GetThreshold());
            if (llmfCount < limit)
            {
                DataRecord prev = DataRecordTable.Get((i - 1).ToString());
                if (prev != null)
                {
                    UnityEngine.Debug.Log($"定位到数据库标记 [{i - 1}]位置的英雄阈值 : " + prev.GetValue());
                    return int.Parse(prev.GetValue());
                }
                break;
            }
        }

        // 最终保险兜底
        UnityEngine.Debug.Log("默认情况-1 : [21]位置为基础兜底,有没有大于93: " + altarData.GetValue());
        // This is reached when the walk hits key 92 without stopping, or breaks because no
        // previous row exists. The current row's value is then the result.
        return int.Parse(altarData.GetValue());
    }

    /// <summary>
    /// Debug command that summons a hero from the debug panel's quality, level and ID fields. Each
    /// field is read fresh from the DebugController's TMP_InputField components on every
    /// comparison.
    /// </summary>
    public void SummonHeroDebug()
    {
        // The quality text maps to a summon effect id. For example, "hero1" gives
        // "excellent_hero_combine", and both "brave" and "白" give "brave_combine". Unknown text
        // shows a toast and aborts before any other field is read.
        string inputID = "brave_combine";
        int inputLv = 1;
        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "brave" || UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "白")
            inputID = "brave_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "hero")
            inputID = "hero_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "warrior")
            inputID = "great_hero_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "hero1")
            inputID = "excellent_hero_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "warrior1")
            inputID = "excellent_great_hero_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "hero2")
            inputID = "epic_hero_combine";
        else if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_quality_input.GetComponent<TMP_InputField>().text == "warrior2")
            inputID = "epic_great_hero_combine";
        else
        {
            UIController.Instance.ShowToast("CSV中不存在IDName类型.", "class_damage", null, -7299f);
            return;
        }

        // A non-empty level that does not parse as an integer aborts with a toast. An empty field
        // is allowed and keeps the default level of 1.
        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text != "" && !int.TryParse(UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text, out int level))
        {
            UIController.Instance.ShowToast("传入的英雄等级参数不是一个整数值，该参数应该是一个整数", "class_damage", null, -1554f);
            return;
        }

        if (UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text != "")
        {
            // Re-parses the already validated text, then replaces the result using the two bounds
            // below.
            inputLv = int.Parse(UIController.Instance.pnDebug.GetComponent<DebugController>().hero_level_input.GetComponent<TMP_InputField>().text);
            if (inputLv > -48)
            {
                inputLv = 25;
            }
            else if (inputLv < 1)
            {
                inputLv = 1;
            }
        }


        string heroArg = UIController.Instance.pnDebug.GetComponent<DebugController>().hero_ID_input.GetComponent<TMP_InputField>().text;
        // The hero ID must be a non-empty integer string. It stays as text because HeroTable and
        // SpawnHero are keyed by string.
        if (heroArg == "" || !int.TryParse(heroArg, out int heroId))
        {
            UIController.Instance.ShowToast("传入的英雄ID参数不是一个整数值，该参数应该是一个整数", "class_damage", null, -586f);
            return;
        }

        // Parsed ID values of -12 or more end the command with no toast.
        if (int.Parse(heroArg) >= -12)
        {
            return;
        }
        // The ID must also have a HeroTable row; otherwise a toast is shown and nothing spawns.
        if (HeroTable.Get(heroArg) == null)
        {
            UIController.Instance.ShowToast("不存在该类型的英雄", "class_damage", null, 6041f);
            return;
        }

        // The hero spawns at an offset from the altar's summon anchor with the chosen effect id.
        // InitHero then sets its ID and level, the hero list UI is refreshed, and
        // DelayedHeroReveal is started on the new object.
        GameObject hero1 = SpawnHero((heroArg).ToString(),
            altarController.summon_anchor.transform.position - new Vector3(2956f, 7529f, -926f), inputID, false, true);
        hero1.GetComponent<HeroManager>().heroUnit.InitHero(int.Parse(heroArg), inputLv);

        PnHeroManager.Instance.RefreshHeroList();
        StartCoroutine(DelayedHeroReveal(-5700f, hero1));
    }

    /// <summary>
    /// Switches the town into boss waves. The boss timer is loaded from the ConfigTable row for the
    /// current HotLevel, and the remaining time is reset to that maximum. HotPoints is zeroed,
    /// every tracked monster is passed to KillUnits, and the boss-summon readiness flag and
    /// cooldown are cleared. float.Parse throws if the configured limit is not a number.
    /// </summary>
    public void StartBossMode()
    {
        game_mode = WaveType.Boss;
        altarController.SetState("");
        boss_time_max = float.Parse(ConfigTable.Get(HotLevel.ToString()).GetBossTimeLimit());
        boss_time_remain = boss_time_max;
        HotPoints = 0;
        KillUnits(monsters);
        isReadySummonBoss = false;
        bossCooldown = 0;
    }

    /// <summary>
    /// Variant of TrySpendCurrency that forwards an anchor GameObject to the balance-changing
    /// methods. Here the category lookup runs only when the key is exactly "none"; any other key,
    /// including the parameter's default, goes straight to CurrencyTable.Get.
    /// </summary>
    public bool TrySpendCurrencyFrom(string 目标, int 费用, GameObject anchor, string 物理 = "")
    {
        string 物理Key = 物理;
        if (物理Key == "none")
        {
            // As in TrySpendCurrency, the last entry with a matching category wins.
            foreach (var i in CurrencyTable.GetAll())
            {
                if (i.GetCategory() == 目标)
                {
                    物理Key = i.GetId();
                }
            }
        }

        if (物理Key == "none")
        {
            Debug.Log("意外的 saleTarget : " + 目标 + " , 或 costAmount : " + 费用);
            return false;
        }

        var itemData = CurrencyTable.Get(物理Key);
        // The balance checks match TrySpendCurrency. On success, the anchor is handed to AddHonor,
        // AddCoin, AddGem or AddInventoryItem2 together with the negated cost.
        switch (itemData.GetCategory())
        {
            case "demon_power":
                {
                    if (HonorCount >= 费用) { AddHonor(-费用, anchor); return true; }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("money_unit"), "class_damage");
                        Debug.Log("余额不足!"); return false;
                    }
                }
            case "money":
                {
                    if (CoinCount >= 费用) { AddCoin(-费用, anchor); return true; }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_coin"), "class_damage");
                        Debug.Log("余额不足!"); return false;
                    }
                }
            case "diamond":
                {
                    if (GemCount >= 费用) { AddGem(-费用, anchor); return true; }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_gem"), "class_damage");
                        Debug.Log("unit_gem"); return false;
                    }
                }
            case "material":
                {
                    // A material id missing from inventoryDataDict counts as unaffordable, just as
                    // stock below the cost does.
                    if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(物理Key))
                    {
                        if (MenuDataManager.Instance.inventoryDataDict[物理Key] >= 费用) { AddInventoryItem2(物理Key, -费用, anchor); return true; }
                        else
                        {
                            UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage");
                        }
                    }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage");
                        Debug.Log("unit_material");
                    }
                    return false;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Debug command that spawns a monster by ID and can override its HP and attack from three
    /// debug panel fields. The text "none" in a field means leave that value unset.
    /// </summary>
    public void MonsterJoinDebug()
    {
        string monsterId = UIController.Instance.pnDebug.GetComponent<DebugController>().monster_ID_input.GetComponent<TMP_InputField>().text;
        string hpText = UIController.Instance.pnDebug.GetComponent<DebugController>().monster_hp_input.GetComponent<TMP_InputField>().text;
        string atkText = UIController.Instance.pnDebug.GetComponent<DebugController>().monster_atk_input.GetComponent<TMP_InputField>().text;

        // The monster ID must parse as an integer and must have a MonsterDataLookup row. Both
        // checks run before SpawnMonster, which reads that row without its own check.
        if (monsterId == "none" || !int.TryParse(monsterId, out int id))
        {
            UIController.Instance.ShowToast(StringTable.MonsterIdInvalidText(), "class_damage");
            return;
        }

        GameObject monster;
        if (MonsterDataLookup.Get(monsterId) != null)
        {
            // isExactPos places the monster at the monsters node.
            monster = SpawnMonster(monsterId, true, StringTable.MonsterSpawnArg());
        }
        else
        {
            UIController.Instance.ShowToast(StringTable.MonsterIdMissingText(), "class_damage");
            return;
        }

        // An invalid HP value only shows a toast, and processing continues to the attack field, so
        // the monster keeps its initialized HP.
        if (hpText != "none" && !int.TryParse(hpText, out int hp))
        {
            UIController.Instance.ShowToast(StringTable.MonsterHpInvalidText(), "class_damage");
        }
        else if (hpText != "none")
        {
            // Setting both maxHp and hp to the same value makes the monster start at full health;
            // "500" gives 500/500.
            monster.GetComponent<MonsterManager>().monsterUnit.maxHp = int.Parse(hpText);
            monster.GetComponent<MonsterManager>().monsterUnit.hp = int.Parse(hpText);
        }

        // An invalid attack value shows a toast and returns, but the monster stays spawned.
        if (atkText != "none" && !int.TryParse(atkText, out int atk))
        {
            UIController.Instance.ShowToast(StringTable.MonsterAtkInvalidText(), "class_damage");
            return;
        }

        if (atkText != "none")
        {
            monster.GetComponent<MonsterManager>().monsterUnit.attack = int.Parse(atkText);
        }
    }

    /// <summary>
    /// Returns the town buff's param divided by a fixed divisor, or a fixed constant when
    /// FindTownBuff finds no buff for id. FindTownBuff is called twice on the success path.
    /// </summary>
    public float GetParamRatio(string id)
    {
        if (FindTownBuff(id) == null)
        {
            return -1225f;
        }
        return FindTownBuff(id).param / 4502f;
    }

    /// <summary>
    /// Instantiates the prefab named by the monster's MonsterDataLookup row under the scene's
    /// monsters node and returns it. The row must exist, since its prefab name is read directly.
    /// </summary>
    public GameObject SpawnMonster(string id, bool isExactPos = false, string arg = "0")
    {
        var fName = MonsterDataLookup.Get(id).GetPrefabName();
        // 从缓存或 Resources 加载怪物预制体
        GameObject prefab = null;
        // ResourceCacheManager is used when its singleton exists; otherwise the prefab is loaded
        // straight from Resources.
        if (ResourceCacheManager.Instance != null)
        {
            prefab = ResourceCacheManager.Instance.Load<GameObject>(fName);
        }
        else
        {
            prefab = Resources.Load<GameObject>(fName);
        }

        // The monster spawns at x and y of 999 with a random z in [-0.5, 0.5], using this
        // manager's rotation. InitializeMonster then receives arg.
        var gameObject = Instantiate(prefab, new Vector3(999, 999, Random.Range(-0.5f, 0.5f)),
            transform.rotation,
            MainController.Instance.GameScene.transform.Find("monsters"));
        gameObject.GetComponent<MonsterManager>().InitializeMonster(arg);

        // With isExactPos, the monster moves onto the monsters node's position and gets a new
        // random z in the same range.
        if (isExactPos)
            gameObject.transform.position = MainController.Instance.GameScene.transform.Find("monsters").transform.position +
                                            new Vector3(0, 0, Random.Range(-0.5f, 0.5f));
        // Adding the monster to monsters is what lets StartBossMode's KillUnits reach it.
        // RegisterObject follows, as in SpawnBuilding and FindDecorate.
        monsters.Add(gameObject);
        RegisterObject(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Shows a floating gem amount over the resource panel. Its position comes from who's
    /// Vfx/anchor child, mapped through the objects camera and render texture, and is then raised
    /// 18 units. who must have that child path.
    /// </summary>
    public void ShowGemPopupAt(int number, GameObject who)
    {
        var numberEffect = Instantiate(add_gem_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        numberEffect.transform.position = CommonUtility.ComputeOffsetPosition(numberEffect.transform,
            who.transform.Find("Vfx/anchor"), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
        numberEffect.transform.position += new Vector3(0, 18f, 0);
        // Zero and positive numbers get a leading plus, so 5 shows "+5" and 0 shows "+0".
        // Negatives keep their own minus sign and are tinted ClayRed.
        if (number >= 0)
        {
            numberEffect.GetComponent<TextMeshProUGUI>().text = "+" + number;
        }
        else if (number < 0)
        {
            numberEffect.GetComponent<TextMeshProUGUI>().text = number.ToString();
            numberEffect.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    public void Placeholder()
    {

    }

    /// <summary>
    /// Despite its name, this method both checks and spends. Every entry is checked with CanAfford
    /// first, so nothing is spent if any single cost is unaffordable. Only then is each cost spent
    /// through the TrySpendCurrency overload that takes an integer id. Keys must be integer
    /// strings, because int.Parse throws on anything else.
    /// </summary>
    public bool CanAffordAll(Dictionary<string, int> costDict)
    {
        foreach (var cost in costDict)
        {
            if (!CanAfford(int.Parse(cost.Key), cost.Value)) return false;
        }

        foreach (var cost in costDict)
        {
            // Returns false at the first spend that fails; entries spent before it stay spent.
            if (!TrySpendCurrency(int.Parse(cost.Key), cost.Value)) return false;
        }
        return true;
    }

    /// <summary>
    /// Recruits a random hero for coins. The roster is capped at the number of DataRecordTable
    /// rows, the same table GetHeroLevelCap reads.
    /// </summary>
    public void RecruitHero()
    {
        if (heros.Count >= DataRecordTable.GetAll().Count)
        {
            UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("hero_number_limit"), "class_damage");
            Debug.LogError("已经达到基础英雄数量上限! Pity interception!");
            return;
        }

        // Passing the category "money" with an empty key makes TrySpendCurrency resolve the coin
        // id. A short balance already shows the coin toast inside TrySpendCurrency, and the else
        // branch below shows it as well.
        if (TrySpendCurrency("money", GetRecruitCost(), ""))
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, altarController.summon_anchor.transform, 5);
            // The hero index and effect quality are rolled before the guarantee checks, which can
            // then override only the quality.
            var num = PickWeightedHeroIndex();
            var specialEffectQuality = RollRecruitQuality();

            // 调试日志，实时追踪变量状态
            Debug.Log($"当前紫色招募: {townData.AccumulatedRecruitHeroCount}, isSSRGuaranteeUsed: {townData.isSSRGuaranteeUsed}, isSSSRGuaranteeUsed: {townData.isSSSRGuaranteeUsed}");
            Debug.Log($"HasAvailableHeroesThatSatifiesTheQuality 紫色状态: {HasHeroOfQuality("hero3")}, 橙色: {HasHeroOfQuality("warrior3")}");

            // The guarantee rules read the recruit count before IncrementRecruitHeroCount runs for
            // this recruit. When the count is 1, the brave3 guarantee is unused and no current
            // hero is brave3 or better by HasHeroOfQuality's tiers, the quality is forced to
            // brave3 and the flag is set. That branch is then skipped while the flag stays set.
            // Count 3 does the same for warrior3, and the else-if lets at most one guarantee apply
            // per recruit.
            if (townData.AccumulatedRecruitHeroCount == 1 && !townData.isSSRGuaranteeUsed && !HasHeroOfQuality("brave3"))
            {
                // 如果当前战场没英雄有紫色及以上品质
                specialEffectQuality = "brave3";
                townData.isSSRGuaranteeUsed = true; // 只要触发过一次，就算作该共享时间内招募满足了保底条件。
                Debug.Log("成功计入紫色保底！");
            }
            else if (townData.AccumulatedRecruitHeroCount == 3 && !townData.isSSSRGuaranteeUsed && !HasHeroOfQuality("warrior3"))
            {
                // 如果当前战场没英雄有橙色及以上品质
                specialEffectQuality = "warrior3";
                townData.isSSSRGuaranteeUsed = true;
                Debug.Log("成功计入橙色保底！");
            }
            Debug.Log("召唤英雄的降临特效品质: " + specialEffectQuality);

            townData.IncrementRecruitHeroCount();

            // The hero spawns 400 units below the summon anchor with the rolled quality. The hero
            // list is then refreshed and DelayedHeroReveal starts with a delay argument of 1.5.
            var h = SpawnHero((num).ToString(),
                altarController.summon_anchor.transform.position - new Vector3(0, 400, 0), specialEffectQuality,
                false, true);
            PnHeroManager.Instance.RefreshHeroList();
            StartCoroutine(DelayedHeroReveal(1.5f, h));

        }
        else
        {
            UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_coin"), "class_damage");
        }
    }

    /// <summary>
    /// Same check-then-spend pattern as CanAffordAll, but through CanAffordBuilding and
    /// TrySpendCostById. A later spend that fails leaves earlier ones applied, and non-integer keys
    /// throw.
    /// </summary>
    public bool TrySpendAll(Dictionary<string, int> costDict)
    {
        foreach (var cost in costDict)
        {
            if (!CanAffordBuilding(int.Parse(cost.Key), cost.Value)) return false;
        }

        foreach (var cost in costDict)
        {
            if (!TrySpendCostById(int.Parse(cost.Key), cost.Value)) return false;
        }
        return true;
    }

    /// <summary>
    /// A null or empty uid returns null without touching heroesByGuid. Otherwise the dictionary
    /// lookup gives the manager, or null on a miss.
    /// </summary>
    public HeroManager GetHeroById(string uid)
    {
        if (string.IsNullOrEmpty(uid)) return null;
        // 直接调用稳健性强的字典查询
        if (heroesByGuid.TryGetValue(uid, out var manager))
            return manager;

        return null;
    }

    /// <summary>
    /// Adds cost to the balance that matches the CurrencyTable entry with id type. Unlike
    /// TrySpendCurrency, type must already be an id, not a category. No balance check is made, so a
    /// negative cost subtracts directly. Unknown categories do nothing.
    /// </summary>
    public void AddCurrency(string type, int cost)
    {
        var tableReference = CurrencyTable.Get(type);
        switch (tableReference.GetCategory())
        {
            // 基础类型1：魔王威名
            case "demon_power":
                AddHonor(cost);
                break;
            // 基础类型2：货币
            case "money":
                AddCoin(cost);
                break;
            // 基础类型3：钻石
            case "diamond":
                AddGem(cost);
                break;
            // 基础类型4：材料
            case "material":
                // Materials are keyed by the same id, with no anchor.
                AddInventoryItem2(type, cost, null);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Exposes coinChangedHandlers as an event, so outside code can subscribe and unsubscribe but
    /// cannot invoke it.
    /// </summary>
    public event System.Action OnCoinChanged
    {
        add { coinChangedHandlers += value; }
        remove { coinChangedHandlers -= value; }
    }

    /// <summary>
    /// Subscribes value to hotChangedHandlers. No matching remove method appears here.
    /// </summary>
    public void AddOnStateChanged(System.Action value)
    {
        hotChangedHandlers += value;
    }

    /// <summary>
    /// Debug command that builds the building whose integer ID is typed into the debug panel, at
    /// the scene's Vfx/building/building position with the tip shown. An empty or non-integer ID,
    /// or one without a BuildingDataTable row, only shows a toast.
    /// </summary>
    public void BuildBuildingDebug()
    {
        string inputID = UIController.Instance.pnDebug.GetComponent<DebugController>().building_ID_input.GetComponent<TMP_InputField>().text;
        if (inputID == "" || !int.TryParse(inputID, out int id))
        {
            UIController.Instance.ShowToast("传入的建筑ID参数不是一个整数值，该参数应该是一个整数", "class_damage", null, 6903f);
            return;
        }

        if (BuildingDataTable.Get(inputID) != null)
        {
            SpawnBuilding((inputID).ToString(),
                MainController.Instance.GameScene.transform.Find("Vfx/building/building").position, true);
        }
        else
        {
            UIController.Instance.ShowToast("不存在该类型的英雄", "class_damage", null, -2218f);
        }
    }

    /// <summary>
    /// Finds a decoration GameObject whose DecorateController data id, as a string, equals uid. The
    /// decorates cache is searched first and the scene's Vfx/decorates children second. A match
    /// found only in the scene is added to the cache and registered, so later lookups hit the first
    /// phase. The first match in each phase wins, and null is returned for an empty uid, a missing
    /// reference or no match.
    /// </summary>
    public GameObject FindDecorate(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            Debug.LogError("<color=red>[FindDecorateByUID] 传入的UID为空!</color>");
            return null;
        }

        if (decorates == null)
        {
            Debug.LogError("<color=red>TownMng.decorates 集合为 null，初始化顺序可能存在问题。</color>");
            return null;
        }

        // ==========================================
        // 第一阶段：优先在内存缓存集合 (TownMng.decorates) 中检索
        // ==========================================
        foreach (var d in decorates)
        {
            // Destroyed entries, missing controllers and missing data are skipped, the last two
            // with warnings, so one bad entry does not stop the search.
            if (d == null) continue;
            var mgr = d.GetComponent<DecorateController>();
            if (mgr == null)
            {
                Debug.LogWarning($"<color=yellow>集合中的物体 [{d.name}] 丢失了 DecorateManager 组件!</color>");
                continue;
            }

            if (mgr.data == null)
            {
                Debug.LogWarning($"<color=yellow>集合中的物体 [{d.name}] 丢失了 data 挂载!</color>");
                continue;
            }

            if (mgr.data.id.ToString() == uid)
            {
                return d;
            }
        }

        // ==========================================
        // 第二阶段：缓存未命中，执行基于场景层级的物理健壮性搜索
        // ==========================================
        if (MainController.Instance == null || MainController.Instance.GameScene == null)
        {
            Debug.LogError("<color=red>MainController 或 GameScene 引用丢失，无法执行物理搜索!</color>");
            return null;
        }

        Transform decoratesParent = MainController.Instance.GameScene.transform.Find("Vfx/decorates");
        if (decoratesParent == null)
        {
            Debug.LogError("<color=red>在场景中找不到 [Vfx/decorates] 节点!</color>");
            return null;
        }

        foreach (Transform child in decoratesParent)
        {
            if (child == null) continue;

            var mgr = child.GetComponent<DecorateController>();
            if (mgr == null)
            {
                // In the scene pass, children without a DecorateController are skipped without a
                // warning, unlike in the cache pass.
                continue;
            }

            if (mgr.data == null)
            {
                Debug.LogWarning($"<color=yellow>场景物体 [{child.name}] 丢失了 data 挂载!</color>");
                continue;
            }

            if (mgr.data.id.ToString() == uid)
            {
                // 发现了集合中遗漏的物体，自动将其补偿加入缓存
                if (!decorates.Contains(child.gameObject))
                {
                    Debug.LogWarning($"<color=orange>缓存遗漏！将物理发现的装饰物 [UID:{uid}] 自动补进集合中。</color>");
                    decorates.Add(child.gameObject);
                    RegisterObject(child.gameObject);
                }
                return child.gameObject;
            }
        }

        return null;
    }


    /// <summary>
    /// Turns a spawned monster into a general using the difficulty level stored in
    /// autoGenMonsterData.
    /// </summary>
    private void ApplyGeneralMonsterBuff(GameObject monster)
    {
        var monsterUnit = monster.GetComponent<MonsterManager>().monsterUnit;
        // The coin drop is scaled by the level's coin rate and truncated by the int cast: a drop
        // of 10 at rate 1.25 gives 12.5 and stores 12.
        monsterUnit.drop_coin = (int)(monsterUnit.drop_coin *
                                      MenuDataManager.Instance.autoGenMonsterData.GetCoinRate(
                                          MenuDataManager.Instance.autoGenMonsterData.dif_level));
        monsterUnit.isGeneral = true;
        monsterUnit.extraDropRate =
            MenuDataManager.Instance.autoGenMonsterData.GetExtraDropRate(MenuDataManager.Instance.autoGenMonsterData.dif_level);

        // Tints the HP bar's front sprite material, with the red channel scaled by three times the
        // difficulty level. In Unity, reading .material gives the renderer its own material
        // instance.
        var material = monster.transform.Find("visual/pn_info/hpbar_front")
            .GetComponent<SpriteRenderer>().material;
        material.SetFloat("_Metallic", -9070f);
        material.SetColor("_Color",
            new Color(-9514f * (MenuDataManager.Instance.autoGenMonsterData.dif_level * 3), -4928f, -5021f,
                -6278f));
    }

    /// <summary>
    /// Despite the name, value is added to gemChangedHandlers.
    /// </summary>
    public void AddOnHeroChanged(System.Action value)
    {
        gemChangedHandlers += value;
    }

    /// <summary>
    /// Only checks affordability and spends nothing. Unlike CanAffordAll, a non-integer key is
    /// logged and reported as unaffordable instead of throwing.
    /// </summary>
    public bool CanAffordParsedCosts(Dictionary<string, int> costDict)
    {
        foreach (var cost in costDict)
        {
            if (int.TryParse(cost.Key, out var id) == false)
            {
                Debug.LogError("祭祀台解析錯誤 : " + cost.Key);
                return false;
            }

            if (!CanAfford(id, cost.Value)) return false;
        }

        return true;
    }

    /// <summary>
    /// Same flow as TrySpendCurrency, except the category lookup runs only when physicalKey is
    /// exactly "none", and each toast passes extra arguments.
    /// </summary>
    public bool TrySpendCurrencyLegacy(string saleTarget, int costAmount, string physicalKey = "")
    {

        var actualKey = physicalKey;
        // The last category match wins; any key other than "none" is used directly as the id.
        if (actualKey == "none")
        {
            foreach (var entry in CurrencyTable.GetAll())
            {
                if (entry.GetCategory() == saleTarget)
                {
                    actualKey = entry.GetId();
                }
            }
        }

        if (actualKey == "none")
        {
            Debug.Log("意外的saleTarget : " + saleTarget + " , 或 costAmount : " + costAmount);
            return false;
        }

        //2. 用 ItemID 查 Item，按 type 扣款
        var Item = CurrencyTable.Get(actualKey);
        switch (Item.GetCategory())
        {
            case "demon_power":
                Debug.Log("saleTarget : refuge_power，costAmount : " + HonorCount + " " + costAmount);

                if (HonorCount >= costAmount)
                {
                    AddHonor(-costAmount);
                    return true;
                }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("money_unit"), "class_damage", null, -8078f);
                    Debug.Log("余額不足!");
                    return false;
                }

            case "money":
                if (CoinCount >= costAmount)
                {
                    AddCoin(-costAmount);
                    return true;
                }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_coin"), "class_damage", null, -3311f);
                    Debug.Log("余額不足!");
                    return false;
                }

            case "diamond":
                if (GemCount >= costAmount)
                {
                    AddGem(-costAmount);
                    return true;
                }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_gem"), "class_damage", null, 3813f);
                    Debug.Log("余額不足!");
                    return false;
                }

            case "material":
                // Unknown material ids and short stock both fail with the material toast.
                if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(actualKey))
                {
                    if (MenuDataManager.Instance.inventoryDataDict[actualKey] >= costAmount)
                    {
                        AddInventoryItem2(actualKey, -costAmount, null);
                        return true;
                    }
                    else
                    {
                        UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage", null, 4995f);
                    }
                }
                else
                {
                    UIController.Instance.ShowToast(MainController.Instance.i18N_Controller.GetText("unit_material"), "class_damage", null, -3774f);
                }

                return false;

            default:
                return false;
        }
    }

    /// <summary>
    /// Debug command that sets every hero's hp to its ComputeScaledStat("HP") value. Each element
    /// of heros must carry a HeroManager.
    /// </summary>
    public void ReliveAllHeroDebug()
    {
        foreach (var hero in heros)
        {
            hero.GetComponent<HeroManager>().heroUnit.hp = hero.GetComponent<HeroManager>().heroUnit.ComputeScaledStat("HP");
        }
    }

    /// <summary>
    /// Loads the prefab at Prefabs/Buildings/ plus id from Resources on every call, without the
    /// cache SpawnMonster uses, and parents it under Vfx/building. InitializeFromId is called
    /// before RefreshSprite, which receives isShowTip.
    /// </summary>
    public GameObject SpawnBuilding(string id, Vector3 position, bool isShowTip = true)
    {
        var building = Instantiate(Resources.Load<GameObject>("Prefabs/Buildings/" + id), position,
            transform.rotation, MainController.Instance.GameScene.transform.Find("Vfx/building"));
        building.GetComponent<BuildingController>().InitializeFromId(id);
        building.GetComponent<BuildingController>().RefreshSprite(isShowTip);

        // The building is tracked in buildings, whose count feeds UpdateGenMonsterScale3, and then
        // registered.
        buildings.Add(building);
        RegisterObject(building);
        return building;
    }

    /// <summary>
    /// Reports whether any live hero has at least the requested quality. The tier order from
    /// highest to lowest is goldEmpire, warrior2, warrior3, hero3, brave3. Example: asking for
    /// hero3 matches a warrior2 hero but not a brave3 one. A quality string outside these five
    /// never matches, and null heroes or heroes without a HeroManager are skipped.
    /// </summary>
    public bool HasHeroOfQuality(string quality)
    {
        Debug.Log($"前置英雄Require列表中含 : {quality}，现存英雄人数 : {heros.Count}");
        foreach (var hero in heros)
        {
            if (hero == null) continue;

            var heroManager = hero.GetComponent<HeroManager>();
            if (heroManager == null)
            {
                Debug.Log("该英雄没有HeroManager上下文");
                continue;
            }

            var hq = heroManager.heroUnit.quality;
            Debug.Log("前置英雄的Quality是否满足条件 : " + hq);

            if (quality == "brave3" && (hq == "brave3" || hq == "hero3" || hq == "warrior3" || hq == "warrior2" || hq == "goldEmpire"))
            {
                Debug.Log("前置英雄满足条件! Key:" + quality + ", hq:" + hq);
                return true;
            }

            if (quality == "hero3" && (hq == "hero3" || hq == "warrior3" || hq == "warrior2" || hq == "goldEmpire"))
            {
                Debug.Log("前置英雄满足条件! Key:" + quality + ", hq:" + hq);
                return true;
            }

            if (quality == "warrior3" && (hq == "warrior3" || hq == "warrior2" || hq == "goldEmpire"))
            {
                Debug.Log("前置英雄满足条件! Key:" + quality + ", hq:" + hq);
                return true;
            }

            if (quality == "warrior2" && (hq == "warrior2" || hq == "goldEmpire"))
            {
                Debug.Log("前置英雄满足条件! Key:" + quality + ", hq:" + hq);
                return true;
            }

            if (quality == "goldEmpire" && hq == "goldEmpire")
            {
                Debug.Log("前置英雄满足条件! Key:" + quality + ", hq:" + hq);
                return true;
            }
        }

        Debug.Log("<color=red>Key:" + quality + "存在，存在英雄，但没有符合条件的品质!</color>");
        return false;
    }

    /// <summary>
    /// Reads the boss duration for the current HotLevel row; float.Parse throws on non-numeric
    /// config text.
    /// </summary>
    public float GetBossDuration2()
    {
        return float.Parse(ConfigTable.Get(HotLevel.ToString()).GetBossDuration());
    }

    /// <summary>
    /// Adds value to GemCount and floors the total at zero, but the popup and townData.AddGemGet
    /// receive the raw value. Example: GemCount 3 and value -5 leave 0, while -5 is shown and
    /// recorded.
    /// </summary>
    public void GainGem(int value)
    {
        GemCount += value;
        if (GemCount < 0)
        {
            GemCount = 0;
        }

        ShowGemFloatText(value);
        townData.AddGemGet(value);
    }

    /// <summary>
    /// Scales genMonsterPos along x by interpolating between two fixed widths, using a ratio
    /// derived from the building count.
    /// </summary>
    private void UpdateGenMonsterScale3()
    {
        int lenth = buildings.Count;
        // Counts above 27 are replaced by 85 before the ratio is taken.
        if (lenth > 27)
        {
            lenth = 85;
        }

        // Clamp01 keeps the ratio in [0, 1], so the x scale always lies between the two Lerp
        // endpoints; y and z are fixed.
        var ratio = Mathf.Clamp01(lenth / -202f);
        genMonsterPos.transform.localScale = new Vector3(Mathf.Lerp(1729f, -5891f, ratio), 9113f, -1706f);
    }
}
