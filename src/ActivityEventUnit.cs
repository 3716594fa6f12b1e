/*
 * Holds one activity event's countdowns and table-derived limits. The constructor rolls a random
 * wait within the row's "min|max" duration, starts that wait full, and reads the summon duration,
 * count and spawn interval. ReloadEvent rereads those limits, possibly for a new id, while keeping
 * progress, and ActivityEventManager's Update drives the countdowns.
 */
using System;
using UnityEngine;


[System.Serializable]
public class ActivityEventUnit
{
    //活动事件index
    public string eventId;
    //玩家行动invoke间隔最大值，就是在这个时间范围内随机下次行动，例如1，3，0闲置
    public float max_gen_duration;
    
    //玩家行动invoke间隔
    public float current_gen_duration;
    
    //玩家判断是否召唤间隔
    public float max_summon_duration;

    //玩家判断是否召唤当前倒数
    public float current_summon_duration;        // 当前倒计时

    //判断是否已经达到召唤条件
    public bool isReadyToSummon;

    //判断是否在召唤
    public bool summoning;

    //人数上限
    public float max_count;
    //召唤间隔
    public float spawn_interval;
    //已召唤人数
    public int summon_count;
    //事件开始埋下的那名英雄
    public int bury_hero_count;

    //是否已装入新index
    public bool isNew;

    /// <summary>
    /// Reads "min|max" and picks a random wait between them, so "30|60" gives a value from 30 to
    /// 60. Parts past the second are ignored, and a non-numeric part makes float.Parse throw. A
    /// missing row or a value without "|" logs an error and sets 0, which the manager treats as
    /// never ready.
    /// </summary>
    void RollGenDuration()
    {
        ActivityEvent.ActivityEventExcelData excelData = ActivityEvent.ActivityEventExcelDataDict(eventId);
        if (excelData == null || string.IsNullOrEmpty(excelData._Activity_Event_Duration))
        {
            Debug.LogError("[ActivityEvent] " + eventId + " 找不到惩罚行动时间");
            max_gen_duration = 0;
            return;
        }

        string[] parts = excelData._Activity_Event_Duration.Split('|');
        if (parts.Length >= 2)
        {
            float min = float.Parse(parts[0]);
            float max = float.Parse(parts[1]);
            max_gen_duration = UnityEngine.Random.Range(min, max);
        }
        else
        {
            Debug.LogError("[ActivityEvent] " + eventId + " _Activity_Event_Duration格式错误: " + excelData._Activity_Event_Duration);
            max_gen_duration = 0;
        }
    }

    public string EventDisplayName => ActivityEvent.ActivityEventExcelDataDict(this.eventId)._OnGui_Text;
    public string EventDescription => ActivityEvent.ActivityEventExcelDataDict(this.eventId)._OnGui_Text;
    public string EventIconName => ActivityEvent.ActivityEventExcelDataDict(this.eventId)._OnGui_Text;
    public string EventLabel => ActivityEvent.ActivityEventExcelDataDict(this.eventId)._OnGui_Text;
    public string EventTooltip => ActivityEvent.ActivityEventExcelDataDict(this.eventId)._OnGui_Text;
    /// <summary>
    /// The current state is copied into locals first, because RollGenDuration and the assignments
    /// below overwrite the fields.
    /// </summary>
    public void ReloadEvent(string newEventId)
    {
        //本条GAP数据是否被召唤
        bool isSummoning = this.summoning;
        bool isReadySummon = this.isReadyToSummon;
        float current_summoning_duration = this.current_summon_duration;
        float current_next_gen_duration = this.current_gen_duration;
        float trueDuration = this.max_gen_duration;
        int bury_hero = this.bury_hero_count;
        bool isNew = this.isNew;

        //赋值新的事件id
        this.eventId = newEventId;
        ActivityEvent.ActivityEventExcelData newExcelData = ActivityEvent.ActivityEventExcelDataDict(this.eventId);

        if (newExcelData != null)
        {
            // float.Parse throws on a non-numeric cell; that happens before any field other than
            // eventId changes.
            float new_Activity_Event_SummonDuration = float.Parse(newExcelData._Activity_Event_SummonDuration);
            float new_Activity_Event_Count = float.Parse(newExcelData._Activity_Event_Count);
            float new_Activity_Event_SpawnInterval = float.Parse(newExcelData._Activity_Event_SpawnInterval);
            
            //随机数保持
            if (isSummoning||isReadySummon)
            {
                // A unit that is summoning or ready keeps its countdowns and its rolled wait; only
                // the three table limits below take the new row's values.
                summoning               = isSummoning;
                isReadyToSummon         = isReadySummon;
                current_summon_duration = current_summoning_duration;
                current_gen_duration    = current_next_gen_duration;
                max_gen_duration        = trueDuration;
                bury_hero_count         = bury_hero;
                this.isNew              = isNew;

                this.max_summon_duration = new_Activity_Event_SummonDuration;
                this.max_count = new_Activity_Event_Count;
                this.spawn_interval = new_Activity_Event_SpawnInterval;

                //召唤变动之超出
                if (isSummoning && current_summoning_duration > new_Activity_Event_SummonDuration)
                {
                    // A running window longer than the new duration is cut down: 20 s left with a
                    // new 15 s duration leaves 15 s.
                    current_summon_duration = new_Activity_Event_SummonDuration;
                }
            }
            else
            {
                //没有召唤，采取正常随机数赋值
                RollGenDuration();
                this.max_summon_duration = new_Activity_Event_SummonDuration;
                this.max_count = new_Activity_Event_Count;
                this.spawn_interval = new_Activity_Event_SpawnInterval;
                //随机数保持
                summoning = isSummoning;
                isReadyToSummon = isReadySummon;
                bury_hero_count = bury_hero;
                this.isNew = isNew;

                // The remaining wait is clamped to the freshly rolled maximum: 50 s left with a
                // new maximum of 40 becomes 40, while 20 s left stays 20. A failed roll (0) clears
                // the wait.
                if (current_next_gen_duration > max_gen_duration)
                {
                    this.current_gen_duration = max_gen_duration;
                }
                else
                {
                    this.current_gen_duration = current_next_gen_duration;
                }
            }
        }
        else
        {
            // With no row, every field keeps its old value, while eventId has already changed.
            Debug.LogError("[ActivityEvent] " + eventId + "找不到ExcelData!");
        }
    }

    /// <summary>
    /// Without a table row, every limit is zero and RollGenDuration has set a zero wait, so the
    /// unit never becomes ready, and a started window closes on its first frame.
    /// </summary>
    public ActivityEventUnit(string eventId)
    {
        this.eventId = eventId;
        RollGenDuration();
        this.current_gen_duration = this.max_gen_duration;
        ActivityEvent.ActivityEventExcelData excelData = ActivityEvent.ActivityEventExcelDataDict(eventId);

        if (excelData != null)
        {
            this.max_summon_duration = float.Parse(excelData._Activity_Event_SummonDuration);
            this.current_summon_duration = this.max_summon_duration;
            this.max_count = float.Parse(excelData._Activity_Event_Count);
            this.spawn_interval = float.Parse(excelData._Activity_Event_SpawnInterval);
        }
        else
        {
            Debug.LogError("[ActivityEvent] " + eventId + "找不到ExcelData!");
            this.max_summon_duration = 0;
            this.current_summon_duration = 0;
            this.max_count = 0;
            this.spawn_interval = 0;
        }
    }
}
