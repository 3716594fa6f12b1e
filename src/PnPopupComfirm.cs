/*
 * Shows a popup message in one of two layouts. Show writes the text and clears both buttons'
 * listeners. For any mode other than "Close", it shows the confirm and cancel buttons with the
 * confirm sprite and wires each to run its callback and then Close. For "Close", it hides both
 * buttons and shows the hint sprite. Hide and Close both clear the listeners and deactivate the
 * popup, so callbacks from an earlier Show cannot fire later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class PnPopupComfirm : MonoBehaviour
{
    /// <summary>
    /// Any mode string except "Close", null included, gives the two-button layout; a null onConfirm
    /// or onCancel is skipped by the null-conditional call.
    /// </summary>
    public void Show(string message, string mode, Action onConfirm, Action onCancel, float width = 510f)
    {
        this.t_msg.text = message;
        RectTransform component = base.GetComponent<RectTransform>();
        // Clearing first stops repeated Show calls from stacking handlers; otherwise one click
        // would run every earlier callback.
        this.b_confirm.onClick.RemoveAllListeners();
        this.b_cancel.onClick.RemoveAllListeners();
        if (mode != "Close")
        {
            this.b_confirm.gameObject.SetActive(true);
            this.b_cancel.gameObject.SetActive(true);
            this.icon.GetComponent<Image>().sprite = this.confirm;
            this.b_confirm.onClick.AddListener(delegate
            {
                // The callback runs before Close, so a Show called from inside it is then cleared
                // and deactivated by that Close.
                onConfirm?.Invoke();
                this.Close();
            });
            this.b_cancel.onClick.AddListener(delegate
            {
                onCancel?.Invoke();
                this.Close();
            });
        }
        else if (mode == "Close")
        {
            // No listeners are added here, so the caller must dismiss this layout with Hide or
            // Close.
            this.b_confirm.gameObject.SetActive(false);
            this.b_cancel.gameObject.SetActive(false);
            this.icon.GetComponent<Image>().sprite = this.hint;
        }
        base.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does the same steps as Close.
    /// </summary>
    public void Hide()
    {
        this.b_confirm.onClick.RemoveAllListeners();
        this.b_cancel.onClick.RemoveAllListeners();
        base.gameObject.SetActive(false);
    }

    public void Close()
    {
        this.b_confirm.onClick.RemoveAllListeners();
        this.b_cancel.onClick.RemoveAllListeners();
        base.gameObject.SetActive(false);
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public TextMeshProUGUI t_msg;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Button b_confirm;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Button b_cancel;

    /// <summary>
    /// Icon sprite for the "Close" layout; confirm below is used for every other mode.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Sprite hint;

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Sprite confirm;

    /// <summary>
    /// Needs an Image component, whose sprite Show swaps.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject icon;

    private float width;
}
