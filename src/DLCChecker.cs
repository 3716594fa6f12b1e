/*
 * Checks once at startup, through Steam, whether the supporter DLC is installed, then keeps an
 * altar-skin toggle on the settings panel in line with that result. Start stores the Steam answer
 * in DLC_DEV_SUPPORT, and every refresh reads only that field, so a refresh that runs before Start
 * sees the serialized or default value. Each public refresh finds the settings panel through the
 * UIController singleton. It either shows the toggle and re-applies a saved choice, or hides the
 * toggle and forces the saved choice off. The public refresh methods share one body and differ
 * only in the prefix they log.
 */
using OPS.Obfuscator.Attribute;
using Steamworks;
using Strings;
using UnityEngine;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DLCChecker : MonoBehaviour
{
    // Steam app id of the supporter DLC.
    private const uint DevSupportDlcAppId = 0u;

    /// <summary>
    /// Public, so Unity serializes it and shows it in the Inspector, but Start overwrites it with
    /// the Steam result, so an Inspector value lasts only until Start runs.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool DLC_DEV_SUPPORT;

    /// <summary>
    /// Brings the toggle row, the toggle state and the saved setting in line with DLC_DEV_SUPPORT;
    /// calling it twice leaves the same state as calling it once.
    /// </summary>
    public void RefreshAltarSkin()
    {
        // Returns without changing or logging anything when the UI singleton or its settings panel
        // does not exist.
        if (UIController.Instance == null || UIController.Instance.pnSetting == null)
        {
            return;
        }
        Debug.Log(StringTable.ozv() + DLC_DEV_SUPPORT);
        PnSetting pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        if (DLC_DEV_SUPPORT)
        {
            // Activates the toggle's parent object rather than the toggle itself, so the whole row
            // containing the toggle appears and disappears as one.
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(true);
            bool flag = pnSetting.settingData.devSupportAltarSkin;
            // Assigning isOn on a Unity Toggle raises onValueChanged when the value actually
            // changes, so listeners on the toggle may also run here.
            pnSetting.toggleDevSupportAltarSkin.isOn = flag;
            // The skin is applied only for a saved true; a saved false just leaves the toggle
            // unchecked without calling SetDevSupportAltarSkin.
            if (flag)
            {
                pnSetting.SetDevSupportAltarSkin(flag);
            }
        }
        else
        {
            // Without the DLC the stored preference is cleared first, so a true saved while the
            // DLC was present no longer reads true.
            pnSetting.settingData.devSupportAltarSkin = false;
            pnSetting.toggleDevSupportAltarSkin.isOn = false;
            // The row is hidden after the toggle is unchecked, so the hidden toggle keeps a false
            // state.
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the same steps as RefreshAltarSkin; only the logged prefix differs.
    /// </summary>
    public void ApplyAltarSkinToggle()
    {
        if (UIController.Instance == null || UIController.Instance.pnSetting == null)
        {
            return;
        }
        Debug.Log(StringTable.ozy() + DLC_DEV_SUPPORT);
        PnSetting pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        if (DLC_DEV_SUPPORT)
        {
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(true);
            bool flag = pnSetting.settingData.devSupportAltarSkin;
            pnSetting.toggleDevSupportAltarSkin.isOn = flag;
            if (flag)
            {
                pnSetting.SetDevSupportAltarSkin(flag);
            }
        }
        else
        {
            pnSetting.settingData.devSupportAltarSkin = false;
            pnSetting.toggleDevSupportAltarSkin.isOn = false;
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the same steps as RefreshAltarSkin with its own log prefix.
    /// </summary>
    public void ShowAltarSkinSetting()
    {
        if (UIController.Instance == null || UIController.Instance.pnSetting == null)
        {
            return;
        }
        Debug.Log(StringTable.paa() + DLC_DEV_SUPPORT);
        PnSetting pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        if (DLC_DEV_SUPPORT)
        {
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(true);
            bool flag = pnSetting.settingData.devSupportAltarSkin;
            pnSetting.toggleDevSupportAltarSkin.isOn = flag;
            if (flag)
            {
                pnSetting.SetDevSupportAltarSkin(flag);
            }
        }
        else
        {
            pnSetting.settingData.devSupportAltarSkin = false;
            pnSetting.toggleDevSupportAltarSkin.isOn = false;
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
    {
        // Steam is queried only here, so a DLC installed or removed later goes unseen until the
        // component starts again. Start does not call any refresh method, so the toggle changes
        // only when one of them is called after this line.
        DLC_DEV_SUPPORT = SteamApps.BIsDlcInstalled(new AppId_t(DevSupportDlcAppId));
        Debug.Log(StringTable.ozv() + DLC_DEV_SUPPORT);
    }

    /// <summary>
    /// Runs the same steps as RefreshAltarSkin with its own log prefix.
    /// </summary>
    public void ResetAltarSkinToggle()
    {
        if (UIController.Instance == null || UIController.Instance.pnSetting == null)
        {
            return;
        }
        Debug.Log(StringTable.pac() + DLC_DEV_SUPPORT);
        PnSetting pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        if (DLC_DEV_SUPPORT)
        {
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(true);
            bool flag = pnSetting.settingData.devSupportAltarSkin;
            pnSetting.toggleDevSupportAltarSkin.isOn = flag;
            if (flag)
            {
                pnSetting.SetDevSupportAltarSkin(flag);
            }
        }
        else
        {
            pnSetting.settingData.devSupportAltarSkin = false;
            pnSetting.toggleDevSupportAltarSkin.isOn = false;
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs the same steps as RefreshAltarSkin with its own log prefix.
    /// </summary>
    public void UpdateAltarSkinState()
    {
        if (UIController.Instance == null || UIController.Instance.pnSetting == null)
        {
            return;
        }
        Debug.Log(StringTable.pad() + DLC_DEV_SUPPORT);
        PnSetting pnSetting = UIController.Instance.pnSetting.GetComponent<PnSetting>();
        if (DLC_DEV_SUPPORT)
        {
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(true);
            bool flag = pnSetting.settingData.devSupportAltarSkin;
            pnSetting.toggleDevSupportAltarSkin.isOn = flag;
            if (flag)
            {
                pnSetting.SetDevSupportAltarSkin(flag);
            }
        }
        else
        {
            pnSetting.settingData.devSupportAltarSkin = false;
            pnSetting.toggleDevSupportAltarSkin.isOn = false;
            pnSetting.toggleDevSupportAltarSkin.transform.parent.gameObject.SetActive(false);
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Update()
    {
        // F1 logs the cached flag again without querying Steam.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            Debug.Log(StringTable.ozv() + DLC_DEV_SUPPORT);
        }
    }
}
