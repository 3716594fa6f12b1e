/*
 * Binds the settings widgets to a SettingData object that travels with the save, and keeps the
 * resolution index and the game-view and mini-screen positions in PlayerPrefs on this machine. In
 * Awake each slider and toggle is wired so that a player change writes its SettingData field, and
 * for sound also pushes the value to AudioManager at once. LoadSettingDataUI works the other way:
 * it copies SettingData into the widgets while the isLoadingUI flag keeps those listeners silent,
 * then applies mute, mini-screen width and language. RefreshDisplay opens the panel, fills it and
 * refreshes the save-slot cards.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置面板：玩家设置（随存档保存），分辨率、游戏画面位置（本机保存），存档面板
/// </summary>
public class PnSetting : MonoBehaviour
{
    /// <summary>
    /// These are PlayerPrefs keys; renaming one leaves the earlier stored values unreachable, and
    /// the getters then fall back to their defaults.
    /// </summary>
    private const string ResolutionKey = "ResolutionIndex";
    private const string GameViewPosXKey = "GameViewPosX";
    private const string GameViewPosYKey = "GameViewPosY";
    private const string MiniScreenPosXKey = "MiniScreenPosX";
    private const string MiniScreenPosYKey = "MiniScreenPosY";

    public SettingData settingData = new SettingData();

    public GameObject PnSaveData;
    public GameObject languageDropdown;

    public Slider sliderMusic;
    public Slider sliderSFX;
    public Toggle toggleMuteMusic;
    public Toggle toggleMuteSFX;
    public Toggle toggleMuteBackground;
    public Toggle toggleMoonMsg;
    public Toggle toggleAllPortrait;
    public Toggle toggleAutoBless;
    public Toggle toggleFreePatrol;
    public Toggle toggleDamageWords;
    public Toggle toggleMiniScreen;
    public Toggle toggleAltarHint;
    public Toggle toggleDevSupportAltarSkin;

    public TextMeshProUGUI text_resolution;
    public Button btn_resolution_plus;
    public Button btn_resolution_minus;

    // 刷新界面时不把开关的变化当作玩家操作
    private bool isLoadingUI;

    private void Awake()
    {
        // Every value listener goes through Apply, so widget values assigned while isLoadingUI is
        // true neither rewrite settingData nor call AudioManager.
        sliderMusic.onValueChanged.AddListener(volume => Apply(() => { settingData.musicVolume = volume; AudioManager.Instance.SetMusicVolumeDirect(volume); }));
        sliderSFX.onValueChanged.AddListener(volume => Apply(() => { settingData.sfxVolume = volume; AudioManager.Instance.SetSfxVolumeGuarded(volume); }));
        toggleMuteMusic.onValueChanged.AddListener(isOn => Apply(() => { settingData.isMuteMusic = isOn; AudioManager.Instance.ApplyMusicMuteFlag(isOn); }));
        toggleMuteSFX.onValueChanged.AddListener(isOn => Apply(() => { settingData.isMuteSFX = isOn; AudioManager.Instance.SetSfxMutedOrDefault(isOn); }));
        toggleMuteBackground.onValueChanged.AddListener(isOn => Apply(() => settingData.isMuteBackground = isOn));
        toggleMoonMsg.onValueChanged.AddListener(isOn => Apply(() => settingData.isMoonMsg = isOn));
        toggleAllPortrait.onValueChanged.AddListener(isOn => Apply(() => settingData.isAllPortrait = isOn));
        toggleAutoBless.onValueChanged.AddListener(isOn => Apply(() => settingData.isAutoBless = isOn));
        toggleFreePatrol.onValueChanged.AddListener(isOn => Apply(() => settingData.isFreePatrol = isOn));
        toggleDamageWords.onValueChanged.AddListener(isOn => Apply(() => settingData.damageWords = isOn));
        toggleAltarHint.onValueChanged.AddListener(isOn => Apply(() => settingData.altarHint = isOn));
        // The mini-screen toggle writes no settingData field here; the state goes to
        // ResolutionChange, while LoadSettingDataUI reads it from settingData.isMiniScreen.
        toggleMiniScreen.onValueChanged.AddListener(isOn => Apply(() => MainController.Instance.resolutionChange.SetMiniScreenState(isOn)));
        toggleDevSupportAltarSkin.onValueChanged.AddListener(isOn => Apply(() => SetDevSupportAltarSkin(isOn)));
        // The resolution buttons skip Apply, since LoadSettingDataUI never produces clicks.
        btn_resolution_plus.onClick.AddListener(() => MainController.Instance.resolutionChange.PlusResolution());
        btn_resolution_minus.onClick.AddListener(() => MainController.Instance.resolutionChange.MinusResolution());
    }

    /// <summary>
    /// Runs change only when the panel is not being filled from settingData, because Unity raises
    /// onValueChanged for code assignments whenever the value actually differs.
    /// </summary>
    private void Apply(System.Action change)
    {
        if (!isLoadingUI) change();
    }

    /// <summary>
    /// 打开设置面板
    /// </summary>
    public void RefreshDisplay()
    {
        gameObject.SetActive(true);
        LoadSettingDataUI();
        PnSaveData.GetComponent<PnSaveData>().ReloadSaveData();
    }

    /// <summary>
    /// 开关显示当前设置，并把声音设置交给 AudioManager，小窗宽度交给 ResolutionChange，语言设置交给 I18N_Controller
    /// </summary>
    public void LoadSettingDataUI()
    {
        // The flag must be set before the first assignment and cleared after the last. Otherwise
        // each assignment would echo back through its listener; for example, a flipped mini-screen
        // toggle would call SetMiniScreenState.
        isLoadingUI = true;
        sliderMusic.value = settingData.musicVolume;
        sliderSFX.value = settingData.sfxVolume;
        toggleMuteMusic.isOn = settingData.isMuteMusic;
        toggleMuteSFX.isOn = settingData.isMuteSFX;
        toggleMuteBackground.isOn = settingData.isMuteBackground;
        toggleMoonMsg.isOn = settingData.isMoonMsg;
        toggleAllPortrait.isOn = settingData.isAllPortrait;
        toggleAutoBless.isOn = settingData.isAutoBless;
        toggleFreePatrol.isOn = settingData.isFreePatrol;
        toggleDamageWords.isOn = settingData.damageWords;
        toggleAltarHint.isOn = settingData.altarHint;
        toggleMiniScreen.isOn = settingData.isMiniScreen;
        toggleDevSupportAltarSkin.isOn = settingData.devSupportAltarSkin;
        isLoadingUI = false;
        // The listeners were silenced above, so the mute flags are pushed to AudioManager
        // explicitly here, after the flag is cleared.
        AudioManager.Instance.ApplyMusicMuteFlag(settingData.isMuteMusic);
        AudioManager.Instance.SetSfxMutedOrDefault(settingData.isMuteSFX);
        MainController.Instance.resolutionChange.ApplyMiniScreenWidth();
        // 读档后换成存档的语言（换语言会重新打开设置面板，再回到这里时语言已一致）
        DropDown_I18N languages = languageDropdown.GetComponent<DropDown_I18N>();
        if (languages.dropdown.value != settingData.language)
        {
            languages.dropdown.value = settingData.language;
            languages.OnChangeLanguage(settingData.language);
        }
    }

    /// <summary>
    /// 祭坛皮肤（支持者DLC）开关
    /// </summary>
    public void SetDevSupportAltarSkin(bool isOn)
    {
        // The choice is stored at any altar level, but ApplyAltarSkin runs only from level 3
        // upward. For example, at level 2 the flag is recorded and the altar's look is unchanged.
        settingData.devSupportAltarSkin = isOn;
        AltarController altar = TownMng.Instance.altar.GetComponent<AltarController>();
        if (altar.altarUnit.level >= 3)
        {
            altar.ApplyAltarSkin();
        }
    }

    #region 分辨率与画面位置
    public float GetSavedResolutionIndex()
    {
        // Stored as a float; returns 0 when nothing has been saved.
        return PlayerPrefs.GetFloat(ResolutionKey, 0f);
    }

    public void SaveResolutionIndex()
    {
        // Reads the index from ResolutionChange rather than from a parameter, so call this after
        // the index has changed; PlayerPrefs.Save writes to disk at once.
        PlayerPrefs.SetFloat(ResolutionKey, MainController.Instance.resolutionChange.index);
        PlayerPrefs.Save();
    }

    public void RefreshResolutionText(float index)
    {
        // Shows the zero-based index as a fraction: index 0 gives "1/1", index 2 gives "1/3".
        text_resolution.text = "1/" + (index + 1);
    }

    /// <summary>
    /// 保存游戏画面位置
    /// </summary>
    public void ResolutionAnchor(Vector2 position)
    {
        PlayerPrefs.SetFloat(GameViewPosXKey, position.x);
        PlayerPrefs.SetFloat(GameViewPosYKey, position.y);
        PlayerPrefs.Save();
    }

    public Vector3 GetCamPos()
    {
        // Only the X key is checked. If nothing was saved the origin is returned; if X exists, Y
        // is read with GetFloat's default of 0.
        if (!PlayerPrefs.HasKey(GameViewPosXKey)) return Vector3.zero;
        return new Vector3(PlayerPrefs.GetFloat(GameViewPosXKey), PlayerPrefs.GetFloat(GameViewPosYKey), 0f);
    }

    /// <summary>
    /// 游戏画面放回保存的位置
    /// </summary>
    public void RestoreGameViewPosition()
    {
        // The saved value is applied as the RawImage's anchoredPosition, so it is in UI anchor
        // space, not world space.
        MainController.Instance.resolutionChange.rawImage.GetComponent<RectTransform>().anchoredPosition = GetCamPos();
    }

    /// <summary>
    /// 保存迷你画面位置
    /// </summary>
    public void MiniScreenAnchor(Vector2 position)
    {
        PlayerPrefs.SetFloat(MiniScreenPosXKey, position.x);
        PlayerPrefs.SetFloat(MiniScreenPosYKey, position.y);
        PlayerPrefs.Save();
    }

    public Vector3 GetMinisScreenTransform()
    {
        // Follows the same rule as GetCamPos, but with the mini-screen keys.
        if (!PlayerPrefs.HasKey(MiniScreenPosXKey)) return Vector3.zero;
        return new Vector3(PlayerPrefs.GetFloat(MiniScreenPosXKey), PlayerPrefs.GetFloat(MiniScreenPosYKey), 0f);
    }

    /// <summary>
    /// 迷你画面看到的场景中心
    /// </summary>
    public Vector3 GetUISlidePos()
    {
        // Reads the live objects-camera position; nothing here comes from PlayerPrefs.
        return MainController.Instance.ObjectsCamera.transform.position;
    }
    #endregion
}
