/*
 * Drives the top bar from TownMng every frame: heat fill, counts and level, plus the remaining
 * boss time, which is hidden once it reaches zero. Stage changes switch between showing the stage
 * line, unlocking the summon button and running the timer started by BossSummon. RefreshDayCoin is
 * a coroutine that rewrites coins per minute each second.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 顶部栏：热度条、关卡台词、召唤boss按钮、boss剩余时间、每分钟金币
/// </summary>
public class UISceneTop : MonoBehaviour
{
    public Image img_hot_bar;
    public TextMeshProUGUI text_hot;
    public TextMeshProUGUI text_hot_level;
    public TextMeshProUGUI text_talk;
    public Button btn_boss_summon;
    public TextMeshProUGUI text_boss_time;
    public TextMeshProUGUI text_next_boss;
    public TextMeshProUGUI text_day_coin;
    public GameObject time_remain_anim;

    private void Start()
    {
        btn_boss_summon.onClick.AddListener(BossSummon);
        // The initial button state follows TownMng at start; later changes come through the Switch
        // methods and BossSummon.
        btn_boss_summon.gameObject.SetActive(TownMng.Instance.isReadySummonBoss);
    }

    private void Update()
    {
        UpdateHotBar();
        // Update only ever hides the timer text; ContinueBossTime is what shows it again.
        if (TownMng.Instance.boss_time_remain > 0f)
        {
            text_boss_time.text = CommonUtility.FormatMinutesSeconds(TownMng.Instance.boss_time_remain);
        }
        else
        {
            // 关卡时间用完（胜利后计时到0，或读档时已无剩余时间）：关卡结束，隐藏剩余时间
            text_boss_time.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 热度条跟随城镇热度
    /// </summary>
    public void UpdateHotBar()
    {
        float limit = TownMng.Instance.HotPointsNeeded;
        float hot = TownMng.Instance.HotPoints;
        // Guards a zero limit: 150 heat of 200 fills 0.75 and reads "150/200", 149.9 shows as 149,
        // and a limit of 0 leaves the bar empty.
        img_hot_bar.fillAmount = limit > 0f ? hot / limit : 0f;
        text_hot.text = Mathf.FloorToInt(hot) + "/" + Mathf.FloorToInt(limit);
        text_hot_level.text = TownMng.Instance.HotLevel.ToString();
    }

    /// <summary>
    /// 进入新的关卡：显示关卡台词，隐藏召唤按钮
    /// </summary>
    public void SwitchStateHot(string talk)
    {
        text_talk.text = MainController.Instance.i18N_Controller.Translate(talk, text_talk.gameObject);
        btn_boss_summon.gameObject.SetActive(false);
        time_remain_anim.SetActive(false);
        // Reapplies the saved music mute setting from the settings panel on each stage change.
        AudioManager.Instance.ApplyMusicMuteFlag(UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isMuteMusic);
        UpdateHotBar();
    }

    /// <summary>
    /// 热度已满：可以召唤boss
    /// </summary>
    public void SwitchStateHotBossUnlock()
    {
        btn_boss_summon.gameObject.SetActive(true);
    }

    /// <summary>
    /// 召唤boss（按钮或自动召唤）
    /// </summary>
    public void BossSummon()
    {
        // The button is hidden first, then the challenge starts and the timer is shown.
        btn_boss_summon.gameObject.SetActive(false);
        TownMng.Instance.StartStageChallenge();
        ContinueBossTime();
    }

    /// <summary>
    /// 显示boss/防守关卡的剩余时间（读档后继续计时）
    /// </summary>
    public void ContinueBossTime()
    {
        text_boss_time.gameObject.SetActive(true);
        time_remain_anim.SetActive(false);
    }

    /// <summary>
    /// 关卡时间到的动画
    /// </summary>
    public void ShowTimeRemainAnim()
    {
        time_remain_anim.SetActive(true);
        text_boss_time.gameObject.SetActive(false);
        // Cancelling first restarts the two-second hide, so repeated calls keep the animation up
        // for two seconds after the last one.
        CancelInvoke(nameof(HideTimeRemainAnim));
        Invoke(nameof(HideTimeRemainAnim), 2f);
    }

    public void OnLevelEndUI() => ShowTimeRemainAnim();

    private void HideTimeRemainAnim()
    {
        time_remain_anim.SetActive(false);
    }

    /// <summary>
    /// 下一个boss
    /// </summary>
    public void SetNextBoss(string guardianId)
    {
        MonsterRecord boss = MonsterDataLookup.Get(guardianId);
        // Falls back to the raw guardianId when no record is found.
        text_next_boss.text = boss != null ? MainController.Instance.i18N_Controller.Translate(boss.GetName(), text_next_boss.gameObject) : guardianId;
    }

    /// <summary>
    /// 关卡结束（同 ShowTimeRemainAnim / OnLevelEndUI：隐藏剩余时间），并停止城镇背景音乐
    /// </summary>
    public void StopBgm()
    {
        ShowTimeRemainAnim();
        AudioManager.Instance.musicSource.volume = 0f;
    }

    /// <summary>
    /// 每秒刷新每分钟金币收入
    /// </summary>
    public IEnumerator RefreshDayCoin()
    {
        // Never ends by itself; the caller must start it with StartCoroutine, and it runs until
        // stopped or until the object is disabled or destroyed.
        while (true)
        {
            text_day_coin.text = CommonUtility.FormatAbbreviatedNumber(TownMng.Instance.townData.coin_per_min.ToString(), "F1");
            yield return new WaitForSeconds(1f);
        }
    }
}
