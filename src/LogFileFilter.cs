/*
 * Copies Unity's log output into a file under the persistent data path, leaving out warnings that
 * contain any filter keyword. The first component to wake keeps itself across scene loads, loads
 * the starting keywords, sets the path and subscribes HandleLog to the threaded log event; later
 * copies destroy themselves. HandleLog can run on any thread, so the writer is opened lazily and
 * used under one lock, and OnDestroy unsubscribes and closes it. All state is static and shared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class LogFileFilter : MonoBehaviour
{
    // 单例实例
    private static LogFileFilter Instance;
    
    // 要过滤的关键词列表
    private static List<string> filterKeywords = new List<string>();
    
    // 日志存储路径
    private static string logFilePath;
    
    // 日志文件写入器（主线程与其他线程都会写日志，写入时加锁）
    private static StreamWriter logWriter;
    private static readonly object logWriterLock = new object();
    
    // 是否已经初始化
    private static bool isInitialized = false;

    /// <summary>
    /// Runs once before the type is first used, ahead of any Awake.
    /// </summary>
    static LogFileFilter()
    {
        AppBootstrap.Bootstrapper.Initialize();
    }

    // 在游戏启动时自动初始化并拦截日志
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Awake()
    {
        // Unity treats a destroyed instance as null, so a later copy can take over Instance, but
        // InitializeLogFile then returns early because isInitialized stays true.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            InitializeLogFile();
        }
        else if (Instance != this)
        {
            // The copy's OnDestroy closes the shared writer and sets it to null; the next write
            // reopens it in append mode.
            Destroy(gameObject);
        }
    }

    // 初始化日志文件
    private void InitializeLogFile()
    {
        if (isInitialized)
            return;

        // 初始化过滤关键词
        InitializeFilterKeywords();

        // 设置日志存储路径
        logFilePath = Path.Combine(Application.persistentDataPath, Strings.StringTable.sfw());
        
        // 拦截所有日志输出
        Application.logMessageReceivedThreaded += HandleLog;
        Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None); // 不需要堆栈跟踪，提高性能
        
        isInitialized = true;
        
        // Logged after subscribing, so this message itself reaches the file.
        Debug.Log(Strings.StringTable.sfx());
    }

    // 处理日志的回调
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        // 忽略包含过滤关键词的警告日志
        if (type == LogType.Warning && ShouldIgnoreLog(logString))
        {
            // Filtered warnings return before the lock and never touch the file.
            return;
        }
        
        // 写入所有其他日志
        WriteToLogFile(logString, stackTrace, type);
    }

    // 检测是否应该忽略该日志
    private bool ShouldIgnoreLog(string logString)
    {
        if (string.IsNullOrEmpty(logString))
            return false;

        // Matching ignores case only for keywords stored in lower case; the public add methods
        // lower them, the starting ones are stored as returned.
        string lowerLogString = logString.ToLower();
        
        // 检查是否包含要过滤的关键词
        foreach (string keyword in filterKeywords)
        {
            if (lowerLogString.Contains(keyword))
            {
                return true;
            }
        }

        return false;
    }

    // 写入日志文件
    private void WriteToLogFile(string logString, string stackTrace, LogType type)
    {
        // The same lock guards OnDestroy, so closing can't interleave with opening, writing or
        // flushing.
        lock (logWriterLock)
        try
        {
            // 初始化文件写入器
            if (logWriter == null)
            {
                // If opening throws, the catch leaves logWriter null and the next log tries again.
                logWriter = new StreamWriter(logFilePath, true, System.Text.Encoding.UTF8);
            }

            // 格式化日志内容
            string timestamp = DateTime.Now.ToString(Strings.StringTable.sgq());
            string logEntry = string.Format(Strings.StringTable.sgr(), timestamp, type, logString);
            
            // 对于错误日志，添加堆栈跟踪信息
            if (!string.IsNullOrEmpty(stackTrace) && type == LogType.Error)
            {
                // Only Error entries get the stack trace; other types, Exception included, are
                // written as one line.
                logEntry += Strings.StringTable.hxa() + stackTrace;
            }

            // 写入文件
            logWriter.WriteLine(logEntry);
            logWriter.Flush(); // 立即刷新缓冲区，确保日志及时写入
        }
        catch (Exception)
        {
            // 避免日志写入失败导致的无限循环
        }
    }

    // 在游戏关闭时关闭日志文件并恢复日志拦截
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnDestroy()
    {
        // 取消日志拦截
        Application.logMessageReceivedThreaded -= HandleLog;
        
        // 关闭文件写入器
        lock (logWriterLock)
        if (logWriter != null)
        {
            logWriter.Close();
            logWriter = null;
        }
    }

    // 手动添加过滤关键词
    public static void AddFilterKeyword(string keyword)
    {
        // Keywords are dropped while no instance has woken. Lowering before Contains keeps case
        // variants of one word from being stored twice.
        if (Instance != null && !string.IsNullOrEmpty(keyword))
        {
            lock (filterKeywords)
            {
                if (!filterKeywords.Contains(keyword.ToLower()))
                {
                    filterKeywords.Add(keyword.ToLower());
                }
            }
        }
    }

    // 获取日志文件路径
    public static string GetLogFilePath()
    {
        // Null until the first instance initializes.
        return logFilePath;
    }

    // 初始化过滤关键词
    private void InitializeFilterKeywords()
    {
        // Added as returned, with no lowering or duplicate check.
        filterKeywords.Add(Strings.StringTable.sgs());
        filterKeywords.Add(Strings.StringTable.sgt());
        filterKeywords.Add(Strings.StringTable.sgu());
        filterKeywords.Add(Strings.StringTable.sgv());
        filterKeywords.Add(Strings.StringTable.sgw());
        filterKeywords.Add(Strings.StringTable.sgx());
    }

    // 添加过滤关键词
    public static void RegisterFilterKeyword(string keyword)
    {
        // Same behaviour as AddFilterKeyword and AddBlockedKeyword.
        if (Instance != null && !string.IsNullOrEmpty(keyword))
        {
            lock (filterKeywords)
            {
                if (!filterKeywords.Contains(keyword.ToLower()))
                {
                    filterKeywords.Add(keyword.ToLower());
                }
            }
        }
    }

    // 添加过滤关键词
    public static void AddBlockedKeyword(string keyword)
    {
        if (Instance != null && !string.IsNullOrEmpty(keyword))
        {
            lock (filterKeywords)
            {
                if (!filterKeywords.Contains(keyword.ToLower()))
                {
                    filterKeywords.Add(keyword.ToLower());
                }
            }
        }
    }
}
