/*
 * Caches assets loaded through Resources by string key and keeps two dictionaries in step: one
 * holds the loaded object and the other the Time.time of its last access. Load serves a hit and
 * refreshes its time, or falls back to LoadAndCache, which evicts the least recently accessed
 * entry once the cache holds maxCacheSize items. Update runs CleanupExpired every cleanupInterval
 * seconds to drop entries not accessed for 300 seconds. The remove and clear methods each act on
 * both dictionaries together.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class ResourceCacheManager : MonoBehaviour
{
    /// <summary>
    /// Keeps the first instance as Instance; a later one does not replace it.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    public static ResourceCacheManager Instance
    {
        get { return instance; }
        private set { instance = value; }
    }
    private static ResourceCacheManager instance;
    // 时间戳缓存结构
    private Dictionary<string, UnityEngine.Object> cachedResources = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Keyed exactly like cachedResources; each value is the Time.time of that entry's latest load
    /// or hit.
    /// </summary>
    private Dictionary<string, float> lastAccessTimes = new Dictionary<string, float>();

    [Header("缓存设置")]
    public int maxCacheSize = 500;
    public bool enableCacheCleaning = true;
    public float cleanupInterval = 60f;
    private float lastCleanupTime;

    public static ResourceCacheManager GetInstance()
    {
        return instance;
    }

    public static ResourceCacheManager GetSharedInstance()
    {
        return instance;
    }

    private void Update()
    {
        // The test is strictly greater than: with cleanupInterval 60 and lastCleanupTime 0, the
        // first cleanup runs once Time.time passes 60.
        if (enableCacheCleaning && Time.time - lastCleanupTime > cleanupInterval)
        {
            CleanupExpired();
            lastCleanupTime = Time.time;
        }
    }
    /// <summary>
    /// The dictionaries are emptied when this component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        ClearAllEntries();
    }

    public void ClearAllEntries()
    {
        cachedResources.Clear();
        lastAccessTimes.Clear();
        Debug.Log("资源缓存已清空");
    }

    /// <summary>
    /// Expiry is measured from the last access: an item last used at 100 is dropped by a cleanup at
    /// 401 but kept by one at 400.
    /// </summary>
    private void CleanupExpired()
    {
        float currentTime = Time.time;
        // Keys are collected first and removed in a second loop, because a Dictionary cannot be
        // changed while it is being enumerated.
        List<string> keysToRemove = new List<string>();

        // 清理超过5分钟未使用的资源（可调整）
        foreach (var entry in lastAccessTimes)
        {
            if (currentTime - entry.Value > 300f)
            {
                keysToRemove.Add(entry.Key);
            }
        }

        foreach (string key in keysToRemove)
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
        }


        if (keysToRemove.Count > 0)
        {
            Debug.Log($"超时清理: {keysToRemove.Count} 个未使用资源已释放");
        }
    }

    /// <summary>
    /// 清空所有缓存
    /// </summary>
    public void ResetEntries()
    {
        cachedResources.Clear();
        lastAccessTimes.Clear();
        Debug.Log("已清空所有资源缓存");
    }


    /// <summary>
    /// 获取缓存统计信息
    /// </summary>
    public string GetStatusText()
    {
        return $"缓存资源数量: {cachedResources.Count}/{maxCacheSize}";
    }

    public string GetSummaryText()
    {
        return $"缓存资源数量: {cachedResources.Count}/{maxCacheSize}";
    }
    /// <summary>
    /// 根据Key移除缓存中的对应资源。
    /// </summary>
    /// <param name="key">要移除的资源的Key。</param>
    public void ForgetEntry(string key)
    {
        // Removes the key from both dictionaries and logs it; an unknown key does nothing.
        // RemoveEntry, DiscardEntry, EraseEntry and DropEntry behave the same way.
        if (cachedResources.ContainsKey(key))
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
            Debug.Log($"缓存中资源 {key} 已被移除。");
        }
    }

    /// <summary>
    /// 查询缓存中如果存在对应的资源则将该资源从缓存中移除。
    /// </summary>
    /// <param name="key">要查询和移除的资源的Key。</param>
    public void RemoveEntry(string key)
    {
        if (cachedResources.ContainsKey(key))
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
            Debug.Log($"缓存中资源 {key} 已根据查询被移除。");
        }
    }
    /// <summary>
    /// 从缓存取资源；缓存中没有时从Resources加载并缓存
    /// </summary>
    public T Load<T>(string key) where T : UnityEngine.Object
    {
        // A stored null, such as from a failed load or a destroyed object, counts as a miss, so
        // the key is loaded again.
        if (cachedResources.TryGetValue(key, out UnityEngine.Object cached) && cached != null)
        {
            lastAccessTimes[key] = Time.time;
            return cached as T;
        }
        return LoadAndCache<T>(key);
    }

    private T LoadAndCache<T>(string key) where T : UnityEngine.Object
    {
        T resource = Resources.Load<T>(key);
        // Eviction happens before insertion: with maxCacheSize 500 and 500 entries, the entry with
        // the smallest access time is removed and the new one is added, leaving 500.
        if (cachedResources.Count >= maxCacheSize)
        {
            // 超出容量时移除最久未使用的资源
            string oldest = null;
            foreach (var entry in lastAccessTimes)
            {
                // This is a linear scan for the smallest access time; on a tie, the first entry
                // found is kept.
                if (oldest == null || entry.Value < lastAccessTimes[oldest]) oldest = entry.Key;
            }
            RemoveEntry(oldest);
        }
        // The result is stored even when Resources.Load returned null.
        cachedResources[key] = resource;
        lastAccessTimes[key] = Time.time;
        return resource;
    }

    /// <summary>
    /// 查询缓存中如果不存在对应的资源则缓存当前查询的资源
    /// </summary>
    public void EnsureLoaded<T>(string key) where T : UnityEngine.Object
    {
        // Only the key's presence is checked, so an existing entry, even a null one, is not
        // reloaded and its access time is not refreshed.
        if (!cachedResources.ContainsKey(key))
        {
            LoadAndCache<T>(key);
        }
    }

    /// <summary>
    /// 根据Key精确移除缓存中的特定资源。
    /// </summary>
    /// <param name="key">要移除的资源的Key。</param>
    public void DiscardEntry(string key)
    {
        if (cachedResources.ContainsKey(key))
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
            Debug.Log($"缓存中资源 {key} 已被移除。");
        }
    }
    
    /// <summary>
    /// 根据Key精确移除缓存中的特定资源。
    /// </summary>
    /// <param name="key">要移除的资源的Key。</param>
    public void EraseEntry(string key)
    {
        if (cachedResources.ContainsKey(key))
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
            Debug.Log($"缓存中资源 {key} 已被移除。");
        }
    }
    
    /// <summary>
    /// 根据Key精确移除缓存中的特定资源。
    /// </summary>
    /// <param name="key">要移除的资源的Key。</param>
    public void DropEntry(string key)
    {
        if (cachedResources.ContainsKey(key))
        {
            cachedResources.Remove(key);
            lastAccessTimes.Remove(key);
            Debug.Log($"缓存中资源 {key} 已被移除。");
        }
    }

    /// <summary>
    /// 清空所有缓存。
    /// </summary>
    public void FlushCache()
    {
        cachedResources.Clear();
        lastAccessTimes.Clear();
        Debug.Log("已清空所有缓存。");
    }
}
