/*
 * Cycles a ScrollRect's vertical position from top to bottom and back for as long as the component
 * runs. Start finds the ScrollRect, sets it to the top and launches AutoScrollLoop; OnEnable
 * restarts the loop only once Start has found the rect, and OnDisable stops it. Each cycle holds
 * at the top, tweens down over ten seconds through the nested ScrollTween coroutine, waits at the
 * bottom, then jumps back up. StartAutoScroll stops any running loop first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollView : MonoBehaviour
{
    [Header("滚动设置")]
    [SerializeField] private float scrollSpeed = 500f; // 滚动速度（像素/秒）
    [SerializeField] private float topWaitTime = 1f;    // 重置到顶部的停留时间
    [SerializeField] private float bottomWaitTime = 2f; // 到达底部端的停留时间

    private ScrollRect scrollRect;
    private Coroutine autoScrollCoroutine;
    private bool isPaused = false;

    void OnEnable()
    {
        // On the first enable, OnEnable runs before Start, so scrollRect is still null here and
        // Start launches the loop instead.
        if (scrollRect != null)
        {
            StartAutoScroll();
        }
    }

    void OnDisable()
    {
        StopScrollCoroutine();
    }

    private void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
        if (scrollRect == null)
        {
            Debug.LogError("未找到ScrollRect组件！");
            return;
        }

        // 初始化到顶部
        scrollRect.verticalNormalizedPosition = 1f;
        StartAutoScroll();
    }

    void Update()
    {
        // 鼠标/触摸检测
        if (scrollRect != null && Input.GetMouseButton(0))
        {
            RectTransform contentRect = scrollRect.GetComponent<RectTransform>();
            RectTransformUtility.RectangleContainsScreenPoint(
                contentRect,
                Input.mousePosition);
        }
    }

    public void StopScrollCoroutine()
    {
        if (autoScrollCoroutine != null)
        {
            StopCoroutine(autoScrollCoroutine);
            autoScrollCoroutine = null;
        }
        isPaused = false;
    }

    public void StartAutoScroll()
    {
        if (scrollRect == null) return;

        // Stopping the old loop first keeps repeated calls from stacking two loops on the same
        // ScrollRect.
        StopScrollCoroutine();
        autoScrollCoroutine = StartCoroutine(AutoScrollLoop());
    }

    private IEnumerator AutoScrollLoop()
    {
        while (true)
        {
            scrollRect.verticalNormalizedPosition = 1f;
            yield return new WaitForSeconds(topWaitTime);
            
            // 向下滚动
            isPaused = true;
            // Yielding on the nested coroutine holds this loop until the tween has reached the
            // bottom.
            yield return StartCoroutine(ScrollTween(10f));
            isPaused = false;
            
            // 到达底部等待
            yield return new WaitForSeconds(bottomWaitTime);
            
            // 重置到顶部
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    private IEnumerator ScrollTween(float duration)
    {
        // In normalized position, 0 is the bottom of the content and 1 is the top.
        float targetValue = 0f;

        float startValue = scrollRect.verticalNormalizedPosition;
        float elapsedTime = 0f;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            // With a duration of 10 and 2.5 seconds elapsed, progress is 0.25, so a start of 1
            // lerps to 0.75; the clamp keeps the last frame's overshoot from passing 0.
            float progress = Mathf.Clamp01(elapsedTime / duration);
            scrollRect.verticalNormalizedPosition = Mathf.Lerp(
                startValue,
                targetValue,
                progress);
            yield return null;
        }

        // 确保最终精确到位
        scrollRect.verticalNormalizedPosition = targetValue;
    }
}
