/*
 * Holds the English texts of the quick-hide hotkey feature in a fixed dictionary and serves them
 * by id through GetText. A lookup of an unknown id never fails: the id itself comes back, so a
 * missing entry shows up as its raw id instead of throwing or returning null.
 */
using System.Collections.Generic;

// The quick-hide hotkey's texts by id ("IDS_<pinyin>_<n>"): key labels and log lines.
public static class LM
{
    /// <summary>
    /// Filled once when the class is first used and never written afterwards; the collection
    /// initializer calls Add, so a duplicate id would throw while the type initializes. Entries
    /// with {0}..{5} placeholders only take effect once a caller formats them.
    /// </summary>
    private static readonly Dictionary<string, string> texts = new Dictionary<string, string>
    {
        { "IDS_P_kuaijiejiankongxian_829", "Set Hotkey" },
        { "IDS_d_kuaijiejianjixianc_830", "Quick hide hotkey triggered" },
        { "IDS_s_kuaijiejianyixinsh_831", "Quick hide settings loaded: enabled = {0}, hotkey = {1}" },
        { "IDS_n_anjianxiayanjiek_832", "Press a key..." },
        { "IDS_S_kaishishezhikuaij_833", "Customising the quick hide hotkey" },
        { "IDS_R_kuaijiejianyizhiwe_834", "Quick hide hotkey reset to the default (Ctrl + W)" },
        { "IDS__kongzhijian_844", "Ctrl" },
        { "IDS__tuijian_845", "Alt" },
        { "IDS__shiiift_846", "Shift" },
        { "IDS__kongguojian_847", "Space" },
        { "IDS__huiexuanjian_848", "Enter" },
        { "IDS__tuiexiaojian_849", "Esc" },
        { "IDS__weiikuaijian_850", "Tab" },
        { "IDS__tuixingjian_851", "Backspace" },
        { "IDS__sanchupkey_852", "Delete" },
        { "IDS__baochiAKAtoux_854", "Up" },
        { "IDS__xiadup_855", "Down" },
        { "IDS__yonajiantou_856", "Right" },
        { "IDS__zuojiantou_857", "Left" },
        { "IDS_ha_xkejkan_858", "Alpha" },
        { "IDS_N_shifouduifeikongjianj_860", "Modifier key: Ctrl" },
        { "IDS_B_shifouduifeitiikoye_861", "Modifier key: Alt" },
        { "IDS_z_shifouduifeixingkua_862", "Modifier key: Shift" },
        { "IDS_l_jiancedaodeanjian_864", "Key pressed: {0}" },
        { "IDS_l_jiancedaozidingyikua_865", "Key released, custom hotkey confirmed: {0}" },
        { "IDS_e_kuaijiejianyizhi_869", "Quick hide: enabled = {0}, hotkey = {1}, toggle = {2}, edit button = {3}, label = {4}, global hotkey = {5}" },
        { "IDS_q_qingan_876", "Press a key" },
        { "IDS_z_zidingyikuaijiejia_877", "Custom quick hide hotkey set: " },
        { "IDS_kuaijiejianquhuoba_904", "Quick hide hotkey " },
        { "IDS__huoyong_905", "enabled" },
        { "IDS__jisyong_906", "disabled" },
        { "IDS_q_qingbiaojijiaozhidinsta_932", "No GlobalHotkey in the scene: the quick hide hotkey is not registered" },
        { "IDS_S_quxiaokuaijiejianshe_933", "Customising the quick hide hotkey cancelled" },
    };

    public static string GetText(string id)
    {
        // A null id throws ArgumentNullException from TryGetValue rather than taking the fallback.
        return texts.TryGetValue(id, out string text) ? text : id;
    }
}
