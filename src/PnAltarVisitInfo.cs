/*
 * Hover tooltip that shows the town's HotPoints against HotPointsNeeded, both floored to whole
 * numbers (12.7 of 30.0 reads "12/30"), and the altar's remaining rite cooldown as minutes and
 * seconds.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停祭坛结算按钮：首领拜访进度（热度/关卡上限）与仪式冷却
/// </summary>
public class PnAltarVisitInfo : MonoBehaviour
{
    public TextMeshProUGUI t_visit;
    public TextMeshProUGUI t_rite_cd;

    public void SetPanel()
    {
        AltarUnit unit = TownMng.Instance.altar.GetComponent<AltarController>().altarUnit;
        t_visit.text = Mathf.FloorToInt(TownMng.Instance.HotPoints) + "/" + Mathf.FloorToInt(TownMng.Instance.HotPointsNeeded);
        t_rite_cd.text = CommonUtility.FormatMinutesSeconds(unit.riteCDremaining);
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
