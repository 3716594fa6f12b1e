/*
 * Shows the monster generator's next upgrade. The coin cost comes from the row at the current
 * level and is coloured by whether the town's coins cover it; the generate count comes from the
 * following row.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 出怪器升级花费面板：显示升级所需金币与升级后的怪物容量
/// </summary>
public class PnCostInfo : MonoBehaviour
{
    public TextMeshProUGUI t_coin;
    public TextMeshProUGUI t_count;

    public void ShowGenMonsterCost()
    {
        int level = MenuDataManager.Instance.genMonsterData.level;
        var rows = GenMonsterLevelTable.GetRows();
        int cost = int.Parse(rows[level].GetCost());
        t_coin.text = cost.ToString();
        // Green when the cost is at most the coins held, so a cost of 100 with exactly 100 coins
        // shows green.
        t_coin.color = cost <= TownMng.Instance.CoinCount ? ColorPalette.OliveGreen : ColorPalette.ClayRed;
        // The next-row index is clamped to the last row, so at the final level the current row's
        // count is shown again.
        t_count.text = rows[Mathf.Min(level + 1, rows.Count - 1)].GetGenCount();
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
