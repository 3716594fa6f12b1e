/*
 * Keeps the red-dot records in memory, saves them as JSON to one file per save slot under
 * persistentDataPath, and announces changes. Triggering or reading a dot goes through Changed,
 * which saves the whole list, raises OnRedDotChanged for that id and updates the main menu's
 * monster and decorate dots from unread category counts. SavePath reads the current slot on every
 * call, so RefreshRedDotCaches loads whichever slot is current and then announces every id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 红点管理器：登记、触发、查看红点，按存档槽位保存（RedDotSaveData）
/// </summary>
public class RedDotManager : MonoBehaviour
{
    public static RedDotManager Instance { get; private set; }

    /// <summary>
    /// 红点状态变化（参数为红点ID）
    /// </summary>
    public static event Action<string> OnRedDotChanged;

    public List<RedDotData> redDotDataList = new List<RedDotData>();

    private readonly List<BarDecorate> decorateBars = new List<BarDecorate>();
    private readonly List<BarMonsterPurchase> monsterBars = new List<BarMonsterPurchase>();

    private void Awake()
    {
        // A second instance leaves Instance unchanged; Instance keeps pointing at the first one.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        // Clearing only when this is the registered instance stops a destroyed duplicate from
        // nulling the live one.
        if (Instance == this) Instance = null;
    }

    private RedDotData Find(string id)
    {
        // Linear search by exact id; if ids are duplicated, the first match wins.
        return redDotDataList.Find(x => x.id == id);
    }

    /// <summary>
    /// 登记红点（已登记则补上分类）
    /// </summary>
    public void RegisterRedDot(string id, string category)
    {
        // An existing dot keeps its flags, and only a null or empty category is filled in, so the
        // first non-empty category sticks.
        RedDotData data = Find(id);
        if (data == null)
        {
            redDotDataList.Add(new RedDotData(id, category));
            return;
        }
        if (string.IsNullOrEmpty(data.category)) data.category = category;
    }

    /// <summary>
    /// 触发红点（未登记的红点先登记；已触发过的红点不再触发，已读的保持已读）
    /// </summary>
    public void TriggerRedDot(string id)
    {
        RedDotData data = Find(id);
        if (data == null)
        {
            // A dot triggered before it is registered gets an empty category, which RegisterRedDot
            // can fill later; until then it counts toward no category.
            data = new RedDotData(id, "");
            redDotDataList.Add(data);
        }
        // Returning here skips Save and all events, so a dot that was read cannot alert again
        // until it has been reset.
        if (data.hasTriggered) return;
        data.Trigger();
        Changed(id);
    }

    /// <summary>
    /// 查看了某个红点
    /// </summary>
    public void MarkRedDotSeen(string id)
    {
        RedDotData data = Find(id);
        // Unknown ids, and dots that are not unread, cause no save and no event.
        if (data == null || !data.IsUnread()) return;
        data.MarkAsRead();
        Changed(id);
    }

    /// <summary>
    /// 整个分类标记为已读
    /// </summary>
    public void MarkCategoryRead(string category)
    {
        // FindAll collects the matching dots first, then each one goes through Changed. For
        // example, three unread dots mean three saves and three events.
        foreach (RedDotData data in redDotDataList.FindAll(x => x.category == category && x.IsUnread()))
        {
            data.MarkAsRead();
            Changed(data.id);
        }
    }

    public bool IsRedDotActive(string id)
    {
        RedDotData data = Find(id);
        return data != null && data.IsUnread();
    }

    /// <summary>
    /// 某分类未读红点数量
    /// </summary>
    public int GetCategoryCount(string category)
    {
        return redDotDataList.FindAll(x => x.category == category && x.IsUnread()).Count;
    }

    /// <summary>
    /// 清除所有红点（新游戏）
    /// </summary>
    public void ResetAllRedDots()
    {
        foreach (RedDotData data in redDotDataList)
        {
            // Flags are cleared in place, and records and categories stay in the list. The list is
            // saved before listeners hear of the change.
            data.Reset();
        }
        Save();
        foreach (RedDotData data in redDotDataList)
        {
            OnRedDotChanged?.Invoke(data.id);
        }
        RefreshMenuRedPoints();
    }

    /// <summary>
    /// 载入当前存档槽位的红点并刷新显示
    /// </summary>
    public void RefreshRedDotCaches()
    {
        // A missing or empty file leaves the list as it is, but every dot is still announced and
        // the menu is refreshed.
        string json = File.Exists(SavePath()) ? File.ReadAllText(SavePath()) : "";
        RedDotSaveData saveData = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<RedDotSaveData>(json);
        if (saveData != null && saveData.redDotDataList != null)
        {
            foreach (RedDotData saved in saveData.redDotDataList)
            {
                // Saved flags overwrite those of known dots, and unknown ids are added as saved.
                // Dots in memory that are absent from the file keep their current flags.
                RedDotData data = Find(saved.id);
                if (data == null)
                {
                    redDotDataList.Add(saved);
                    continue;
                }
                data.hasTriggered = saved.hasTriggered;
                data.isViewed = saved.isViewed;
                if (string.IsNullOrEmpty(data.category)) data.category = saved.category;
            }
        }
        foreach (RedDotData data in redDotDataList)
        {
            OnRedDotChanged?.Invoke(data.id);
        }
        RefreshMenuRedPoints();
    }

    public void RegisterDecorateBar(BarDecorate bar)
    {
        // The Contains check stops a bar from being registered twice.
        if (!decorateBars.Contains(bar)) decorateBars.Add(bar);
    }

    public void UnregisterDecorateBar(BarDecorate bar)
    {
        decorateBars.Remove(bar);
    }

    public void AddMonsterBar(BarMonsterPurchase bar)
    {
        if (!monsterBars.Contains(bar)) monsterBars.Add(bar);
    }

    public void UnregisterMonsterBar(BarMonsterPurchase bar)
    {
        monsterBars.Remove(bar);
    }

    private void Changed(string id)
    {
        // Each change writes the whole list to disk before listeners and the main menu are
        // updated.
        Save();
        OnRedDotChanged?.Invoke(id);
        RefreshMenuRedPoints();
    }

    // 红点存档文件：每个存档槽位一个
    private string SavePath()
    {
        // Falls back to slot 0 when MainController or its save manager is unavailable. For
        // example, slot 2 gives RedDotSaveData_2.json.
        int slot = MainController.Instance != null && MainController.Instance.saveManager != null ? MainController.Instance.saveManager.currentSlot : 0;
        return Path.Combine(Application.persistentDataPath, "RedDotSaveData_" + slot + ".json");
    }

    private void Save()
    {
        RedDotSaveData saveData = new RedDotSaveData { redDotDataList = redDotDataList };
        // The directory is created first so WriteAllText has a folder to write to.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath(), JsonConvert.SerializeObject(saveData));
    }

    // 主菜单上怪物和装饰的红点
    private void RefreshMenuRedPoints()
    {
        // Returns quietly when the UI or main menu is missing; the save has already happened by
        // then.
        if (UIController.Instance == null || UIController.Instance.uIMainMenu == null) return;
        UIMainMenu mainMenu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
        if (mainMenu == null) return;
        if (mainMenu.monster_red_point != null)
        {
            // This dot shows when at least one unread dot belongs to the category returned by
            // StringTable.GetString211().
            mainMenu.monster_red_point.SetActive(GetCategoryCount(Strings.StringTable.GetString211()) > 0);
        }
        if (mainMenu.decorate_red_point != null)
        {
            mainMenu.decorate_red_point.SetActive(GetCategoryCount(Strings.StringTable.DecorateRedDotType()) > 0);
        }
    }
}
