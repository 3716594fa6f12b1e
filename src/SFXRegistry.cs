/*
 * Maps string ids to audio clips for a Unity asset that is edited as a list of id/clip pairs. Each
 * of the four getters builds the same shared dictionary from that list on its first call, then
 * answers from it; they differ only in their warning text. Once the dictionary exists, later edits
 * to the list are not seen.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SFXRegistry", menuName = "Audio/SFX Registry")]
public class SFXRegistry : ScriptableObject
{
    [System.Serializable]
    public class SFXEntry
    {
        public string id;
        public AudioClip clip;
    }

    public List<SFXEntry> sounds = new();
    /// <summary>
    /// Left null until the first lookup; being private, Unity does not serialize it.
    /// </summary>
    private Dictionary<string, AudioClip> _lookup;

    public AudioClip GetClip(string soundId)
    {
        if (_lookup == null)
        {
            _lookup = new Dictionary<string, AudioClip>();
            foreach (var entry in sounds)
            {
                // If an id repeats, the first entry keeps it; a null id throws here.
                if (!_lookup.ContainsKey(entry.id))
                    _lookup[entry.id] = entry.clip;
            }
        }

        // A null soundId throws here rather than reaching the warning.
        if (_lookup.TryGetValue(soundId, out var clip))
            return clip;

        Debug.LogWarning("SFXRegistry: No clip found for ID " + soundId);
        // Unknown ids log a warning and give null, which callers must check.
        return null;
    }

    public AudioClip GetEffectClip(string effect)
    {
        if (_lookup == null)
        {
            _lookup = new Dictionary<string, AudioClip>();
            foreach (var entry in sounds)
            {
                if (!_lookup.ContainsKey(entry.id))
                    _lookup[entry.id] = entry.clip;
            }
        }

        // Uses the same dictionary as GetClip, so any id in the list is found whichever getter is
        // called.
        if (_lookup.TryGetValue(effect, out var clip))
            return clip;

        Debug.LogWarning("SFXRegistry: 没有找到到 Effect clip 为 ID " + effect);
        return null;
    }


    public AudioClip GetVoiceClip(string intro_music)
    {
        if (_lookup == null)
        {
            _lookup = new Dictionary<string, AudioClip>();
            foreach (var entry in sounds)
            {
                if (!_lookup.ContainsKey(entry.id))
                    _lookup[entry.id] = entry.clip;
            }
        }

        if (_lookup.TryGetValue(intro_music, out var clip))
            return clip;

        Debug.LogWarning("SFXRegistry: 没有找到到 Intro Music clip 为 ID " + intro_music);
        return null;
    }

    public AudioClip GetMusicClip(string bg)
    {
        if (_lookup == null)
        {
            _lookup = new Dictionary<string, AudioClip>();
            foreach (var entry in sounds)
            {
                if (!_lookup.ContainsKey(entry.id))
                    _lookup[entry.id] = entry.clip;
            }
        }

        if (_lookup.TryGetValue(bg, out var clip))
            return clip;

        Debug.LogWarning("SFXRegistry: 没有找到到音樂 clip 为 ID " + bg);
        return null;
    }
}
