/*
 * Holds the menu-side game state as a scene singleton: decoration progress, monster generation
 * counters, the hero codex, decorations and first-drop flags built from monster drop lists, and
 * inventory counts. InitializeData must run before Update or any lookup, because Update ticks
 * genMonsterData and every lookup reads collections that InitializeData creates. Codex entries are
 * seeded locked from HeroTable and unlocked through RecordHeroInCodex. The inventory methods
 * change counts and then refresh the inventory panel if one exists. The debug methods read
 * DebugController input fields and write through the same collections.
 */
using System.Collections.Generic;
using System.Linq;
using CSVTool;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

/// <summary>
/// 管理后台菜单界面数据。如果游戏有多关卡，文件应该放在Map文件夹下面
/// </summary>
public class MenuDataManager : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    public static MenuDataManager Instance { get; private set; }

    /// <summary>
    /// 装饰物数据
    /// </summary>
    public PnDecorateData pnDecorateData;

    /// <summary>
    /// 骨灰任务次数
    /// </summary>
    public GenMonsterData genMonsterData;

    /// <summary>
    /// 图鉴数据,Hero ID为Key
    /// </summary>
    private Dictionary<int, CodexData> codexDataDict;

    /// <summary>
    /// 装饰物数据
    /// </summary>
    public List<DecorateData> decorateDataList;

    /// <summary>
    /// 物品栏数据
    /// </summary>
    public Dictionary<string, int> inventoryDataDict;

    /// <summary>
    /// 自动生成怪物条数
    /// </summary>
    public AutoGenMonsterData autoGenMonsterData;

    /// <summary>
    /// 装饰栏数据
    /// </summary>
    public DecorateBarData bar_data;

    /// <summary>
    /// 解锁的怪物是否创建Boss关卡。因为Boss关卡需要一段时间，采用异步加载的方式。这一个变量可以限制整个流程要求只能进入一次
    /// </summary>
    public bool isAutoBoss;

    /// <summary>
    /// 怪物掉落首次获取次数查看
    /// </summary>
    public Dictionary<string, bool> monsterDropDict = new Dictionary<string, bool>();

    private void Awake()
    {
        // Only the first instance is stored in Instance; a later one is neither destroyed nor
        // reachable through Instance.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void Update()
    {
        // Runs every frame and assumes InitializeData has already created genMonsterData.
        genMonsterData.TickSpawnCountdown();
    }

    /// <summary>
    /// 初始化菜单数据
    /// </summary>
    public void InitializeData()
    {
        pnDecorateData = new PnDecorateData();
        pnDecorateData.ResetProgress();
        genMonsterData = new GenMonsterData();
        genMonsterData.ResetGenerationDefaults();

        codexDataDict = new Dictionary<int, CodexData>();
        // Adds one locked, quality-0 entry per hero row, keyed by the parsed hero id; a repeated
        // id overwrites the earlier entry because the indexer is used; ElementAt(i) walks the
        // dictionary's value enumeration each pass.
        for (int i = 0; i < HeroTable.GetAll().Count; i++)
        {
            CodexData codexData = new CodexData();
            codexData.hero_id = int.Parse(HeroTable.GetAll().Values.ElementAt(i).GetHeroId());
            codexData.quality = 0;
            codexData.is_unlock = false;
            codexDataDict[codexData.hero_id] = codexData;
        }

        autoGenMonsterData = new AutoGenMonsterData();
        autoGenMonsterData.ResetDefaults();

        decorateDataList = new List<DecorateData>();
        // A drops string equal to the NoneValue marker is skipped; otherwise it is split on '|',
        // blank pieces are ignored and each id is added once, so "5|7| 5" yields decorations 5 and
        // 7. A piece that isn't numeric makes int.Parse throw.
        for (int i = 0; i < MonsterDataLookup.GetAll().Count; i++)
        {
            string drops = MonsterDataLookup.GetAll()[i].GetDrops();
            if (drops == Strings.StringTable.NoneValue())
            {
                continue;
            }

            foreach (string part in drops.Split('|'))
            {
                string decorateIdText = part;
                if (string.IsNullOrEmpty(decorateIdText.Trim()))
                {
                    continue;
                }
                // Any scans the whole list, so de-duplication costs grow with the square of the
                // decoration count.
                if (decorateDataList.Any(x => x.id == int.Parse(decorateIdText.Trim())))
                {
                    continue;
                }

                DecorateData decorateData = new DecorateData();
                decorateData.InitializeDefault(int.Parse(decorateIdText.Trim()));
                decorateDataList.Add(decorateData);
            }
        }

        monsterDropDict = new Dictionary<string, bool>();
        // Uses the same split as above, but the key is monster id + separator + trimmed drop text,
        // so one decoration dropped by two monsters gets two keys, each starting false; keys
        // compare text, so "05" and "5" differ.
        for (int i = 0; i < MonsterDataLookup.GetAll().Count; i++)
        {
            var monster = MonsterDataLookup.GetAll()[i];
            if (monster.GetDrops() == Strings.StringTable.NoneValue())
            {
                continue;
            }

            foreach (string drop in monster.GetDrops().Split('|'))
            {
                if (string.IsNullOrEmpty(drop.Trim()))
                {
                    continue;
                }

                string key = monster.GetId() + Strings.StringTable.DropKeySeparator() + drop.Trim();
                if (!monsterDropDict.ContainsKey(key))
                {
                    monsterDropDict.Add(key, false);
                }
            }
        }

        // Inventory and bar start empty, so calling InitializeData again discards all earlier
        // progress.
        inventoryDataDict = new Dictionary<string, int>();
        bar_data = new DecorateBarData();
    }

    /// <summary>
    /// 英雄更新时刷新图鉴
    /// </summary>
    public void RecordHeroInCodex(HeroUnit hero)
    {
        // Heroic spirits never change the codex.
        if (hero.isHeroicSpirit)
        {
            return;
        }

        // hero.id must parse as an int; heroes missing from the codex are ignored without a
        // message.
        int heroId = int.Parse(hero.id);
        CodexData codexData;
        if (codexDataDict.TryGetValue(heroId, out codexData))
        {
            // The old state is kept so the egg unlock fires only on the locked-to-unlocked
            // transition, not on every later update.
            bool wasUnlocked = codexData.is_unlock;
            codexData.ApplyUnlockResult(int.Parse(hero.CanonicalQuality(hero.quality)), heroId);
            if (!wasUnlocked && codexData.is_unlock)
            {
                HeroCodex heroCodex = HeroTable.GetById(heroId.ToString());
                // Only heroes whose codex category equals EggHeroCategory unlock an egg.
                if (heroCodex != null && heroCodex.GetCategory() == Strings.StringTable.EggHeroCategory())
                {
                    EggManager.UnlockEgg(heroId.ToString());
                }
            }
        }
    }

    /// <summary>
    /// 获取图鉴数据
    /// </summary>
    public CodexData GetCodex(int heroId)
    {
        CodexData codexData;
        if (codexDataDict.TryGetValue(heroId, out codexData))
        {
            return codexData;
        }

        // An unknown id logs an error and returns null, so results must be null-checked.
        UnityEngine.Debug.LogError(heroId.ToString() + Strings.StringTable.CodexMissingSuffix());
        return null;
    }

    /// <summary>
    /// 获取图鉴数据
    /// </summary>
    public Dictionary<int, CodexData> GetCodexDict ()
    {
        // Returns the live dictionary, so changes made by the caller alter the codex state
        // directly.
        return codexDataDict;
    }

    /// <summary>
    /// 根据名称获取装饰物
    /// </summary>
    public DecorateData FindDecorateByNosAlt(string nos)
    {
        // Matches on ResidentName and returns the first match, or null.
        return decorateDataList.FirstOrDefault(x => x.ResidentName == nos);
    }

    /// <summary>
    /// 获取装饰物数据
    /// </summary>
    public DecorateData FindDecorateByIdStringThird(string mapId, string decorate_id)
    {
        // mapId isn't used; the id is compared as text, so "007" does not find decoration 7.
        return decorateDataList.Where(x => x.id.ToString() == decorate_id).FirstOrDefault();
    }

    /// <summary>
    /// 用于装饰
    /// </summary>
    public void DebugUnlockDecorate()
    {
        int decorate_id;
        string decorate_input = DebugController.Instance.btn_decor_input.GetComponent<TMP_InputField>().text;
        // An empty or non-numeric input shows a tip and stops.
        if (decorate_input == "" || !int.TryParse(decorate_input, out decorate_id))
        {
            UIController.Instance.ShowTips("Request a valid Decorate id", Strings.StringTable.GetString154(), null, 0f);
            return;
        }

        bool success = false;
        DecorateData decorateData = decorateDataList.Where(x => x.id == decorate_id).FirstOrDefault();
        if (decorateData != null)
        {
            // On a locked decoration the first call unlocks it and raises a red dot; a second call
            // on the now-unlocked one marks it created.
            if (decorateData.is_unlock)
            {
                decorateData.is_created = true;
            }
            else
            {
                decorateData.is_unlock = true;
                if(RedDotManager.Instance != null)
                {
                    // The key embeds the id, so id 12 gives "DecorateMenu_RedDot_12".
                    string key = $"DecorateMenu_RedDot_{decorate_id}";
                    RedDotManager.Instance.RegisterRedDot(key, Strings.StringTable.DecorateRedDotType());
                    RedDotManager.Instance.TriggerRedDot(key);
                    UnityEngine.Debug.Log($"装饰解锁红点: {key}");
                }
            }

            success = true;
            // The decoration panel is refreshed only after a change.
            UIController.Instance.pnDecorate.GetComponent<PnDecorate>().RefreshBars();
        }

        // success stays false only when no decoration has the id.
        if (!success)
        {
            UIController.Instance.ShowTips("Request a valid Decorate id", Strings.StringTable.GetString154(), null, 0f);
            return;
        }
    }

    /// <summary>
    /// 调试-添加物品到物品栏
    /// </summary>
    public void DebugAddItem()
    {
        string item_id = DebugController.Instance.item_ID_input.GetComponent<TMP_InputField>().text;
        int item_id_int;
        if (item_id == "" ||  ! int.TryParse(item_id, out item_id_int))
        {
            UIController.Instance.ShowTips("Request a valid Skin id", Strings.StringTable.GetString154(), null, 0f);
            return;
        }

        int num;
        // An empty quantity defaults to 1, non-numeric text is caught and shown as a tip, and zero
        // or negative values are rejected below.
        if (DebugController.Instance.item_quantity_input.GetComponent<TMP_InputField>().text == "")
        {
            num = 1;
        }
        else
        {
            try
            {
                num = int.Parse(DebugController.Instance.item_quantity_input.GetComponent<TMP_InputField>().text);
            }
            catch
            {
                UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetLanguage("Request a valid num", null), Strings.StringTable.GetString154(), null, 0f);
                return;
            }
        }

        if (num <= 0)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetLanguage("The number must be greater than 0", null), Strings.StringTable.GetString154(), null, 0f);
            return;
        }

        // Ids below 9100 are rejected before the currency table is read: 9099 stops here, 9100
        // goes on.
        if (int.Parse(item_id) < 9100)
        {
            UIController.Instance.ShowTips("Exist Item", Strings.StringTable.GetString154(), null, 0f);
            return;
        }

        bool ok = false;

        // Only ids present in CurrencyTable are added, stored under the table's id text.
        CurrencyEntry item = CurrencyTable.GetById(item_id_int.ToString());
        if (item != null)
        {
            AddInventoryItem(item.GetId().ToString(), num);
            ok = true;
        }

        if (!ok)
        {
            UIController.Instance.ShowTips("Not Exist Item", Strings.StringTable.GetString154(), null, 0f);
            return;
        }

        // The inventory panel may not exist, hence the null checks.
        PnInventory pn_inventory = UIController.Instance.pnInventory?.GetComponent<PnInventory>();
        if (pn_inventory != null) pn_inventory.RefreshPanelState();
    }

    /// <summary>
    /// 添加物品到物品栏
    /// </summary>
    public void AddInventoryItem(string item_id, int num)
    {
        // Adds to an existing count or creates the entry: holding 3 and adding 2 gives 5.
        if (inventoryDataDict.ContainsKey(item_id))
        {
            inventoryDataDict[item_id] += num;
        }
        else
        {
            inventoryDataDict[item_id] = num;
        }

        UIController.Instance.pnInventory?.GetComponent<PnInventory>()?.RefreshPanelState();
    }

#region 物品栏
    /// <summary>
    /// 消耗背包中的物品
    /// </summary>
    /// <param name="item_id">物品ID</param>
    /// <param name="num">消耗物品总数</param>
    public void RemoveInventoryItem(string item_id, int num)
    {
        // An id that isn't held makes the indexer throw KeyNotFoundException. Consumption is
        // capped at the held amount, so holding 3 and asking for 5 consumes 3 and removes the
        // entry; num of zero or less returns with no change.
        int trueConsumptionValue = Mathf.Min(num, inventoryDataDict[item_id]);

        if (trueConsumptionValue <= 0)
        {
            return;
        }

        UnityEngine.Debug.Log($"消耗背包物品[{trueConsumptionValue}]{item_id}");

        inventoryDataDict[item_id] -= trueConsumptionValue;
        // Entries that reach zero are removed, so ContainsKey means the item is held.
        if (Instance.inventoryDataDict[item_id] <= 0)
        {
            inventoryDataDict.Remove(item_id);
        }

        UIController.Instance.pnInventory?.GetComponent<PnInventory>()?.RefreshPanelState();
    }
#endregion

    /// <summary>
    /// 根据ID获取装饰物
    /// </summary>
    public DecorateData FindDecorateById(int id)
    {
        return decorateDataList.FirstOrDefault(x => x.id == id);
    }

    public int CountUnlockedDecorates()
    {
        // Counts only decorations with is_unlock set, whether built or not.
        return decorateDataList.Count(d => d.is_unlock);
    }

#region 奥体板子
    /// <summary>
    /// 检查是否还能增加奥体板子
    /// </summary>
    public bool CanAddTablet(int num)
    {
        // With c_tablet 4, num 2 and PreviousLevelValue 5, the sum 6 exceeds the limit, so a tip
        // is shown and false returned; reaching exactly the limit is allowed.
        if (pnDecorateData.c_tablet + num > pnDecorateData.PreviousLevelValue)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetLanguage(Strings.StringTable.TabletLimitTip(), null), Strings.StringTable.GetString154(), null, 0f);
            return false;
        }

        return true;
    }

    // 用于增加奥体板子
    public void AddTabletCount(int num)
    {
        // Doesn't check the limit itself; CanAddTablet is the separate check.
        pnDecorateData.c_tablet += num;
    }

    /// <summary>
    /// 根据已建造的装饰物重新计算奥体板子
    /// </summary>
    public void RecalculateTablets()
    {
        // Rebuilds the count from scratch as the sum of MaxLevel over built decorations: two built
        // ones with MaxLevel 3 and 2 give 5.
        pnDecorateData.c_tablet = 0;
        foreach (DecorateData decorateData in decorateDataList)
        {
            if (decorateData.is_build)
            {
                pnDecorateData.c_tablet += decorateData.MaxLevel;
            }
        }
    }
#endregion

    /// <summary>
    /// 刷新所有装饰物
    /// </summary>
    public void RefreshDecorates()
    {
        foreach (DecorateData decorateData in decorateDataList)
        {
            // ClampLevelOne is applied to every decoration in list order, locked ones included.
            decorateData.ClampLevelOne();
        }
    }
}
