/*
 * Keeps a scene-wide set of child AudioSources cloned from a template and hands out an idle one
 * for each one-shot sound. Awake claims the static Instance slot and fills the pool. PlayOneShotAt
 * asks GetAudioSourceFromPool for a source that is not playing, growing the list through
 * createAudioSource when allowed, then places it in 3D or 2D before playing. Sources are only ever
 * added to the list.
 */
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")][OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class AudioSourcePool : MonoBehaviour
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public static AudioSourcePool Instance;

    // 用于创建 AudioSource 的初始数量和模板
    [Header("Pool Settings")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public int initialPoolSize = 10;
    [Header("Default Settings")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public AudioSource audioSourceTemplate;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")] public bool allowExpand = true;

    // 池中的 AudioSource 列表
    private List<AudioSource> audioSourcePool = new List<AudioSource>();
    /// <summary>
    /// Used both for the initial fill and for later growth, so every clone lands in the searched
    /// list; playOnAwake is cleared so a clone does not start its clip by itself.
    /// </summary>
    private AudioSource createAudioSource() {
        AudioSource audioSource = Instantiate(audioSourceTemplate, transform);
        audioSource.playOnAwake = false;
        audioSourcePool.Add(audioSource);
        return audioSource;
    }
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        // The first instance to wake becomes the shared Instance; a later one destroys its own
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        InitializePool();
    }

    // 从池中获取一个可用的 AudioSource
    private AudioSource GetAudioSourceFromPool() {
        // 查找第一个未在播放的 AudioSource
        foreach (var audioSource in audioSourcePool) {
            // Scans in creation order, so the earliest idle source is reused: with 10 sources and
            // the first 3 playing, the fourth is returned.
            if (!audioSource.isPlaying) {
                return audioSource;
            }
        }

        // 如果允许扩展池，生成新的 AudioSource
        if (allowExpand) {
            return createAudioSource();
        }
        return null;// 如果不允许扩展，返回 null
    }
    // 初始化池
    private void InitializePool()
    {
        for (int i = 0; i < initialPoolSize; i++)
        {
            createAudioSource();
        }
    }

    // 播放音效
    public void PlayOneShotAt(AudioClip clip, float volume = 1f, Vector3? position = null)
    {
        AudioSource audioSource = GetAudioSourceFromPool();// 获取可用的 AudioSource
        // A full pool that cannot grow, or a missing clip, drops the sound without an error.
        if (audioSource == null || clip == null)
            return;

        // 设置音效的位置和参数
        if (position.HasValue) {
            audioSource.transform.position = position.Value;
            audioSource.spatialBlend = 1f; // 让音效带有空间效果
        } else {
            audioSource.transform.position = Vector3.zero;
            audioSource.spatialBlend = 0f; // 不带空间效果
        }
        audioSource.volume = volume;
        audioSource.PlayOneShot(clip); // 使用 PlayOneShot 播放音效
    }
}
