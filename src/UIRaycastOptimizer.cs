/*
 * Keeps each canvas's GraphicRaycaster enabled only while that canvas counts as visible, so hidden
 * canvases stop taking UI raycasts. Start collects raycasters from every canvas, inactive ones
 * included, and applies the visibility rule once; Update then reapplies it every checkInterval
 * seconds while enableOptimization is on. The cached list changes only in RebuildRaycasterList, so
 * UI created later is ignored until ForceRefreshRaycastersNow runs. The Enable and Disable methods
 * set a flag directly, but the next periodic check can overwrite it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI射线检测优化器
/// 通过动态管理GraphicRaycaster的启用状态，避免射线检测穿透到下层UI
/// 原理：
/// 1. 检测当前显示的Canvas
/// 2. 禁用不可见Canvas下的GraphicRaycaster
/// 3. 动态响应UI显示状态变化
/// </summary>
public class UIRaycastOptimizer : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this slot; any later one destroys its own GameObject.
    /// </summary>
    public static UIRaycastOptimizer Instance { get; private set; }
    
    [Tooltip("是否启用优化")]
    public bool enableOptimization = true;
    [Header("优化设置")]
    [Tooltip("检查间隔（秒），不需要每帧检查")]
    public float checkInterval = 0.5f;
    
    // 缓存所有Canvas及其状态
    [ReadOnly]
    private List<GraphicRaycaster> allRaycasters = new List<GraphicRaycaster>();
    [ReadOnly]
    private Dictionary<GraphicRaycaster, bool> raycasterStates = new Dictionary<GraphicRaycaster, bool>();
    
    private float lastCheckTime = 0f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // 初始化时收集所有GraphicRaycaster
        RebuildRaycasterList();
        // 初始检查
        UpdateRaycasterStates();
    }

    void Update()
    {
        // When switched off, raycasters keep whatever states were last applied; nothing restores
        // them.
        if (!enableOptimization) return;

        // 定期检查状态，而不是每帧都检查
        if (Time.time - lastCheckTime >= checkInterval)
        {
            lastCheckTime = Time.time;
            UpdateRaycasterStates();
        }
    }

    /// <summary>
    /// 收集场景中所有的GraphicRaycaster
    /// </summary>
    public void RebuildRaycasterList()
    {
        allRaycasters.Clear();
        raycasterStates.Clear();

        // 获取所有Canvas
        Canvas[] allCanvases = FindObjectsOfType<Canvas>(true);
        foreach (var canvas in allCanvases)
        {
            var raycaster = canvas.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                allRaycasters.Add(raycaster);
                raycasterStates[raycaster] = raycaster.enabled;
            }
        }

        Debug.Log($"UIRaycastOptimizer: 收集到 {allRaycasters.Count} 个GraphicRaycaster");
    }

    /// <summary>
    /// 更新所有GraphicRaycaster的状态
    /// 逻辑：Canvas在显示状态下的Raycaster启用，不显示的禁用
    /// </summary>
    private void UpdateRaycasterStates()
    {
        int disabledCount = 0;
        
        foreach (var raycaster in allRaycasters)
        {
            // Unity's null comparison also skips raycasters destroyed after collection.
            if (raycaster == null) continue;

            Canvas canvas = raycaster.GetComponent<Canvas>();
            if (canvas == null) continue;

            // 判断Canvas是否可见
            // 检查条件：
            // 1. Canvas的enabled属性
            // 2. Canvas的gameObject.activeInHierarchy
            bool canvasVisible = canvas.enabled && canvas.gameObject.activeInHierarchy;
            
            // 可选：检查CanvasGroup的alpha是否为0
            var canvasGroup = canvas.GetComponent<CanvasGroup>();
            // Only an exact alpha of 0 hides the canvas; 0.01 still counts as visible.
            if (canvasGroup != null && canvasGroup.alpha == 0)
            {
                canvasVisible = false;
            }

            // 只有当状态改变时才更新，避免不必要的操作
            if (raycaster.enabled != canvasVisible)
            {
                raycaster.enabled = canvasVisible;
                if (!canvasVisible) disabledCount++;
            }
        }
    }

    /// <summary>
    /// 立即按Canvas的显示状态更新所有Raycaster
    /// </summary>
    public void SyncRaycasterStates()
    {
        UpdateRaycasterStates();
    }

    /// <summary>
    /// 强制禁用某个Canvas的Raycaster
    /// </summary>
    public void DisableCanvasRaycasterFlag(Canvas canvas)
    {
        if (canvas == null) return;
        
        var raycaster = canvas.GetComponent<GraphicRaycaster>();
        if (raycaster != null)
        {
            // This holds only until the next periodic check, which sets the flag from visibility
            // again.
            raycaster.enabled = false;
        }
    }

    /// <summary>
    /// 强制启用某个Canvas的Raycaster
    /// </summary>
    public void EnableCanvasRaycasterFlag(Canvas canvas)
    {
        if (canvas == null) return;
        
        var raycaster = canvas.GetComponent<GraphicRaycaster>();
        if (raycaster != null)
        {
            raycaster.enabled = true;
        }
    }

    /// <summary>
    /// 显示当前所有Raycaster的状态（调试用）
    /// </summary>
    [ContextMenu("显示所有Raycaster状态")]
    public void LogRaycasterStatusList()
    {
        Debug.Log("========== [UIRaycastOptimizer] Raycaster状态 ==========");
        foreach (var raycaster in allRaycasters)
        {
            if (raycaster != null)
            {
                Canvas canvas = raycaster.GetComponent<Canvas>();
                string canvasName = canvas != null ? canvas.gameObject.name : "Unknown";
                string raycasterState = raycaster.enabled ? "启用" : "禁用";
                // This label checks only activeInHierarchy, so it can disagree with the rule that
                // also checks canvas.enabled and CanvasGroup alpha.
                string canvasState = canvas != null && canvas.gameObject.activeInHierarchy ? "可见" : "不可见";
                
                Debug.Log($"  - {canvasName}: Raycaster={raycasterState}, Canvas={canvasState}");
            }
        }
    }

    /// <summary>
    /// 强制刷新Raycaster列表（在动态创建/销毁UI后调用）
    /// </summary>
    [ContextMenu("强制刷新Raycaster列表")]
    public void ForceRefreshRaycastersNow()
    {
        // Rebuilding first means newly found raycasters get their state applied right away.
        RebuildRaycasterList();
        UpdateRaycasterStates();
        Debug.Log("[UIRaycastOptimizer] 已强制刷新Raycaster列表");
    }
}
