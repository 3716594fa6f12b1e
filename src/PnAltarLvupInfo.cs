/*
 * Hover tooltip for the altar upgrade button. It reads the town altar's unit; at the last
 * AltarLevelTable index it shows only the current level and MAX, otherwise the step to the next
 * level and its cost.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停祭坛升级按钮：等级、升级花费、仪式次数
/// </summary>
public class PnAltarLvupInfo : MonoBehaviour
{
    public TextMeshProUGUI t_level;
    public TextMeshProUGUI t_cost;
    public TextMeshProUGUI t_rite_count;

    public void ShowPanel()
    {
        AltarUnit unit = TownMng.Instance.altar.GetComponent<AltarController>().altarUnit;
        bool isMax = unit.level >= AltarLevelTable.GetAllConfigs().Count - 1;
        // Below max, level 2 reads "Lv.2 → Lv.3"; at max only "Lv.2" would show.
        t_level.text = isMax ? "Lv." + unit.level : "Lv." + unit.level + " → Lv." + (unit.level + 1);
        t_cost.text = isMax ? "MAX" : unit.RiteBaseWeight.ToString();
        t_rite_count.text = unit.rite_count.ToString();
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
