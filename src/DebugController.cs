/*
 * Holds the debug panel's input fields; Instance fetches this component from UIController's
 * pnDebug on every read, so it is never cached and needs that panel to exist.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 调试面板：各个调试输入框
/// </summary>
public class DebugController : MonoBehaviour
{
    public static DebugController Instance => UIController.Instance.pnDebug.GetComponent<DebugController>();

    public TMP_InputField hero_ID_input;
    public TMP_InputField hero_level_input;
    public TMP_InputField hero_quality_input;
    public TMP_InputField building_ID_input;
    public TMP_InputField hot_level_input;
    public TMP_InputField monster_ID_input;
    public TMP_InputField monster_hp_input;
    public TMP_InputField monster_atk_input;
    public TMP_InputField btn_decor_input;
    public TMP_InputField item_ID_input;
    public TMP_InputField item_quantity_input;
}
