/*
 * Adds up reported damage into a running total and into a bucket for the current interval, and
 * turns each bucket into a DPS sample on a timer. Update adds frame time until recordInterval is
 * reached. RecordDPS then stores the bucket as the current DPS, pushes it into a capped history,
 * averages that history, refreshes the optional labels and empties the bucket. The Add, Get,
 * Fetch, Read and Set variants all share the same private fields, so damage added through any of
 * them counts in the next sample.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class DPSManager : MonoBehaviour
{
    // 单例实例
    private static DPSManager _instance;

    /// <summary>
    /// Set only by Awake, to the first DPSManager that wakes, and null until then.
    /// </summary>
    public static DPSManager Instance
    {
        get { return _instance; }
        private set { _instance = value; }
    }

    /// <summary>
    /// Seconds of scaled game time per sample. Zero or below makes Update record on every frame.
    /// </summary>
    [Header("DPS统计设置")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float recordInterval = 1f; // DPS统计时间间隔(秒)

    /// <summary>
    /// Caps the samples kept for the average; 60 samples at a 1 s interval average the last minute.
    /// </summary>
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public int maxRecordCount = 60; // 最大记录数量

    [Header("UI显示")]
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public TextMeshProUGUI text_dps; // 即时DPS显示文本

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public TextMeshProUGUI text_total_damage; // 总伤害显示文本

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public TextMeshProUGUI text_avg_dps; // 平均DPS显示文本

    /// <summary>
    /// Damage added since the last sample; RecordDPS moves it into currentDPS and the history, then
    /// zeroes it.
    /// </summary>
    private float currentDamage = 0f; // 当前时间段的伤害
    private float totalDamage = 0f; // 总伤害
    private float battleStartTime; // 战斗开始时间
    private Queue<float> damageHistory = new Queue<float>(); // 伤害历史队列
    private float timeSinceLastRecord = 0f; // 距上次记录的时间
    private float currentDPS = 0f; // 当前DPS
    private float avgDPS = 0f; // 平均DPS

    public static DPSManager FetchInstance()
    {
        return _instance;
    }

    public static DPSManager GetInstance()
    {
        return _instance;
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        // A later component leaves Instance pointing at the first one and isn't destroyed; its own
        // Update still samples its own fields.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
    {
        battleStartTime = Time.time;
        timeSinceLastRecord = 0f;
        Debug.Log(Strings.StringTable.sfh());
    }

    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Update()
    {
        // Time.deltaTime is scaled, so at a time scale of zero no samples are taken, though damage
        // can still be added.
        timeSinceLastRecord += Time.deltaTime;
        if (timeSinceLastRecord >= recordInterval)
        {
            RecordDPS();
            // Zeroing rather than subtracting recordInterval drops the overshoot: with a 1 s
            // interval and 0.3 s frames the timer reads 0.3, 0.6, 0.9, 1.2, so each bucket spans
            // 1.2 s.
            timeSinceLastRecord = 0f;
        }
    }

    /// <summary>
    /// 添加伤害记录
    /// </summary>
    /// <param name="damage">伤害值</param>
    /// <param name="damageType">伤害类型(可选，如物理、魔法等)</param>
    /// <param name="source">伤害来源(可选，如玩家、怪物等)</param>
    public void AddDamage(float damage, string damageType = "", string source = "")
    {
        currentDamage += damage;
        totalDamage += damage;
    }

    // 添加伤害记录
    public void AddDamageEntry(float damage, string damageType = "", string source = "")
    {
        currentDamage += damage;
        totalDamage += damage;
    }

    // 添加伤害记录
    public void AddDamageSilently(float damage, string damageType = "", string source = "")
    {
        currentDamage += damage;
        totalDamage += damage;
    }

    // 添加伤害记录
    public void AddDamageRecord(float damage, string damageType = "", string source = "")
    {
        currentDamage += damage;
        totalDamage += damage;
    }

    /// <summary>
    /// 记录DPS数据
    /// </summary>
    private void RecordDPS()
    {
        // 计算当前时间段的DPS
        currentDPS = currentDamage;
        
        // 添加到历史记录
        damageHistory.Enqueue(currentDamage);
        
        // 限制历史记录数量
        if (damageHistory.Count > maxRecordCount)
        {
            // One sample leaves per call, so after maxRecordCount is lowered the queue keeps its
            // length rather than shrinking to the new cap.
            damageHistory.Dequeue();
        }

        // 计算平均DPS
        float avgDamage = 0f;
        // A sample is the raw damage sum of one interval, not divided by recordInterval: with a 2
        // s interval, hits of 30 and 20 give 50.
        foreach (float damage in damageHistory)
        {
            avgDamage += damage;
        }
        // Plain mean of stored samples, e.g. 50, 0 and 100 give 150 / 3 = 50. A cap of zero or
        // below removes the new sample at once, leaving the count at 0.
        avgDPS = damageHistory.Count > 0 ? avgDamage / damageHistory.Count : 0f;

        // 更新UI显示
        UpdateUI();

        // 重置当前时间段伤害
        currentDamage = 0f;
    }

    /// <summary>
    /// 更新UI显示
    /// </summary>
    private void UpdateUI()
    {
        // Unassigned labels are skipped. The labels change only when a sample is taken or stats
        // are cleared, not on each AddDamage.
        if (text_dps != null)
        {
            text_dps.text = string.Format(Strings.StringTable.sfm(), currentDPS);
        }

        if (text_total_damage != null)
        {
            text_total_damage.text = string.Format(Strings.StringTable.sfn(), totalDamage);
        }

        if (text_avg_dps != null)
        {
            text_avg_dps.text = string.Format(Strings.StringTable.sfo(), avgDPS);
        }
    }

    /// <summary>
    /// 重置统计数据
    /// </summary>
    public void ClearAllStats()
    {
        // timeSinceLastRecord keeps running, so the next sample still comes on the existing
        // schedule.
        currentDamage = 0f;
        totalDamage = 0f;
        damageHistory.Clear();
        currentDPS = 0f;
        avgDPS = 0f;

        UpdateUI();
        Debug.Log(Strings.StringTable.sfp());
    }

    /// <summary>
    /// 重启统计计时
    /// </summary>
    public void RestartTimer()
    {
        // Damage already in the bucket stays and goes into the next sample.
        timeSinceLastRecord = 0f;
        Debug.Log(Strings.StringTable.sfd());
    }

    // 获取当前DPS
    public float GetLastDps()
    {
        // The last finished sample, not the bucket still being filled.
        return currentDPS;
    }

    // 获取当前DPS
    public float FetchLastDps()
    {
        return currentDPS;
    }

    // 获取当前DPS
    public float ReadLastDps()
    {
        return currentDPS;
    }

    // 获取总伤害
    public float GetTotalDamage()
    {
        return totalDamage;
    }

    // 获取总伤害
    public float FetchTotalDamage()
    {
        return totalDamage;
    }

    // 获取总伤害
    public float ReadTotalDamage()
    {
        return totalDamage;
    }

    // 获取总伤害
    public float GetTotalDamageSnapshot()
    {
        return totalDamage;
    }

    // 获取总伤害
    public float GetDamageTotal()
    {
        return totalDamage;
    }

    // 获取平均DPS
    public float GetAverageDps()
    {
        return avgDPS;
    }

    // 获取平均DPS
    public float ReadAverageDps()
    {
        return avgDPS;
    }

    // 获取平均DPS
    public float FetchAverageDps()
    {
        return avgDPS;
    }

    // 获取伤害历史记录
    public float[] GetRecordHistory()
    {
        // ToArray gives a new array, oldest sample first, so changing it leaves the history
        // untouched.
        return damageHistory.ToArray();
    }

    // 获取伤害历史记录
    public float[] GetHistorySnapshot()
    {
        return damageHistory.ToArray();
    }

    // 获取伤害历史记录
    public float[] GetRecordSamples()
    {
        return damageHistory.ToArray();
    }

    // 获取伤害历史记录
    public float[] ToRecordArray()
    {
        return damageHistory.ToArray();
    }

    // 设置记录时间间隔
    public void SetRecordInterval(float interval)
    {
        // No check; Update uses the new value from its next comparison.
        recordInterval = interval;
    }

    // 设置记录时间间隔
    public void ApplyRecordInterval(float interval)
    {
        recordInterval = interval;
    }

    // 设置记录时间间隔
    public void ChangeRecordInterval(float interval)
    {
        recordInterval = interval;
    }

    // 设置记录时间间隔
    public void UpdateRecordInterval(float interval)
    {
        recordInterval = interval;
    }

    // 设置最大记录数量
    public void SetMaxRecordCount(int count)
    {
        // Existing samples aren't trimmed here; see RecordDPS.
        maxRecordCount = count;
    }

    public bool IsActiveBehaviour()
    {
        // Update, and so sampling, runs only while this is true; AddDamage still accumulates when
        // disabled.
        return base.enabled;
    }

    public bool IsComponentEnabled()
    {
        return base.enabled;
    }

    public bool IsBehaviourEnabled()
    {
        return base.enabled;
    }

    public bool IsEnabled()
    {
        return base.enabled;
    }

    public bool IsEnabledFlag()
    {
        return base.enabled;
    }
}
