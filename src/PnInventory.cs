/*
 * Shows the entries of MenuDataManager.Instance.inventoryDataDict as BarInventoryItem rows under
 * content, and offers two buttons that spend HonorCount for silver coins or for restored altar
 * rites. Opening or refreshing the panel rebuilds every row when the list is empty; otherwise it
 * syncs, destroying rows whose IDs are gone, creating rows for new IDs and redrawing only rows
 * whose count differs from items_count_cache. Rows report selection back through SetSelectedItem,
 * so at most one row stays highlighted. InitButtons must run before the exchange buttons respond.
 * After that, a click exchanges once, and Update repeats the exchange while a button is held, with
 * a batch size that grows with hold time.
 */
using System.Collections.Generic;
using Strings;
using UnityEngine;
using UnityEngine.UI;

// 物品面板。
public class PnInventory : MonoBehaviour
{
    public GameObject inventory_item_prefab;
    public Button btn_exchange_coin; // 兑换银币按钮
    public Button btn_exchange_rite; // 兑换圣礼按钮
    public Transform content;
    private List<BarInventoryItem> inventoryItems = new List<BarInventoryItem>(); // 背包栏
    private BarInventoryItem selected_barInventoryItem; // 当前选中的
    /// <summary>
    /// Holds the last count drawn for each item ID, so RefreshChangedItems can skip rows whose
    /// count has not changed; it is cleared on rebuild and refilled by CreateItem,
    /// RefreshChangedItems and SnapshotItemCounts.
    /// </summary>
    private Dictionary<string, int> items_count_cache = new Dictionary<string, int>();
    
    // 长按间隔设置（秒）
    private float longPressInterval = 0.2f; // 长按超过0.2秒才生效
    /// <summary>
    /// With 0.2 s between repeats, a held button runs at most about five exchanges per second, each
    /// of the current batch size.
    /// </summary>
    private float checkInterval = 0.2f; // 每0.2秒检查一次
    
    //兑换银币
    private const int CoinExchangeCost = 10; // 每次兑换消耗的金币
    private const int CoinsPerExchange = 30000; // 每次兑换获得的银币
    /// <summary>
    /// Set on pointer-down and cleared on pointer-up or exit; while it is true, Update repeats
    /// exchanges and a click does not add a single one.
    /// </summary>
    private bool is_CoinBtnDown = false; // 检测兑换按钮是否按下
    private float btnCoinDownStartTime; // 按钮开始按下的时间
    private float lastCoinCheckTime; // 上次检查的时间

    // 监听兑换按钮
    public void InitButtons()
    {
        // Sets button visibility and the rows before any listeners are attached.
        RefreshPanelState();
        
        // 绑定按钮事件
        if (btn_exchange_coin != null)
        {
            btn_exchange_coin.onClick.AddListener(OnCoinButtonClicked);
            
            // Reuses an InfoMouseEvent already on the button or adds one; exit is treated like
            // release, so dragging the pointer off the button stops repeated exchanges.
            InfoMouseEvent eventTrigger = btn_exchange_coin.GetComponent<InfoMouseEvent>();
            if (eventTrigger == null)
                eventTrigger = btn_exchange_coin.gameObject.AddComponent<InfoMouseEvent>();
            
            // 添加按下事件
            eventTrigger.OnPointerDownChanged += OnCoinBtnDown;
            
            // 添加松开事件
            eventTrigger.OnPointerUpChanged += OnCoinBtnUp;
                
            // 添加退出事件（以防万一）
            eventTrigger.OnExitChanged += OnCoinBtnUp;
        }
        
        // 绑定按钮事件
        if (btn_exchange_rite != null)
        {
            btn_exchange_rite.onClick.AddListener(OnRiteButtonClicked); // 兑换圣礼
                
            InfoMouseEvent eventTrigger = btn_exchange_rite.GetComponent<InfoMouseEvent>();
            if (eventTrigger == null)
                eventTrigger = btn_exchange_rite.gameObject.AddComponent<InfoMouseEvent>();
            
            // 添加按下事件
            eventTrigger.OnPointerDownChanged += OnRiteBtnDown;
            
            // 添加松开事件
            eventTrigger.OnPointerUpChanged += OnRiteBtnUp;
                
            // 添加退出事件（以防万一）
            eventTrigger.OnExitChanged += OnRiteBtnUp;
        }
    }

    public void SetSelectedItem(BarInventoryItem item)
    {
        // The previous row is cleared only when it differs from the new one, so selecting the same
        // row again keeps its highlight.
        if (selected_barInventoryItem != null && selected_barInventoryItem != item)
        {
            selected_barInventoryItem.ClearSelection();
        }
        selected_barInventoryItem = item;
    }

    public void ClearSelectedItem()
    {
        if (selected_barInventoryItem != null)
        {
            selected_barInventoryItem.ClearSelection();
        }
        selected_barInventoryItem = null;
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        RefreshPanelState();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        // Drops the selection the same way ClearSelectedItem does, so a reopened panel starts with
        // nothing selected.
        if (selected_barInventoryItem != null)
        {
            selected_barInventoryItem.ClearSelection();
        }
        selected_barInventoryItem = null;
    }

    // 圣礼开启时才显示兑换按钮，然后刷新物品栏
    public void RefreshPanelState()
    {
        // Needs TownMng.Instance.altar with an AltarController; both exchange buttons are shown
        // only while IsRiteOpen is true.
        bool riteOpen = TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.IsRiteOpen;
        btn_exchange_coin.gameObject.SetActive(riteOpen);
        btn_exchange_rite.gameObject.SetActive(riteOpen);

        // An empty row list triggers a full rebuild; otherwise only the differences are applied.
        if (inventoryItems.Count == 0)
        {
            RebuildItems();
            return;
        }
        SyncItems();
    }

    public void RefreshItemsPublic()
    {
        SyncItems();
    }

    // 刷新所有物品显示并记录当前数量
    public void ApplyAllItemChanges()
    {
        // Redraws every row regardless of cache, then snapshots current counts, so the next
        // SyncItems sees no changes until the data moves again.
        foreach (BarInventoryItem item in inventoryItems)
        {
            if (item != null)
            {
                item.RefreshView();
            }
        }
        SnapshotItemCounts();
    }

    // 清空后重新生成全部物品
    private void RebuildItems()
    {
        // Destroy takes effect at the end of the frame, but the list, selection and cache are
        // cleared right away, so no stale row is referenced afterwards.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
        inventoryItems.Clear();
        selected_barInventoryItem = null;
        items_count_cache.Clear();
        foreach (KeyValuePair<string, int> pair in MenuDataManager.Instance.inventoryDataDict)
        {
            CreateItem(pair.Key);
        }
        Debug.Log(string.Format(StringTable.InventoryRebuiltLog(), inventoryItems.Count));
    }

    // 移除已不存在的物品，补上新增的物品
    private void SyncItems()
    {
        Dictionary<string, int> inventoryData = MenuDataManager.Instance.inventoryDataDict;
        List<BarInventoryItem> toRemove = new List<BarInventoryItem>();
        // Rows to drop are collected first and removed afterwards, because removing from
        // inventoryItems while iterating it would throw.
        foreach (BarInventoryItem item in inventoryItems)
        {
            if (item == null || !inventoryData.ContainsKey(item.itemID))
            {
                toRemove.Add(item);
            }
        }
        foreach (BarInventoryItem item in toRemove)
        {
            if (item != null)
            {
                // A selection pointing at a destroyed row is dropped so later ClearSelection calls
                // do not touch it.
                if (selected_barInventoryItem == item)
                {
                    selected_barInventoryItem = null;
                }
                inventoryItems.Remove(item);
                Destroy(item.gameObject);
            }
        }
        foreach (KeyValuePair<string, int> pair in inventoryData)
        {
            // Exists scans the whole row list for each ID, so sync time grows with rows times
            // items.
            if (!inventoryItems.Exists(item => item != null && item.itemID == pair.Key))
            {
                CreateItem(pair.Key);
            }
        }
        // New rows already got cache entries in CreateItem. For an older row whose cache holds 3
        // while the data now holds 5, the row redraws and the cache becomes 5.
        RefreshChangedItems();
    }

    // 只刷新数量有变化的物品
    private void RefreshChangedItems()
    {
        Dictionary<string, int> inventoryData = MenuDataManager.Instance.inventoryDataDict;
        foreach (BarInventoryItem item in inventoryItems)
        {
            if (item == null)
                continue;
            string itemId = item.itemID;
            if (inventoryData.ContainsKey(itemId))
            {
                int count = inventoryData[itemId];
                if (!items_count_cache.ContainsKey(itemId) || items_count_cache[itemId] != count)
                {
                    item.RefreshView();
                    items_count_cache[itemId] = count;
                }
            }
        }
    }

    private void SnapshotItemCounts()
    {
        Dictionary<string, int> inventoryData = MenuDataManager.Instance.inventoryDataDict;
        items_count_cache.Clear();
        foreach (KeyValuePair<string, int> pair in inventoryData)
        {
            items_count_cache[pair.Key] = pair.Value;
        }
    }

    private void CreateItem(string itemId)
    {
        // The prefab must carry a BarInventoryItem; parentInventory lets the row call back into
        // SetSelectedItem.
        BarInventoryItem item = Instantiate(inventory_item_prefab, content).GetComponent<BarInventoryItem>();
        item.itemID = itemId;
        item.parentInventory = this;
        item.SubscribeButtonEvents();
        item.RefreshView();
        inventoryItems.Add(item);
        Dictionary<string, int> inventoryData = MenuDataManager.Instance.inventoryDataDict;
        // Records the count drawn at creation, so RefreshChangedItems does not redraw a fresh row.
        if (inventoryData.ContainsKey(itemId))
        {
            items_count_cache[itemId] = inventoryData[itemId];
        }
    }
    
    // 添加全局Update方法处理长按
    private void Update()
    {
        // Worked timing: press at t=0 sets start and last check to 0; at t=0.2 both gaps reach
        // 0.2, so OnCoin(1) runs; at t=1.4 each tick exchanges 5. Ticks land on the first frame
        // after each 0.2 s gap.
        if (is_CoinBtnDown)
        {
            // 计算按钮已按下时间
            float pressDuration = Time.time - btnCoinDownStartTime;
            
            // 只有在按超过0.2秒后才开始执行逻辑（避免单击时触发）
            if (pressDuration >= longPressInterval)
            {
                // 按下时间越长，每次兑换的数量越多
                int amount = GetAmountByPressDuration(pressDuration);
                
                // 检查是否已经过了检查间隔
                if (Time.time - lastCoinCheckTime >= checkInterval)
                {
                    lastCoinCheckTime = Time.time;
                    OnCoin(amount);
                }
            }
        }
        if (is_RiteBtnDown)
        {
            // 计算按钮已按下时间
            float pressDuration = Time.time - btnRiteDownStartTime;
            
            // 只有在按超过0.2秒后才开始执行逻辑（避免单击时触发）
            if (pressDuration >= longPressInterval)
            {
                // 按下时间越长，每次兑换的数量越多
                int amount = GetAmountByPressDuration(pressDuration);
                
                // 检查是否已经过了检查间隔
                if (Time.time - lastRiteCheckTime >= checkInterval)
                {
                    lastRiteCheckTime = Time.time;
                    OnRite(amount);
                }
            }
        }
    }

    private int GetAmountByPressDuration(float pressDuration)
    {
        // Batch steps: under 1 s gives 1, under 2 s gives 5, under 4 s gives 10, under 6 s gives
        // 20, and 50 from then on.
        if (pressDuration < 1f)
            return 1;
        if (pressDuration < 2f)
            return 5;
        if (pressDuration < 4f)
            return 10;
        if (pressDuration < 6f)
            return 20;
        return 50;
    }

    public void OnCoinButtonClicked()
    {
        // The flag check keeps a click from adding a single exchange while a hold is being
        // repeated by Update.
        if (!is_CoinBtnDown)
        {
            OnCoin(1);
        }
    }

    public void OnRiteButtonClicked()
    {
        if (!is_RiteBtnDown)
        {
            OnRite(1);
        }
    }

    // 用金币兑换银币
    private void OnCoin(int amount)
    {
        // HonorCount is truncated to int. Example: amount 5 costs 50 and grants 150000 coins.
        // Checking first lets a shortfall show a tip instead of calling TrySpendCurrency.
        int gold = (int)TownMng.Instance.HonorCount;
        int cost = CoinExchangeCost * amount;
        if (gold < cost)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetText(StringTable.NotEnoughGoldKey(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        // Coins are added only when TrySpendCurrency reports success, so a failed spend grants
        // nothing.
        if (TownMng.Instance.TrySpendCurrency(StringTable.StringAt1017(), cost, StringTable.GetString114()))
        {
            TownMng.Instance.AddCoin(CoinsPerExchange * amount);
            Debug.Log(string.Format(StringTable.CoinExchangedLog(), cost, CoinsPerExchange * amount));
        }
    }

    // 用金币兑换圣礼次数
    private void OnRite(int amount)
    {
        // Each missing link (altar, controller or unit) logs an error and ends the exchange with
        // no currency spent.
        if (TownMng.Instance.altar == null)
        {
            Debug.LogError(StringTable.AltarMissingError());
            return;
        }
        AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();
        if (altarController == null || altarController.altarUnit == null)
        {
            Debug.LogError(StringTable.AltarUnitMissingError());
            return;
        }
        AltarUnit altarUnit = altarController.altarUnit;
        if (altarUnit.current_rite_count >= altarUnit.RiteCount)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetText(StringTable.RiteFullKey(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        // The batch is clamped to the empty slots. With RiteCount 5, current 3 and amount 10,
        // count is 2 and cost is 20, so a large held batch only charges for slots it fills.
        int missing = altarUnit.RiteCount - altarUnit.current_rite_count;
        int count = Mathf.Min(amount, missing);
        int gold = (int)TownMng.Instance.HonorCount;
        int cost = RiteExchangeCost * count;
        if (gold < cost)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.GetText(StringTable.NotEnoughGoldKey(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (TownMng.Instance.TrySpendCurrency(StringTable.StringAt1017(), cost, StringTable.GetString114()))
        {
            // RestoreRite runs once per purchased rite, then the rite panel text is refreshed if
            // that panel exists.
            for (int i = 0; i < count; i++)
            {
                altarUnit.RestoreRite();
            }
            Debug.Log(string.Format(StringTable.RiteExchangedLog(), cost, count, altarUnit.current_rite_count, altarUnit.RiteCount));
            if (UIController.Instance.pnAltarRite != null)
            {
                UIController.Instance.pnAltarRite.GetComponent<PnAltarRite>()?.SetRiteCountText();
            }
        }
    }
    
    // 监听兑换银币的按钮
    private void OnCoinBtnDown()
    {
        is_CoinBtnDown = true;
        // Both timestamps restart at the press, so the first repeat comes exactly when the
        // long-press threshold is reached.
        btnCoinDownStartTime = Time.time;
        lastCoinCheckTime = Time.time;
    }
    
    private void OnCoinBtnUp()
    {
        // Only the flag is cleared; the timestamps are reset on the next press.
        is_CoinBtnDown = false;
    }
    
    // 监听兑换圣礼的按钮
    private void OnRiteBtnDown()
    {
        is_RiteBtnDown = true;
        btnRiteDownStartTime = Time.time;
        lastRiteCheckTime = Time.time;
    }
    
    private void OnRiteBtnUp()
    {
        is_RiteBtnDown = false;
    }

    /// <summary>
    /// Cost per restored rite, charged only for the clamped count in OnRite.
    /// </summary>
    private const int RiteExchangeCost = 10; // 每次兑换圣礼消耗的金币
    /// <summary>
    /// Rite counterpart of is_CoinBtnDown, read by Update and OnRiteButtonClicked.
    /// </summary>
    private bool is_RiteBtnDown = false; // 兑换圣礼按钮是否按下
    private float btnRiteDownStartTime; // 按钮开始按下的时间
    private float lastRiteCheckTime;
}
