/*
 * Displays a localized label with the remaining summon count at the mouse cursor, turning it red
 * when the count is zero or below. LateUpdate moves the label to the cursor and re-reads the count
 * every frame.
 */
using UnityEngine;
using TMPro;

public class SummomNum : MonoBehaviour
{
    public TextMeshProUGUI t_num;
    public GameObject fx_mouse_follow_obj;

    public void SetSummonCount(int count_value)
    {
        t_num.text = MainController.Instance.i18N_Controller.GetI18NValue("summon_monster", null) + "Nr:" + count_value.ToString();
        if (count_value <= 0)
        {
            t_num.color = ColorPalette.ClayRed;
        }
        else
        {
            t_num.color = ColorPalette.SilverGray;
        }
        // The light is spawned only when none is held, so repeated calls reuse it.
        if (fx_mouse_follow_obj == null)
        {
            fx_mouse_follow_obj = FXController.Instance.SpawnAtSelfWithDepth(FXController.Instance.fx_mouse_follow_light, 3f);
        }
    }

    private void LateUpdate()
    {
        // The cursor point is shifted 100 units along the world z axis.
        transform.position = MainController.Instance.UICamera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition)+new Vector3(0, 0, 100);
        SetSummonCount(MenuDataManager.Instance.genMonsterData.gen_count_remain);
    }
}
