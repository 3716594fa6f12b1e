/*
 * Keeps in-memory integer, float and boolean stats keyed by string, writes some counters straight
 * to Steam user stats, and unlocks Steam achievements through a SteamAch component found on the
 * same GameObject. A lazily created singleton holds all of this state. Start waits one second,
 * registers a fixed table of achievement definitions, pulls their unlock status from Steam into a
 * local set, and then starts a coroutine that evaluates every still-locked definition once per
 * check interval. Each definition pairs an id and a display name with a condition delegate.
 * Conditions read either the local boolean flags or Steam integer stats, and every met condition
 * goes through UnlockAchievement, which calls SteamAch and records the id so it is not unlocked
 * twice. Game code feeds the flags through the Set and Increment methods, while LoadStats and
 * CreateStatsSnapshot move the local dictionaries to and from a save data object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Steamworks;
using Strings;

/// <summary>
/// 成就状态跟踪器
/// 用于检测Steam成就状态并触发解锁
/// 这个脚本负责监控游戏内的状态，然后调用SteamAch进行成就解锁
/// </summary>
public class SteamAchievementTracker : MonoBehaviour
{
    // 单例实例
    private static SteamAchievementTracker _instance;

    /// <summary>
    /// 全局单例访问点
    /// 提供对成就跟踪器的全局访问，如果场景中不存在实例则自动创建
    /// </summary>
    public static SteamAchievementTracker Instance
    {
        // The lookup runs in a fixed order: the cached field first, then any instance already in
        // the scene, and only when neither exists a new GameObject carrying this component.
        get
        {
            if (_instance == null)
            {
                // 尝试在场景中查找现有实例
                _instance = FindObjectOfType<SteamAchievementTracker>();
                
                // 如果场景中没有找到，创建新的实例
                if (_instance == null)
                {
                    // AddComponent runs Awake on the new component at once, and Awake already
                    // stores it in _instance, so the assignment below sets the same reference
                    // again. The object name comes from the string table and plays no part in
                    // lookup, because FindObjectOfType searches by type.
                    GameObject go = new GameObject(StringTable.GetString11315());
                    _instance = go.AddComponent<SteamAchievementTracker>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// checkInterval is the delay in seconds between periodic checks. At runtime it changes only
    /// through SetCheckInterval, which also restarts the timer.
    /// </summary>
    [Header("检测设置")]
    [Tooltip("成就检测间隔时间（秒）")]
    [SerializeField] private float checkInterval = 60f;
    [Tooltip("是否启用调试日志")]
    [SerializeField] private bool enableDebugLog = true;

    // 引用SteamAch脚本
    private SteamAch steamAch;

    // ========== 游戏状态数据存储 ==========

    /// <summary>
    /// 整数类型统计数据存储
    /// </summary>
    private Dictionary<string, int> intStats = new Dictionary<string, int>();

    /// <summary>
    /// 浮点数类型统计数据存储
    /// </summary>
    private Dictionary<string, float> floatStats = new Dictionary<string, float>();

    /// <summary>
    /// 布尔类型统计数据存储
    /// </summary>
    private Dictionary<string, bool> boolStats = new Dictionary<string, bool>();

    /// <summary>
    /// 已解锁成就记录集合
    /// 存储已经解锁的成就ID，避免重复解锁和重复通知
    /// </summary>
    private HashSet<string> unlockedAchievements = new HashSet<string>();

    /// <summary>
    /// 成就定义列表
    /// 存储所有成就的详细定义信息，包括成就ID、显示名称和检查条件
    /// 游戏启动时初始化，所有成就的检查逻辑都基于此列表
    /// </summary>
    public List<AchievementDefinition> achievementDefinitions = new List<AchievementDefinition>();

    /// <summary>
    /// 协程引用，用于控制定期检查
    /// 存储定期成就检查的协程引用，以便在需要时可以停止或重启协程
    /// </summary>
    private Coroutine checkCoroutine;

    /// <summary>
    /// 单例初始化，重复的实例会被销毁
    /// </summary>
    private void Awake()
    {
        // The first component to wake becomes the instance. A later component that is not the
        // instance destroys its whole GameObject, including any other components on it, so only
        // one tracker keeps running.
        if (_instance == null)
        {
            _instance = this;
            // The early return lets the first instance skip the duplicate check below.
            return;
        }
        if (_instance != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Initialization runs as a coroutine so it can wait before touching definitions. Nothing is
    /// registered during that first second, so UnlockById called in that window finds an empty
    /// list.
    /// </summary>
    private void Start()
    {
        StartCoroutine(InitializeRoutine());
    }

    /// <summary>
    /// 累计游戏时间
    /// </summary>
    private void Update()
    {
        if (Application.isPlaying)
        {
            // This adds the scaled frame time every frame, so the float stat under this key
            // accumulates play seconds. At 60 frames per second each call adds about 0.0167, so a
            // minute of play adds about 60. While Time.timeScale is 0, deltaTime is 0 and nothing
            // accumulates.
            IncrementFloatStat(StringTable.GetString11754(), Time.deltaTime);
        }
    }

    /// <summary>
    /// 销毁时确保协程被正确停止
    /// </summary>
    private void OnDestroy()
    {
        // Only the periodic loop has a stored handle; InitializeRoutine was started without
        // keeping one.
        if (checkCoroutine != null)
        {
            StopCoroutine(checkCoroutine);
        }
    }

    // ========== 游戏状态注册方法 ==========

    /// <summary>
    /// 设置整数类型统计数据，用于成就检查
    /// </summary>
    public void SetIntStat(string q, int w)
    {
        // A key seen for the first time is always stored and passed to DebugLog with the new-key
        // format. An existing key is overwritten, and reported, only when the value actually
        // differs, so repeated calls with the same value change nothing.
        if (intStats.ContainsKey(q))
        {
            if (intStats[q] != w)
            {
                intStats[q] = w;
                DebugLog(string.Format(StringTable.GetString11755(), q, w));
            }
        }
        else
        {
            intStats[q] = w;
            // This is the new-key branch, which uses a different format string from the
            // changed-value branch above.
            DebugLog(string.Format(StringTable.GetString11756(), q, w));
        }
    }

    /// <summary>
    /// 设置布尔类型统计数据，用于成就检查
    /// </summary>
    public void SetBoolStat(string q, bool w)
    {
        // This follows the same set-if-changed rule as SetIntStat. These flags are what
        // Condition01 to Condition66 read, so setting one to true makes its achievement eligible
        // at the next check. Setting it back to false before that check leaves the achievement
        // locked.
        if (boolStats.ContainsKey(q))
        {
            if (boolStats[q] != w)
            {
                boolStats[q] = w;
                DebugLog(string.Format(StringTable.GetString11755(), q, w));
            }
        }
        else
        {
            boolStats[q] = w;
            DebugLog(string.Format(StringTable.GetString11756(), q, w));
        }
    }

    /// <summary>
    /// 增加整数类型统计数据，用于成就检查（带默认参数）
    /// </summary>
    public void IncrementIntStat(string q, int w = 1)
    {
        // A missing key starts at 0 before the addition. The first IncrementIntStat(q) therefore
        // yields 1, and IncrementIntStat(q, 5) on a missing key yields 5. A negative w lowers the
        // value.
        if (!intStats.ContainsKey(q))
        {
            intStats[q] = 0;
        }
        intStats[q] += w;
        // The message receives the key, the increment and the resulting total. For example, a
        // stored 7 plus 5 reports 5 and 12.
        DebugLog(string.Format(StringTable.GetString11704(), q, w, intStats[q]));
    }

    /// <summary>
    /// 增加浮点数类型统计数据，用于成就检查
    /// </summary>
    public void IncrementFloatStat(string q, float w)
    {
        // This uses the same zero-start rule as the integer version. Update calls it every frame,
        // and unlike the other setters it makes no DebugLog call.
        if (!floatStats.ContainsKey(q))
        {
            floatStats[q] = 0f;
        }
        floatStats[q] += w;
    }

    /// <summary>
    /// 设置浮点数类型统计数据，用于成就检查
    /// </summary>
    public void SetFloatStat(string q, float w)
    {
        // 使用近似相等判断，避免浮点数精度问题导致的频繁触发
        if (floatStats.ContainsKey(q))
        {
            // Mathf.Approximately treats values within a tiny relative tolerance as equal.
            // Replacing 1.0 with 1.0000001 therefore keeps the stored value and skips the message,
            // while a clearly different value overwrites it.
            if (!Mathf.Approximately(floatStats[q], w))
            {
                floatStats[q] = w;
                DebugLog(string.Format(StringTable.GetString11672(), q, w));
            }
        }
        else
        {
            floatStats[q] = w;
            // A new key is stored even if its value is 0, so it then appears in snapshots and
            // reports.
            DebugLog(string.Format(StringTable.GetString11673(), q, w));
        }
    }

    /// <summary>
    /// 读取整数类型统计数据，不存在时返回0
    /// </summary>
    public int GetIntStatValue(string q)
    {
        // Checking the key first avoids the KeyNotFoundException that the indexer throws for
        // absent keys. Unknown stats read as 0, the same value IncrementIntStat would start from.
        if (!intStats.ContainsKey(q))
        {
            return 0;
        }
        return intStats[q];
    }

    /// <summary>
    /// 读取浮点数类型统计数据，不存在时返回0
    /// </summary>
    public float GetFloatStat(string q)
    {
        // An absent float stat reads as 0, so the play-time stat reads 0 before the first Update
        // has run.
        if (!floatStats.ContainsKey(q))
        {
            return 0f;
        }
        return floatStats[q];
    }

    /// <summary>
    /// 读取布尔类型统计数据，不存在时返回false
    /// </summary>
    public bool IsFlagSet(string q)
    {
        // The && short-circuits, so a missing key never reaches the indexer and counts as false,
        // exactly like a flag explicitly set to false.
        return boolStats.ContainsKey(q) && boolStats[q];
    }

    /// <summary>
    /// 从 SteamUserStats 读取统计值，Steam未初始化时返回0
    /// </summary>
    public int GetStatValue(string q)
    {
        // This reads from Steam rather than from the local intStats dictionary, so SetIntStat and
        // IncrementIntStat have no effect on it. While Steam is not initialized it returns 0,
        // which makes every threshold condition built on it false.
        if (!SteamManager.Initialized)
        {
            return 0;
        }
        int value = 0;
        SteamUserStats.GetStat(q, out value);
        return value;
    }

    // ========== 灵活的成就检测方法 ==========

    /// <summary>
    /// 移除指定ID的成就定义
    /// </summary>
    public void RemoveAchievement(string q)
    {
        // RemoveAll drops every definition with a matching id, not just the first. The id stays in
        // unlockedAchievements if it was already unlocked.
        achievementDefinitions.RemoveAll(x => x.achievementId == q);
    }

    /// <summary>
    /// 清空所有成就定义
    /// </summary>
    public void ClearDefinitions()
    {
        // Only the definition list is emptied; unlocked ids and stats are kept.
        // CheckAllAchievements has nothing to evaluate until definitions are registered again.
        achievementDefinitions.Clear();
    }

    /// <summary>
    /// 写入 Steam 统计值，达到目标值时解锁成就
    /// </summary>
    public void SetStatAndUnlock(string q, string w, int e, int d = 100)
    {
        // Every Steam call below needs an initialized Steam API, so without it the method exits at
        // once and writes nothing.
        if (!SteamManager.Initialized)
        {
            DebugLog(StringTable.GetString11036());
            return;
        }

        // 检查是否已经解锁
        if (IsUnlocked(q))
        {
            // q is the achievement id and w the Steam stat name. Once the achievement is recorded
            // as unlocked, the stat is no longer written at all.
            return;
        }

        // 从 SteamUserStats 读取当前统计值
        int currentValue = 0;
        if (!SteamUserStats.GetStat(w, out currentValue))
        {
            // If the current stat cannot be read, nothing is written, so an unknown stat name
            // leaves Steam untouched.
            return;
        }
        // This progress line goes straight to Debug.Log rather than through DebugLog.
        Debug.Log(string.Format(StringTable.GetString11037(), w, currentValue, e));

        // Values never go down through this method. With a stored 40, a request of 30 returns
        // here, while 40 or more continues. An equal value passes and is written again.
        if (e < currentValue)
        {
            DebugLog(string.Format(StringTable.GetString11038(), e, currentValue, w));
            return;
        }

        // 存储到 SteamUserStats
        if (!SteamUserStats.SetStat(w, e))
        {
            // A failed SetStat stops the method before StoreStats and before the unlock check.
            Debug.LogError(StringTable.GetString11039() + w);
            return;
        }

        // 使用 Steam 的 StoreStats 确保数据同步
        if (SteamUserStats.StoreStats())
        {
            // StoreStats sends the updated stats to Steam. Its result only chooses which message
            // is produced; the unlock check below runs either way.
            DebugLog(string.Format(StringTable.GetString11040(), w, e, d));
        }
        else
        {
            Debug.LogError(StringTable.GetString11041() + w);
        }

        // 检查是否达到目标
        if (e >= d)
        {
            // e is compared with the target d, which defaults to 100. With a stored 40, e = 100
            // writes 100 and unlocks q, while e = 45 only writes 45. The formatted string becomes
            // the display text that UnlockAchievement logs.
            UnlockAchievement(q, string.Format(StringTable.GetString11042(), q, e, d));
        }
    }

    /// <summary>
    /// 简化的累加方法：在 Steam 统计值上累加后存储，并检查相关成就
    /// </summary>
    public void AddStatProgress(string q, string w, int e = 1, int d = 100)
    {
        // Without Steam the progress is dropped; nothing is kept locally for later.
        if (!SteamManager.Initialized)
        {
            return;
        }

        // 首先获取当前值
        int currentValue = 0;
        // Reading the current value makes the increment relative. With a stored 95 and e = 5,
        // newValue is 100, which SetStatAndUnlock writes and, with the default d of 100, unlocks.
        // SetStatAndUnlock then reads the stat again and repeats its initialization and
        // already-unlocked checks.
        SteamUserStats.GetStat(w, out currentValue);

        // 计算新值
        int newValue = currentValue + e;
        
        // 然后存储新值
        SetStatAndUnlock(q, w, newValue, d);
    }

    /// <summary>
    /// 直接检查指定的成就ID
    /// </summary>
    public void UnlockById(string q)
    {
        // Before InitializeRoutine registers definitions, and after ClearDefinitions, the list is
        // empty and the request is only reported.
        if (achievementDefinitions.Count == 0)
        {
            DebugLog(StringTable.GetString11046() + q);
            return;
        }

        // Find returns the first definition with this id, or null. Unlike CheckAllAchievements,
        // this path does not check SteamManager.Initialized, but EvaluateAchievement still skips
        // an id that is already unlocked.
        AchievementDefinition definition = achievementDefinitions.Find(x => x.achievementId == q);

        if (definition != null)
        {
            EvaluateAchievement(definition); // 使用现有的成就检查逻辑
        }
        else
        {
            // An unknown id is reported as a warning and nothing else happens.
            Debug.LogWarning(StringTable.GetString11047() + q + StringTable.GetString11048());
        }
    }

    /// <summary>
    /// 检查所有成就的达成状态
    /// 这是核心检测方法，会遍历所有成就定义并检查每个成就的达成条件
    /// 当有成就满足条件时，会自动调用SteamAch进行解锁
    /// </summary>
    public void CheckAllAchievements()
    {
        // 检查Steam是否初始化
        if (!SteamManager.Initialized)
        {
            // Skipping the whole pass while Steam is down loses nothing: flags set in the meantime
            // stay in boolStats and are checked on a later pass.
            return; // 静默返回，避免错误日志
        }

        // 遍历所有成就定义
        foreach (AchievementDefinition achievement in achievementDefinitions)
        {
            // 检查成就是否已经解锁
            if (!IsUnlocked(achievement.achievementId))
            {
                // 尝试检查成就条件
                EvaluateAchievement(achievement);
            }
        }
    }

    /// <summary>
    /// 启动时初始化成就系统，然后开始定期检查
    /// </summary>
    private IEnumerator InitializeRoutine()
    {
        // 给Steam一些初始化时间
        yield return new WaitForSeconds(1f);

        // 获取SteamAch引用
        steamAch = GetComponent<SteamAch>();
        // SteamAch has to be on the same GameObject as this tracker. Without it the component
        // disables itself and the coroutine ends, so no definitions are registered and no periodic
        // check starts. A disabled behaviour also receives no Update calls, so play time stops
        // accumulating.
        if (steamAch == null)
        {
            Debug.LogError(StringTable.GetString11007());
            enabled = false;
            yield break;
        }

        // 初始化成就定义
        DebugLog(StringTable.GetString11008());
        // Definitions must exist before the sync that follows, because SyncUnlockedAchievements
        // only asks Steam about ids in the definition list.
        InitializeAchievementDefinitions();

        // 在Steam初始化完成后，同步已解锁的成就
        SyncUnlockedAchievements();

        // 开始定期检查
        if (checkCoroutine != null)
        {
            // This stops any loop already running, for example one started by SetCheckInterval
            // during the first second, so that only one periodic loop runs.
            StopCoroutine(checkCoroutine);
        }
        // With the default 60-second interval, the first periodic check runs about 61 seconds
        // after Start. That is one second of startup wait plus one full interval, because the loop
        // waits before it checks.
        checkCoroutine = StartCoroutine(PeriodicCheckRoutine());
        DebugLog(StringTable.GetString11009());
    }

    /// <summary>
    /// 按检查间隔定期调用成就检测方法
    /// </summary>
    private IEnumerator PeriodicCheckRoutine()
    {
        // The loop runs until OnDestroy, SetCheckInterval or InitializeRoutine stops it.
        // WaitForSeconds uses scaled time, so checks pause while Time.timeScale is 0.
        while (true)
        {
            yield return new WaitForSeconds(checkInterval);
            CheckAllAchievements();
        }
    }

    /// <summary>
    /// 从 Steam 读取所有已定义成就的解锁状态
    /// </summary>
    private void SyncUnlockedAchievements()
    {
        // Without Steam the existing set is left as it is rather than cleared.
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Clearing first makes Steam decide what counts as unlocked. Ids recorded locally are
        // dropped, including ids passed to UnlockAchievement that are not in the definition list,
        // and only defined achievements that Steam reports as achieved come back.
        unlockedAchievements.Clear();
        foreach (AchievementDefinition achievement in achievementDefinitions)
        {
            bool achieved = false;
            // An id that Steam does not recognise makes GetAchievement return false and is treated
            // as locked.
            if (SteamUserStats.GetAchievement(achievement.achievementId, out achieved))
            {
                if (achieved)
                {
                    unlockedAchievements.Add(achievement.achievementId);
                }
            }
        }
        DebugLog(string.Format(StringTable.GetString10870(), unlockedAchievements.Count));
    }

    /// <summary>
    /// 重新从 Steam 同步成就解锁状态
    /// </summary>
    public void RefreshAchievements()
    {
        // This is the public entry point for the same sync. It re-reads unlock status only, not
        // stats.
        SyncUnlockedAchievements();
    }

    /// <summary>
    /// 判断成就是否已经解锁
    /// </summary>
    public bool IsUnlocked(string q)
    {
        // This answers from the local set only, with no call to Steam. It reflects the last sync
        // plus any unlocks made through UnlockAchievement since then.
        return unlockedAchievements.Contains(q);
    }

    /// <summary>
    /// 清除所有统计数据
    /// </summary>
    public void ClearAllStatsAlt()
    {
        // This clears the three local stat dictionaries but keeps unlockedAchievements, so already
        // unlocked achievements are still skipped. ClearAllStats below also empties that set.
        intStats.Clear();
        floatStats.Clear();
        boolStats.Clear();
        DebugLog(StringTable.GetString11764());
    }

    /// <summary>
    /// 清除所有统计数据和已解锁成就记录
    /// </summary>
    public void ClearAllStats()
    {
        // This also empties unlockedAchievements, so until the next sync every defined achievement
        // whose condition holds goes through UnlockAchievement and SteamAch again. Nothing in
        // Steam is reset.
        intStats.Clear();
        floatStats.Clear();
        boolStats.Clear();
        unlockedAchievements.Clear();
        DebugLog(StringTable.GetString11682());
    }

    /// <summary>
    /// 导入统计数据
    /// 支持从存档系统加载统计数据，恢复成就检测状态
    /// </summary>
    /// <param name="a">从存档系统导入的统计数据</param>
    public void LoadStats(SteamAchievementStatsData a)
    {
        // A null argument is rejected before anything is cleared, so the current stats survive.
        if (a == null)
        {
            Debug.LogWarning(StringTable.GetString11033());
            return;
        }

        // Loading replaces rather than merges. All three dictionaries are emptied first, so a null
        // dictionary in the save leaves that category empty.
        intStats.Clear();
        floatStats.Clear();
        boolStats.Clear();

        // 导入整数统计
        if (a.intStats != null)
        {
            foreach (var kvp in a.intStats)
            {
                // Entries are copied one by one into this component's own dictionary, so the saved
                // object's dictionary is not shared.
                intStats[kvp.Key] = kvp.Value;
            }
        }

        // 导入浮点统计
        if (a.floatStats != null)
        {
            foreach (var kvp in a.floatStats)
            {
                floatStats[kvp.Key] = kvp.Value;
            }
        }

        // 导入布尔统计
        if (a.boolStats != null)
        {
            foreach (var kvp in a.boolStats)
            {
                boolStats[kvp.Key] = kvp.Value;
            }
        }

        // After the copy, the unlock status is re-read from Steam. The loaded stats themselves do
        // not change which ids count as unlocked.
        DebugLog(string.Format(StringTable.GetString11034(), intStats.Count, floatStats.Count, boolStats.Count));

        // 导入统计数据后，刷新成就解锁状态
        RefreshAchievements();
    }

    /// <summary>
    /// 导出统计数据
    /// 支持将当前统计数据保存到存档系统
    /// </summary>
    /// <returns>当前统计数据的副本</returns>
    public SteamAchievementStatsData CreateStatsSnapshot()
    {
        // Entries are copied one by one into the new object's dictionaries, so later changes to
        // this tracker do not alter the snapshot. The unlocked set and the definitions are not
        // part of it.
        SteamAchievementStatsData cll = new SteamAchievementStatsData();

        // 导出整数统计
        foreach (var kvp in intStats)
        {
            cll.intStats[kvp.Key] = kvp.Value;
        }

        // 导出浮点统计
        foreach (var kvp in floatStats)
        {
            cll.floatStats[kvp.Key] = kvp.Value;
        }

        // 导出布尔统计
        foreach (var kvp in boolStats)
        {
            cll.boolStats[kvp.Key] = kvp.Value;
        }

        DebugLog(string.Format(StringTable.GetString11761(), cll.intStats.Count, cll.floatStats.Count, cll.boolStats.Count));
        return cll;
    }

    /// <summary>
    /// 生成统计数据报告
    /// </summary>
    public string BuildFullReport()
    {
        // Sections come out in a fixed order: header lines, integer stats, float stats, boolean
        // stats, then a line with the unlocked count and the definition count. Entries within a
        // section follow the dictionary's enumeration order.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(StringTable.GetString11657());
        sb.AppendLine(StringTable.GetString11658());
        foreach (var kvp in intStats)
        {
            sb.AppendLine(string.Format(StringTable.GetString11659(), kvp.Key, kvp.Value));
        }
        sb.AppendLine(StringTable.GetString11660());
        foreach (var kvp in floatStats)
        {
            sb.AppendLine(string.Format(StringTable.GetString11661(), kvp.Key, kvp.Value));
        }
        sb.AppendLine(StringTable.GetString11662());
        foreach (var kvp in boolStats)
        {
            // Boolean entries reuse the integer line format.
            sb.AppendLine(string.Format(StringTable.GetString11659(), kvp.Key, kvp.Value));
        }
        // The unlocked count can include ids that have no definition, because UnlockAchievement
        // accepts any id.
        sb.AppendLine(string.Format(StringTable.GetString11663(), unlockedAchievements.Count, achievementDefinitions.Count));
        return sb.ToString();
    }

    /// <summary>
    /// 打印统计数据报告
    /// </summary>
    public void LogReport()
    {
        Debug.Log(BuildFullReport());
    }

    /// <summary>
    /// 设置成就检查间隔时间
    /// </summary>
    /// <param name="jrb">检查间隔时间（秒）</param>
    public void SetCheckInterval(float jrb)
    {
        // Zero or negative values are rejected with a warning, and the previous interval stays in
        // effect.
        if (jrb <= 0f)
        {
            Debug.LogWarning(StringTable.GetString11733());
            return;
        }

        checkInterval = jrb;

        // 如果协程已启动，重启协程以应用新的间隔时间
        if (checkCoroutine != null)
        {
            StopCoroutine(checkCoroutine);
        }
        // Restarting resets the countdown. With a 60-second interval and 50 seconds already
        // elapsed, setting 30 puts the next check 30 seconds after this call, not 10 seconds and
        // not at once. A call made before InitializeRoutine finishes starts the loop early, and
        // InitializeRoutine later replaces it with a fresh one.
        checkCoroutine = StartCoroutine(PeriodicCheckRoutine());

        DebugLog(string.Format(StringTable.GetString11734(), jrb));
    }

    /// <summary>
    /// 添加成就定义
    /// 用于添加成就定义到成就检测系统中，定义每个成就的触发条件
    /// </summary>
    /// <param name="q">要添加的成就定义，包含成就ID和检查条件</param>
    public void RegisterAchievement(AchievementDefinition q)
    {
        // An id that is null or empty is refused with an error.
        if (string.IsNullOrEmpty(q.achievementId))
        {
            Debug.LogError(StringTable.GetString11719());
            return;
        }

        // Ids must be unique. The first registration wins, and a later one with the same id only
        // produces a warning, so its name and condition are ignored.
        if (achievementDefinitions.Exists(x => x.achievementId == q.achievementId))
        {
            Debug.LogWarning(StringTable.GetString11720() + q.achievementId);
            return;
        }

        achievementDefinitions.Add(q);
        DebugLog(StringTable.GetString11721() + q.displayName + StringTable.GetString6906() + q.achievementId + StringTable.GetString2123());
    }

    /// <summary>
    /// 初始化成就定义
    /// 清空后重新添加所有成就及其检查条件
    /// </summary>
    private void InitializeAchievementDefinitions()
    {
        // Clearing first discards any definitions added earlier through RegisterAchievement. The
        // calls below then register 71 definitions, each pairing an id and a display name from the
        // string table with one of Condition01 to Condition71. Their order is the order in which
        // CheckAllAchievements evaluates them.
        achievementDefinitions.Clear();

        // -----------------------基础移动与姿态成就-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10312(),
            displayName = StringTable.GetString11102(),
            checkCondition = this.Condition01
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10258(),
            displayName = StringTable.GetString11103(),
            checkCondition = this.Condition02
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10260(),
            displayName = StringTable.GetString11104(),
            checkCondition = this.Condition03
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10262(),
            displayName = StringTable.GetString11105(),
            checkCondition = this.Condition04
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10264(),
            displayName = StringTable.GetString11106(),
            checkCondition = this.Condition05
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10482(),
            displayName = StringTable.GetString11107(),
            checkCondition = this.Condition06
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10724(),
            displayName = StringTable.GetString11108(),
            checkCondition = this.Condition07
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10726(),
            displayName = StringTable.GetString11109(),
            checkCondition = this.Condition08
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10728(),
            displayName = StringTable.GetString11110(),
            checkCondition = this.Condition09
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10730(),
            displayName = StringTable.GetString11111(),
            checkCondition = this.Condition10
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10732(),
            displayName = StringTable.GetString11112(),
            checkCondition = this.Condition11
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10734(),
            displayName = StringTable.GetString11113(),
            checkCondition = this.Condition12
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10736(),
            displayName = StringTable.GetString11114(),
            checkCondition = this.Condition13
        });

        // -----------------------速度与时长成就-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10418(),
            displayName = StringTable.GetString11115(),
            checkCondition = this.Condition14
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10420(),
            displayName = StringTable.GetString11116(),
            checkCondition = this.Condition15
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10422(),
            displayName = StringTable.GetString11117(),
            checkCondition = this.Condition16
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10424(),
            displayName = StringTable.GetString11118(),
            checkCondition = this.Condition17
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10426(),
            displayName = StringTable.GetString11119(),
            checkCondition = this.Condition18
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10428(),
            displayName = StringTable.GetString11120(),
            checkCondition = this.Condition19
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10430(),
            displayName = StringTable.GetString11121(),
            checkCondition = this.Condition20
        });

        // -----------------------战斗与动作成就-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10219(),
            displayName = StringTable.GetString11122(),
            checkCondition = this.Condition21
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10221(),
            displayName = StringTable.GetString11123(),
            checkCondition = this.Condition22
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10223(),
            displayName = StringTable.GetString11124(),
            checkCondition = this.Condition23
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10225(),
            displayName = StringTable.GetString11125(),
            checkCondition = this.Condition24
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10227(),
            displayName = StringTable.GetString11126(),
            checkCondition = this.Condition25
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10229(),
            displayName = StringTable.GetString11127(),
            checkCondition = this.Condition26
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10231(),
            displayName = StringTable.GetString11128(),
            checkCondition = this.Condition27
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10233(),
            displayName = StringTable.GetString11129(),
            checkCondition = this.Condition28
        });

        // -----------------------高级移动成就-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10799(),
            displayName = StringTable.GetString11130(),
            checkCondition = this.Condition29
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10801(),
            displayName = StringTable.GetString11131(),
            checkCondition = this.Condition30
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10804(),
            displayName = StringTable.GetString11132(),
            checkCondition = this.Condition31
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10809(),
            displayName = StringTable.GetString11133(),
            checkCondition = this.Condition32
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10521(),
            displayName = StringTable.GetString11134(),
            checkCondition = this.Condition33
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10255(),
            displayName = StringTable.GetString11135(),
            checkCondition = this.Condition34
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10279(),
            displayName = StringTable.GetString11136(),
            checkCondition = this.Condition35
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10281(),
            displayName = StringTable.GetString11137(),
            checkCondition = this.Condition36
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10236(),
            displayName = StringTable.GetString11138(),
            checkCondition = this.Condition37
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10186(),
            displayName = StringTable.GetString11139(),
            checkCondition = this.Condition38
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10189(),
            displayName = StringTable.GetString11140(),
            checkCondition = this.Condition39
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10191(),
            displayName = StringTable.GetString11141(),
            checkCondition = this.Condition40
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10194(),
            displayName = StringTable.GetString11142(),
            checkCondition = this.Condition41
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10196(),
            displayName = StringTable.GetString11143(),
            checkCondition = this.Condition42
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10198(),
            displayName = StringTable.GetString11144(),
            checkCondition = this.Condition43
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10200(),
            displayName = StringTable.GetString11145(),
            checkCondition = this.Condition44
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10518(),
            displayName = StringTable.GetString11146(),
            checkCondition = this.Condition45
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10457(),
            displayName = StringTable.GetString11147(),
            checkCondition = this.Condition46
        });

        // 位置计分
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10289(),
            displayName = StringTable.GetString11148(),
            checkCondition = this.Condition47
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10291(),
            displayName = StringTable.GetString11149(),
            checkCondition = this.Condition48
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10293(),
            displayName = StringTable.GetString11150(),
            checkCondition = this.Condition49
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10295(),
            displayName = StringTable.GetString11151(),
            checkCondition = this.Condition50
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10297(),
            displayName = StringTable.GetString11152(),
            checkCondition = this.Condition51
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10299(),
            displayName = StringTable.GetString11153(),
            checkCondition = this.Condition52
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10301(),
            displayName = StringTable.GetString11154(),
            checkCondition = this.Condition53
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10303(),
            displayName = StringTable.GetString11155(),
            checkCondition = this.Condition54
        });

        // 时间连续计分
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10365(),
            displayName = StringTable.GetString11156(),
            checkCondition = this.Condition55
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10886(),
            displayName = StringTable.GetString11157(),
            checkCondition = this.Condition56
        });

        // -----------------------其他计分-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10888(),
            displayName = StringTable.GetString11158(),
            checkCondition = this.Condition57
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10890(),
            displayName = StringTable.GetString11159(),
            checkCondition = this.Condition58
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10892(),
            displayName = StringTable.GetString11160(),
            checkCondition = this.Condition59
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10380(),
            displayName = StringTable.GetString11161(),
            checkCondition = this.Condition60
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10707(),
            displayName = StringTable.GetString11162(),
            checkCondition = this.Condition61
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10884(),
            displayName = StringTable.GetString11163(),
            checkCondition = this.Condition62
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10797(),
            displayName = StringTable.GetString11164(),
            checkCondition = this.Condition63
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10327(),
            displayName = StringTable.GetString11165(),
            checkCondition = this.Condition64
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10329(),
            displayName = StringTable.GetString11166(),
            checkCondition = this.Condition65
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10606(),
            displayName = StringTable.GetString11167(),
            checkCondition = this.Condition66
        });

        // -----------------------其他杂项成就-----------------------

        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10202(),
            displayName = StringTable.GetString11168(),
            checkCondition = this.Condition67
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10204(),
            displayName = StringTable.GetString11169(),
            checkCondition = this.Condition68
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10484(),
            displayName = StringTable.GetString11170(),
            checkCondition = this.Condition69
        });
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10636(),
            displayName = StringTable.GetString11171(),
            checkCondition = this.Condition70
        });
        // Condition71 is the last entry. A new achievement needs both a definition here and a
        // matching condition method below, and its id must be unique or RegisterAchievement drops
        // it.
        this.RegisterAchievement(new AchievementDefinition
        {
            achievementId = StringTable.GetString10510(),
            displayName = StringTable.GetString11172(),
            checkCondition = this.Condition71
        });
    }

    /// <summary>
    /// 执行成就条件检查和解锁操作。
    /// 如果该成就未解锁，则执行该成就绑定的条件检查逻辑（checkCondition）；
    /// 条件满足时解锁该成就。
    /// </summary>
    /// <param name="bbh">当前要检查和解锁的成就定义对象</param>
    private void EvaluateAchievement(AchievementDefinition bbh)
    {
        // This is checked again here because both UnlockById and CheckAllAchievements reach this
        // method. An unlocked id never runs its condition.
        if (unlockedAchievements.Contains(bbh.achievementId)) return;

        try
        {

            // A definition without a condition delegate is never met, and the && keeps a null
            // delegate from being invoked.
            if (bbh.checkCondition != null && bbh.checkCondition())
            {

                // The display name is passed for the log message; UnlockAchievement records the
                // id.
                UnlockAchievement(bbh.achievementId, bbh.displayName);

            }
        }
        catch (System.Exception e)
        {
            // Catching the exception here keeps one failing condition from aborting the loop in
            // CheckAllAchievements, so the remaining definitions are still evaluated. The failing
            // one is tried again on the next pass.
            Debug.LogError(StringTable.GetString11075() + bbh.achievementId + StringTable.GetString6910() + e.Message);
        }
    }

    /// <summary>
    /// Condition01 through Condition66 each read one boolean flag from boolStats by a string-table
    /// key. Each is true only after SetBoolStat or LoadStats has stored true under that key.
    /// </summary>
    private bool Condition01() => IsFlagSet(StringTable.GetString10311());

    private bool Condition02() => IsFlagSet(StringTable.GetString10257());

    private bool Condition03() => IsFlagSet(StringTable.GetString10259());

    private bool Condition04() => IsFlagSet(StringTable.GetString10261());

    private bool Condition05() => IsFlagSet(StringTable.GetString10263());

    private bool Condition06() => IsFlagSet(StringTable.GetString10481());

    private bool Condition07() => IsFlagSet(StringTable.GetString10723());

    private bool Condition08() => IsFlagSet(StringTable.GetString10725());

    private bool Condition09() => IsFlagSet(StringTable.GetString10727());

    private bool Condition10() => IsFlagSet(StringTable.GetString10729());

    private bool Condition11() => IsFlagSet(StringTable.GetString10731());

    private bool Condition12() => IsFlagSet(StringTable.GetString10733());

    private bool Condition13() => IsFlagSet(StringTable.GetString10735());

    private bool Condition14() => IsFlagSet(StringTable.GetString10417());

    private bool Condition15() => IsFlagSet(StringTable.GetString10419());

    private bool Condition16() => IsFlagSet(StringTable.GetString10421());

    private bool Condition17() => IsFlagSet(StringTable.GetString10423());

    private bool Condition18() => IsFlagSet(StringTable.GetString10425());

    private bool Condition19() => IsFlagSet(StringTable.GetString10427());

    private bool Condition20() => IsFlagSet(StringTable.GetString10429());

    private bool Condition21() => IsFlagSet(StringTable.GetString10218());

    private bool Condition22() => IsFlagSet(StringTable.GetString10220());

    private bool Condition23() => IsFlagSet(StringTable.GetString10222());

    private bool Condition24() => IsFlagSet(StringTable.GetString10224());

    private bool Condition25() => IsFlagSet(StringTable.GetString10226());

    private bool Condition26() => IsFlagSet(StringTable.GetString10228());

    private bool Condition27() => IsFlagSet(StringTable.GetString10230());

    private bool Condition28() => IsFlagSet(StringTable.GetString10232());

    private bool Condition29() => IsFlagSet(StringTable.GetString10798());

    private bool Condition30() => IsFlagSet(StringTable.GetString10800());

    private bool Condition31() => IsFlagSet(StringTable.GetString10803());

    private bool Condition32() => IsFlagSet(StringTable.GetString10808());

    private bool Condition33() => IsFlagSet(StringTable.GetString10520());

    private bool Condition34() => IsFlagSet(StringTable.GetString10254());

    private bool Condition35() => IsFlagSet(StringTable.GetString10278());

    private bool Condition36() => IsFlagSet(StringTable.GetString10280());

    private bool Condition37() => IsFlagSet(StringTable.GetString10235());

    private bool Condition38() => IsFlagSet(StringTable.GetString10185());

    private bool Condition39() => IsFlagSet(StringTable.GetString10188());

    private bool Condition40() => IsFlagSet(StringTable.GetString10190());

    private bool Condition41() => IsFlagSet(StringTable.GetString10193());

    private bool Condition42() => IsFlagSet(StringTable.GetString10195());

    private bool Condition43() => IsFlagSet(StringTable.GetString10197());

    private bool Condition44() => IsFlagSet(StringTable.GetString10199());

    private bool Condition45() => IsFlagSet(StringTable.GetString10517());

    private bool Condition46() => IsFlagSet(StringTable.GetString10456());

    private bool Condition47() => IsFlagSet(StringTable.GetString10288());

    private bool Condition48() => IsFlagSet(StringTable.GetString10290());

    private bool Condition49() => IsFlagSet(StringTable.GetString10292());

    private bool Condition50() => IsFlagSet(StringTable.GetString10294());

    private bool Condition51() => IsFlagSet(StringTable.GetString10296());

    private bool Condition52() => IsFlagSet(StringTable.GetString10298());

    private bool Condition53() => IsFlagSet(StringTable.GetString10300());

    private bool Condition54() => IsFlagSet(StringTable.GetString10302());

    private bool Condition55() => IsFlagSet(StringTable.GetString10364());

    private bool Condition56() => IsFlagSet(StringTable.GetString10885());

    private bool Condition57() => IsFlagSet(StringTable.GetString10887());

    private bool Condition58() => IsFlagSet(StringTable.GetString10889());

    private bool Condition59() => IsFlagSet(StringTable.GetString10891());

    private bool Condition60() => IsFlagSet(StringTable.GetString10379());

    private bool Condition61() => IsFlagSet(StringTable.GetString10706());

    private bool Condition62() => IsFlagSet(StringTable.GetString10883());

    private bool Condition63() => IsFlagSet(StringTable.GetString10796());

    private bool Condition64() => IsFlagSet(StringTable.GetString10326());

    private bool Condition65() => IsFlagSet(StringTable.GetString10328());

    private bool Condition66() => IsFlagSet(StringTable.GetString10605());

    /// <summary>
    /// Condition67 through Condition71 compare a Steam integer stat with a threshold using &gt;=.
    /// Here a stat at 24 fails and 25 passes. With Steam uninitialized, GetStatValue returns 0, so
    /// all five fail.
    /// </summary>
    private bool Condition67() => GetStatValue(StringTable.GetString10201()) >= 25;

    private bool Condition68() => GetStatValue(StringTable.GetString10203()) >= 25;

    private bool Condition69() => GetStatValue(StringTable.GetString10485()) >= 36;

    private bool Condition70() => GetStatValue(StringTable.GetString10637()) >= 38;

    /// <summary>
    /// Here the threshold is 50: a value of 49 stays locked, and 50 or more unlocks at the next
    /// evaluation.
    /// </summary>
    private bool Condition71() => GetStatValue(StringTable.GetString10511()) >= 50;

    /// <summary>
    /// 根据成就ID解锁Steam成就。
    /// 只有当前成就尚未解锁时才会触发解锁操作，并记录日志。
    /// </summary>
    /// <param name="q">要解锁的成就ID</param>
    /// <param name="w">用于日志的显示名称，为空时使用成就ID</param>
    public void UnlockAchievement(string q, string w = "")
    {
        // 已解锁成就时不重复操作
        if (unlockedAchievements.Contains(q)) return;

        // steamAch is only assigned in InitializeRoutine. Calls made during the first second after
        // Start, or on a tracker without SteamAch, log the error and leave the id unrecorded, so a
        // later call can try again.
        if (steamAch != null)
        {
            // 使用SteamAch脚本解锁成就
            steamAch.UnlockAchievement(q);
            // Recording the id here is what makes EvaluateAchievement, SetStatAndUnlock and later
            // calls to this method skip it.
            unlockedAchievements.Add(q);

            // A null or empty w falls back to the id, so a call that relies on the default
            // parameter logs the id itself.
            string ckv = string.IsNullOrEmpty(w) ? q : w;
            Debug.Log(StringTable.GetString11708() + ckv);
        }
        else
        {
            // SteamAch组件缺失
            Debug.LogError(StringTable.GetString11709());
        }
    }

    /// <summary>
    /// 调试日志
    /// </summary>
    private void DebugLog(string message)
    {
        _ = enableDebugLog;
    }
}
