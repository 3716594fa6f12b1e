/*
 * Feeds a looping scroll list with hero rows and lets the player sort, move and resize the panel
 * that holds it. Start registers the component as the LoopScrollRect's prefab and data source, so
 * the list asks it for pooled row objects and hands each row a cell index; rows read their hero
 * back through GetHero. RefreshHeroList gathers heroes from TownMng, sorts them by the dropdown
 * choice and the direction toggle, then either redraws the visible rows or refills the list.
 * SetUpHandles gives the drag and resize handles EventTrigger entries, and each gesture keeps its
 * state in flags and values captured when the drag starts. The panel must be active before a
 * refresh, since RefreshHeroList returns early while this object is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// 英雄管理面板
/// 用于显示和管理英雄列表，支持滚动和排序功能
/// </summary>
[RequireComponent(typeof(LoopScrollRect))]
[DisallowMultipleComponent]
public class PnHeroManager : MonoBehaviour,
    LoopScrollDataSource, LoopScrollPrefabSource
{
    #region 成员变量
    
    /// <summary>
    /// 单例实例
    /// </summary>
    public static PnHeroManager Instance;
    
    /// <summary>
    /// 英雄管理节点
    /// </summary>
    public GameObject pn_heroManager;
    
    /// <summary>
    /// 列表项预制体
    /// </summary>
    public GameObject item;
    
    /// <summary>
    /// 移动手柄
    /// </summary>
    public Button btn_move_handle;
    
    /// <summary>
    /// 关闭按钮
    /// </summary>
    public Button btn_close;
    
    /// <summary>
    /// 缩放手柄
    /// </summary>
    public Button btn_scale;
    
    /// <summary>
    /// 排序下拉菜单
    /// </summary>
    public TMP_Dropdown dropdown_sort;
    
    /// <summary>
    /// 排序切换按钮
    /// </summary>
    public Button btn_sort;
    
    /// <summary>
    /// 主面板背景
    /// </summary>
    public Transform main_bg;
    
    /// <summary>
    /// 基因祝福数量背景
    /// </summary>
    public Transform gene_bless_count_bg;
    
    /// <summary>
    /// 英雄基因祝福数量显示A
    /// </summary>
    public TextMeshProUGUI gene_a_value;
    
    /// <summary>
    /// 英雄基因祝福数量显示B
    /// </summary>
    public TextMeshProUGUI gene_b_value;
    
    /// <summary>
    /// 英雄基因祝福数量显示C
    /// </summary>
    public TextMeshProUGUI gene_c_value;
    
    /// <summary>
    /// 英雄基因祝福数量显示D
    /// </summary>
    public TextMeshProUGUI gene_d_value;
    
    /// <summary>
    /// 基因祝福数量背景普通
    /// </summary>
    public Sprite gene_bless_count_bg_normal;
    
    /// <summary>
    /// 基因祝福数量背景祝福
    /// </summary>
    public Sprite gene_bless_count_bg_bless;
    
    /// <summary>
    /// 排序按钮图标
    /// </summary>
    public Sprite sort_ascending;
    
    /// <summary>
    /// 排序按钮图标
    /// </summary>
    public Sprite sort_descending;
    
    /// <summary>
    /// 对象池，用于存储和复用列表项对象
    /// </summary>
    private Stack<Transform> pool = new Stack<Transform>();
    
    /// <summary>
    /// 英雄列表数据
    /// </summary>
    private List<HeroManager> heros = new List<HeroManager>();
    
    /// <summary>
    /// 当前排序选项
    /// </summary>
    private int cur_sort_option = 0;
    
    /// <summary>
    /// 当前排序方向
    /// </summary>
    private bool cur_sort_ascending = false;
    
    /// <summary>
    /// 是否需要执行初始化
    /// </summary>
    private bool needs_init = true;
    
    /// <summary>
    /// 存储原始排序选项文本
    /// </summary>
    private List<string> sort_option_texts = new List<string>();
    
    /// <summary>
    /// 英雄管理面板主背景RectTransform
    /// </summary>
    private RectTransform panelRect;
    
    /// <summary>
    /// pn_heroManager面板RectTransform
    /// </summary>
    private RectTransform heroManagerRect;
    
    /// <summary>
    /// Canvas引用
    /// </summary>
    private Canvas parentCanvas;
    
    /// <summary>
    /// Canvas的RectTransform
    /// </summary>
    private RectTransform canvasRect;
    
    /// <summary>
    /// 拖动偏移量
    /// </summary>
    private Vector2 dragOffset;
    
    /// <summary>
    /// 是否正在拖动
    /// </summary>
    private bool isDragging = false;
    
    /// <summary>
    /// 缩放手柄初始高度
    /// </summary>
    private float initialScaleHeight = 0f;
    
    /// <summary>
    /// 缩放手柄初始触摸Y坐标
    /// </summary>
    private float initialTouchY = 0f;
    
    /// <summary>
    /// 是否正在缩放
    /// </summary>
    private bool isScaling = false;
    
    #endregion

    #region 主要函数
    
    /// <summary>
    /// 当前排序选项
    /// </summary>
    public int SortMode
    {
        // Read-only here. The value changes only when the dropdown reports a new choice through
        // OnSortChanged, and it selects one of the comparer cases 0 to 7 in SortHeroList.
        get {
            return cur_sort_option;
        }
    }

    /// <summary>
    /// 从对象池获取列表项，池为空时新建
    /// </summary>
    public UnityEngine.GameObject AcquireBarCell(int _idx)
    {
        // Without a prefab no row can be made, so an error is logged and the caller receives null
        // instead of an exception.
        if (item == null)
        {
            Debug.LogError("item未设置");
            return null;
        }
        
        // Rows come back through RecycleBarCell onto a stack, so the most recently returned row is
        // reused first. A new instance is made only when none are waiting. The index argument does
        // not affect which object is chosen.
        if (pool.Count == 0)
        {
            var item_obj = GameObject.Instantiate(item);
            if (item_obj == null)
            {
                Debug.LogError("GameObject.Instantiate创建对象失败");
                return null;
            }
            return item_obj;
        }
        else
        {
            // Pooled rows were deactivated when they were returned, so they are switched on before
            // being handed out. Freshly instantiated rows keep the prefab's own active state.
            var item_obj = pool.Pop();
            item_obj.gameObject.SetActive(true);
            return item_obj.gameObject;
        }
    }
    /// <summary>
    /// Entry point for LoopScrollPrefabSource. The scroll rect calls this, and it forwards to
    /// AcquireBarCell.
    /// </summary>
    public UnityEngine.GameObject GetObject(int _idx) => AcquireBarCell(_idx);
    
    /// <summary>
    /// 归还对象到对象池
    /// </summary>
    /// <param name="trans">要归还的Transform</param>
    public void RecycleBarCell(Transform trans)
    {
        // The row is first asked to reset itself through an optional Init message. It is then
        // hidden and moved under this component's transform with its local values kept
        // (worldPositionStays false), so it no longer sits in the scroll content. Rows with no
        // Init receiver go into the pool unchanged.
        trans.SendMessage("Init", SendMessageOptions.DontRequireReceiver);
        trans.gameObject.SetActive(false);
        trans.SetParent(this.transform, false);
        pool.Push(trans);
    }
    /// <summary>
    /// Entry point for LoopScrollPrefabSource; forwards to RecycleBarCell.
    /// </summary>
    public void ReturnObject(Transform trans) => RecycleBarCell(trans);
    
    /// <summary>
    /// 设置指定Transform对象的索引。
    /// </summary>
    public void SetCellIndex(Transform _item, int _idx)
    {
        // Rows that carry a BarHeroManager get the index through a direct call. Any other row
        // receives the same index through a ScrollCellIndex message, which is dropped without
        // error if nothing handles it.
        BarHeroManager heroManager = _item.GetComponent<BarHeroManager>();
        if (heroManager != null)
        {
            heroManager.ScrollCellIndex(_idx);
        }
        else
        {
            _item.SendMessage("ScrollCellIndex", _idx, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Entry point for LoopScrollDataSource; forwards to SetCellIndex.
    /// </summary>
    public void ProvideData(Transform _item, int _idx) => SetCellIndex(_item, _idx);
    
    /// <summary>
    /// 获取指定索引的英雄
    /// </summary>
    /// <param name="_idx">索引</param>
    /// <returns>英雄对象，索引无效时返回null</returns>
    public HeroManager GetHero(int _idx)
    {
        // Indices follow the order left by the last sort in RefreshHeroList, so index 0 is the
        // first row shown. Negative indices, or indices at or past the count, give null rather
        // than throwing. This means a row still holding an index from an older, longer list gets
        // null.
        if (_idx >= 0 && _idx < heros.Count)
        {
            return heros[_idx];
        }
        return null;
    }
    
    /// <summary>
    /// 初始化函数
    /// </summary>
    public void InitializeSingleton()
    {
        // Within this class the static Instance is assigned only here, not in Start, so it stays
        // null until this method runs. A later call from another component replaces it.
        Instance = this;
    }
    
    /// <summary>
    /// 切换面板的激活状态
    /// 如果当前激活则关闭，如果当前关闭则打开
    /// </summary>
    public void TogglePanel()
    {
        if (pn_heroManager != null)
        {
            // The state is read before the flip, so the branch below can tell that the panel was
            // closed and has just been opened.
            bool isActive = pn_heroManager.activeSelf;
            pn_heroManager.SetActive(!isActive);
            
            // Only opening does extra work: the list is rebuilt and the sort captions are
            // translated again. RefreshHeroList returns early while this object is inactive, so
            // the activation has to come first.
            if (!isActive && pn_heroManager.activeSelf)
            {
                RefreshHeroList();
                UpdateCurrentSortText();
                
                // Only the first opening schedules a scroll back to the start. Later openings keep
                // the position that RefreshHeroList restores.
                if (needs_init)
                {
                    StartCoroutine(ResetScrollPositionDelayed());
                    needs_init = false;
                }
            }
        }
    }
    
    /// <summary>
    /// 显示英雄管理面板
    /// </summary>
    public void ShowHeroPanelView()
    {
        // Does nothing when the panel is already showing, so repeated calls neither re-sort the
        // list nor reset the scroll. The opening steps match the open branch of TogglePanel.
        if (pn_heroManager != null && !pn_heroManager.activeSelf)
        {
            pn_heroManager.SetActive(true);
            RefreshHeroList();
            UpdateCurrentSortText();
            
            if (needs_init)
            {
                StartCoroutine(ResetScrollPositionDelayed());
                needs_init = false;
            }
        }
    }
    
    /// <summary>
    /// 隐藏英雄管理面板
    /// </summary>
    public void ClosePanel()
    {
        // Hiding leaves the hero list, the pool and the scroll position as they are. The next
        // opening compares the new list against them.
        if (pn_heroManager != null && pn_heroManager.activeSelf)
        {
            pn_heroManager.SetActive(false);
        }
    }
    
    /// <summary>
    /// 菜单排序选项改变
    /// </summary>
    /// <param name="index">排序选项索引</param>
    private void OnSortChanged(int index)
    {
        // The dropdown index is stored as given. An index with no matching case in SortHeroList
        // leaves the heroes in TownMng order. Captions are updated before the list, so the shown
        // label matches the new choice.
        Debug.Log("排序改变为: " + index);
        cur_sort_option = index;
        UpdateCurrentSortText();
        RefreshHeroList();
    }
    
    /// <summary>
    /// 菜单关闭
    /// </summary>
    private void MenuClosed()
    {
        // Wired to the close button in Start.
        pn_heroManager.SetActive(false);
    }
    
    /// <summary>
    /// 菜单排序按钮点击
    /// </summary>
    private void OnSortButtonClicked()
    {
        // Each click flips between ascending and descending. The starting direction is descending
        // because the flag begins false. The icon is swapped before the list is sorted again.
        cur_sort_ascending = !cur_sort_ascending;
        UpdateSortButtonIcon();
        RefreshHeroList();
    }
    
    /// <summary>
    /// 更新英雄排序选项的文本显示（使用国际化翻译）
    /// </summary>
    private void TranslateSortOptions()
    {
        // Translation needs the dropdown and the localisation controller. Without either, the
        // options keep their current text.
        if (dropdown_sort == null || MainController.Instance == null || MainController.Instance.i18N_Controller == null)
            return;
        
        if (dropdown_sort.options == null || dropdown_sort.options.Count == 0)
            return;
        
        // 保存原始文本（仅第一次）
        if (sort_option_texts.Count == 0)
        {
            // The untranslated option texts are captured once, on the first call that finds
            // options, and later calls translate from this cache. This avoids feeding an already
            // translated string back into TryTranslate.
            sort_option_texts.Clear();
            foreach (var option in dropdown_sort.options)
            {
                sort_option_texts.Add(option.text);
            }
        }
        
        // 更新每个选项的显示文本
        for (int i = 0; i < dropdown_sort.options.Count && i < sort_option_texts.Count; i++)
        {
            // Blank source entries are skipped and keep whatever text the option already has. The
            // loop stops at the shorter of the live options and the cache, so options added after
            // the first capture are not translated.
            if (!string.IsNullOrEmpty(sort_option_texts[i]))
            {
                dropdown_sort.options[i].text = MainController.Instance.i18N_Controller.TryTranslate(sort_option_texts[i], null);
            }
        }
        
        // Redraws the dropdown caption from the updated option text.
        dropdown_sort.RefreshShownValue();
    }
    
    /// <summary>
    /// 菜单面板拖动处理
    /// </summary>
    private void OnHandleDrag(PointerEventData eventData)
    {
        // The panel moves only while a drag that OnDragBegin accepted is in progress, and only
        // after SetUpHandles found the panel and canvas rectangles.
        if (!isDragging || panelRect == null || canvasRect == null)
            return;
        
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint))
        {
            // Subtracting the offset recorded at drag start keeps the grab point under the
            // pointer. Example: a pointer at (300, 200) over a panel at (250, 180) gives an offset
            // of (50, 20); moving the pointer to (400, 260) places the panel at (350, 240).
            Vector2 newPosition = localPoint - dragOffset;
            panelRect.anchoredPosition = newPosition;
            
            // The panel is clamped on every move, so it does not end a frame outside the canvas.
            ClampBackgroundToCanvas();
        }
    }
    
    /// <summary>
    /// 主面板高度超出Canvas时，将其高度限制在Canvas范围内
    /// </summary>
    public void FitBackgroundHeight()
    {
        if (panelRect == null || canvasRect == null)
            return;
        
        float canvasHeight = canvasRect.rect.height;
        
        // This only shrinks the panel. A panel already at or below the canvas height is left
        // alone.
        if (panelRect.rect.height > canvasHeight)
        {
            Vector2 anchorMin = panelRect.anchorMin;
            Vector2 anchorMax = panelRect.anchorMax;
            
            // When both vertical anchors are equal, sizeDelta.y is the height itself, so it is set
            // to the canvas height directly.
            if (Mathf.Approximately(anchorMin.y, anchorMax.y))
            {
                Vector2 size = panelRect.sizeDelta;
                size.y = canvasHeight;
                panelRect.sizeDelta = size;
            }
            else
            {
                // With stretched vertical anchors, sizeDelta.y is added to the anchored span of
                // the parent, so the target becomes the canvas height minus the parent height.
                // Example: a canvas of 1080 and a parent of 1200 give -120; with anchors spanning
                // the whole parent, the height becomes 1200 - 120 = 1080.
                RectTransform parentRect = panelRect.parent as RectTransform;
                if (parentRect != null)
                {
                    float parentHeight = parentRect.rect.height;
                    Vector2 size = panelRect.sizeDelta;
                    size.y = canvasHeight - parentHeight;
                    panelRect.sizeDelta = size;
                }
                else
                {
                    // Without a RectTransform parent, the canvas height is written directly.
                    Vector2 size = panelRect.sizeDelta;
                    size.y = canvasHeight;
                    panelRect.sizeDelta = size;
                }
            }
        }
    }
    
    /// <summary>
    /// 限制主面板位置在Canvas范围内
    /// </summary>
    public void ClampBackgroundToCanvas()
    {
        if (panelRect == null || canvasRect == null)
            return;
        
        Vector3[] panelCorners = new Vector3[4];
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right in that order.
        // Index 0 therefore gives the minimum and index 2 the maximum on both axes, in world
        // space.
        panelRect.GetWorldCorners(panelCorners);
        float panelMinX = panelCorners[0].x;
        float panelMaxX = panelCorners[2].x;
        float panelMinY = panelCorners[0].y;
        float panelMaxY = panelCorners[2].y;
        
        Vector3[] canvasCorners = new Vector3[4];
        canvasRect.GetWorldCorners(canvasCorners);
        float canvasMinX = canvasCorners[0].x;
        float canvasMaxX = canvasCorners[2].x;
        float canvasMinY = canvasCorners[0].y;
        float canvasMaxY = canvasCorners[2].y;
        
        float offsetX = 0f;
        float offsetY = 0f;
        
        // When the panel is larger than the canvas, both edges overflow. The left edge wins on x
        // and the top edge wins on y, which keeps the panel's top-left corner visible.
        if (panelMinX < canvasMinX)
        {
            offsetX = canvasMinX - panelMinX;
        }
        else if (panelMaxX > canvasMaxX)
        {
            offsetX = canvasMaxX - panelMaxX;
        }
        
        if (panelMaxY > canvasMaxY)
        {
            offsetY = canvasMaxY - panelMaxY;
        }
        else if (panelMinY < canvasMinY)
        {
            offsetY = canvasMinY - panelMinY;
        }
        
        // Offsets under 0.01 world units are ignored, so float noise does not cause the position
        // to be rewritten.
        if (Mathf.Abs(offsetX) > 0.01f || Mathf.Abs(offsetY) > 0.01f)
        {
            // The correction is measured in world units, so it is converted into canvas-local
            // units before it is added to anchoredPosition. Example: on a canvas scaled by 0.5, a
            // world shift of 30 becomes 60 local units.
            Vector2 localOffset = canvasRect.InverseTransformVector(new Vector3(offsetX, offsetY, 0f));
            Vector2 position = panelRect.anchoredPosition;
            position.x += localOffset.x;
            position.y += localOffset.y;
            panelRect.anchoredPosition = position;
        }
    }
    
    /// <summary>
    /// 刷新列表中所有可见条目的显示
    /// </summary>
    public void RefreshRowOutlines()
    {
        // Only rows placed in the scroll content and currently active are touched. Pooled rows sit
        // under this transform instead of the content, so they are skipped.
        LoopScrollRect loopScrollRect = GetComponent<LoopScrollRect>();
        if (loopScrollRect == null)
            return;
        
        RectTransform content = loopScrollRect.content;
        if (content == null)
            return;
        
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            if (child != null && child.gameObject.activeSelf)
            {
                var barHeroManager = child.GetComponent<BarHeroManager>();
                if (barHeroManager != null)
                {
                    barHeroManager.RefreshOutline();
                }
            }
        }
    }
    
    /// <summary>
    /// 菜单处理缩放
    /// </summary>
    private void OnScaleDrag(PointerEventData eventData)
    {
        // Resizing happens only while a drag that started on the scale handle is in progress, and
        // only after SetUpHandles found the rectangles.
        if (!isScaling || heroManagerRect == null || canvasRect == null)
            return;
        
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint))
        {
            // Moving the pointer down makes the panel taller. Example: a start height of 400 with
            // the touch at y 100; dragging to y 40 gives a delta of 60 and a height of 460.
            float mouseDelta = initialTouchY - localPoint.y;
            float newHeight = initialScaleHeight + mouseDelta;
            
            // The new sizeDelta.y is floored at -50. There is no upper limit in this method.
            float minHeight = -50f;
            if (newHeight < minHeight)
            {
                newHeight = minHeight;
            }
            
            Vector3[] oldWorldCorners = new Vector3[4];
            heroManagerRect.GetWorldCorners(oldWorldCorners);
            // Corners 1 and 2 are the top-left and top-right, so this value is the height of the
            // top edge. It is recorded both before and after the resize.
            float oldCenterY = (oldWorldCorners[1].y + oldWorldCorners[2].y) / 2f;
            
            Vector2 newSize = heroManagerRect.sizeDelta;
            newSize.y = newHeight;
            heroManagerRect.sizeDelta = newSize;
            
            Vector3[] newWorldCorners = new Vector3[4];
            heroManagerRect.GetWorldCorners(newWorldCorners);
            float newCenterY = (newWorldCorners[1].y + newWorldCorners[2].y) / 2f;
            
            // Changing sizeDelta moves the edges around the pivot. Shifting the panel by the
            // distance the top edge moved keeps the top fixed, so a resize grows or shrinks the
            // panel at the bottom.
            float diffY = oldCenterY - newCenterY;

            if (Mathf.Abs(diffY) > 0.01f)
            {
                Vector2 adjustedAnchoredPosition = heroManagerRect.anchoredPosition;
                Vector2 localDelta = canvasRect.InverseTransformVector(new Vector3(0, diffY, 0));
                adjustedAnchoredPosition.y += localDelta.y;
                heroManagerRect.anchoredPosition = adjustedAnchoredPosition;
            }
        }
    }
    
    /// <summary>
    /// 菜单缩放按钮拖动开始
    /// </summary>
    private void OnScaleBeginDrag(PointerEventData eventData)
    {
        // The drag must have started on the scale handle itself, judged by the object that was
        // hovered or pressed.
        if (eventData.pointerEnter != btn_scale.gameObject && eventData.pointerPress != btn_scale.gameObject)
            return;
        
        if (heroManagerRect == null || canvasRect == null)
            return;
        
        isScaling = true;
        // The starting height and pointer y are captured once per drag. OnScaleDrag measures every
        // move from these values rather than from the previous frame, so rounding does not build
        // up.
        initialScaleHeight = heroManagerRect.sizeDelta.y;
        
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint))
        {
            initialTouchY = localPoint.y;
        }
        else
        {
            // If the point cannot be mapped into the canvas, the start falls back to 0, and the
            // first move measures the pointer's y against 0.
            initialTouchY = 0f;
        }
    }
    
    /// <summary>
    /// 更新当前排序选项的文本显示
    /// </summary>
    private void UpdateCurrentSortText()
    {
        // Same precondition as TranslateSortOptions. Without localisation, the caption is left
        // untouched.
        if (dropdown_sort == null || MainController.Instance == null || MainController.Instance.i18N_Controller == null)
            return;
        
        TranslateSortOptions();
        
        // The caption is also written through the dropdown's child named "Label", using the option
        // at the dropdown's current value. An out-of-range value leaves the caption unchanged.
        Transform captionText = dropdown_sort.transform.Find("Label");
        if (captionText != null)
        {
            TextMeshProUGUI textMesh = captionText.GetComponent<TextMeshProUGUI>();
            if (textMesh != null)
            {
                if (dropdown_sort.options != null && dropdown_sort.value >= 0 && dropdown_sort.value < dropdown_sort.options.Count)
                {
                    textMesh.text = dropdown_sort.options[dropdown_sort.value].text;
                }
            }
        }
    }
    
    /// <summary>
    /// 重新获取并排序英雄列表
    /// 列表未变化时只刷新可见项，否则重建列表并恢复滚动位置
    /// </summary>
    public void RefreshHeroList()
    {
        LoopScrollRect loopScrollRect = GetComponent<LoopScrollRect>();
        if (loopScrollRect == null)
            return;
        if (!gameObject.activeInHierarchy || !enabled)
            return;     // a closed list keeps the heroes its rows show, and is compared and filled again when it opens
        
        // 保存当前滚动位置
        float normalizedPosition = loopScrollRect.normalizedPosition;
        
        // 保存当前heros的引用用于比较
        List<HeroManager> oldHeros = new List<HeroManager>(heros);
        
        // 获取新获取的英雄列表
        List<HeroManager> newHeros = new List<HeroManager>();
        // Heroes come from TownMng. Null entries and objects without a HeroManager are dropped. A
        // missing TownMng or hero list gives an empty list, which sets the row count to 0.
        if (TownMng.Instance != null && TownMng.Instance.heros != null)
        {
            foreach (var heroObj in TownMng.Instance.heros)
            {
                if (heroObj != null)
                {
                    HeroManager heroManager = heroObj.GetComponent<HeroManager>();
                    if (heroManager != null)
                    {
                        newHeros.Add(heroManager);
                    }
                }
            }
        }
        
        // Sorting happens before the comparison, so a re-sort that changes the order counts as a
        // change and refills the list.
        SortHeroList(newHeros);
        
        // The lists count as the same only when they hold the same objects in the same order.
        // Swapping two heroes, or adding or removing any hero, fails the check.
        bool isSameReference = IsSameHeroList(oldHeros, newHeros);
        
        // The field is replaced even when the scroll rect is not yet wired, so GetHero always
        // reflects the latest list.
        heros = newHeros;

        // Until Start has registered this component as both sources, only the data list is
        // updated.
        if (loopScrollRect.prefabSource != null && 
            loopScrollRect.dataSource != null && 
            item != null)
        {
            // The scroll rect's previous count can differ from the old list's size, for example on
            // the first refresh. It must also match for the light path to be taken.
            int oldTotalCount = loopScrollRect.totalCount;
            loopScrollRect.totalCount = heros.Count;
            
            // 检查newHeros的引用是否和oldHeros一致
            // 如果一致，只刷新可见项
            if (isSameReference && oldTotalCount == heros.Count)
            {
                if (gameObject.activeInHierarchy && enabled)
                {
                    // Same heroes in the same order: rows keep their indices and are only redrawn.
                    UpdateVisibleObjects(loopScrollRect);
                }
            }
            else
            {
                if (gameObject.activeInHierarchy && enabled)
                {
                    // Any other result rebuilds the rows from index 0 with no offset. The saved
                    // normalized position is applied again a frame later, and portraits are
                    // refreshed a frame later, both after the rebuilt rows exist.
                    loopScrollRect.RefillCells(0, 0f);
                    StartCoroutine(RestoreScrollPosition(loopScrollRect, normalizedPosition));

                    StartCoroutine(RefreshBarsDelayed(loopScrollRect));
                }
            }
        }
    }

    /// <summary>
    /// 检查两个英雄列表是否包含相同的对象引用
    /// </summary>
    /// <param name="list1">第一个列表</param>
    /// <param name="list2">第二个列表</param>
    /// <returns>如果两个列表包含相同引用返回true，否则返回false</returns>
    private bool IsSameHeroList(List<HeroManager> list1, List<HeroManager> list2)
    {
        // References are compared in order. Two empty lists count as equal.
        if (list1.Count != list2.Count)
            return false;
        
        for (int i = 0; i < list1.Count; i++)
        {
            if (list1[i] != list2[i])
                return false;
        }
        
        return true;
    }
    
    /// <summary>
    /// 延迟两帧后将滚动位置重置到起点
    /// </summary>
    private IEnumerator ResetScrollPositionDelayed()
    {
        // Two frames pass before the reset, so it lands after the rows built by the refresh that
        // opened the panel.
        yield return null;
        yield return null;
        
        LoopScrollRect loopScrollRect = GetComponent<LoopScrollRect>();
        if(loopScrollRect != null)
        {
            // A normalizedPosition of 0 is the start of the list.
            loopScrollRect.normalizedPosition = 0f;
        }
    }
    
    /// <summary>
    /// 延迟一帧后刷新所有可见条目的头像状态
    /// </summary>
    private IEnumerator RefreshBarsDelayed(LoopScrollRect loopScrollRect)
    {
        // Waits one frame so that the rows made by RefillCells have received their heroes before
        // their portraits are checked.
        yield return null;
        
        RectTransform content = loopScrollRect.content;
        if (content == null)
            yield break;
        
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            if (child != null && child.gameObject.activeSelf)
            {
                BarHeroManager barHeroManager = child.GetComponent<BarHeroManager>();
                if (barHeroManager != null)
                {
                    // Only active rows in the content are refreshed.
                    RefreshRowPortrait(barHeroManager);
                }
            }
        }
    }
    
    /// <summary>
    /// 延迟恢复滚动位置
    /// </summary>
    private IEnumerator RestoreScrollPosition(LoopScrollRect loopScrollRect, float normalizedPosition)
    {
        // A frame after RefillCells(0, 0f), the earlier scroll fraction is written back so the
        // view returns to the same relative spot. If the count changed, the same fraction can
        // point at different heroes.
        yield return null;

        if (loopScrollRect != null)
        {
            loopScrollRect.normalizedPosition = normalizedPosition;
        }
    }

    /// <summary>
    /// 更新可见对象的数据
    /// </summary>
    /// <param name="loopScrollRect">循环滚动视图组件</param>
    private void UpdateVisibleObjects(LoopScrollRect loopScrollRect)
    {
        RectTransform content = loopScrollRect.content;
        if (content == null)
        {
            return;
        }
        
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            if (child != null && child.gameObject.activeSelf)
            {
                var barHeroManager = child.GetComponent<BarHeroManager>();
                if (barHeroManager != null && barHeroManager.CurrentHero != null)
                {
                    // A row whose hero is still in the list has its data applied again from that
                    // hero. A row whose hero is gone keeps its old display until the scroll rect
                    // next assigns it an index. Portraits are refreshed in both cases.
                    if (heros.IndexOf(barHeroManager.CurrentHero) >= 0)
                        barHeroManager.SetHero(barHeroManager.CurrentHero);
                    
                    RefreshRowPortrait(barHeroManager);
                }
            }
        }
    }
    
    /// <summary>
    /// 如有必要，刷新条目的头像状态
    /// </summary>
    private void RefreshRowPortrait(BarHeroManager _item)
    {
        // Portrait state is refreshed only when the row has a hero with a unit, and a portrait
        // carrying a BtnPortrait with an image. In every other case the call is skipped.
        if (_item == null || _item.CurrentHero == null || _item.CurrentHero.heroUnit == null)
            return;
        
        if (_item.portrait == null)
            return;
        
        var heroFaceObj = _item.portrait.GetComponent<BtnPortrait>();
        if (heroFaceObj == null || heroFaceObj.img == null)
            return;
        
        _item.RefreshPortraitState();
    }
    
    /// <summary>
    /// 缩放拖动结束处理
    /// </summary>
    private void OnScaleEndDrag(PointerEventData eventData)
    {
        // Ends resizing. Further drag moves are ignored until a new drag begins on the scale
        // handle.
        isScaling = false;
    }
    
    /// <summary>
    /// 更新排序按钮的图标显示
    /// </summary>
    private void UpdateSortButtonIcon()
    {
        if (btn_sort != null)
        {
            // The icon is found by the child name "image_icon", and any missing piece leaves the
            // icon as it is. Ascending shows sort_ascending; descending shows sort_descending.
            Transform imageIcon = btn_sort.transform.Find("image_icon");
            if (imageIcon != null)
            {
                Image imageComponent = imageIcon.GetComponent<Image>();
                if (imageComponent != null)
                {
                    imageComponent.sprite = cur_sort_ascending ? sort_ascending : sort_descending;
                }
            }
        }
    }

    /// <summary>
    /// 更新英雄基因祝福数量显示
    /// </summary>
    /// <param name="_heroManager">英雄管理对象</param>
    public void UpdateGeneLabels(HeroManager _heroManager)
    {
        // Without a hero or a unit, the labels keep their previous values.
        if (_heroManager == null || _heroManager.heroUnit == null)
            return;
        
        // Each label shows the bless count for one key from the string table. Each unassigned
        // label is skipped on its own.
        if (gene_a_value != null)
        {
            gene_a_value.text = _heroManager.heroUnit.GetBlessCount(Strings.StringTable.un()).ToString();
        }
        
        if (gene_b_value != null)
        {
            gene_b_value.text = _heroManager.heroUnit.GetBlessCount(Strings.StringTable.uo()).ToString();
        }
        
        if (gene_c_value != null)
        {
            gene_c_value.text = _heroManager.heroUnit.GetBlessCount(Strings.StringTable.up()).ToString();
        }
        
        if (gene_d_value != null)
        {
            gene_d_value.text = _heroManager.heroUnit.GetBlessCount(Strings.StringTable.uq()).ToString();
        }
    }
    
    /// <summary>
    /// 改变基因祝福数量显示的激活状态
    /// </summary>
    /// <param name="active">是否激活</param>
    public void SetBlessCountVisible(bool active)
    {
        // Toggles only the background object, which hides or shows whatever it contains. The label
        // texts are not cleared.
        if (gene_bless_count_bg != null)
        {
            gene_bless_count_bg.gameObject.SetActive(active);
        }
    }
    
    /// <summary>
    /// 菜单 排序对英雄列表
    /// </summary>
    /// <param name="heroList">英雄列表</param>
    private void SortHeroList(List<HeroManager> heroList)
    {
        // A null or empty list needs no sorting.
        if (heroList == null || heroList.Count == 0)
            return;
        
        // Every step that multiplies by direction flips with the toggle. Example in case 0,
        // descending: multipliers 2 and 3 compare to -1, and times -1 this gives 1, so the hero
        // with 3 comes first.
        int direction = cur_sort_ascending ? 1 : -1;
        
        switch (cur_sort_option)
        {
            // Case 0 orders by BlessedMultiplier, then level, then quality. An entry with no unit
            // returns 1 when it is on the left, which pushes it toward the end. Quality is the
            // integer parsed from CanonicalQuality; text that is not an integer makes int.Parse
            // throw out of the sort.
            case 0:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    int lvResult = a.heroUnit.BlessedMultiplier.CompareTo(b.heroUnit.BlessedMultiplier) * direction;
                    if (lvResult != 0) return lvResult;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
            // Case 1 orders by attack, then level, then quality, all following the direction
            // toggle.
            case 1:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    int lvResult = a.heroUnit.Attack.CompareTo(b.heroUnit.Attack) * direction;
                    if (lvResult != 0) return lvResult;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
            // Case 2 orders by quality first, then level, then attack.
            case 2:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    int qualityResult = qualityA.CompareTo(qualityB) * direction;
                    if (qualityResult != 0) return qualityResult;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    return a.heroUnit.Attack.CompareTo(b.heroUnit.Attack) * direction;
                });
                break;
            // Case 3 orders by level first, then attack, then quality.
            case 3:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int lvResult = a.heroUnit.Attack.CompareTo(b.heroUnit.Attack) * direction;
                    if (lvResult != 0) return lvResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
            // Case 4 groups by race label, and only the length step follows the direction toggle.
            // Ties then fall to the string order of the labels, then civilians before others, then
            // higher quality first, then blessed before unblessed. These later steps keep the same
            // order whatever the toggle says. A null label counts as empty, with length 0.
            case 4:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    string valueA = a.heroUnit.RaceLabel ?? "";
                    string valueB = b.heroUnit.RaceLabel ?? "";

                    int lvResult = valueA.Length.CompareTo(valueB.Length) * direction;
                    if (lvResult != 0) return lvResult;

                    int stringComparison = valueA.CompareTo(valueB);
                    if (stringComparison != 0) return stringComparison;

                    bool isDeluxeA = a.heroUnit.IsCivilian;
                    bool isDeluxeB = b.heroUnit.IsCivilian;
                    if (isDeluxeA != isDeluxeB)
                    {
                        return isDeluxeA ? -1 : 1;
                    }

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    int qualityResult = qualityB.CompareTo(qualityA);
                    if (qualityResult != 0) return qualityResult;

                    bool isBlessedA = a.heroUnit.isBlessed;
                    bool isBlessedB = b.heroUnit.isBlessed;
                    if (isBlessedA != isBlessedB)
                    {
                        return isBlessedA ? -1 : 1;
                    }

                    return 0;
                });
                break;
            // Case 5 orders by maximum HP, then level, then quality.
            case 5:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    int lvResult = a.heroUnit.MaxHp.CompareTo(b.heroUnit.MaxHp) * direction;
                    if (lvResult != 0) return lvResult;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
            // Cases 6 and 7 rank by ComputeScaledStat for a key taken from the string table, then
            // by level, then by quality.
            case 6:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    float valueA = a.heroUnit.ComputeScaledStat(Strings.StringTable.GetString294());
                    float valueB = b.heroUnit.ComputeScaledStat(Strings.StringTable.GetString294());
                    int result = valueA.CompareTo(valueB) * direction;
                    if (result != 0) return result;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
            case 7:
                heroList.Sort((a, b) =>
                {
                    if (a == null || a.heroUnit == null) return 1;
                    if (b == null || b.heroUnit == null) return -1;

                    float valueA = a.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt760());
                    float valueB = b.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt760());
                    int result = valueA.CompareTo(valueB) * direction;
                    if (result != 0) return result;

                    int levelResult = a.heroUnit.level.CompareTo(b.heroUnit.level) * direction;
                    if (levelResult != 0) return levelResult;

                    int qualityA = int.Parse(a.heroUnit.CanonicalQuality(a.heroUnit.quality));
                    int qualityB = int.Parse(b.heroUnit.CanonicalQuality(b.heroUnit.quality));
                    return qualityA.CompareTo(qualityB) * direction;
                });
                break;
        }
    }
    
    /// <summary>
    /// 游戏开始时的初始化函数，设置滚动视图的数据源和预制体源
    /// </summary>
    void Start()
    {
        // Without the row prefab nothing is wired: the sources, listeners, handles and first
        // refresh are all skipped.
        if (item == null)
        {
            Debug.LogError("PnHeroManager: item prefab is not assigned");
            return;
        }
        
        LoopScrollRect loopScrollRect = GetComponent<LoopScrollRect>();
        if (loopScrollRect == null)
        {
            Debug.LogError("PnHeroManager: LoopScrollRect component is not found on this GameObject");
            return;
        }
        
        // The component registers itself before the first refresh, because RefreshHeroList sets
        // the count and fills rows only when both sources are present.
        loopScrollRect.prefabSource = this;
        loopScrollRect.dataSource = this;


        // Listeners are added here, so the close button, dropdown and sort button respond only
        // after Start has run.
        btn_close.onClick.AddListener(MenuClosed);
        dropdown_sort.onValueChanged.AddListener(OnSortChanged);
        btn_sort.onClick.AddListener(OnSortButtonClicked);
        
        // The icon starts as descending, matching the default direction. Handles are set up before
        // the refresh, and captions are set after it.
        UpdateSortButtonIcon();
        SetUpHandles();
        RefreshHeroList();
        UpdateCurrentSortText();
    }

    /// <summary>
    /// 初始化主背景和Canvas引用，并注册拖动与缩放事件
    /// </summary>
    private void SetUpHandles()
    {
        // Each missing piece stops setup at that point and leaves the later rectangles null. The
        // drag and scale handlers then return at their null checks.
        if (main_bg == null)
        {
            Debug.LogError("PnHeroManager: main_bg is not assigned");
            return;
        }
        
        panelRect = main_bg.GetComponent<RectTransform>();
        if (panelRect == null)
        {
            Debug.LogError("PnHeroManager: RectTransform component is not found on main_bg");
            return;
        }
        
        parentCanvas = GetComponentInParent<Canvas>();
        if (parentCanvas == null)
        {
            Debug.LogError("PnHeroManager: Parent Canvas component is not found");
            return;
        }
        
        canvasRect = parentCanvas.GetComponent<RectTransform>();
        if (canvasRect == null)
        {
            Debug.LogError("PnHeroManager: Canvas RectTransform component is not found");
            return;
        }
        
        if (pn_heroManager != null)
        {
            // A missing RectTransform here is only logged, because only resizing depends on it.
            // Handle wiring continues.
            heroManagerRect = pn_heroManager.GetComponent<RectTransform>();
            if (heroManagerRect == null)
            {
                Debug.LogError("PnHeroManager: RectTransform component is not found on pn_heroManager");
            }
        }
        
        if (btn_move_handle != null)
        {
            var trigger = btn_move_handle.gameObject.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = btn_move_handle.gameObject.AddComponent<EventTrigger>();
            }
            
            // Existing entries are cleared so that the trigger holds exactly the three drag
            // entries added below, even if setup runs again.
            trigger.triggers.Clear();
            
            EventTrigger.Entry entryBeginDrag = new EventTrigger.Entry();
            entryBeginDrag.eventID = EventTriggerType.BeginDrag;
            entryBeginDrag.callback.AddListener(OnMoveHandleBeginDrag);
            trigger.triggers.Add(entryBeginDrag);
            
            EventTrigger.Entry entryDrag = new EventTrigger.Entry();
            entryDrag.eventID = EventTriggerType.Drag;
            entryDrag.callback.AddListener(OnMoveHandleDrag);
            trigger.triggers.Add(entryDrag);
            
            EventTrigger.Entry entryEndDrag = new EventTrigger.Entry();
            entryEndDrag.eventID = EventTriggerType.EndDrag;
            entryEndDrag.callback.AddListener(OnMoveHandleEndDrag);
            trigger.triggers.Add(entryEndDrag);
        }
        
        if (btn_scale != null)
        {
            var scaleTrigger = btn_scale.gameObject.GetComponent<EventTrigger>();
            if (scaleTrigger == null)
            {
                scaleTrigger = btn_scale.gameObject.AddComponent<EventTrigger>();
            }
            
            // Same pattern for the scale handle, routing BeginDrag, Drag and EndDrag to the
            // scaling methods.
            scaleTrigger.triggers.Clear();
            
            EventTrigger.Entry entryScaleBeginDrag = new EventTrigger.Entry();
            entryScaleBeginDrag.eventID = EventTriggerType.BeginDrag;
            entryScaleBeginDrag.callback.AddListener(OnScaleHandleBeginDrag);
            scaleTrigger.triggers.Add(entryScaleBeginDrag);
            
            EventTrigger.Entry entryScaleDrag = new EventTrigger.Entry();
            entryScaleDrag.eventID = EventTriggerType.Drag;
            entryScaleDrag.callback.AddListener(OnScaleHandleDrag);
            scaleTrigger.triggers.Add(entryScaleDrag);
            
            EventTrigger.Entry entryScaleEndDrag = new EventTrigger.Entry();
            entryScaleEndDrag.eventID = EventTriggerType.EndDrag;
            entryScaleEndDrag.callback.AddListener(OnScaleHandleEndDrag);
            scaleTrigger.triggers.Add(entryScaleEndDrag);
        }
    }
    
    /// <summary>
    /// 拖动开始事件处理
    /// </summary>
    private void OnMoveHandleBeginDrag(BaseEventData eventData)
    {
        // EventTrigger callbacks receive BaseEventData. Drag events carry PointerEventData, so the
        // cast recovers the pointer position and camera.
        OnDragBegin((PointerEventData)eventData);
    }
    
    /// <summary>
    /// 拖动事件处理
    /// </summary>
    private void OnMoveHandleDrag(BaseEventData eventData)
    {
        OnHandleDrag((PointerEventData)eventData);
    }
    
    /// <summary>
    /// 拖动结束事件处理
    /// </summary>
    private void OnMoveHandleEndDrag(BaseEventData eventData)
    {
        OnDragEnd((PointerEventData)eventData);
    }
    
    /// <summary>
    /// 拖动结束处理
    /// </summary>
    private void OnDragEnd(PointerEventData eventData)
    {
        // A final clamp after release keeps the resting position inside the canvas.
        isDragging = false;
        
        ClampBackgroundToCanvas();
    }
    
    /// <summary>
    /// 缩放拖动开始事件处理
    /// </summary>
    private void OnScaleHandleBeginDrag(BaseEventData eventData)
    {
        OnScaleBeginDrag((PointerEventData)eventData);
    }
    
    /// <summary>
    /// 缩放拖动事件处理
    /// </summary>
    private void OnScaleHandleDrag(BaseEventData eventData)
    {
        OnScaleDrag((PointerEventData)eventData);
    }
    
    /// <summary>
    /// 缩放拖动结束事件处理
    /// </summary>
    private void OnScaleHandleEndDrag(BaseEventData eventData)
    {
        OnScaleEndDrag((PointerEventData)eventData);
    }

    /// <summary>
    /// 用户按压菜单面板
    /// </summary>
    /// <param name="eventData">事件数据</param>
    private void OnDragBegin(PointerEventData eventData)
    {
        // Only drags that began on the move handle start moving the panel.
        if (eventData.pointerEnter != btn_move_handle.gameObject && eventData.pointerPress != btn_move_handle.gameObject)
            return;
        
        if (panelRect == null || canvasRect == null)
            return;
        
        isDragging = true;
        
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRect,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint))
        {
            // The offset between the pointer and the panel's anchored position is kept so that
            // OnHandleDrag can move the panel without it jumping to the pointer.
            dragOffset = localPoint - panelRect.anchoredPosition;
        }
    }
    #endregion
}
