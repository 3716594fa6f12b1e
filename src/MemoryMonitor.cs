/*
 * Every updateInterval seconds, writes memory figures from the GC and Unity Profiler, the resource
 * cache status, and the sizes of TownMng's monster, hero, item and building lists into up to three
 * text fields. Update measures the interval, and UpdateMemoryDisplay does the formatting.
 * ForceGarbageCollection, ClearCache and LogMemoryReport are public actions that run at once. Each
 * missing text field or singleton is skipped rather than failing.
 */
using UnityEngine;
using TMPro;
using System;
using UnityEngine.Profiling;
using Strings;

public class MemoryMonitor : MonoBehaviour
{
    [Header("UI References")]
    public TextMeshProUGUI memoryText;
    public TextMeshProUGUI cacheText;
    public TextMeshProUGUI objectCountText;

    [Header("Settings")]
    public bool showOnScreen = true;
    public float updateInterval = 1f;

    /// <summary>
    /// Seconds since the last refresh; it is reset to zero rather than reduced, so any overshoot
    /// past the interval is discarded.
    /// </summary>
    private float timer;

    void Update()
    {
        // While hidden the timer is frozen, so re-enabling resumes from the stored value.
        if (!showOnScreen) return;

        timer += Time.deltaTime;
        // At 60 fps with updateInterval 1 this refreshes about every 60 frames; an interval of
        // zero or less refreshes every frame.
        if (timer >= updateInterval)
        {
            UpdateMemoryDisplay();
            timer = 0;
        }
    }

    void UpdateMemoryDisplay()
    {
        // Integer division truncates to whole megabytes, e.g. 1,572,864 bytes gives 1; false reads
        // the managed heap without forcing a collection.
        long totalMemoryMB = GC.GetTotalMemory(false) / 1024 / 1024;
        long allocatedMemoryMB = Profiler.GetTotalAllocatedMemoryLong() / 1024 / 1024;
        long reservedMemoryMB = Profiler.GetTotalReservedMemoryLong() / 1024 / 1024;
        long unusedReservedMB = Profiler.GetTotalUnusedReservedMemoryLong() / 1024 / 1024;

        if (memoryText != null)
        {
            memoryText.text = StringTable.sio() +
                            string.Format(StringTable.sip(), allocatedMemoryMB) +
                            string.Format(StringTable.siq(), reservedMemoryMB) +
                            string.Format(StringTable.sir(), unusedReservedMB) +
                            string.Format(StringTable.sis(), totalMemoryMB);
        }

        if (cacheText != null && ResourceCacheManager.Instance != null)
        {
            cacheText.text = StringTable.sit() + ResourceCacheManager.Instance.GetStatusText();
        }

        if (objectCountText != null && TownMng.Instance != null)
        {
            objectCountText.text = StringTable.siu() +
                                 string.Format(StringTable.siv(), TownMng.Instance.monsters.Count) +
                                 string.Format(StringTable.siw(), TownMng.Instance.heros.Count) +
                                 string.Format(StringTable.six(), TownMng.Instance.items.Count) +
                                 string.Format(StringTable.siy(), TownMng.Instance.buildings.Count);
        }
    }

    public void ForceGarbageCollection()
    {
        // The second Collect reclaims objects that only became unreachable after their finalizers
        // ran.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
        Debug.Log(StringTable.sju());
    }

    public void ClearCache()
    {
        if (ResourceCacheManager.Instance != null)
        {
            ResourceCacheManager.Instance.ClearAllEntries();
            Debug.Log(StringTable.sjk());
        }
    }

    public void LogMemoryReport()
    {
        // The StringTable lines before and after the figures bracket one report in the log.
        Debug.Log(StringTable.skg());
        Debug.Log(string.Format(StringTable.skh(), Profiler.GetTotalAllocatedMemoryLong() / 1024 / 1024));
        Debug.Log(string.Format(StringTable.ski(), Profiler.GetTotalReservedMemoryLong() / 1024 / 1024));
        Debug.Log(string.Format(StringTable.skj(), GC.GetTotalMemory(false) / 1024 / 1024));

        if (TownMng.Instance != null)
        {
            Debug.Log(string.Format(StringTable.skk(), TownMng.Instance.monsters.Count));
            Debug.Log(string.Format(StringTable.skl(), TownMng.Instance.heros.Count));
            Debug.Log(string.Format(StringTable.skm(), TownMng.Instance.items.Count));
            // Buildings reuse the same format string as the on-screen building count.
            Debug.Log(string.Format(StringTable.siy(), TownMng.Instance.buildings.Count));
        }

        if (ResourceCacheManager.Instance != null)
        {
            Debug.Log(ResourceCacheManager.Instance.GetStatusText());
        }

        Debug.Log(StringTable.skn());
    }
}
