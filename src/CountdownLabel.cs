/*
 * Shows a game-time countdown on the attached TextMeshProUGUI. Start writes the bare label,
 * StartTimer creates the timer and hooks its finished event, FixedUpdate refreshes the remaining
 * hours, and ShowTimeUp writes the end text.
 */
using TMPro;
using UnityEngine;

public class CountdownLabel : MonoBehaviour
{
    Countdown countdowntimer;

    /// <summary>
    /// 启动一个倒计时 参数为游戏小时
    /// </summary>
    public void StartTimer(float gamehour)
    {      
        countdowntimer = GameTime.CreateTimer(GameTime.GameHoursToSeconds(gamehour));
        Debug.Log("计时:"+ GameTime.GameHoursToSeconds(gamehour).ToString()+"s");
        GetComponent<TextMeshProUGUI>().text = "剩余时间:" + countdowntimer.LeftoverHours + "小时";
        countdowntimer.ClearCountdownFinished();

        countdowntimer.OnCountdownFinished += ShowTimeUp;
    }

    private void FixedUpdate()
    {
        // Once Timer reaches zero the label stops refreshing, so ShowTimeUp's text stays in place.
        if (countdowntimer != null && countdowntimer.Timer > 0)
        {
            GetComponent<TextMeshProUGUI>().text = "剩余时间:" + countdowntimer.LeftoverHours + "小时";
        }
    }

    private void Start()
    {
        GetComponent<TextMeshProUGUI>().text = "剩余时间:";
    }

    private void ShowTimeUp()
    {
        GetComponent<TextMeshProUGUI>().text = "游戏内时间已到";
    }
}
