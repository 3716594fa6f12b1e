/*
 * Drives the altar menu. ShowPanel binds an AltarController, hides the wishing and result
 * sub-panels and fills the labels. Each button handler asks the altar to act and then calls
 * RefreshData, so the labels show the altar's new state. Holding the join button starts a
 * coroutine that repeats the same OnClickAutoBless call every wishingInterval seconds. Only
 * HidePnResult (also reached through ClosePanel) stops that coroutine and hides pn_wishing. While
 * pn_result is open, RefreshData also redraws the result text, so both views change together.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 祭坛面板：点击祭坛打开。升级祭坛、招募英雄（长按：连续祈愿）、查看祭坛结果。
/// The altar menu: its level and rites, the upgrade button (BtnAltarUpgrade), the join button (BtnAltarHeroJoin:
/// recruit a hero, or bless the blessed hero on the altar; held down with auto-bless on: keep wishing) and the settle
/// buttons (BtnAltarHeroSettle / BtnAltarSettle: the result panel with the altar's state).
/// </summary>
public class PnAltarDefault : MonoBehaviour
{
    public AltarController altar;

    public GameObject LevelUp_Button;
    public GameObject HeroJoin_Button;
    public GameObject HeroSettle_Button;

    public TextMeshProUGUI t_level;
    public TextMeshProUGUI t_rite;
    public TextMeshProUGUI t_recruit_cost;
    public TextMeshProUGUI t_upgrade_cost;

    public GameObject pn_wishing;
    public GameObject pn_result;
    public TextMeshProUGUI t_result;

    public float wishingInterval = 0.5f;
    /// <summary>
    /// Handle of the running Wishing coroutine. It is kept so that a second StartWishing or
    /// HidePnResult can stop it; it is null when no loop runs.
    /// </summary>
    private Coroutine wishingRoutine;

    public void ShowPanel(AltarController altarController)
    {
        altar = altarController;
        gameObject.SetActive(true);
        // Both sub-panels are hidden on every open, so a result view left over from an earlier
        // visit does not reappear.
        pn_wishing.SetActive(false);
        pn_result.SetActive(false);
        RefreshData();
    }

    public void RefreshData()
    {
        // Falls back to the town's altar when the panel is refreshed before ShowPanel has bound
        // one.
        if (altar == null)
        {
            altar = TownMng.Instance.altar.GetComponent<AltarController>();
        }
        AltarUnit unit = altar.altarUnit;
        t_level.text = "Lv." + unit.level;
        t_rite.text = unit.current_rite_count + "/" + unit.rite_count;
        t_recruit_cost.text = TownMng.Instance.GetRecruitCost().ToString();
        // The top level is the last index of AltarLevelTable. With 5 configs, level 4 or higher
        // counts as max, and the cost label reads MAX.
        bool isMax = unit.level >= AltarLevelTable.GetAllConfigs().Count - 1;
        t_upgrade_cost.text = isMax ? "MAX" : unit.RiteBaseWeight.ToString();
        // The result text is only rebuilt while its panel is visible.
        if (pn_result.activeSelf)
        {
            RefreshResult();
        }
    }

    /// <summary>
    /// 升级祭坛
    /// </summary>
    public void ShowPanelUpgrade()
    {
        altar.levelup();
        RefreshData();
    }

    /// <summary>
    /// 招募英雄（祭坛上有被祝福的英雄且开启自动祝福时：祝福）
    /// </summary>
    public void Recruit()
    {
        // Shares one altar call with the held-down loop in Wishing, so a single click is one step
        // of the same action.
        altar.OnClickAutoBless();
        RefreshData();
    }

    /// <summary>
    /// 长按招募按钮：连续祈愿，直到松开
    /// </summary>
    public void StartWishing()
    {
        pn_wishing.SetActive(true);
        // Any earlier loop is stopped first, so pressing again never leaves two loops running at
        // once.
        if (wishingRoutine != null)
        {
            StopCoroutine(wishingRoutine);
        }
        wishingRoutine = StartCoroutine(Wishing());
    }

    private IEnumerator Wishing()
    {
        while (true)
        {
            altar.OnClickAutoBless();
            RefreshData();
            // Each pass acts first and then waits. The first wish therefore happens on the press
            // itself, and with the default 0.5 s a hold of just over 2 s gives five calls (at 0,
            // 0.5, 1.0, 1.5 and 2.0 s).
            yield return new WaitForSeconds(wishingInterval);
        }
    }

    /// <summary>
    /// 祭坛结果：当前祭坛上的英雄、仪式次数与冷却、首领拜访进度
    /// </summary>
    public void ShowPnResult()
    {
        pn_result.SetActive(true);
        RefreshResult();
    }

    private void RefreshResult()
    {
        AltarUnit unit = altar.altarUnit;
        string hero1 = altar.hero1 != null ? altar.hero1.GetComponent<HeroManager>().heroUnit.heroName : "-";
        string hero2 = altar.hero2 != null ? altar.hero2.GetComponent<HeroManager>().heroUnit.heroName : "-";
        t_result.text = hero1 + " / " + hero2 + "\n"
            + unit.current_rite_count + "/" + unit.rite_count + "  " + CommonUtility.FormatMinutesSeconds(unit.riteCDremaining) + "\n"
            + Mathf.FloorToInt(TownMng.Instance.HotPoints) + "/" + Mathf.FloorToInt(TownMng.Instance.HotPointsNeeded);
    }

    public void HidePnResult()
    {
        // This is the only place the wishing loop is stopped; ClosePanel reaches it too.
        if (wishingRoutine != null)
        {
            StopCoroutine(wishingRoutine);
            wishingRoutine = null;
        }
        pn_wishing.SetActive(false);
        pn_result.SetActive(false);
    }

    public void ClosePanel()
    {
        HidePnResult();
        gameObject.SetActive(false);
    }
}
