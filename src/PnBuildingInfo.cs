/*
 * Hover tooltip for the building upgrade button. It shows the current and next level, the coin and
 * honor costs, and the before and after values of capacity and the hero level limit.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停建筑升级按钮：下一级的花费（金币、恶魔之力）、容量、英雄等级上限
/// </summary>
public class PnBuildingInfo : MonoBehaviour
{
    public TextMeshProUGUI t_level;
    public TextMeshProUGUI t_coin_cost;
    public TextMeshProUGUI t_power_cost;
    public TextMeshProUGUI t_capacity;
    public TextMeshProUGUI t_hero_level;

    public void ShowPanelInfo(BuildingController building)
    {
        BuildingUnit unit = building.buildingUnit;
        bool isMax = unit.level >= unit.levels.Count;
        // At the top level, next stays equal to level, so the capacity and hero-level arrows
        // repeat the entry for the current level. The arrays are read at next - 1: for level 2 of
        // 4, next is 3 and index 2 is used.
        int next = isMax ? unit.level : unit.level + 1;
        t_level.text = isMax ? "Lv." + unit.level : "Lv." + unit.level + " → Lv." + next;
        t_coin_cost.text = isMax ? "MAX" : unit.CoinCost.ToString();
        t_power_cost.text = isMax ? "MAX" : unit.HonorCost.ToString();
        t_capacity.text = unit.CurrentCapacity + " → " + unit.UpgradeCapacities[next - 1];
        t_hero_level.text = unit.MaxHeroLevel + " → " + unit.MaxHeroLevels[next - 1];
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
