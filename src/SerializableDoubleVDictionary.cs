/*
 * Keeps key-to-pair data in a list of entries that Unity serializes, and mirrors it in a
 * dictionary used for lookups. The dictionary is not serialized, so after loading it is empty
 * until a rebuild method or GetDictionary refills it from the list. AddEntry writes to both at
 * once. Edits made straight to the returned dictionary never reach the list and are lost at the
 * next rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;




[Serializable]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class SerializableDoubleVDictionary<TKey, TValue1, TValue2>
{
    /// <summary>
    /// Rebuilds on every call, so the result matches the list even if nothing refilled the lookup
    /// after loading. The same instance is returned each time, so a caller holding it sees it
    /// cleared and refilled by later rebuilds.
    /// </summary>
    public Dictionary<TKey, (TValue1, TValue2)> GetDictionary()
    {
        RebuildLookup();
        return lookup;
    }

    /// <summary>
    /// Clears, then copies entries in list order, so with a repeated key the later entry wins. For
    /// example, (a,1,x), (b,2,y), (a,3,z) gives {a:(3,z), b:(2,y)}. A null key in the list makes
    /// the indexer throw and leaves the lookup partly filled.
    /// </summary>
    public void RebuildLookup()
    {
        lookup.Clear();
        foreach (var item in entries)
            lookup[item.key] = (item.value1, item.value2);
    }

    /// <summary>
    /// The only stored state; it keeps order and repeated keys, while the lookup keeps one pair per
    /// key.
    /// </summary>
    [SerializeField, OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
    private List<Entry> entries = new List<Entry>();

    [Serializable]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
    private struct Entry
    {
        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public TKey key;

        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public TValue1 value1;

        [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public TValue2 value2;
    }

    /// <summary>
    /// Same clear-and-refill from the list as RebuildLookup.
    /// </summary>
    public void ReloadLookup()
    {
        lookup.Clear();
        foreach (var item in entries)
            lookup[item.key] = (item.value1, item.value2);
    }

    /// <summary>
    /// Private and without SerializeField, so it starts empty after deserialization.
    /// </summary>
    private Dictionary<TKey, (TValue1, TValue2)> lookup = new Dictionary<TKey, (TValue1, TValue2)>();



    /// <summary>
    /// A repeated key adds a second list entry while the lookup keeps only the newest pair, the
    /// same as a rebuild would give. A null key is appended to the list before the dictionary
    /// indexer throws.
    /// </summary>
    public void AddEntry(TKey key, TValue1 value1, TValue2 value2)
    {
        entries.Add(new Entry { key = key, value1 = value1, value2 = value2 });
        lookup[key] = (value1, value2);
    }

    /// <summary>
    /// Same clear-and-refill as RebuildLookup.
    /// </summary>
    public void SyncLookup()
    {
        lookup.Clear();
        foreach (var item in entries)
            lookup[item.key] = (item.value1, item.value2);
    }

    /// <summary>
    /// Same clear-and-refill as RebuildLookup.
    /// </summary>
    public void RefreshLookup()
    {
        lookup.Clear();
        foreach (var item in entries)
            lookup[item.key] = (item.value1, item.value2);
    }

    /// <summary>
    /// Same clear-and-refill as RebuildLookup.
    /// </summary>
    public void ResetLookup()
    {
        lookup.Clear();
        foreach (var item in entries)
            lookup[item.key] = (item.value1, item.value2);
    }
}
