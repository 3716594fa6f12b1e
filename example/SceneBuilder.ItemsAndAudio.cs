// The items, codex, localisation, audio, settings and Steam part of the scene: the quick-hide hotkey row of the
// settings panel, whose manager lives on its own scene object so that it loads its hotkey at boot (the global
// hotkey itself is added by MainController and needs Windows); the supporter-DLC altar-skin row starts hidden, as the
// code only ever shows it to an owner of the DLC.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class SceneBuilder
    {
        static partial void BuildItemsAndAudio()
        {
            ui.pnSetting.GetComponent<PnSetting>().toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);

            var row = Ui("QuickHideRow", ui.pnSetting.transform).transform;
            var quickHide = Add<QuickHideHotkeyManager>("QuickHideHotkeyManager");
            quickHide.toggleQuickHide = Ui("toggleQuickHide", row).AddComponent<Toggle>();
            quickHide.btnQuickHideCustomHotkeyEdit = Ui("btnQuickHideCustomHotkeyEdit", row).AddComponent<Button>();
            Ui("Text", quickHide.btnQuickHideCustomHotkeyEdit.transform).AddComponent<TextMeshProUGUI>();
            quickHide.txtQuickHideCustomHotkey = Ui("txtQuickHideCustomHotkey", row).AddComponent<TextMeshProUGUI>();
        }
    }
}
