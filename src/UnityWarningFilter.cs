/*
 * Makes itself Unity's global log handler, dropping warnings whose text contains any of several
 * pattern strings and passing everything else to the handler it replaced. The static instance and
 * isInitialized flag are shared across the lifecycle callbacks. AutoInitialize creates a
 * persistent object before the first scene loads, and Awake or OnEnable install the filter.
 * OnDisable or OnDestroy put the saved handler back, and the two logging methods reinstall the
 * filter when it has been reset.
 */
using UnityEngine;
using Strings;

/// <summary>
/// Unity日志过滤器 - 过滤SubMeshDescriptor等未来版本弃用警告
/// 通过全局配置过滤特定的弃用警告，不影响代码执行
/// </summary>
public class UnityWarningFilter : MonoBehaviour, ILogHandler
{
    /// <summary>
    /// 原始日志处理器
    /// </summary>
    private ILogHandler originalLogHandler;

    /// <summary>
    /// 实例引用
    /// </summary>
    private static UnityWarningFilter instance;

    /// <summary>
    /// 是否已初始化
    /// </summary>
    private static bool isInitialized = false;

    /// <summary>
    /// 初始化方法
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void AutoInitialize()
    {
        if (instance == null)
        {
            // AddComponent runs Awake at once while instance is still null, so Awake installs the
            // filter and the next assignment stores the same reference again.
            var go = new GameObject(StringTable.shv());
            instance = go.AddComponent<UnityWarningFilter>();
            DontDestroyOnLoad(go);
        }
    }

    /// <summary>
    /// 唤醒时安装日志过滤器
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            // A duplicate copy is removed, and its OnDestroy does nothing because instance does
            // not refer to it.
            Destroy(gameObject);
            return;
        }

        // 替换默认的日志处理器
        InstallLogFilter();
    }

    /// <summary>
    /// 启用时安装日志过滤器
    /// </summary>
    private void OnEnable()
    {
        // Re-enabling after OnDisable reinstalls the filter, since OnDisable cleared
        // isInitialized.
        if (!isInitialized && instance == this)
        {
            InstallLogFilter();
        }
    }

    /// <summary>
    /// 销毁时恢复默认日志处理器
    /// </summary>
    private void OnDestroy()
    {
        if (instance == this)
        {
            if (originalLogHandler != null && isInitialized)
            {
                Debug.unityLogger.logHandler = originalLogHandler;
            }
            instance = null;
            isInitialized = false;
        }
    }

    /// <summary>
    /// 禁用时恢复默认日志处理器
    /// </summary>
    private void OnDisable()
    {
        if (originalLogHandler != null && instance == this && isInitialized)
        {
            Debug.unityLogger.logHandler = originalLogHandler;
            isInitialized = false;
        }
    }

    /// <summary>
    /// 安装日志过滤器
    /// </summary>
    private void InstallLogFilter()
    {
        // This guard keeps the filter from saving itself as originalLogHandler, which would make
        // forwarding call back into this class without end.
        if (isInitialized)
            return;

        originalLogHandler = Debug.unityLogger.logHandler;
        Debug.unityLogger.logHandler = this;
        isInitialized = true;

        // The swap has already happened, so this message goes through this filter's LogFormat and
        // is forwarded because it is not a warning.
        Debug.Log(StringTable.sho());
    }

    /// <summary>
    /// 检查是否为需要过滤的SubMeshDescriptor警告
    /// </summary>
    private bool IsFilteredWarning(string message)
    {
        if (string.IsNullOrEmpty(message))
            return false;

        // 检查是否包含SubMeshDescriptor相关的弃用警告
        string[] warningPatterns = new string[]
        {
            StringTable.sij(),
            StringTable.sik(),
            StringTable.sil(),
            StringTable.sim(),
            StringTable.sin()
        };

        foreach (var pattern in warningPatterns)
        {
            // This is a case-sensitive substring match, and one matching pattern is enough to
            // suppress the warning.
            if (message.Contains(pattern))
                return true;
        }

        return false;
    }

    #region ILogHandler Implementation

    /// <summary>
    /// 过滤后的日志格式输出
    /// </summary>
    public void LogFormat(LogType logType, Object context, string format, params object[] args)
    {
        // 确保日志过滤器仍然有效
        if (!isInitialized || originalLogHandler == null)
        {
            InstallLogFilter();
        }

        // 只过滤Warning级别的SubMeshDescriptor相关消息
        if (logType == LogType.Warning)
        {
            // Formatting happens only when arguments exist, e.g. "{0} x" with ["a"] gives "a x".
            // Without arguments the raw format is checked, so literal braces never reach
            // string.Format.
            string message = args != null && args.Length > 0 ? string.Format(format, args) : format;
            if (IsFilteredWarning(message))
            {
                return; // 过滤掉这些警告，不显示
            }
        }

        // 其他所有消息正常输出
        if (originalLogHandler != null)
        {
            // Passed messages are forwarded with their original format and args, not the formatted
            // string.
            originalLogHandler.LogFormat(logType, context, format, args);
        }
    }

    /// <summary>
    /// 过滤后的异常处理
    /// </summary>
    public void LogException(System.Exception exception, Object context)
    {
        // 确保日志过滤器仍然有效
        if (!isInitialized || originalLogHandler == null)
        {
            InstallLogFilter();
        }

        // 异常和错误不过滤，直接输出
        if (originalLogHandler != null)
        {
            // Exceptions are never filtered, only forwarded.
            originalLogHandler.LogException(exception, context);
        }
    }

    #endregion
}
