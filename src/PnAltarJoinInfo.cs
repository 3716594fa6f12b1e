/*
 * Fills a hover tooltip with the recruit cost from TownMng and the number of heroes in the town,
 * then shows it; ClosePanel only hides it.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停招募按钮：招募花费与英雄人数
/// </summary>
public class PnAltarJoinInfo : MonoBehaviour
{
    public TextMeshProUGUI t_cost;
    public TextMeshProUGUI t_hero_count;

    public void SetPanel()
    {
        t_cost.text = TownMng.Instance.GetRecruitCost().ToString();
        t_hero_count.text = TownMng.Instance.heros.Count.ToString();
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
