/*
 * Drives a decoration upgrade panel that lists one bar per decoration entry and handles upgrading
 * a shared decoration level. init subscribes to coin and gem change events, sorts the shared
 * decoration list, spawns and fills the bars, then hides the panel through a CanvasGroup. Currency
 * changes only set a dirty flag, and Update turns that flag into one RefreshBars call while the
 * panel is visible. The upgrade tooltip and OnUpgradeClicked both map the current level to a cost
 * row and a cycle requirement. A successful upgrade spends coin plus either gems or tablets,
 * raises the level and refreshes the bars.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;

public class PnDecorate : MonoBehaviour
{
    public GameObject barDecoratePrefab;
    public GameObject lvup_btn;
    public TMPro.TextMeshProUGUI t_consume;

    public Transform content;
    /// <summary>
    /// Set by the coin and gem change handlers and cleared by Update after a refresh, so bursts of
    /// currency events cause at most one rebuild per frame.
    /// </summary>
    private bool pnDataIsDirty;
    private CanvasGroup parentCanvasGroup;

    /// <summary>
    /// 外部调用的初始化方法，因为使用了预制，所以这里不在Start里，调用前需要先实例化UI预制体
    /// </summary>
    public void init()
    {
   
        // The handlers only mark data dirty, so heavy refresh work waits until Update sees the
        // panel visible.
        TownMng.Instance.OnCoinChanged += dirtylogic;
        TownMng.Instance.OnGemChanged += dirtylogic;
        Debug.Log(Strings.StringTable.vdo());

        lvup_btn.GetComponent<Button>().onClick.AddListener(OnUpgradeClicked);
        t_consume.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowConsumeTooltip;
        t_consume.GetComponent<InfoMouseEvent>().OnExitChanged += HideConsumeTooltip;

        lvup_btn.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowUpgradeTooltip;
        lvup_btn.GetComponent<InfoMouseEvent>().OnExitChanged += HideUpgradeTooltip;


        //让排序稳定，不然会打乱 规则是优先把数字排到前面，而且升序，剩余的按照字符排
        MenuDataManager.Instance.decorateDataList.Sort((a, b) =>
        {
            // Numeric names go first in ascending numeric order, then the rest by string
            // comparison; for example "10", "b", "2", "a" sorts to "2", "10", "a", "b".
            bool isNumA = int.TryParse(a.ResidentName, out int numA);
            bool isNumB = int.TryParse(b.ResidentName, out int numB);
            if (isNumA && isNumB)
            {
                return numA.CompareTo(numB);
            }
            if (isNumA)
            {
                return -1; 
            }
            if (isNumB)
            {
                return 1; 
            }
            return a.ResidentName.CompareTo(b.ResidentName);
        });

        //生成横条
        foreach (DecorateData ddata in MenuDataManager.Instance.decorateDataList)
        {
            // Each bar gets its data entry before RefreshDisplayCore is called, because the
            // refresh reads that data.
            GameObject bar = Instantiate(barDecoratePrefab, content);
            bar.GetComponent<BarDecorate>().data= ddata;
            bar.GetComponent<BarDecorate>().parentCanvasGroup = this.parentCanvasGroup;
            bar.GetComponent<BarDecorate>().RefreshDisplayCore();
        }


        UpdateConsumeText();

        // The object is kept active and hidden only through the CanvasGroup, so Update keeps
        // running and the dirty-flag refresh can fire once the panel is shown.
        gameObject.SetActive(true);
        parentCanvasGroup = GetComponent<CanvasGroup>();
        if (parentCanvasGroup == null) { parentCanvasGroup = gameObject.AddComponent<CanvasGroup>(); }

        parentCanvasGroup.alpha = 0;
        parentCanvasGroup.interactable = false;
        parentCanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// The row index maps to a cycle count: index 28 gives 1, index 30 gives 3, and anything below
    /// 28 gives 0.
    /// </summary>
    private int getcoincost(int level)
    {
        if (level >= 28) { return level - 27; }
        return 0;
    }

    /// <summary>
    /// Returns true when the level is not cycle-gated or the town's hot_cycle already reaches the
    /// required count. Index 29 needs hot_cycle of at least 2.
    /// </summary>
    private bool getcygjIsNeeded(int level)
    {
        if (level >= 28)
        {
            int needCycle = level - 27;
            return TownMng.Instance.hot_cycle >= needCycle;
        }
        return true;
    }

    public void ShowUpgradeTooltip()
    {
        // At or past the table's row count, the level is maxed and the tooltip shows only a fixed
        // message.
        if (MenuDataManager.Instance.pnDecorateData.lv >= LevelTable.GetAll().Count)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ApplyPanelLayout(false, false, false, MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.sv(), null), Strings.StringTable.GetString114(), lvup_btn.transform.position, null);
            return;
        }

        // Levels start at 1, so the cost row used is lv - 1.
        int tmpLvupIndex = MenuDataManager.Instance.pnDecorateData.lv - 1;

        string money;
        string finalTip;
        int cy_cost;
        // When the cycle gate is not met, the tooltip shows the missing cycle count in Roman
        // numerals instead of prices.
        if (!getcygjIsNeeded(tmpLvupIndex))
        {
            cy_cost = getcoincost(tmpLvupIndex);
            money = CommonUtility.IntStringToRoman(cy_cost.ToString());
            finalTip = string.Format(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.vdq(), null), money);
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ApplyPanelLayout(false, false, false, finalTip, Strings.StringTable.GetString114(), lvup_btn.transform.position, null);
            return;
        }


        // int.Parse throws if the table cell is not a plain integer, so the table must store whole
        // numbers.
        int coinCost = int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetCoinCost());
        // Rows above 28 cost coin plus gems, and rows up to 28 cost coin plus tablets. Row 28 is
        // cycle-gated but still costs tablets.
        if (tmpLvupIndex > 28)
        {
            int gemCost = int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetGemCost());
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ApplyPanelLayout(true, false, true, CommonUtility.FormatAbbreviatedNumber(coinCost.ToString(), Strings.StringTable.srg()), CommonUtility.FormatAbbreviatedNumber(gemCost.ToString(), Strings.StringTable.srg()), lvup_btn.transform.position, null);
        }
        else
        {
            int tabletCost = int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetTabletCost());
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ApplyPanelLayout(true, true, false, CommonUtility.FormatAbbreviatedNumber(coinCost.ToString(), Strings.StringTable.srg()), CommonUtility.FormatAbbreviatedNumber(tabletCost.ToString(), Strings.StringTable.srg()), lvup_btn.transform.position, null);
        }
    }

    public void HideUpgradeTooltip()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public void ShowDecorateFull()
    {
        if (parentCanvasGroup != null)
        {
            parentCanvasGroup.alpha = 1f;
            parentCanvasGroup.interactable = true;
            parentCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            gameObject.SetActive(true);
        }
        // Showing always refreshes immediately, so bars are current even if no currency event
        // arrived while hidden.
        RefreshBars();
    }

    private void dirtylogic()
    {
        pnDataIsDirty = true;
    }

    void Update()
    {

        // With a CanvasGroup, alpha above zero counts as visible. Without one, the active state
        // does. A dirty flag raised while hidden stays set until the panel becomes visible.
        if (parentCanvasGroup != null && parentCanvasGroup.alpha > 0f && pnDataIsDirty)
        {
            RefreshBars();
            pnDataIsDirty = false;

        }
        else if (parentCanvasGroup == null && gameObject.activeSelf && pnDataIsDirty)
        {
            RefreshBars();
            pnDataIsDirty = false;
        }
    }


    //作为唯一标识符返回和更新数据下的对应的横条，否则返回null
    public BarDecorate FindBarByNameAlt(string spe)
    {
        // Linear scan of content children; returns the first bar whose data name matches, or null.
        // Non-bar children are skipped.
        foreach (Transform tmp in content)
        {
            if (tmp.GetComponent<BarDecorate>() != null && tmp.GetComponent<BarDecorate>().data.ResidentName == spe)
            {
                return tmp.GetComponent<BarDecorate>();
            }
        }
        return null;
    }

    public void UpdateConsumeText()
    {
        // Shows the tablet count and the current value joined by a fixed separator string from the
        // string table.
        t_consume.text = MenuDataManager.Instance.pnDecorateData.c_tablet.ToString() + Strings.StringTable.GetString185() + MenuDataManager.Instance.pnDecorateData.now.ToString();
    }


    //坏境数据发生变动时调用，同步数据和界面
    public void RefreshBars()
    {
        // Tablet totals are recalculated before the bars redraw, so each bar reads updated values.
        MenuDataManager.Instance.RecalculateTablets();

        //让所有横条更新
        foreach (Transform tmp in content)
        {
            if (tmp.GetComponent<BarDecorate>() != null)
            {
                tmp.GetComponent<BarDecorate>().RefreshDisplayCore();
            }
        }
        // Children without a BarDecorate are moved to the end so they stay below all bars.
        foreach (Transform tmp in content)
        {
            if (tmp.GetComponent<BarDecorate>() == null)
            {
                tmp.SetAsLastSibling();
            }
        }

        //更新其他东西
        UpdateConsumeText();

        // Past the last table row there is nothing to upgrade, so the button is disabled and the
        // early return skips the cycle check.
        if (MenuDataManager.Instance.pnDecorateData.lv >= LevelTable.GetAll().Count)
        {
            lvup_btn.GetComponent<Button>().interactable = false;
            return;
        }
        int tmpLvupIndex = MenuDataManager.Instance.pnDecorateData.lv - 1;
        bool isunlock = getcygjIsNeeded(tmpLvupIndex);
        // Only the cycle gate controls the button. Currency shortages are reported on click
        // instead.
        lvup_btn.GetComponent<Button>().interactable = isunlock && true;
    }


    public void ShowConsumeTooltip()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ApplyPanelLayout(false, false, false, MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vdr(), null), Strings.StringTable.GetString114(), t_consume.transform.position, null);
    }

    public void HideConsumeTooltip()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public BarDecorate FindBarByIdThird(DecorateController dec)
    {
        foreach (Transform tmp in content)
        {
            // Matches on data.id rather than name; dec and its data must be non-null.
            if (tmp.GetComponent<BarDecorate>() != null && tmp.GetComponent<BarDecorate>().data.id == dec.data.id)
            {
                return tmp.GetComponent<BarDecorate>();
            }
        }
        return null;
    }

   
    /// <summary>
    /// 处理升级按钮的点击事件
    /// </summary>
    public void OnUpgradeClicked()
    {
        //检测满级的 提前返回
        if (MenuDataManager.Instance.pnDecorateData.lv >= LevelTable.GetAll().Count)
        {
            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.sv(), null), Strings.StringTable.se(), null, 0f);
            return;
        }

        int tmpLvupIndex = MenuDataManager.Instance.pnDecorateData.lv - 1;
                
        //检测是否已经解锁了
        if (!getcygjIsNeeded(tmpLvupIndex))
        {

            int cy_cost = getcoincost(tmpLvupIndex);
            string money = CommonUtility.IntStringToRoman(cy_cost.ToString());
            string finalTip = string.Format(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.vdq(), null), money);
            UIController.Instance.ShowTips(finalTip, Strings.StringTable.se(), null, 0f);
            Debug.Log(Strings.StringTable.vfg() + finalTip);
            return;
        }

        // Both currencies are checked before anything is spent, so a failed upgrade never takes a
        // partial payment.
        bool isTcomeep = TownMng.Instance.CanMeetLimit(Strings.StringTable.sw(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetCoinCost()), Strings.StringTable.GetString114());
        bool isPropenough;
        if (tmpLvupIndex > 28)
        {
            isPropenough = TownMng.Instance.CanMeetLimit(Strings.StringTable.StringAt1017(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetGemCost()), Strings.StringTable.GetString114());
        }
        else
        {
            isPropenough = TownMng.Instance.CanMeetLimit(Strings.StringTable.hkq(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetTabletCost()), Strings.StringTable.GetString114());
        }


        if (isTcomeep && isPropenough)
        {
            //钱砖
            TownMng.Instance.TrySpendCurrency(Strings.StringTable.sw(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetCoinCost()), Strings.StringTable.GetString114());
            //宝石砖
            if (tmpLvupIndex > 28)
            {
                TownMng.Instance.TrySpendCurrency(Strings.StringTable.StringAt1017(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetGemCost()), Strings.StringTable.GetString114());
            }
            else
            {
                TownMng.Instance.TrySpendCurrency(Strings.StringTable.hkq(), int.Parse(LevelTable.Get(tmpLvupIndex.ToString()).GetTabletCost()), Strings.StringTable.GetString114());
            }
            // The level rises only after both spends, and reaching the table's row count reports
            // the max-level achievement.
            MenuDataManager.Instance.pnDecorateData.lv += 1;

            if (MenuDataManager.Instance.pnDecorateData.lv >= LevelTable.GetAll().Count)
            {
                SteamAchievementMng.Instance.ReportDecorateMaxLevel();
            }
            MenuDataManager.Instance.RecalculateTablets();

            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.Translate(Strings.StringTable.vfh(), null), Strings.StringTable.GetString158(), null, 0f);
            // Re-showing the tooltip displays the next level's costs, or the maxed message.
            ShowUpgradeTooltip();
        }
        else if (!isTcomeep)
        {


            UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.vm(), null), Strings.StringTable.se(), null, 0f);
            Debug.Log(Strings.StringTable.lov());
        }
        else if (!isPropenough)
        {
            if (tmpLvupIndex > 28)
            {
                UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.lmf(), null), Strings.StringTable.se(), null, 0f);
                Debug.Log(Strings.StringTable.vfi());
            }
            else
            {
                UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.low(), null), Strings.StringTable.se(), null, 0f);
                Debug.Log(Strings.StringTable.mgt());
            }
        }
        
        // Reached on success and on currency failure, so button state and displays always match
        // the latest level and balances. The early returns above skip it.
        RefreshBars();
    }

    public void ResetBars()
    {
        // Only bar children are destroyed. Other children under content are kept.
        foreach (Transform tmp in content)
        {
            if (tmp.GetComponent<BarDecorate>() != null)
            { Destroy(tmp.gameObject); }
        }

        // The button's click and tooltip handlers are removed before init adds them again, so
        // clicks are not counted twice.
        lvup_btn.GetComponent<Button>().onClick.RemoveAllListeners();
        lvup_btn.GetComponent<InfoMouseEvent>().OnEnterChanged -= ShowUpgradeTooltip;
        lvup_btn.GetComponent<InfoMouseEvent>().OnExitChanged -= HideUpgradeTooltip;
        // Rebuilding through init sorts again, spawns fresh bars and leaves the panel hidden.
        init();
    }
    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        // Hides through the CanvasGroup when one exists, keeping the object active. Otherwise it
        // deactivates the object, matching the two visibility paths in Update.
        if (parentCanvasGroup != null)
        {
            parentCanvasGroup.alpha = 0f;
            parentCanvasGroup.interactable = false;
            parentCanvasGroup.blocksRaycasts = false;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
