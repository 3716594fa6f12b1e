/*
 * Runs a game clock on top of Unity's time scale. On each unpaused frame, Update advances the
 * static CurrentTime by the scaled frame time times GameTimeScale, recomputes day, hour and
 * minute, and ticks every registered Countdown. SpeedUp, SlowDown and Pause change Time.timeScale,
 * and the static helpers convert between game units and real seconds. Start creates the timer
 * list, so CreateTimer relies on it having run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameTime : MonoBehaviour
{
    static double currentTime;
    public static float GameTimeScale = 240;
    public static float speed_scale = 1;
    public GameObject timetext;
    static bool isPaused;

    /// <summary>
    /// A stopped scale restarts at 1, then doubles (times speed_scale) only while below 16 in debug
    /// mode or 2 otherwise; with speed_scale 1, a scale of 1 becomes 2 and a second call leaves it
    /// at 2.
    /// </summary>
    public static void SpeedUp()
    {
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        if (MainController.Instance.isDebugMode)
        {
            if (Time.timeScale < 16)
            {
                Time.timeScale = Time.timeScale * 2 * speed_scale;
            }
        }
        else
        {
            if (Time.timeScale < 2)
            {
                Time.timeScale = Time.timeScale * 2 * speed_scale;
            }
        }
        IsPaused = false;
    }
    public static int GameTimeMinute = 0;
    public static int GameTimeHour = 0;
    public static int GameTimeDay = 0;
    public static int SecondsPerGameDay = 86400;


    static List<Countdown> activeTimers;

    public static void SlowDown()
    {

        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
        }
        // Halving happens only above 0.25, so with speed_scale 1 a scale of 0.5 drops to 0.25 and
        // stays there.
        if (Time.timeScale > 0.25)
        {
            Time.timeScale = Time.timeScale * speed_scale / 2;
        }
        IsPaused = false;
    }
    public static double CurrentTime
    {
        get { return currentTime; }
        set { currentTime = value; }
    }

    // Use this for initialization
    void Start()
    {
        CurrentTime = 0;

        IsPaused = false;
        ActiveTimers = new List<Countdown>();
        timetext.SetActive(true);
        UpdateClock();
    }

    public void UpdateClock()
    {
        // With CurrentTime 90000 and 86400 seconds per day, minute is 1500 % 60 = 0, hour is 25 %
        // 24 = 1, and day is 1 + 1 = 2, since days count from 1.
        GameTimeMinute = (int)(CurrentTime / SecondsPerGameDay * 24 * 60) % 60;
        GameTimeHour = (int)(CurrentTime / SecondsPerGameDay * 24) % 24;
        GameTimeDay = (int)(CurrentTime / SecondsPerGameDay) + 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (!IsPaused)
        {
            CurrentTime = CurrentTime + Time.deltaTime * GameTimeScale;
            UpdateClock();
            foreach (Countdown timer in ActiveTimers)
            {
                // Timers receive the frame's scaled real seconds, not game seconds.
                timer.UpdateTimer(Time.deltaTime);
            }
        }
    }

    public static Countdown CreateTimer(float a)
    {
        Countdown timer = new Countdown(a);
        ActiveTimers.Add(timer);
        return timer;
    }

    public static void Pause()
    {
        IsPaused = !IsPaused;
        Time.timeScale = 0;
    }

    public static bool IsPaused
    {
        get { return isPaused; }
        set { isPaused = value; }
    }

    public static List<Countdown> ActiveTimers
    {
        get { return activeTimers; }
        private set { activeTimers = value; }
    }

    public static float GameHoursToSeconds(float a)
    {
        // At the default scale of 240, one game hour is 3600 / 240 = 15 real seconds.
        return a * 60 * 60 / GameTimeScale;
    }

    public static float GameDaysToSeconds(float a)
    {
        return a * 60 * 60 * 24 / GameTimeScale;
    }

    public static float ToGameMinutes(float a)
    {
        return a / (60 / GameTimeScale);
    }

    public static float ToGameHoursRatio(float a)
    {
        return a / (3600 / GameTimeScale);
    }

    public static float ToDayFraction(float a)
    {
        return a / (86400 / GameTimeScale);
    }

    public static float GameMinutesToSeconds(float a)
    {
        return a * 60 / GameTimeScale;
    }
}
