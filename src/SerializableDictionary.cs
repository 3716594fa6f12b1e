/*
 * Lets a Dictionary be saved by Unity's serializer, which stores two parallel lists rather than
 * the dictionary itself. OnBeforeSerialize copies every pair into keys and values.
 * OnAfterDeserialize clears the dictionary and re-adds keys[i] with values[i]. The other public
 * methods repeat one of these two steps for calls by hand.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

[Serializable]
public class SerializableDictionary<TKey, TValue>
    : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    /// <summary>
    /// keys[i] pairs with values[i]; rebuilding reads values at each index of keys, so values must
    /// be at least as long as keys.
    /// </summary>
    [SerializeField]
    private List<TKey> keys = new List<TKey>();

    [SerializeField]
    private List<TValue> values = new List<TValue>();

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }
    public void ReloadEntries()
    {
        Clear();
        for(int i = 0; i < keys.Count; i++)
            Add(keys[i], values[i]);
    }
    public void RebuildFromLists()
    {
        Clear();
        for(int i = 0; i < keys.Count; i++)
            Add(keys[i], values[i]);
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        // Add throws if the lists hold the same key twice, leaving only the pairs added before
        // that key.
        Clear();
        for(int i = 0; i < keys.Count; i++)
            Add(keys[i], values[i]);
    }
    public void RestoreFromLists()
    {
        Clear();
        for(int i = 0; i < keys.Count; i++)
            Add(keys[i], values[i]);
    }
    public void RestoreEntries()
    {
        Clear();
        for(int i = 0; i < keys.Count; i++)
            Add(keys[i], values[i]);
    }
    public void CopyToSerializedLists()
    {
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }
    public void CaptureEntries()
    {
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }
    public void SnapshotEntries()
    {
        keys.Clear();
        values.Clear();
        foreach(KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }
}
