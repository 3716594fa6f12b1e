/*
 * Hover tooltip for an egg. Once hatching is finished it shows the egg's gene; until then it shows
 * hatchDuration minus hatch_time, clamped at zero so an overrun never reads negative.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 悬停孵化按钮：蛋是否可以孵化，剩余时间
/// </summary>
public class PnEggHatchInfo : MonoBehaviour
{
    public TextMeshProUGUI t_state;

    public void ShowPanel(EggManager egg)
    {
        EggUnit unit = egg.eggUnit;
        t_state.text = unit.isHatchFinished ? unit.egg_gene : CommonUtility.FormatMinutesSeconds(Mathf.Max(0f, egg.hatchDuration - unit.hatch_time));
        gameObject.SetActive(true);
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
