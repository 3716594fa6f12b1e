/*
 * Makes sure a red-dot manager exists once the scene is running, and adds inspector and keyboard
 * hooks for testing it. Start launches a coroutine that waits one frame and creates a new
 * GameObject with a RedDotManager if RedDotManager.Instance is null. After 0.1 seconds it checks
 * the main menu's red-point references and logs what it finds. The ContextMenu methods either
 * re-run that coroutine or log the counts for two category keys from Strings.StringTable. When
 * enableTestButtons is on, Update polls two keys that trigger test dots or reset every dot.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 红点系统初始化器
/// 用于确保红点系统在游戏启动时正确初始化
/// </summary>
public class RedDotSystemInitializer : MonoBehaviour
{
    /// <summary>
    /// When this is false, Update returns at once, so neither test key is ever read.
    /// </summary>
    [Header("测试功能")]
    public bool enableTestButtons = false;
    /// <summary>
    /// Read with GetKeyDown, so holding the key fires only once per press.
    /// </summary>
    public KeyCode triggerTestKey = KeyCode.T;
    public KeyCode clearAllKey = KeyCode.C;

    void Start()
    {
        // Running the check as a coroutine lets it wait one frame, so a RedDotManager made by
        // another object's Awake or Start is seen before a second one is created.
        StartCoroutine(EnsureRedDotSystemInitialized());
    }

    /// <summary>
    /// 检查并初始化红点系统
    /// </summary>
    IEnumerator EnsureRedDotSystemInitialized()
    {
        yield return null;

        // 检查红点管理器是否存在
        if (RedDotManager.Instance == null)
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kcv());
            
            // 创建红点管理器
            GameObject managerObj = new GameObject(Strings.StringTable.kcw());
            RedDotManager manager = managerObj.AddComponent<RedDotManager>();
            
            UnityEngine.Debug.Log(Strings.StringTable.kcx());
        }
        else
        {
            UnityEngine.Debug.Log(Strings.StringTable.kcy());
        }
        
        // 延迟一段时间后检查UI状态
        yield return new WaitForSeconds(0.1f);
        // Runs only after the 0.1 second wait, and only logs; it changes no UI state.
        CheckUIStatus();
    }

    /// <summary>
    /// 显示系统状态
    /// </summary>
    [ContextMenu("显示系统状态")]
    public void ShowCountsForDefaultKeys()
    {
        if (RedDotManager.Instance != null)
        {
            // These are the same two category keys that TestTriggerRedDot registers its test dots
            // under, so this log pairs with the trigger key.
            int registeredPanels = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.GetString211());
            int pendingNodes = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.hlv());
            // The format string gets the two counts in this order: the first key's count, then the
            // second key's.
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kcz(), registeredPanels, pendingNodes));
        }
        else
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kda());
        }
    }

    /// <summary>
    /// 显示系统状态
    /// </summary>
    [ContextMenu("显示系统状态")]
    public void ShowCountsForKeysB()
    {
        // Works the same way as ShowCountsForDefaultKeys and differs only in the key strings it
        // reads.
        if (RedDotManager.Instance != null)
        {
            int registeredPanels = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kdb());
            int pendingNodes = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kdc());
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kdd(), registeredPanels, pendingNodes));
        }
        else
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kde());
        }
    }

    /// <summary>
    /// 显示系统状态
    /// </summary>
    [ContextMenu("显示系统状态")]
    public void ShowCountsForKeysC()
    {
        if (RedDotManager.Instance != null)
        {
            int registeredPanels = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kdf());
            int pendingNodes = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kdg());
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kdh(), registeredPanels, pendingNodes));
        }
        else
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kdi());
        }
    }

    /// <summary>
    /// 检查UI控制器状态
    /// </summary>
    void CheckUIStatus()
    {
        // If the controller or its uIMainMenu is null, the whole check is skipped and nothing is
        // logged.
        if (UIController.Instance?.uIMainMenu != null)
        {
            UIMainMenu mainMenu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            if (mainMenu != null)
            {
                // The two references are checked separately, so both warnings can appear. The
                // summary log below still runs after any warning.
                if (mainMenu.monster_red_point == null)
                {
                    UnityEngine.Debug.LogWarning(Strings.StringTable.kdm());
                }
        
                if (mainMenu.decorate_red_point == null)
                {
                    UnityEngine.Debug.LogWarning(Strings.StringTable.kdn());
                }
                
                UnityEngine.Debug.Log(Strings.StringTable.kdo());
            }
        }
    }
    
    /// <summary>
    /// 手动初始化红点系统
    /// </summary>
    [ContextMenu("手动初始化小红点系统")]
    public void ManualInitialize()
    {
        // Starts a new coroutine on each call, which repeats the one-frame wait, the manager check
        // and the delayed UI check.
        StartCoroutine(EnsureRedDotSystemInitialized());
    }
    
    void Update()
    {
        if (!enableTestButtons) return;
        
        if (Input.GetKeyDown(triggerTestKey))
        {
            TestTriggerRedDot();
        }
        
        // Both keys are checked in the same frame. If both are pressed together, the trigger runs
        // first and the reset then clears what it set.
        if (Input.GetKeyDown(clearAllKey))
        {
            TestClearAllRedDots();
        }
    }

    /// <summary>
    /// 显示系统状态
    /// </summary>
    [ContextMenu("显示系统状态")]
    public void ShowCountsForKeysD()
    {
        if (RedDotManager.Instance != null)
        {
            int registeredPanels = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.keh());
            int pendingNodes = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kei());
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kej(), registeredPanels, pendingNodes));
        }
        else
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kek());
        }
    }

    /// <summary>
    /// 测试触发小红点
    /// </summary>
    void TestTriggerRedDot()
    {
        if (RedDotManager.Instance != null)
        {
            // Each test dot is registered under a category before it is triggered, first for the
            // first key pair and then for the second.
            RedDotManager.Instance.RegisterRedDot(Strings.StringTable.kel(), Strings.StringTable.GetString211());
            RedDotManager.Instance.TriggerRedDot(Strings.StringTable.kel());
            
            RedDotManager.Instance.RegisterRedDot(Strings.StringTable.kem(), Strings.StringTable.hlv());
            RedDotManager.Instance.TriggerRedDot(Strings.StringTable.kem());
            
            UnityEngine.Debug.Log(Strings.StringTable.ken());
        }
    }

    /// <summary>
    /// 手动初始化红点系统
    /// </summary>
    [ContextMenu("手动初始化小红点系统")]
    public void ManualInitializeAlt()
    {
        // Does the same thing as ManualInitialize.
        StartCoroutine(EnsureRedDotSystemInitialized());
    }

    /// <summary>
    /// 显示系统状态
    /// </summary>
    [ContextMenu("显示系统状态")]
    public void ShowCountsForKeysE()
    {
        if (RedDotManager.Instance != null)
        {
            int registeredPanels = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kfc());
            int pendingNodes = RedDotManager.Instance.GetCategoryCount(Strings.StringTable.kfd());
            UnityEngine.Debug.Log(string.Format(Strings.StringTable.kfe(), registeredPanels, pendingNodes));
        }
        else
        {
            UnityEngine.Debug.LogWarning(Strings.StringTable.kff());
        }
    }
    
    /// <summary>
    /// 测试清除所有小红点
    /// </summary>
    void TestClearAllRedDots()
    {
        if (RedDotManager.Instance != null)
        {
            // If the manager is missing, nothing is reset and nothing is logged.
            RedDotManager.Instance.ResetAllRedDots();
            UnityEngine.Debug.Log(Strings.StringTable.kfh());
        }
    }
}
