/*
 * Shows live damage statistics from the DPSManager singleton in TextMeshPro labels and a bar
 * chart, refreshed every 0.1 s by a coroutine that Start launches. On each tick UpdateDisplay
 * reads the current, average and total values from DPSManager. It keeps its own peak of the
 * current value in maxDPS, formats the time since startTime, and then rebuilds the chart from the
 * manager's history. ResetStats clears the manager's statistics and restarts the local timer and
 * peak. ToggleDisplayFromButton and SetShown keep isDisplayActive in step with the GameObject's
 * active state.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;

/// <summary>
/// DPS显示UI组件 - 显示实时伤害输出统计和DPS图表
/// </summary>
[NotObfuscatedClass( NotObfuscatedClassAttribute.Cause.Namespace | NotObfuscatedClassAttribute.Cause.Class |
                     NotObfuscatedClassAttribute.Cause.MonobehaviourInUnityAssembliesGotDeactivated | NotObfuscatedClassAttribute.Cause.GlobalSettings )]
public class DPSDisplay : MonoBehaviour
{
    [Header( "DPS显示UI" )]
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public TextMeshProUGUI text_current_dps;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public TextMeshProUGUI text_average_dps;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public TextMeshProUGUI text_total_damage;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public TextMeshProUGUI text_max_dps;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public TextMeshProUGUI text_fight_time;
    
    [Header( "DPS图表" )]
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public RectTransform chartContainer;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public GameObject chartBarPrefab;
    
    /// <summary>
    /// Bar width is the container width divided by maxBars, so a history shorter than maxBars
    /// leaves the right side of the chart empty instead of widening the bars.
    /// </summary>
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public int maxBars = 30; // 图表最大显示条数
    
    /// <summary>
    /// Holds the bars created by the previous UpdateChart so the next call can destroy them before
    /// it draws again.
    /// </summary>
    private List<GameObject> chartBars = new List<GameObject>();   
  
    [Header( "控制按钮" )]
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public Button btn_reset_stats;
    
    [NotObfuscatedVariable( NotObfuscatedVariableAttribute.Cause.ObfuscatePublicUnityVariable )]
    public Button btn_toggle_display;
    
    /// <summary>
    /// Starts true and mirrors the active state that this class gives the GameObject; IsVisible
    /// reports it.
    /// </summary>
    private bool isDisplayActive = true;
    /// <summary>
    /// Set in Start and in ResetStats, and read only to compute the fight time shown.
    /// </summary>
    private float startTime;
    /// <summary>
    /// The highest FetchLastDps value seen since the last reset; it is kept here, not in
    /// DPSManager.
    /// </summary>
    private float maxDPS;
    
    [NotObfuscatedMethod( NotObfuscatedMethodAttribute.Cause.MonoBehaviour )]
    private void Start()
    {
        // 初始化时记录开始时间
        startTime = Time.time;
        
        // 设置按钮事件
        if (btn_reset_stats != null)
        {
            // Each listener is attached only when its button is assigned, so either button may be
            // left empty in the inspector.
            btn_reset_stats.onClick.AddListener( ResetStats );
        }
        
        if (btn_toggle_display != null)
        {
            btn_toggle_display.onClick.AddListener( ToggleDisplayFromButton );
        }
        
        // 启动更新协程
        StartCoroutine( UpdateCoroutine() );
    }
    
    // 每 0.1s 刷新一次显示
    private IEnumerator UpdateCoroutine()
    {
        while (true)
        {
            // The wait comes before the first update, so the labels first change 0.1 s after
            // Start.
            yield return new WaitForSeconds( 0.1f );
            UpdateDisplay();
            Debug.Log( Strings.StringTable.umd() );
        }
    }
    
    // 更新显示 - 每 0.1s 被 UpdateCoroutine 调用一次
    private void UpdateDisplay()
    {
        // Without a manager nothing is refreshed, including the chart.
        if (DPSManager.Instance == null) return;
        
        // 更新文本信息
        if (text_current_dps != null)
        {
            float currentDPS = DPSManager.Instance.FetchLastDps();
            text_current_dps.text = string.Format( Strings.StringTable.sfm(), currentDPS );
            
            // 更新最大DPS
            if (currentDPS > maxDPS)
            {
                // The peak is raised only while text_current_dps is assigned, because the current
                // value is fetched inside that branch.
                maxDPS = currentDPS;
            }
        }
        
        if (text_average_dps != null)
        {
            float averageDPS = DPSManager.Instance.GetAverageDps();
            text_average_dps.text = string.Format( Strings.StringTable.sfo(), averageDPS );
        }
        
        if (text_total_damage != null)
        {
            float totalDamage = DPSManager.Instance.GetTotalDamageSnapshot();
            text_total_damage.text = string.Format( Strings.StringTable.iis(), totalDamage );
        }
        
        if (text_max_dps != null)
        {
            text_max_dps.text = string.Format( Strings.StringTable.umq(), maxDPS );
        }
        
        if (text_fight_time != null)
        {
            float fightTime = Time.time - startTime;
            // Example: 125.7 s gives 2 minutes and FloorToInt(5.7) = 5 seconds.
            int minutes = Mathf.FloorToInt( fightTime / 60 );
            int seconds = Mathf.FloorToInt( fightTime % 60 );
            text_fight_time.text = string.Format( Strings.StringTable.umr(), minutes, seconds );
        }
        
        // 更新图表
        UpdateChart();
    }
    
    // 重置统计数据
    public void ResetStats()
    {
        if (DPSManager.Instance != null)
        {
            DPSManager.Instance.ClearAllStats();
        }
        
        startTime = Time.time;
        // The peak restarts at 0, which suits non-negative DPS values; the next tick raises it to
        // the first reading.
        maxDPS = 0;
        
        Debug.Log( Strings.StringTable.ums() );
    }
    
    // 切换显示状态
    public void ToggleDisplayFromButton()
    {
        isDisplayActive = !isDisplayActive;
        // SetActive hides the whole GameObject this component sits on, not only the labels.
        gameObject.SetActive( isDisplayActive );
        
        Debug.Log( Strings.StringTable.unl() + ( isDisplayActive ? Strings.StringTable.ifk() : Strings.StringTable.ifl() ) );
    }
    
    // 设置显示状态
    public void SetShown( bool shown )
    {
        isDisplayActive = shown;
        gameObject.SetActive( shown );
    }
    
    public bool IsVisible()
    {
        return isDisplayActive;
    }
    
    // 更新DPS图表
    private void UpdateChart()
    {
        // Skipping here leaves any bars already drawn in place.
        if (chartContainer == null || chartBarPrefab == null) return;
        
        float[] dpsSeries = DPSManager.Instance.GetRecordHistory();
        
        // 清除现有图表条
        foreach (var bar in chartBars)
        {
            if (bar != null)
            {
                // Unity destroys these at the end of the frame, so the old bars still exist
                // briefly while the new ones are made.
                Destroy( bar );
            }
        }
        chartBars.Clear();
        
        // 计算最大DPS值用于缩放（只画最近的 barsToShow 条记录，记录从旧到新）
        int barsToShow = Mathf.Min( dpsSeries.Length, maxBars );
        // Example: 45 records with maxBars 30 give barsToShow 30 and first 15, so indices 15 to 44
        // are drawn left to right.
        int first = dpsSeries.Length - barsToShow;
        float maxValue = 0f;
        for (int i = 0; i < barsToShow; i++)
        {
            if (dpsSeries[first + i] > maxValue)
            {
                maxValue = dpsSeries[first + i];
            }
        }
        
        // 创建新的图表条
        for (int i = 0; i < barsToShow; i++)
        {
            GameObject bar = Instantiate( chartBarPrefab, chartContainer );
            RectTransform barRect = bar.GetComponent<RectTransform>();
            
            // 定位条
            float barWidth = chartContainer.rect.width / maxBars;
            barRect.anchoredPosition = new Vector2( i * barWidth, 0 );
            
            // 设置大小
            barRect.sizeDelta = new Vector2( barWidth - 2, 0 ); // 减2留出间隙
            
            // 设置高度以反映DPS值
            float barHeight = maxValue > 0 ? ( dpsSeries[first + i] / maxValue ) * chartContainer.rect.height : 0;
            // Heights are relative to the largest visible value: with a maximum of 200, a value of
            // 50 fills a quarter of the container height; when every value is 0 the height is 0.
            barRect.sizeDelta = new Vector2( barRect.sizeDelta.x, barHeight );
            
            // 获取Image组件来设置颜色
            Image barImage = bar.GetComponent<Image>();
            if (barImage != null)
            {
                // 根据DPS值设置颜色 (绿色为低DPS -> 红色为高DPS)
                float colorIntensity = maxValue > 0 ? dpsSeries[first + i] / maxValue : 0;
                // Uses the same ratio as the height, so 50 of 200 sits a quarter of the way from
                // green to red.
                barImage.color = Color.Lerp( Color.green, Color.red, colorIntensity );
            }
            
            chartBars.Add( bar );
        }
    }
}
