/*
 * Shows one monster's name, coin drop and a sorted list of item and decorate drop rows in a Unity
 * UI panel. SetMonster, ActivatePanel or Update (when a refresh is pending) call RefreshMonster,
 * which gets the monster's drop data through GetMonsterDropInfo and then rebuilds the rows in
 * RefreshDropItems. GetMonsterDropInfo caches parsed table data per monster, and RefreshDropItems
 * reuses row objects from a pool. Any refresh sets a flag so that LateUpdate rebuilds the layout
 * in the same frame. ResolveItemRate and ResolveDecorateRate answer rate queries for the monster
 * currently shown, reading the cache first and the monster table second.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System;
using System.Linq;

public class PnDropInfo : MonoBehaviour
{
    /// <summary>
    /// Requested monster id. Update refreshes the panel when this is non-empty and should_refresh
    /// is true, and ClosePanel sets it to "-1".
    /// </summary>
    public string monster_id;

    public GameObject t_monster_name;

    public GameObject t_drop_coin;

    public GameObject iteminfo_prefab;

    public Transform content;

    public Transform maincontent;

    public Sprite img_treasure;
    public Sprite img_open_treasure;

    /// <summary>
    /// Id of the monster shown now: "0" at start and after ClearDropPanel, "-1" after ClosePanel.
    /// Both rate lookups are keyed by it.
    /// </summary>
    private string current_monster_id = "0";
    /// <summary>
    /// Starts true so that the first Update after an id is set builds the panel.
    /// </summary>
    private bool should_refresh = true;
    /// <summary>
    /// Parsed drop data per monster id. Only ClearDropPanel empties it, so table changes after a
    /// first lookup are not picked up.
    /// </summary>
    private Dictionary<string, MonsterDropData> monster_drops = new Dictionary<string, MonsterDropData>();
    /// <summary>
    /// Deactivated row objects kept for reuse; active_items holds the shown rows in display order.
    /// </summary>
    private List<GameObject> item_pool = new List<GameObject>();
    private List<GameObject> active_items = new List<GameObject>();

    // 怪物掉落数据类
    [Serializable]
    private class MonsterDropData
    {
        public string monsterId;
        public string monsterName;
        /// <summary>
        /// Sum of the table's minimum and maximum coin values, not a range.
        /// </summary>
        public int coinDrop;
        public List<DropItemInfo> dropItems = new List<DropItemInfo>();
        public List<DropDecorateInfo> dropDecorates = new List<DropDecorateInfo>();
    }

    [Serializable]
    private class DropItemInfo
    {
        public string itemId;
        public string itemName;
        public string iconPath;
        /// <summary>
        /// Holds the table value divided by 10, so a table value of "25" is stored as 2.5.
        /// </summary>
        public float dropRate; // 掉落概率百分比
    }

    [Serializable]
    private class DropDecorateInfo
    {
        public string decorateId;
        public string decorateName;
        public string iconPath;
        public float dropRate; // 掉落概率百分比
        /// <summary>
        /// Used in the denominator of the shown decorate chance, so a larger count lowers the
        /// displayed rate.
        /// </summary>
        public int killCount;  // 击败次数
    }

    // 定义静态字典进行缓存
    static Dictionary<string, Sprite> iconCache = new Dictionary<string, Sprite>();

    /// <summary>
    /// RefreshMonster clears should_refresh, so this polling rebuilds once per request, not every
    /// frame.
    /// </summary>
    public void Update()
    {
        if (!string.IsNullOrEmpty(monster_id) && should_refresh)
        {
            RefreshMonster(monster_id);
        }
    }

    /// <summary>
    /// Runs after Update in the same frame, so rows filled by a refresh are laid out before they
    /// are drawn. content is rebuilt before maincontent so the outer layout sees the inner sizes.
    /// </summary>
    void LateUpdate()
    {
        if (should_force_refresh)
        {
            should_force_refresh = false;
            Canvas.ForceUpdateCanvases();
            if (content.GetComponent<RectTransform>() != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(content.GetComponent<RectTransform>());
            }
            if (maincontent.GetComponent<RectTransform>() != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(maincontent.GetComponent<RectTransform>());
            }
        }
    }
    // 外部调用接口：设置怪物ID并刷新显示
    public void SetMonster(string monsterId)
    {
        // Setting should_refresh forces a rebuild even when the id matches the one already shown.
        monster_id = monsterId;
        should_refresh = true;
        RefreshMonster(monsterId);
    }

    // 标记需要刷新
    public void MarkRefreshNeeded()
    {
        // The next Update redraws the rows, but the cached monster_drops entry is reused, so the
        // table is not reparsed.
        should_refresh = true;
    }

    // 清空图标缓存
    public static void ResetSpriteCache()
    {
        // The cache is static, so this clears icons for every instance.
        iconCache.Clear();
    }

    /// <summary>
    /// Destroys all rows instead of pooling them and empties both caches. monster_id is left as it
    /// is, so the next Update rebuilds if an id is still set.
    /// </summary>
    public void ClearDropPanel()
    {
        monster_drops.Clear();
        // 清理图标缓存（按需要释放资源）
        iconCache.Clear();

        // 1) 销毁对象池中已回收的 iteminfo_prefab 克隆体
        foreach (var go in item_pool)
        {
            if (go != null) Destroy(go);
        }
        item_pool.Clear();

        // 2) 销毁当前激活的 Items
        foreach (var go in active_items)
        {
            if (go != null) Destroy(go);
        }
        active_items.Clear();

        // 3) 重置刷新标志以便下次打开时正确刷新
        should_refresh = true;

        // 重置当前显示的怪物 ID
        current_monster_id = "0";

        Debug.Log("PnDropInfo: Cleaned up all created runtime data.");
    }

    // 获取当前怪物指定物品的掉落率文本
    public string ResolveItemRate(string itemId)
    {
        // Cached rates are the table value divided by 10, so multiplying by 10 gives back the
        // table figure: "25" becomes 2.5 and then "25". The fallback below returns the raw table
        // text, so both paths give the same number.
        if (monster_drops.ContainsKey(current_monster_id))
        {
            var dropItem = monster_drops[current_monster_id].dropItems.FirstOrDefault(item => item.itemId == itemId);
            if (dropItem != null)
            {
                return (dropItem.dropRate * 10).ToString();
            }
        }
        // Used only when the current monster has not been cached yet; this scans every monster
        // row.
        var all_monster_drops = MonsterDataLookup.GetAllMonsterData();
        foreach (var monsterData in all_monster_drops)
        {
            if (monsterData.monster_id == current_monster_id)
            {
                string[] dropItemIds = monsterData.drop_item_id.Split('|');
                string[] dropRates = monsterData.drop_probability.Split('|');
                for (int i = 0; i < dropItemIds.Length && i < dropRates.Length; i++)
                {
                    if (dropItemIds[i].Trim() == itemId)
                    {
                        return dropRates[i];
                    }
                }
            }
        }
        // Returned when neither the cache nor the table lists the item for the current monster.
        return "无";
    }

    // 从对象池获取或创建掉落物品显示项
    private GameObject GetItemFromPool()
    {
        // Takes the last pooled row, so the list shrinks from the end without shifting.
        if (item_pool.Count > 0)
        {
            GameObject item = item_pool[item_pool.Count - 1];
            item_pool.RemoveAt(item_pool.Count - 1);
            item.SetActive(true);
            return item;
        }
        else
        {
            // A new row is parented under content, so it joins the same layout group as pooled
            // rows.
            return Instantiate(iteminfo_prefab, content);                   
        }
    }

    // 刷新调试窗口，显示对应怪物id的掉落物信息
    public void RefreshMonster(string monsterId)
    {
        // 如果请求刷新的ID与当前显示相同则跳过
        if (monsterId == current_monster_id && !should_refresh && !currentActive)
        {
            // Skips only when the id is unchanged, no refresh is pending and the panel was not
            // just activated.
            return;
        }

        current_monster_id = monsterId;
        should_refresh = false;
        // Clears the one-shot activation flag so later calls with the same id can skip again.
        currentActive = false;


        // 获取并缓存怪物掉落信息
        var dropInfo = GetMonsterDropInfo(monsterId);

        if (t_drop_coin != null)
        {
            // The font is applied before the text is set, so the number renders in the current
            // language's font.
            MainController.Instance.i18N_Controller.ApplyFontToGameObject(t_drop_coin);
            t_drop_coin.GetComponent<TextMeshProUGUI>().text = dropInfo.coinDrop.ToString();
        }

        if (t_monster_name != null)
        {          
            t_monster_name.GetComponent<TMP_Text>().text = dropInfo.monsterName;
        }

        // 刷新掉落物显示
        RefreshDropItems(dropInfo);
        // Consumed by LateUpdate in this frame to force a canvas and layout rebuild.
        should_force_refresh = true;
    }

    private bool should_force_refresh = false;

    /// <summary>
    /// Set by ActivatePanel so its refresh cannot be skipped; cleared by the next RefreshMonster.
    /// </summary>
    private bool currentActive = false;

    public void ActivatePanel()
    {
        this.gameObject.SetActive(true);
        currentActive = true;
        should_refresh = true;
        RefreshMonster(monster_id);
    }

    /// <summary>
    /// Rows are returned to the pool rather than destroyed, so reopening reuses them. Update does
    /// not run while the object is inactive.
    /// </summary>
    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        currentActive = false;
        // 将所有显示的怪物物品回收到对象池
        foreach (var go in active_items)
        {
            go.SetActive(false);
            item_pool.Add(go);
        }
        active_items.Clear();
        // After this, ActivatePanel refreshes with "-1" unless monster_id is set again first.
        monster_id = "-1";
        current_monster_id = "-1";
    }


    // 获取怪物的掉落信息（带缓存）
    private MonsterDropData GetMonsterDropInfo(string monsterId)
    {
        if (monster_drops.ContainsKey(monsterId))
        {
            return monster_drops[monsterId];
        }
        // Reached only on a cache miss; the result is stored at the end, so each monster is parsed
        // once.
        var monster_data = MonsterDataLookup.GetMonsterDataByMonsterId(monsterId);
        MonsterDropData dropData = new MonsterDropData
        {
            monsterId       = monsterId,
            monsterName     = MainController.Instance.i18N_Controller.GetI18NValue(monster_data.name),
            coinDrop        = int.Parse(monster_data.coin_drop_min) + int.Parse(monster_data.coin_drop_max),
        };
        // Ids and rates are parallel '|'-separated lists, and the loop stops at the shorter one.
        if (!string.IsNullOrEmpty(monster_data.drop_item_id))
        {
            string[] dropItemIds = monster_data.drop_item_id.Split('|');
            string[] dropRates = monster_data.drop_probability.Split('|');
            for (int i = 0; i < dropItemIds.Length && i < dropRates.Length; i++)
            {
                // Skips blank entries, so "1001||1002" yields two items.
                if (!string.IsNullOrEmpty(dropItemIds[i].Trim()))
                {
                    var item_data = CurrencyTable.GetItemByItemId(dropItemIds[i].Trim());
                    dropData.dropItems.Add(new DropItemInfo
                    {
                        itemId      = dropItemIds[i].Trim(),
                        itemName    = MainController.Instance.i18N_Controller.GetI18NValue(item_data.item_name),
                        iconPath    = item_data.item_icon,
                        dropRate    = float.Parse(dropRates[i])/10.0f
                    });
                }
            }
        }
        // A map value of exactly "0" means no decorate drops, and the block is skipped.
        if (!string.IsNullOrEmpty(monster_data.drop_decorate_id) && monster_data.decorate_drop_map!="0")
        {
            string[] dropItemIds    = monster_data.drop_decorate_id.Split('|');
            string[] dropRates      = monster_data.decorate_drop_map.Split('|');
            // Kill counts share the same index as the ids and rates.
            string[] killCounts     = monster_data.decorate_drop_map_kill_count.Split('|');
            for (int i = 0; i < dropItemIds.Length && i < dropRates.Length; i++)
            {
                if (!string.IsNullOrEmpty(dropItemIds[i].Trim()))
                {
                    var decorate_data = BuildDataTable.GetDecorateByDecorateId(dropItemIds[i].Trim());
                    dropData.dropDecorates.Add(new DropDecorateInfo
                    {
                        decorateId      = dropItemIds[i].Trim(),
                        decorateName    = MainController.Instance.i18N_Controller.GetI18NValue(decorate_data.decorate_name),
                        iconPath        = decorate_data.decorate_icon,
                        dropRate        = float.Parse(dropRates[i])/10.0f,
                        killCount       = int.Parse(killCounts[i])
                    });
                }
            }
        }

        // Stores the result under the requested id, even when that id has no drops, so empty
        // lookups are cached too.
        monster_drops[monsterId] = dropData;
        return dropData;
    }

    // 预加载的同步加载函数
    private Sprite LoadSprite(string path)
    {
        // 先看是否已经加载过
        if (iconCache.ContainsKey(path))
        {
            return iconCache[path];
        }

        // 同步加载图集中的子精灵
        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite != null)
        {
            iconCache[path] = sprite;
        }
        return sprite;
    }

    // 刷新掉落物显示网格
    private void RefreshDropItems(MonsterDropData dropData)
    {
        // 将所有显示的物品回收到对象池
        foreach (var go in active_items)
        {
            // All shown rows are recycled before new ones are taken, so the pool supplies rows for
            // both lists.
            go.SetActive(false);
            item_pool.Add(go);
        }
        active_items.Clear();

        List<(GameObject, string)> tempItems = new List<(GameObject, string)>();

        // 添加新的掉落物显示
        foreach (var item in dropData.dropItems)
        {
            GameObject iteminfo = GetItemFromPool();
            Item_display(iteminfo, item.itemName, item.iconPath, item.dropRate);
            // The sort key is the id's last four characters.
            string lastFourChars = GetLast4Chars(item.itemId);
            tempItems.Add((iteminfo, lastFourChars));
        }

        // 添加掉落圣物显示（dropDecorates）
        foreach (var decorateItem in dropData.dropDecorates)
        { 
            GameObject iteminfo = GetItemFromPool();
            // The shown chance is p / (1 + killCount · p), with p = dropRate / 100. For dropRate
            // 2.5 and killCount 10: 0.025 / 1.25 = 0.02, which Item_display_treasure shows as
            // "2.00%".
            Item_display_treasure(iteminfo, decorateItem.decorateName, decorateItem.iconPath, decorateItem.dropRate / 100f / (1 + decorateItem.killCount * decorateItem.dropRate / 100f), decorateItem.decorateId);
            string lastFourChars = GetLast4Chars(decorateItem.decorateId);
            tempItems.Add((iteminfo, lastFourChars));
        }

        // 按末4位数字排序
        tempItems = tempItems.OrderBy(item => item.Item2).ToList();

        // 重新排列GameObject
        for (int i = 0; i < tempItems.Count; i++)
        {
            GameObject item = tempItems[i].Item1;
            // Sibling order drives the layout group, so this makes the on-screen order match the
            // sorted list.
            item.transform.SetSiblingIndex(i);
            active_items.Add(item);
        }

    }

    /// <summary>
    /// The icon reflects the decorate's unlock state rather than a loaded sprite. The lookup
    /// matches ids through id.ToString(), and a decorate that is not found gets the closed image.
    /// </summary>
    private void Item_display_treasure(GameObject obj, string name, string iconPath, float drop_rate, string decorateId)
    {
        Transform itemTitle = obj.transform.Find("Item_title");
        if (itemTitle != null)
        {
            TextMeshProUGUI name_obj = itemTitle.GetComponent<TextMeshProUGUI>();
            if (name_obj != null) name_obj.text = name;
        }

        Transform itemIcon = obj.transform.Find("Item_icon");
        if (itemIcon != null)
        {
            Image item_icon = itemIcon.GetComponent<Image>();
            if (item_icon != null)
            {
                DecorateData decorateData = MainController.Instance.menuDataManager.decorateDataList.FirstOrDefault(d => d.id.ToString() == decorateId);
                if (decorateData != null)
                {
                    if (decorateData.is_unlock)
                    {
                        item_icon.sprite = img_open_treasure;
                    }
                    else
                    {
                        item_icon.sprite = img_treasure;
                    }
                }
                else
                {
                    item_icon.sprite = img_treasure;
                }
                ((Graphic)item_icon).SetNativeSize();
            }
        }

        // drop_rate arrives as a fraction here, unlike Item_display, which receives a percentage.
        Transform itemDrop = obj.transform.Find("item_drop");
        if (itemDrop != null)
        {
            TextMeshProUGUI drop = itemDrop.GetComponent<TextMeshProUGUI>();
            if (drop != null)
            {
                // 假设drop_rate为概率值（0-1之间），乘以100转为百分比显示
                drop.text = (drop_rate * 100).ToString("0.00") + "%";
            }
        }
    }

    /// <summary>
    /// Child objects are found by the names "Item_title", "Item_icon" and "item_drop", and any that
    /// are missing are skipped.
    /// </summary>
    private void Item_display(GameObject obj, string name, string iconPath, float drop_rate)
    {
        Transform itemTitle = obj.transform.Find("Item_title");
        if (itemTitle != null)
        {
            TextMeshProUGUI name_obj = itemTitle.GetComponent<TextMeshProUGUI>();
            if (name_obj != null) name_obj.text = name;
        }

        Transform itemIcon = obj.transform.Find("Item_icon");
        if (itemIcon != null)
        {
            Image item_icon = itemIcon.GetComponent<Image>();
            if (item_icon != null)
            {
                item_icon.sprite = LoadSprite(iconPath);
                ((Graphic)item_icon).SetNativeSize();
            }
        }

        Transform itemDrop = obj.transform.Find("item_drop");
        if (itemDrop != null)
        {
            TextMeshProUGUI drop = itemDrop.GetComponent<TextMeshProUGUI>();
            if (drop != null)
            {
                // The value is already a percentage: 2.5 becomes "2.50%".
                drop.text = drop_rate.ToString("0.00") + "%";
            }
        }
    }

    // 获取字符串的最后4位字符（如果不足4位，返回整个字符串）
    private string GetLast4Chars(string str)
    {
        // Null or empty ids return "", which sorts ahead of every other key.
        if (string.IsNullOrEmpty(str))
        {
            return "";
        }
        if (str.Length >= 4)
        {
            return str.Substring(str.Length - 4);
        }
        return str;
    }

    // 获取当前怪物指定圣物的掉落率文本
    public string ResolveDecorateRate(string decorateId)
    {
        // This mirrors ResolveItemRate for decorates: the cached rate is multiplied by 10 to
        // return the table figure.
        if (monster_drops.ContainsKey(current_monster_id))
        {
            var dropDecorate = monster_drops[current_monster_id].dropDecorates.FirstOrDefault(item => item.decorateId == decorateId);
            if (dropDecorate != null)
            {
                return (dropDecorate.dropRate * 10).ToString();                
            }
        }
        // The fallback reads the raw decorate map text for the current monster.
        var all_monster_drops = MonsterDataLookup.GetAllMonsterData();
        foreach (var monsterData in all_monster_drops)
        {
            if (monsterData.monster_id == current_monster_id)
            {
                string[] dropItemIds = monsterData.drop_decorate_id.Split('|');
                string[] dropRates = monsterData.decorate_drop_map.Split('|');
                for (int i = 0; i < dropItemIds.Length && i < dropRates.Length; i++)
                {
                    if (dropItemIds[i].Trim() == decorateId)
                    {
                        return dropRates[i];
                    }
                }
            }
        }
        // Returned when the decorate is not listed for the current monster.
        return "无";
    }
}
