/*
 * Plays background music on one AudioSource and sound effects through AudioSourcePool, looking up
 * clips for both by key in sfxRegistry. Mute flags and saved volumes are read from the PnSetting
 * component on the settings panel each time they are needed. When background muting is enabled,
 * losing focus or pausing sets music to zero and records that in mutedInBackground, so the
 * matching return event can restore the saved volume. Instance finds the component in the scene
 * the first time it is requested.
 */
using System;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class AudioManager : MonoBehaviour
{
    // ============================================================================
    // Singleton Instance
    // ============================================================================
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public static AudioManager _instance;

    [Header("Audio Sources")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public AudioSource musicSource;       // 用于播放音乐的 AudioSource
    /// <summary>
    /// True only while music was silenced by a pause or focus-loss event; the unmute method and
    /// both lifecycle handlers read it before restoring volume.
    /// </summary>
    bool mutedInBackground = false;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public SFXRegistry sfxRegistry;

    [Header("Volume Settings")]
    [Range(0f, 1f)][NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public float musicVolume = 1f;
    [Range(0f, 1f)][NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public float sfxVolume = 1f;
    public void SetMusicVolumeDirect(float volume)
    {
        // A muted-music setting overrides the argument, so volume 0.6 with isMuteMusic true leaves
        // both values at 0.
        if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteMusic)
        {
            musicVolume = volume;
            musicSource.volume = volume;
        }
        else
        {
            musicVolume = 0;
            musicSource.volume = 0;
        }
    }
    //mute音乐
    public void ApplyMusicMuteFlag(bool isMute)
    {
        // Unmuting takes the saved settings volume, not the previous value of musicVolume.
        musicVolume = isMute ? 0 : UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
        if (mutedInBackground && !isMute) return;   // 后台静音中：回到前台时由 OnApplicationFocus 恢复
        musicSource.volume = musicVolume;
        // Muting while backgrounded also lands here, clearing the flag, so the next focus event
        // finds nothing to restore.
        mutedInBackground = false;
    }
    //播放 SFX
    public void PlaySfx(string sfxKey, float volume = 1f, Vector3? position = null)
    {
        AudioClip sfxClip = sfxRegistry.GetClip(sfxKey);
        // An unknown key yields a null clip and the call plays nothing.
        if (sfxClip != null)
        {
            // The per-call volume scales the global one, e.g. sfxVolume 0.5 and volume 0.8 give
            // 0.4.
            float finalVolume = sfxVolume * volume;
            AudioSourcePool.Instance.PlayOneShotAt(sfxClip, finalVolume, position);
        }
    }
    /// <summary>
    /// Only the stored sfxVolume changes, which affects later PlaySfx calls.
    /// </summary>
    public void SetSfxVolumeGuarded(float volume)
    {
        if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteSFX)
        {
            sfxVolume = volume;
        }
        else
        {
            sfxVolume = 0;
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void OnApplicationPause(bool pauseStatus)
    {
        //返回游戏
        if (UIController.Instance.pnSetting.GetComponent<PnSetting>() != null)
        {
            bool isMuteMusic = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteMusic;
            bool isMuteBackground = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteBackground;
            // If background muting was turned off while music was silenced, the next event in
            // either direction restores the saved volume. When music is muted in settings, neither
            // branch runs and the flag is left unchanged.
            if (!isMuteBackground && this.mutedInBackground && !isMuteMusic)
            {
                musicSource.volume = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
                this.mutedInBackground = false;
            }
            else if (isMuteBackground && !isMuteMusic)
            {
                if (pauseStatus)
                {
                    // The flag ensures only an unmuted source is marked as silenced, so resuming
                    // restores only what this handler muted.
                    if (!this.mutedInBackground)
                    {
                        musicSource.volume = 0;
                        this.mutedInBackground = true;
                    }
                }
                else
                {
                    if (this.mutedInBackground)
                    {
                        musicSource.volume = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
                        this.mutedInBackground = false;
                    }
                }
            }
        }
    }

    #region Audio Settings
    // mute音效
    public void SetSfxMutedOrDefault(bool isMute)
    {
        // The muted-SFX setting takes priority; otherwise isMute chooses between 0 and the saved
        // effect volume.
        if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteSFX)
        {
            sfxVolume = isMute ? 0 : UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.sfxVolume;
        }
        else
        {
            sfxVolume = 0;
        }
    }

    /// <summary>
    /// Mirrors OnApplicationPause with the boolean inverted. Both handlers share mutedInBackground,
    /// so whichever fires first does the work and the other finds nothing left to do.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void OnApplicationFocus(bool hasFocus)
    {
        //返回游戏
        if (UIController.Instance.pnSetting.GetComponent<PnSetting>() != null)
        {
            bool isMuteMusic = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteMusic;
            bool isMuteBackground = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteBackground;
            if (!isMuteBackground && this.mutedInBackground && !isMuteMusic)
            {
                musicSource.volume = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
                this.mutedInBackground = false;
            }
            else if (isMuteBackground && !isMuteMusic)
            {
                if (!hasFocus)
                {
                    if (!this.mutedInBackground)
                    {
                        musicSource.volume = 0;
                        this.mutedInBackground = true;
                    }
                }
                else
                {
                    if (this.mutedInBackground)
                    {
                        musicSource.volume = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
                        this.mutedInBackground = false;
                    }
                }
            }
        }
    }

    #endregion

    #region Music Control

    // 播放背景音乐
    public void PlayMusic(string musicKey, bool loop = true)
    {
        // Music clips come from the same registry as sound effects.
        AudioClip musicClip = sfxRegistry.GetClip(musicKey);

        // An unknown key leaves the current track playing unchanged.
        if (musicClip == null)
        {
            return;
        }

        // When music is muted the request is dropped and the clip is not assigned, so a later
        // ApplyMusicMuteFlag(false) raises the volume without starting this track.
        if (!UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteMusic)
        {
            musicSource.clip = musicClip;
            musicSource.loop = loop;
            // Volume comes from saved settings rather than the musicVolume field.
            musicSource.volume = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.musicVolume;
            musicSource.Play();
        }
    }
    #endregion

    // 单例模式获取
    public static AudioManager Instance
    {
        get
        {
            // Unity's null check also treats a destroyed instance as null. If no AudioManager
            // exists, the search returns null and runs again on every access.
            if (_instance == null)
                _instance = FindObjectOfType<AudioManager>();
            return _instance;
        }
    }
}
