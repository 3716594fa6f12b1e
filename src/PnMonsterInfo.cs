/*
 * Shows the name and three bonus values of the current difficulty level, read from the shared menu
 * data, then shows the panel. ClosePanel hides it.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 怪物难度信息面板：鼠标悬停在难度上时显示当前难度的出怪速度、金币与掉落倍率
/// </summary>
public class PnMonsterInfo : MonoBehaviour
{
    public TextMeshProUGUI t_name;
    public TextMeshProUGUI t_speed;
    public TextMeshProUGUI t_coin;
    public TextMeshProUGUI t_drop;

    public void ShowAttrInfo()
    {
        AutoGenMonsterData data = MenuDataManager.Instance.autoGenMonsterData;
        t_name.text = data.GetDifficultyName(data.dif_level);
        // Speed is shown as an added amount with "+", while coin and drop are shown as multipliers
        // with "x".
        t_speed.text = "+" + data.GetSpawnSpeedBonus(data.dif_level);
        t_coin.text = "x" + data.GetCoinMultiplier(data.dif_level);
        t_drop.text = "x" + data.GetDropRateMultiplier(data.dif_level);
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
