/*
 * Collects timing samples per named operation and logs the call count, average, maximum and total
 * time for each operation once per interval, then clears them so each log covers only that window.
 * Awake keeps a single instance alive across scene loads. BeginMeasure returns a disposable scope
 * that times work with a Stopwatch. When the scope is disposed, it passes the elapsed microseconds
 * to that instance. Samples are dropped when no instance exists or monitoring is disabled.
 */
using UnityEngine;
using System.Diagnostics;
using System.Collections.Generic;

/// <summary>
/// 红点系统性能监控器
/// 用于监控红点系统的性能指标
/// </summary>
public class RedDotPerformanceMonitor : MonoBehaviour
{
    [Header("性能统计")]
    public bool enableMonitoring = true;
    public float updateInterval = 1.0f;
    /// <summary>
    /// Time.time of the last flush; it starts at 0, so the first flush happens once Time.time
    /// reaches updateInterval.
    /// </summary>
    private float lastUpdateTime;
    
    // 性能数据
    private Dictionary<string, PerformanceData> performanceData = new Dictionary<string, PerformanceData>();
    
    [System.Serializable]
    private struct PerformanceData
    {
        public int callCount;
        public long totalTime;  // 微秒
        public long maxTime;
        public float avgTime;
    }
    
    void Update()
    {
        if (enableMonitoring && Time.time - lastUpdateTime >= updateInterval)
        {
            PrintPerformanceStats();
            ResetPerformanceData();
            lastUpdateTime = Time.time;
        }
    }
    
    /// <summary>
    /// 打印性能统计信息
    /// </summary>
    private void PrintPerformanceStats()
    {
        // Nothing is logged when no samples arrived during the window.
        if (performanceData.Count == 0) return;
        
        UnityEngine.Debug.Log(Strings.StringTable.kbf());
        foreach (var kvp in performanceData)
        {
            PerformanceData data = kvp.Value;
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kbg(), kvp.Key, data.callCount) +
                    string.Format(Strings.StringTable.kbh(), data.avgTime) +
                    string.Format(Strings.StringTable.kbi(), data.maxTime) +
                    string.Format(Strings.StringTable.kbj(), data.totalTime));
        }
        UnityEngine.Debug.Log(Strings.StringTable.kbk());
    }
    
    /// <summary>
    /// 记录性能数据
    /// </summary>
    public void RecordSample(string operationName, long elapsedMicroseconds)
    {
        if (!enableMonitoring) return;
        
        if (!performanceData.ContainsKey(operationName))
        {
            performanceData[operationName] = new PerformanceData();
        }
        
        // PerformanceData is a struct, so this is a copy, and it must be written back to the
        // dictionary below or the updates are lost.
        PerformanceData data = performanceData[operationName];
        data.callCount++;
        data.totalTime += elapsedMicroseconds;
        data.maxTime = System.Math.Max(data.maxTime, elapsedMicroseconds);
        // Example: samples of 100 and 300 microseconds give a total of 400, a count of 2 and an
        // average of 200.
        data.avgTime = (float)data.totalTime / data.callCount;
        
        performanceData[operationName] = data;
    }
    
    private static RedDotPerformanceMonitor _instance;
    
    void Awake()
    {
        // Any later copy destroys its own GameObject, so only the first instance stays registered.
        if (Instance == null)
        {
            Instance = this;
            
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    public static RedDotPerformanceMonitor Instance
    {
        get { return _instance; }
        private set { _instance = value; }
    }
    
    public static RedDotPerformanceMonitor GetActiveMonitor()
    {
        return _instance;
    }
    
    public static RedDotPerformanceMonitor GetSharedMonitor()
    {
        return _instance;
    }
    
    public static RedDotPerformanceMonitor GetCurrentMonitor()
    {
        return _instance;
    }
    
    /// <summary>
    /// 开始性能计时
    /// </summary>
    public static System.IDisposable BeginMeasure(string operationName)
    {
        // Callers wrap work in a using block, and the sample is recorded when the scope is
        // disposed.
        return new MeasureScope(operationName);
    }
    
    /// <summary>
    /// 性能计时器
    /// </summary>
    private class MeasureScope : System.IDisposable
    {
        private string operationName;
        private Stopwatch stopwatch;
        
        public MeasureScope(string name)
        {
            operationName = name;
            stopwatch = Stopwatch.StartNew();
        }
        
        public void Dispose()
        {
            stopwatch.Stop();
            if (RedDotPerformanceMonitor.Instance != null)
            {
                // Multiplying before dividing keeps sub-tick precision; for example, 25000 ticks
                // at a frequency of 10000000 gives 2500 microseconds.
                RedDotPerformanceMonitor.Instance.RecordSample(
                    operationName, stopwatch.ElapsedTicks * 1000000L / Stopwatch.Frequency);
            }
        }
    }
    
    /// <summary>
    /// 重置性能数据
    /// </summary>
    private void ResetPerformanceData()
    {
        performanceData.Clear();
    }
}
