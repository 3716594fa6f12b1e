/*
 * Manages one configurable quick-hide hotkey. At Start it loads the enabled flag, the primary key
 * and the Ctrl/Alt/Shift requirements from PlayerPrefs, wires the toggle and edit button, and
 * registers or clears the combination on GlobalHotkey. Clicking the edit button enters a capture
 * mode in which Update polls the keyboard every frame, keeping one modifier and the first
 * non-modifier key pressed. Releasing that key commits the pair, saves it and re-registers it when
 * the feature is on. After each state change, RefreshDisplayText rebuilds the label, and
 * ActivateSunIfEnabled runs its action only while the enabled flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuickHideHotkeyManager : MonoBehaviour
{
    public static QuickHideHotkeyManager Instance { get; private set; }
    
    [Header("UI组件引用")]
    public Toggle toggleQuickHide;
    public Button btnQuickHideCustomHotkeyEdit;
    public TextMeshProUGUI txtQuickHideCustomHotkey;
    
    [Header("快捷键设置")]
    public bool isQuickHideEnabled = true;
    
    // 功能键
    public KeyCode primaryKey = KeyCode.W;
    public bool requireCtrl = true;
    public bool requireAlt = false;
    public bool requireShift = false;
    
    [Header("自定义状态")]
    public bool isCustomizing = false;
    public Color normalTextColor = new Color(0.3773f, 0.2669f, 0.2669f, 1f);
    public Color customizingTextColor = Color.green;
    
    /// <summary>
    /// Key captured during customizing. None means no primary key has been seen yet, which keeps
    /// the enum scan in DetectNewHotkey running.
    /// </summary>
    private KeyCode customPrimaryKey = KeyCode.None;
    
    /// <summary>
    /// Pending modifier during customizing. It only ever holds LeftControl, LeftAlt or LeftShift,
    /// with right-hand keys folded onto the left ones. StartCustomizing resets it to LeftControl,
    /// so a capture with no modifier pressed still yields Ctrl.
    /// </summary>
    private KeyCode customModifierKey = KeyCode.LeftControl;
    
    /// <summary>
    /// Filtered out of primary-key detection, so pressing a modifier first does not get captured as
    /// the primary key.
    /// </summary>
    private readonly HashSet<KeyCode> modifierKeys = new HashSet<KeyCode>
    {
        KeyCode.LeftControl, KeyCode.RightControl,
        KeyCode.LeftAlt, KeyCode.RightAlt,
        KeyCode.LeftShift, KeyCode.RightShift
    };

    /// <summary>
    /// Mouse buttons and None are filtered out, so mouse clicks during capture are never taken as
    /// the primary key.
    /// </summary>
    private readonly HashSet<KeyCode> excludedKeys = new HashSet<KeyCode>
    {
        // 鼠标按键
        KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Mouse2, KeyCode.Mouse3,
        KeyCode.Mouse4, KeyCode.Mouse5, KeyCode.Mouse6,
        KeyCode.None
    };
    
    void Awake()
    {
        // The first instance becomes the singleton; any later instance destroys its whole
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
            return;
        }
        Destroy(gameObject);
    }
    
    void Start()
    {
        LoadAndApplySettings();
    }
    
    void Update()
    {
        // 在自定义快捷键状态下检测按键
        if (isCustomizing)
        {
            DetectNewHotkey();
        }
    }

    void ConfirmCustomHotkey()
    {
        if (customPrimaryKey != KeyCode.None)
        {
            primaryKey = customPrimaryKey;
            // customModifierKey is always one of the three left-hand keys, so exactly one flag
            // ends up true and a custom hotkey never needs two modifiers or none. Example: Alt,
            // then pressing and releasing F5, gives primaryKey F5, requireAlt true, and
            // requireCtrl and requireShift false.
            requireCtrl = (customModifierKey == KeyCode.LeftControl || customModifierKey == KeyCode.RightControl);
            requireAlt = (customModifierKey == KeyCode.LeftAlt || customModifierKey == KeyCode.RightAlt);
            requireShift = (customModifierKey == KeyCode.LeftShift || customModifierKey == KeyCode.RightShift);
            
            if (isQuickHideEnabled) UpdateGlobalHotkey();   // 关闭时只记下，开启时再注册
            SaveSettings();
            Debug.Log(LM.GetText("IDS_z_zidingyikuaijiejia_877") + GetHotkeyLabel());
        }
        
        // Capture mode ends whether or not a key was taken. The button caption returns to the same
        // idle text that CancelCustomizing uses.
        isCustomizing = false;
        RefreshDisplayText();
        
        if (btnQuickHideCustomHotkeyEdit != null)
        {
            var buttonText = btnQuickHideCustomHotkeyEdit.GetComponentInChildren<TextMeshProUGUI>();
            if (buttonText != null)
            {
                buttonText.text = LM.GetText("IDS_P_kuaijiejiankongxian_829");
            }
        }
    }

    public string BuildStatusText()
    {
        // Six values fill placeholders 0 to 5 of the localized format string: the enabled flag,
        // the label, then whether each of the three UI references and GlobalHotkey.Instance are
        // present.
        return string.Format(LM.GetText("IDS_e_kuaijiejianyizhi_869"), 
            isQuickHideEnabled, GetHotkeyLabel(),
            toggleQuickHide != null, 
            btnQuickHideCustomHotkeyEdit != null, 
            txtQuickHideCustomHotkey != null, 
            GlobalHotkey.Instance != null);
    }

    public void ActivateSunIfEnabled()
    {
        if (!isQuickHideEnabled)
        {
            Debug.Log("Quick hide is disabled");
            return;
        }
        
        // If MainController.Instance or its btnSun is null, nothing happens and nothing is logged.
        if (MainController.Instance?.btnSun != null)
        {
            MainController.Instance.btnSun.SwitchSkyOrMoon();
            Debug.Log(LM.GetText("IDS_d_kuaijiejianjixianc_830"));
        }
    }

    void LoadSettings()
    {
        // These defaults (enabled, W, Ctrl only) match the field initializers and
        // RestoreDefaultHotkey, so a run without saved prefs behaves like a reset.
        isQuickHideEnabled = PlayerPrefs.GetInt(SettingVars.GetQuickHideEnabledKey(), 1) == 1;
        primaryKey = (KeyCode)PlayerPrefs.GetInt(SettingVars.GetQuickHideKey(), (int)KeyCode.W);
        requireCtrl = PlayerPrefs.GetInt(SettingVars.GetQuickHideCtrlKey(), 1) == 1;
        requireAlt = PlayerPrefs.GetInt(SettingVars.GetQuickHideAltKey(), 0) == 1;
        requireShift = PlayerPrefs.GetInt(SettingVars.GetQuickHideShiftKey(), 0) == 1;
    }

    public void LoadAndApplySettings()
    {
        LoadSettings();
        SetupUIListeners();
        RefreshDisplayText();
        
        // Registration follows the loaded flag: when enabled, the stored combination is
        // registered; when disabled, any hotkey GlobalHotkey holds is cleared.
        if (isQuickHideEnabled)
        {
            UpdateGlobalHotkey();
        }
        else if (GlobalHotkey.Instance != null)
        {
            GlobalHotkey.Instance.ClearHotkey();
        }
        
        Debug.Log(string.Format(LM.GetText("IDS_s_kuaijiejianyixinsh_831"), isQuickHideEnabled, GetHotkeyLabel()));
    }

    void SaveSettings()
    {
        PlayerPrefs.SetInt(SettingVars.GetQuickHideEnabledKey(), isQuickHideEnabled ? 1 : 0);
        PlayerPrefs.SetInt(SettingVars.GetQuickHideKey(), (int)primaryKey);
        PlayerPrefs.SetInt(SettingVars.GetQuickHideCtrlKey(), requireCtrl ? 1 : 0);
        PlayerPrefs.SetInt(SettingVars.GetQuickHideAltKey(), requireAlt ? 1 : 0);
        PlayerPrefs.SetInt(SettingVars.GetQuickHideShiftKey(), requireShift ? 1 : 0);
        // PlayerPrefs.Save writes to storage now instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    void StartCustomizing()
    {
        isCustomizing = true;
        
        // Pending keys are reset on each start so an earlier unfinished capture does not carry
        // over. The saved hotkey stays unchanged until ConfirmCustomHotkey.
        customPrimaryKey = KeyCode.None;
        customModifierKey = KeyCode.LeftControl;
        RefreshDisplayText();
        
        if (btnQuickHideCustomHotkeyEdit != null)
        {
            var buttonText = btnQuickHideCustomHotkeyEdit.GetComponentInChildren<TextMeshProUGUI>();
            if (buttonText != null)
            {
                buttonText.text = LM.GetText("IDS_n_anjianxiayanjiek_832");
            }
        }
        
        Debug.Log(LM.GetText("IDS_S_kaishishezhikuaij_833"));
    }
    
    public void RestoreDefaultHotkey()
    {
        primaryKey = KeyCode.W;
        requireCtrl = true;
        requireAlt = false;
        requireShift = false;
        isQuickHideEnabled = true;
        
        if (toggleQuickHide != null)
        {
            // Assigning isOn raises onValueChanged when the value actually changes, so a toggle
            // that was off also runs OnQuickHideToggled here.
            toggleQuickHide.isOn = isQuickHideEnabled;
        }
        SaveSettings();
        UpdateGlobalHotkey();
        RefreshDisplayText();
        
        Debug.Log(LM.GetText("IDS_R_kuaijiejianyizhiwe_834"));
    }

    public string GetHotkeyLabel()
    {
        // Modifiers are listed in the fixed order Ctrl, Alt, Shift, followed by the primary key.
        // For example, requireCtrl with W gives the Ctrl text + " + W".
        var parts = new List<string>();

        if (requireCtrl)
        {
            parts.Add(LM.GetText("IDS__kongzhijian_844"));
        }
        if (requireAlt)
        {
            parts.Add(LM.GetText("IDS__tuijian_845"));
        }
        if (requireShift)
        {
            parts.Add(LM.GetText("IDS__shiiift_846"));
        }

        parts.Add(GetKeyDisplayText(primaryKey));
        return string.Join(" + ", parts);
    }

    void DetectNewHotkey()
    {
        // This is an else-if chain, so when several modifiers go down in the same frame, Ctrl wins
        // over Alt, which wins over Shift. A later press of another modifier replaces the earlier
        // one, since only one is kept.
        if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
        {
            customModifierKey = KeyCode.LeftControl;
            Debug.Log(LM.GetText("IDS_N_shifouduifeikongjianj_860"));
            RefreshDisplayText();
        }
        else if (Input.GetKeyDown(KeyCode.LeftAlt) || Input.GetKeyDown(KeyCode.RightAlt))
        {
            customModifierKey = KeyCode.LeftAlt;
            Debug.Log(LM.GetText("IDS_B_shifouduifeitiikoye_861"));
            RefreshDisplayText();
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
        {
            customModifierKey = KeyCode.LeftShift;
            Debug.Log(LM.GetText("IDS_z_shifouduifeixingkua_862"));
            RefreshDisplayText();
        }

        // 检测主按键（在没有主按键时）
        if (customPrimaryKey == KeyCode.None)
        {
            // Scans every KeyCode value each frame until a key is found. If several qualifying
            // keys go down in the same frame, the first in enum order wins.
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(key) && 
                    !excludedKeys.Contains(key) && 
                    !modifierKeys.Contains(key))
                {
                    customPrimaryKey = key;
                    Debug.Log(string.Format(LM.GetText("IDS_l_jiancedaodeanjian_864"), key));
                    RefreshDisplayText();
                    break;
                }
            }
        }
        
        // 主按键松开确认
        if (customPrimaryKey != KeyCode.None && Input.GetKeyUp(customPrimaryKey))
        {
            Debug.Log(string.Format(LM.GetText("IDS_l_jiancedaozidingyikua_865"), customPrimaryKey));
            ConfirmCustomHotkey();
        }
    }
    
    void SetupUIListeners()
    {
        // 设置toggle监听器
        if (toggleQuickHide != null)
        {
            // isOn is assigned before the listener is attached, so syncing the loaded value does
            // not trigger OnQuickHideToggled the first time this runs.
            toggleQuickHide.isOn = isQuickHideEnabled;
            toggleQuickHide.onValueChanged.AddListener(OnQuickHideToggled);
        }
        
        // 设置按钮监听器
        if (btnQuickHideCustomHotkeyEdit != null)
        {
            btnQuickHideCustomHotkeyEdit.onClick.AddListener(OnCustomHotkeyButtonClicked);
        }
    }

    string GetKeyDisplayText(KeyCode key)
    {
        // Modifier cases let GetCurrentCombinationText show the pending modifier with the same
        // text that GetHotkeyLabel uses.
        switch (key)
        {
            case KeyCode.LeftControl:
            case KeyCode.RightControl:
                return LM.GetText("IDS__kongzhijian_844");
            case KeyCode.LeftAlt:
            case KeyCode.RightAlt:
                return LM.GetText("IDS__tuijian_845");
            case KeyCode.LeftShift:
            case KeyCode.RightShift:
                return LM.GetText("IDS__shiiift_846");
            case KeyCode.Space:
                return LM.GetText("IDS__kongguojian_847");
            case KeyCode.Return:
                return LM.GetText("IDS__huiexuanjian_848");
            case KeyCode.Escape:
                return LM.GetText("IDS__tuiexiaojian_849");
            case KeyCode.Tab:
                return LM.GetText("IDS__weiikuaijian_850");
            case KeyCode.Backspace:
                return LM.GetText("IDS__tuixingjian_851");
            case KeyCode.Delete:
                return LM.GetText("IDS__sanchupkey_852");
            case KeyCode.Insert:
                return "Insert";
            case KeyCode.Home:
                return "Home";
            case KeyCode.End:
                return "End";
            case KeyCode.PageUp:
                return "PageUp";
            case KeyCode.PageDown:
                return "PageDown";
            case KeyCode.UpArrow:
                return LM.GetText("IDS__baochiAKAtoux_854");
            case KeyCode.DownArrow:
                return LM.GetText("IDS__xiadup_855");
            case KeyCode.RightArrow:
                return LM.GetText("IDS__yonajiantou_856");
            case KeyCode.LeftArrow:
                return LM.GetText("IDS__zuojiantou_857");
            default:
                string keyName = key.ToString();
                // Other keys use the enum name, dropping its first five characters when it starts
                // with the localized prefix text.
                if (keyName.StartsWith(LM.GetText("IDS_ha_xkejkan_858")))
                    return keyName.Substring(5);
                return keyName;
        }
    }

    public void RefreshDisplayText()
    {
        if (txtQuickHideCustomHotkey != null)
        {
            if (isCustomizing)
            {
                txtQuickHideCustomHotkey.text = GetCurrentCombinationText();
                txtQuickHideCustomHotkey.color = customizingTextColor;
            }
            else
            {
                // 显示当前快捷键
                txtQuickHideCustomHotkey.text = GetHotkeyLabel();
                txtQuickHideCustomHotkey.color = normalTextColor;
            }
        }
    }

    /// <summary>
    /// The same button both starts and cancels capture, depending on isCustomizing.
    /// </summary>
    public void OnCustomHotkeyButtonClicked()
    {
        if (isCustomizing)
        {
            CancelCustomizing();
        }
        else
        {
            StartCustomizing();
        }
    }

    string GetCurrentCombinationText()
    {
        // Shows the pending capture: the modifier always comes first, then either the captured key
        // or a prompt text while no key has been seen.
        var parts = new List<string>();
        
        // 总是显示修饰键
        string modifierText = GetKeyDisplayText(customModifierKey);
        parts.Add(modifierText);
        
        // 显示主按键或等待提示
        if (customPrimaryKey == KeyCode.None)
        {
            parts.Add(LM.GetText("IDS_q_qingan_876"));
            return string.Join(" + ", parts);
        }
        else
        {
            parts.Add(GetKeyDisplayText(customPrimaryKey));
            return string.Join(" + ", parts);
        }
    }

    public void OnQuickHideToggled(bool isOn)
    {
        // The flag is saved whether or not GlobalHotkey exists. When GlobalHotkey is missing,
        // UpdateGlobalHotkey only logs a warning.
        isQuickHideEnabled = isOn;
        
        if (isOn)
        {
            UpdateGlobalHotkey();
        }
        else if (GlobalHotkey.Instance != null)
        {
            GlobalHotkey.Instance.ClearHotkey();
        }
        
        SaveSettings();
        
        Debug.Log(LM.GetText("IDS_kuaijiejianquhuoba_904") + (isOn ? LM.GetText("IDS__huoyong_905") : LM.GetText("IDS__jisyong_906")));
    }

    void UpdateGlobalHotkey()
    {
        if (GlobalHotkey.Instance != null)
        {
            // The stored combination reaches GlobalHotkey only through this call.
            GlobalHotkey.Instance.SetHotkeyNoRepeat(primaryKey, requireCtrl, requireAlt, requireShift);
        }
        else
        {
            Debug.LogWarning(LM.GetText("IDS_q_qingbiaojijiaozhidinsta_932"));
        }
    }

    void CancelCustomizing()
    {
        // Discards the pending keys. primaryKey and the modifier flags stay untouched, and nothing
        // is saved.
        isCustomizing = false;
        RefreshDisplayText();
        
        if (btnQuickHideCustomHotkeyEdit != null)
        {
            var buttonText = btnQuickHideCustomHotkeyEdit.GetComponentInChildren<TextMeshProUGUI>();
            if (buttonText != null)
            {
                buttonText.text = LM.GetText("IDS_P_kuaijiejiankongxian_829");
            }
        }
        
        Debug.Log(LM.GetText("IDS_S_quxiaokuaijiejianshe_933"));
    }
}
