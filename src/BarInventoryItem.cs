/*
 * Shows one inventory slot: an icon and an abbreviated count read live from MenuDataManager's
 * inventory dictionary, plus a sell button that appears when the slot is clicked. On selection the
 * sell button is moved under the slot's grandparent and drawn last, and Update keeps it beside the
 * slot each frame. A sale lowers the dictionary count, pays Price times the amount through TownMng
 * and redraws the slot. When the count reaches zero the slot deselects, its entry is removed, the
 * item info panel closes and the inventory panel refreshes. SubscribeButtonEvents must run before
 * the slot is used, because it records the button offset and hides the selection visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BarInventoryItem : MonoBehaviour
{
    public string itemID;
    public GameObject selected_outline;
    public GameObject t_quantity;
    public GameObject img_item;
    public GameObject btn_sell;
    public PnInventory parentInventory;

    private bool isSelected = false; // 标记是否处于选中状态
    
    // 长按开始连续卖出前的等待时长（单位：秒）
    private float sellLongpressThreshold = 0.2f;
    /// <summary>
    /// Set on pointer down over the sell button and cleared on pointer up or exit. While true,
    /// Update sells in repeating batches and BtnSellClick sells nothing.
    /// </summary>
    private bool isSellPressing = false; // 标记是否正在长按连续卖出
    private float sellPressStartTime = 0f; // 长按开始的时间
    private float sellLastSellTime = 0f; // 上一次连续卖出发生的时间
    
    // 长按连续卖出的间隔（单位：秒）
    private float sellLongpressInterval = 0.2f;

    // 偏移量记录
    private Vector3 sellButtonLocalOffset;

    /// <summary>
    /// Wires the slot's click and hover events and the sell button's click, press and release
    /// events through InfoMouseEvent components, adding those components where they are missing.
    /// </summary>
    public void SubscribeButtonEvents()
    {
        // 添加按钮点击事件监听器
        gameObject.GetComponent<Button>().onClick.AddListener(BarInventoryClick);
        btn_sell.GetComponent<Button>().onClick.AddListener(BtnSellClick); // 给另一个按钮添加点击事件监听器

        // 添加 InfoMouseEvent（如果 btn_sell 上还没有）
        InfoMouseEvent btnSellInfoMouseEvent = btn_sell.GetComponent<InfoMouseEvent>();
        if (btnSellInfoMouseEvent == null)
        {
            btnSellInfoMouseEvent = btn_sell.AddComponent<InfoMouseEvent>();
        }

        // 绑定鼠标按下和抬起事件
        btnSellInfoMouseEvent.OnPointerDownChanged += StartSellPress;
        btnSellInfoMouseEvent.OnPointerUpChanged += StopSellPress;
        btnSellInfoMouseEvent.OnExitChanged += StopSellPress;

        // 添加 InfoMouseEvent（如果当前物体上还没有）
        InfoMouseEvent infoMouseEvent = gameObject.GetComponent<InfoMouseEvent>();
        if (infoMouseEvent == null)
        {
            infoMouseEvent = gameObject.AddComponent<InfoMouseEvent>();
        }
        infoMouseEvent.OnEnterChanged += StartShowItemInfo;
        infoMouseEvent.OnExitChanged += StopShowItemInfo;

        // 记录初始的 btn_sell 与父级父物体的本地坐标差值
        sellButtonLocalOffset = btn_sell.transform.localPosition;

        selected_outline.SetActive(false); // 选择框
        btn_sell.SetActive(false); // 出售按钮
    }

    public void RefreshView()
    {
        // Quantity indexes the dictionary directly, so itemID must still be a key when this runs.
        // Sell calls it before removing the entry.
        img_item.GetComponent<Image>().sprite = Resources.Load<Sprite>(CurrencyTable.GetDataById(itemID).GetIconPath());
        t_quantity.GetComponent<TextMeshProUGUI>().text = CommonUtility.FormatAbbreviatedNumber(Quantity.ToString(), UILanguageTable.instance.ConvertChinese());
    }

    private void BarInventoryClick()
    {
        Debug.Log("Inventory Item Clicked: " + itemID);
        parentInventory.SetSelectedItem(this);

        // 显示选中背景
        selected_outline.SetActive(true);
        btn_sell.SetActive(true);
        
        // 恢复btn_sell逻辑位置
        btn_sell.transform.localPosition = sellButtonLocalOffset;
        
        if (transform.parent != null && transform.parent.parent != null)
        {
            // 检查子物体上是否已存在这个辅助组件，没有则添加
            if (btn_sell.GetComponent<BarInventoryItemHelper>() == null)
            {
                // Only the first selection stores the parent, so later selections, made when the
                // button is already back under it, reuse the same value.
                BarInventoryItemHelper helper = btn_sell.AddComponent<BarInventoryItemHelper>();
                helper.originalParent = btn_sell.transform.parent;
            }

            // Moving the button to the grandparent and making it the last sibling makes it render
            // above the sibling slots.
            btn_sell.transform.SetParent(transform.parent.parent, true);
            btn_sell.transform.SetAsLastSibling();
        }

        isSelected = true;
    }

    public void ClearSelection()
    {
        // 找到子物体上的辅助组件，并获取其保存的原始父级
        BarInventoryItemHelper helper = btn_sell.GetComponent<BarInventoryItemHelper>();
        // Without a helper, because the slot was never selected with a grandparent, the button
        // stays where it is and is only hidden.
        if (helper != null && helper.originalParent != null)
        {
            // 恢复原始父级
            btn_sell.transform.SetParent(helper.originalParent, true);
        }

        // 按需隐藏UI
        selected_outline.SetActive(false);
        btn_sell.SetActive(false);
        isSelected = false;
    }

    // 点击“售卖”按钮的回调函数
    private void BtnSellClick()
    {
        if (!isSellPressing)  // 如果没有长按动作，执行正常的点击出售操作
        {
            Sell(1);  // 默认出售一个
        }
        // 如果是长按，会在 Update 中处理所以这里不会执行。如果不是长按则执行 Sell() 逻辑
    }

    // 开始按住
    private void StartSellPress()
    {
        // Both times start at the press. At t=0.2 s the threshold and the interval are both met
        // and GetSellAmount(0.2) sells 1. It then sells again every 0.2 s, 5 at a time from 1 s
        // onward.
        isSellPressing = true; // 鼠标按下时立刻开始自动减少
        sellPressStartTime = Time.time; // 记录按下开始时间
        sellLastSellTime = Time.time; // 自动减少时间初始化
    }

    private void StopSellPress()
    {
        isSellPressing = false; // 松开鼠标后停止连续减少
    }

    private void Sell(int sellAmount)
    {
        // 如果数量超过剩余库存，取实际剩余量
        int actualSellAmount = Mathf.Min(sellAmount, MenuDataManager.Instance.inventoryDataDict[itemID]);
        if (actualSellAmount <= 0) return;

        Debug.Log("出售 " + actualSellAmount + " 个道具：" + itemID);

        // 减少库存
        MenuDataManager.Instance.inventoryDataDict[itemID] -= actualSellAmount;

        // 增加金额
        TownMng.Instance.AddReward(Strings.StringTable.GetString284(), Price * actualSellAmount);

        // 更新 UI
        RefreshView();

        // 如果库存为 0，移除物品并关闭物品信息面板
        if (MenuDataManager.Instance.inventoryDataDict[itemID] <= 0)
        {
            // Deselecting before Remove puts the button back under its original parent and hides
            // it while the entry is being dropped.
            ClearSelection();
            MenuDataManager.Instance.inventoryDataDict.Remove(itemID); // 直接移除物品
            UIController.instance.pnItemInfo.GetComponent<PnItemInfo>().ClosePanel();

            // 尝试刷新全部道具信息
            UIController.instance.pnInventory?.GetComponent<PnInventory>()?.RefreshPanelState();
        }
    }

    private void Update()
    {
        if (isSellPressing)
        {
            float currentPressDuration = Time.time - sellPressStartTime;
            if (currentPressDuration >= sellLongpressThreshold)
            {
                // 根据按住时间计算数量
                int sellAmount = GetSellAmount(currentPressDuration);
                // 判断是否到了连续卖出的间隔时间
                if (Time.time - sellLastSellTime >= sellLongpressInterval)
                {
                    sellLastSellTime = Time.time;
                    Sell(sellAmount);
                }
            }
        }

        if (isSelected)
        {
            // 确保位置永远相对于物品本身
            RelateMoveSell();
            
            // A left press anywhere except over the sell button deselects the slot.
            if (Input.GetMouseButtonDown(0))  // 检测鼠标左键点击
            {
                // 检测是否点击了出售按钮
                if (!IsPointerOverSellButton())  // 检查鼠标是否点击在出售按钮上
                {
                    ClearSelection();  // 调用处理点击外部的逻辑
                }
            }
            else if (Input.GetMouseButtonDown(1)) // 检测鼠标右键点击
            {
                // 右键点击时，如果不在长按状态，执行取消选择操作
                if (!isSellPressing)
                {
                    ClearSelection();  // 调用右键取消操作
                }
            }
        }
    }
    
    /// <summary>
    /// Returns false when the button is hidden or has no InfoMouseEvent. Otherwise it relies on
    /// that component's IsPointerInside flag.
    /// </summary>
    private bool IsPointerOverSellButton()
    {
        // 检查按钮是否激活并且鼠标是否悬停在按钮上
        if (!btn_sell.activeInHierarchy) return false;
    
        InfoMouseEvent infoMouseEvent = btn_sell.GetComponent<InfoMouseEvent>();
        return infoMouseEvent != null && infoMouseEvent.IsPointerInside;
    }

    private void RelateMoveSell()
    {
        // 如果 btn_sell 是激活状态，并且当前物体有父级的父物体，我们就做相对移动
        if (btn_sell.activeInHierarchy && transform.parent != null && transform.parent.parent != null)
        {
            // 物体当前世界坐标
            Vector3 currentWorldPos = transform.position;

            // 将世界坐标转换为「父级的父级」下的局部坐标，然后再加上我们记录的偏移量
            Vector3 newLocalPos = transform.parent.parent.InverseTransformPoint(currentWorldPos) + sellButtonLocalOffset;

            btn_sell.transform.localPosition = newLocalPos;
        }
    }

    // 根据按住的时间计算需要卖出的数量
    private int GetSellAmount(float pressDuration)
    {
        // Batch size rises with hold time: under 1 s sells 1, under 2 s sells 5, under 4 s sells
        // 10, under 6 s sells 20, and longer sells 50 per tick.
        if (pressDuration < 1f)
        {
            return 1;
        }
        else if (pressDuration <2f)
        {
            return 5;
        }
        else if (pressDuration <4f)
        {
            return 10;
        }
        else if (pressDuration <6f)
        {
            return 20;
        }
        else
        {
            return 50;
        }
    }

    private void StartShowItemInfo()
    {
        // Hovering the slot opens the info panel for this itemID. Leaving it closes the same
        // panel.
        UIController.instance.pnItemInfo.GetComponent<PnItemInfo>().ShowItemInfo(itemID);
    }

    private void StopShowItemInfo()
    {
        UIController.instance.pnItemInfo.GetComponent<PnItemInfo>().ClosePanel();
    }

    /// <summary>
    /// int.Parse throws if the table's price string is not an integer.
    /// </summary>
    public int Price => int.Parse(CurrencyTable.GetDataById(itemID).GetPrice());

    /// <summary>
    /// The dictionary indexer throws if itemID has already been removed.
    /// </summary>
    public int Quantity => MenuDataManager.Instance.inventoryDataDict[itemID];
}
