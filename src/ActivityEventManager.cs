/*
 * Keeps the activity events by id, one ActivityEventUnit each, and drives their timers every
 * frame. Init loads event_1, event_2 and so on from the table; each idle unit counts down its wait
 * until it is marked ready. startActivityEvent then opens a summon window in which monsters spawn
 * through TownMng at fixed intervals until the window runs out, after which the wait restarts. The
 * dictionary itself is what is saved and loaded.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 活动事件管理：事件列表、开始事件、计时、存档
/// </summary>
public class ActivityEventManager : MonoBehaviour
{
    public static ActivityEventManager Instance { get; private set; }

    /// <summary>
    /// 活动事件，事件ID为Key
    /// </summary>
    public Dictionary<string, ActivityEventUnit> eventDict = new Dictionary<string, ActivityEventUnit>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 载入表中的所有活动事件（event_1, event_2 ...）
    /// </summary>
    public void Init()
    {
        Instance = this;
        // The scan stops at the first id with no table row, so with event_1, event_2 and event_4
        // present only the first two are loaded.
        for (int i = 1; ActivityEvent.ActivityEventExcelDataDict("event_" + i) != null; i++)
        {
            addActivityEventById("event_" + i);
        }
    }

    /// <summary>
    /// 添加一个活动事件（已存在则重新读取表数据）
    /// </summary>
    public void addActivityEventById(string eventId)
    {
        // An id already present is refreshed through ReloadEvent instead of being replaced, so its
        // countdowns survive as far as ReloadEvent keeps them.
        if (eventDict.ContainsKey(eventId))
        {
            eventDict[eventId].ReloadEvent(eventId);
            return;
        }
        ActivityEventUnit unit = new ActivityEventUnit(eventId);
        unit.isNew = true;
        eventDict[eventId] = unit;
    }

    /// <summary>
    /// 开始活动事件：召唤倒计时开始
    /// </summary>
    public void startActivityEvent(string eventId)
    {
        // Starting an unknown id adds it first, so the lookup below finds it; the window then
        // begins at full length with nothing summoned yet.
        if (!eventDict.ContainsKey(eventId))
        {
            addActivityEventById(eventId);
        }
        ActivityEventUnit unit = eventDict[eventId];
        unit.isNew = false;
        unit.isReadyToSummon = false;
        unit.summoning = true;
        unit.summon_count = 0;
        unit.current_summon_duration = unit.max_summon_duration;
        Debug.Log("[ActivityEvent] " + eventId + " 开始，持续 " + unit.max_summon_duration + " 秒");
    }

    private void Update()
    {
        foreach (ActivityEventUnit unit in eventDict.Values)
        {
            if (unit.summoning)
            {
                unit.current_summon_duration -= Time.deltaTime;
                // 每隔 spawn_interval 召唤一名，至多 max_count 名
                if (unit.summon_count < unit.max_count && unit.max_summon_duration - unit.current_summon_duration >= (unit.summon_count + 1) * unit.spawn_interval)
                {
                    Summon(unit);
                }
                // The end check runs after the summon check, so a spawn that falls due in the last
                // frame still happens.
                if (unit.current_summon_duration <= 0f)
                {
                    EndEvent(unit);
                }
                // While summoning, the wait timer is frozen; it is only reset when the event ends.
                continue;
            }
            // A zero max_gen_duration (missing or malformed duration in the table) keeps the unit
            // from ever becoming ready. Once ready, the flag stays set until startActivityEvent
            // clears it.
            if (!unit.isReadyToSummon && unit.max_gen_duration > 0f)
            {
                unit.current_gen_duration -= Time.deltaTime;
                if (unit.current_gen_duration <= 0f)
                {
                    unit.isReadyToSummon = true;
                }
            }
        }
    }

    // 召唤表中该事件的一名怪物，同城镇自动生成的怪物一样
    private void Summon(ActivityEventUnit unit)
    {
        // Picks uniformly among the "|"-separated monster ids of the event's row; the row must
        // exist here.
        string[] ids = ActivityEvent.ActivityEventExcelDataDict(unit.eventId)._Activity_Event_MonsterId.Split('|');
        string id = ids[Random.Range(0, ids.Length)];
        GameObject monster = TownMng.Instance.SpawnMonster(id, Strings.StringTable.DefaultMonsterLevel());
        monster.transform.position = TownMng.Instance.GetRandomMonsterPosition();
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, monster.transform, 15f);
        unit.summon_count++;
        Debug.Log("[ActivityEvent] " + unit.eventId + " 召唤 " + id + " " + unit.summon_count + "/" + unit.max_count + "，第 " + (unit.max_summon_duration - unit.current_summon_duration).ToString("0.0") + " 秒");
    }

    // 事件结束：重新等待下一次
    private void EndEvent(ActivityEventUnit unit)
    {
        // Restores both countdowns to their maxima; max_gen_duration is not rolled again, so the
        // next wait has the same length as the last one.
        unit.summoning = false;
        unit.current_summon_duration = unit.max_summon_duration;
        unit.current_gen_duration = unit.max_gen_duration;
        Debug.Log("[ActivityEvent] " + unit.eventId + " 结束");
    }

    /// <summary>
    /// 清场（boss/防守关卡开始）后结束正在召唤的事件
    /// </summary>
    public void UpdateDefenseAttackDisplay()
    {
        // Only non-Normal modes end the running windows; Normal mode leaves them going.
        if (TownMng.Instance == null || TownMng.Instance.game_mode == WaveType.Normal) return;
        foreach (ActivityEventUnit unit in eventDict.Values)
        {
            if (unit.summoning) EndEvent(unit);
        }
    }

    /// <summary>
    /// 祭坛升级后重新读取事件数据
    /// </summary>
    public void Alter_Event()
    {
        foreach (ActivityEventUnit unit in eventDict.Values)
        {
            unit.ReloadEvent(unit.eventId);
        }
    }

    public ActivityEventSaveData GetSaveData()
    {
        ActivityEventSaveData saveData = new ActivityEventSaveData();
        // The save data holds a reference to the live dictionary, not a copy of it.
        saveData.eventDict = eventDict;
        return saveData;
    }

    public void LoadFromSaveData(ActivityEventSaveData saveData)
    {
        if (saveData == null || saveData.eventDict == null) return;
        foreach (KeyValuePair<string, ActivityEventUnit> pair in saveData.eventDict)
        {
            // Saved units overwrite entries with the same id; ids absent from the save keep their
            // current units.
            eventDict[pair.Key] = pair.Value;
        }
    }
}
