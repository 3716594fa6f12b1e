/*
 * Turns off raycast hits on UI Images and Texts that have no interaction of their own, so the
 * event system stops treating them as click targets. OptimizeAllRaycastTargets resets three
 * serialized counters, picks the Canvases and passes each one to OptimizeCanvas, which clears the
 * flags and bumps the counters. Start runs this once when optimizeOnStart is set, and both public
 * methods can also be run from the component's context menu. RestoreAllRaycastTargets sets the
 * flag back to true across every Canvas.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI 图片射线检测优化工具
/// 
/// 使用方法:
/// 将此脚本挂载到场景中的任意 GameObject 上
/// 运行时会自动禁用没有交互需求的 Image 的 raycastTarget
/// 
/// 适用于: 背景图片、装饰图片等纯展示用途的 Image
/// 不影响: Button、Toggle 等已有自己图形的组件
/// </summary>
public class UIImageRaycastOptimizer : MonoBehaviour
{
    [Header("优化设置")]
    [Tooltip("启动时自动优化")]
    public bool optimizeOnStart = true;

    /// <summary>
    /// If this is null or empty, every Canvas found in the loaded scenes is processed, inactive
    /// ones included.
    /// </summary>
    [Tooltip("优化的Canvas列表，留空则优化所有Canvas")]
    public Canvas[] targetCanvases;

    /// <summary>
    /// totalImagesChecked also counts Texts, and an element under nested Canvases is counted once
    /// for each enclosing Canvas.
    /// </summary>
    [Header("优化统计")]
    [SerializeField] private int totalImagesChecked = 0;
    [SerializeField] private int imagesOptimized = 0;
    [SerializeField] private int textsOptimized = 0;

    void Start()
    {
        if (optimizeOnStart)
        {
            OptimizeAllRaycastTargets();
        }
    }

    /// <summary>
    /// 优化所有图片的 raycastTarget
    /// </summary>
    [ContextMenu("优化所有RaycastTarget")]
    public void OptimizeAllRaycastTargets()
    {
        totalImagesChecked = 0;
        imagesOptimized = 0;
        textsOptimized = 0;

        Canvas[] canvases = targetCanvases != null && targetCanvases.Length > 0 
            ? targetCanvases 
            : FindObjectsOfType<Canvas>(true);

        foreach (Canvas canvas in canvases)
        {
            OptimizeCanvas(canvas);
        }

        Debug.Log($"<color=green>[UI优化]</color> 检查了 {totalImagesChecked} 个图片，优化了 {imagesOptimized} 个图片，{textsOptimized} 个文本");
    }

    /// <summary>
    /// 优化指定Canvas下的所有图片
    /// </summary>
    private void OptimizeCanvas(Canvas canvas)
    {
        if (canvas == null) return;

        // 处理所有 Image
        Image[] images = canvas.GetComponentsInChildren<Image>(true);
        foreach (Image img in images)
        {
            totalImagesChecked++;
            
            // 跳过有交互组件的（它们自己有 Image 处理）
            if (img.GetComponent<Selectable>() != null) continue; // Button, Toggle, Slider 等
            if (img.GetComponent<Button>() != null) continue;
            if (img.GetComponent<Toggle>() != null) continue;
            if (img.GetComponent<Slider>() != null) continue;
            if (img.GetComponent<Scrollbar>() != null) continue;
            if (img.GetComponent<Dropdown>() != null) continue;
            if (img.GetComponent<InputField>() != null) continue;
            // ScrollRect is not a Selectable, so it needs its own check to keep the Image on a
            // scroll view's object hittable for dragging.
            if (img.GetComponent<ScrollRect>() != null) continue;

            // 如果启用了 raycastTarget 但没有交互需求，禁用它
            if (img.raycastTarget)
            {
                img.raycastTarget = false;
                imagesOptimized++;
            }
        }

        // 处理所有 Text（如果不需要交互）
        Text[] texts = canvas.GetComponentsInChildren<Text>(true);
        foreach (Text txt in texts)
        {
            totalImagesChecked++;
            
            // 跳过有交互组件的
            if (txt.GetComponentInParent<Button>() != null) continue;
            
            if (txt.raycastTarget)
            {
                txt.raycastTarget = false;
                textsOptimized++;
            }
        }
    }

    /// <summary>
    /// 恢复所有Image的raycastTarget（用于调试）
    /// </summary>
    [ContextMenu("恢复所有RaycastTarget")]
    public void RestoreAllRaycastTargets()
    {
        // Ignores targetCanvases and sets true on every Image and Text, including ones that were
        // false before any optimization. An element under nested Canvases is switched on the first
        // visit only, so restored counts it once.
        Canvas[] canvases = FindObjectsOfType<Canvas>(true);
        int restored = 0;

        foreach (Canvas canvas in canvases)
        {
            foreach (Image img in canvas.GetComponentsInChildren<Image>(true))
            {
                if (!img.raycastTarget)
                {
                    img.raycastTarget = true;
                    restored++;
                }
            }
            foreach (Text txt in canvas.GetComponentsInChildren<Text>(true))
            {
                if (!txt.raycastTarget)
                {
                    txt.raycastTarget = true;
                    restored++;
                }
            }
        }

        Debug.Log($"<color=green>[UI优化]</color> 恢复了 {restored} 个 raycastTarget");
    }
}
