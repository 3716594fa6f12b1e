/*
 * Fills the hover detail card for a pack's two town buffs, translating each name and description
 * through the i18N controller, then shows the card. ClosePanel hides it again.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 城镇buff卡牌详情（悬停卡牌时）：卡包里的两张buff，名称、描述、持续时间
/// </summary>
public class PnTownBuffCard : MonoBehaviour
{
    public TextMeshProUGUI t_name1;
    public TextMeshProUGUI t_desc1;
    public TextMeshProUGUI t_name2;
    public TextMeshProUGUI t_desc2;
    public GameObject duration_obj;
    public TextMeshProUGUI t_duration;

    public void Open(TownBuff mainBuff, TownBuff commonBuff, bool showDuration)
    {
        t_name1.text = MainController.Instance.i18N_Controller.Translate(mainBuff.Name, null);
        t_desc1.text = MainController.Instance.i18N_Controller.Translate(mainBuff.Description, null);
        t_name2.text = MainController.Instance.i18N_Controller.Translate(commonBuff.Name, null);
        t_desc2.text = MainController.Instance.i18N_Controller.Translate(commonBuff.Description, null);
        duration_obj.SetActive(showDuration);
        // The duration text is always filled with the larger of the two max_duration values, even
        // when showDuration hides it. For example, 120 and 90 give 120.
        t_duration.text = CommonUtility.FormatMinutesSeconds(Mathf.Max(mainBuff.max_duration, commonBuff.max_duration));
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
