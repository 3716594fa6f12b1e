// The PlayerPrefs keys of the quick-hide hotkey setting.
public static class SettingVars
{
    public static string GetQuickHideEnabledKey() => "QuickHideEnabled";
    public static string GetQuickHideKey() => "QuickHideKey";
    public static string GetQuickHideCtrlKey() => "QuickHideCtrl";
    public static string GetQuickHideAltKey() => "QuickHideAlt";
    public static string GetQuickHideShiftKey() => "QuickHideShift";
}
