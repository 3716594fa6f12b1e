/*
 * Every frame this rewrites the honor, coin and gem labels from TownMng's current counts. Each
 * count is turned into a string and formatted by CommonUtility.FormatAbbreviatedNumber with the
 * "F1" format.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 资源栏：荣誉、金币、宝石，跟随城镇数值
/// </summary>
public class PnResource : MonoBehaviour
{
    public TextMeshProUGUI text_honor;
    public TextMeshProUGUI text_coin;
    public TextMeshProUGUI text_gem;

    /// <summary>
    /// Polling every frame keeps the labels in step with TownMng without needing any change event.
    /// </summary>
    private void Update()
    {
        RefreshDisplay();
    }

    public void RefreshDisplay()
    {
        text_honor.text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.HonorCount.ToString(), "F1");
        text_coin.text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.CoinCount.ToString(), "F1");
        text_gem.text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.GemCount.ToString(), "F1");
    }
}
