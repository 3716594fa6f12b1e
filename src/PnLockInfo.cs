/*
 * Shows progress toward one unit's unlock condition as a description built from a translated
 * format label and a slider filled by current value over threshold. ApplyCondition or
 * RefreshAndStore render once and remember the condition and monster IDs. Update then re-renders
 * from those fields every frame until ClosePanel resets both to the StringTable.GetString114()
 * marker.
 */
using UnityEngine;
using UnityEngine.UI;
using Strings;

public class PnLockInfo : MonoBehaviour
{
   /// <summary>
    /// 描述文本游戏对象
    /// </summary>
    public GameObject t_desc;

    /// <summary>
    /// 进度条游戏对象
    /// </summary>
    public GameObject slider;
    
    /// <summary>
    /// 当前条件ID
    /// </summary>
    public string current_condition_id;

    /// <summary>
    /// 怪物ID
    /// </summary>
    public string monster_id;
    /// <summary>
    /// 展示锁定信息
    /// </summary>
    /// <param name="conditionId">条件ID</param>
    /// <param name="monsterId">怪物ID</param>
    public void ApplyCondition(string conditionId, string monsterId)
    {
       
        RefreshCondition(conditionId, monsterId);
        // The IDs are stored even when RefreshCondition returned early, so Update's check later
        // decides whether refreshing continues.
        this.current_condition_id = conditionId;
        this.monster_id = monsterId;
    }
    
    /// <summary>
    /// 设置进度条
    /// </summary>
    /// <param name="value">进度值</param>
    public void SetSliderValue(float value)
    {
        // Slider clamps the value to its own minimum and maximum.
        slider.GetComponent<Slider>().value = value;
    }
    
    /// <summary>
    /// Unity生命周期方法,每帧更新
    /// </summary>
    public void Update()
    {
        // Both IDs must differ from the marker; setting either one to it stops the per-frame
        // refresh without hiding the panel.
        if (this.current_condition_id != StringTable.GetString114() && this.monster_id != StringTable.GetString114())
        {
            this.RefreshCondition(this.current_condition_id, this.monster_id);
        }
    }
    
    /// <summary>
    /// 更新解锁条件显示
    /// </summary>
    /// <param name="conditionId">条件ID</param>
    /// <param name="monsterId">怪物ID</param>
    public void RefreshCondition(string conditionId, string monsterId)
    {
        // The marker condition ID means nothing is rendered, so the text and slider keep their
        // previous content.
        if (conditionId == StringTable.GetString114())
        {
            return;
        }
        
        // The font is applied before the text is set so the description uses the font of the
        // current language.
        MainController.Instance.i18N_Controller.ApplyFontToGameObject(t_desc);
        
        UnlockConditionMng.Instance.FindMonsterData(monsterId).IsUnlocked();
        UnlockCondition.Unit_Condition condition = UnlockConditionMng.Instance.FindUnitCondition(conditionId, monsterId);
        // The translated label is a format string where {0} becomes the translated target name,
        // {1} the threshold and {2} the current value; for example "{0} {2}/{1}" with threshold 10
        // and current value 3 gives the name followed by "3/10".
        SetDescriptionText(MainController.Instance.i18N_Controller.Translate(condition.ConditionLabel, null), condition.TargetId, condition.Threshold.ToString(), condition.current_value.ToString());
        SetSliderValue(condition.current_value / condition.Threshold);
    }

    /// <summary>
    /// 刷新并显示面板
    /// </summary>
    public void ReopenPanel(){RefreshAndStore(current_condition_id, monster_id);this.gameObject.SetActive(true);}
    
    /// <summary>
    /// 关闭面板
    /// </summary>
    public void ClosePanel()
    {
        this.gameObject.SetActive(false);
        // After this reset, a later ReopenPanel passes the marker on, so RefreshCondition returns
        // at once and the old text remains.
        this.current_condition_id = StringTable.GetString114();
        this.monster_id = StringTable.GetString114();
    }

    /// <summary>
    /// 更新解锁条件并记录
    /// </summary>
    /// <param name="conditionId">条件ID</param>
    /// <param name="monsterId">怪物ID</param>
    public void RefreshAndStore(string conditionId, string monsterId)
    {
        this.RefreshCondition(conditionId, monsterId);
        this.current_condition_id = conditionId;
        this.monster_id = monsterId;
    }

    /// <summary>
    /// 设置描述文本
    /// </summary>
    /// <param name="format">描述格式</param>
    /// <param name="targetId">目标ID</param>
    /// <param name="threshold">条件值</param>
    /// <param name="currentValue">当前值</param>
    public void SetDescriptionText(string format, string targetId, string threshold, string currentValue)
    {t_desc.GetComponent<TMPro.TextMeshProUGUI>().text = string.Format(format, MainController.Instance.i18N_Controller.Translate(DataRegistry.Instance.ResolveName(targetId), null), threshold, currentValue);}
}
