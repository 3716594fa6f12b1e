/*
 * Runs a countdown that UpdateTimer lowers by each elapsed amount it is given. When the timer
 * first reaches or passes zero, it is clamped to zero, each subscribed handler's method is written
 * to the console, and OnCountdownFinished is raised. After every update that starts above zero,
 * the remaining hours and minutes are recomputed and rounded up.
 */
using System;
using UnityEngine;

public class Countdown
{
    float timer;
    /// <summary>
    /// 剩余小时
    /// </summary>
    float leftover_hours;
    float leftover_minutes;
    public bool IsCountdownOver()
    {
        // Exact equality works because UpdateTimer clamps a finished countdown to 0. A negative
        // value set through Timer counts as not over.
        return timer == 0;
    }

    public float LeftoverHours
    {
        get
        {
            return leftover_hours;
        }
        set
        {
            leftover_hours = value;
        }
    }

    public float LeftoverMinutes
    {
        get
        {
            return leftover_minutes;
        }
        set
        {
            leftover_minutes = value;
        }
    }

    public void UpdateTimer(float time)
    {
        // A timer at or below zero is skipped, so the event fires only once, on the update that
        // crosses zero. For example, timer 1.5 with UpdateTimer(2) gives -0.5, which is clamped to
        // 0 before the event is raised.
        if (timer > 0)
        {
            timer -= time;
            if (timer <= 0)
            {
                timer = 0;
                if (OnCountdownFinished != null)
                {
                    foreach (Action handler in OnCountdownFinished.GetInvocationList())
                    {
                        Console.WriteLine(handler.Method);
                    }
                }
                OnCountdownFinished?.Invoke();
            }
            // Runs after clamping, so on the finishing update both values come from a timer of 0.
            // Setting Timer directly leaves these values stale until the next update.
            leftover_hours = Mathf.Ceil(GameTime.ToGameHoursRatio(timer));
            leftover_minutes = Mathf.Ceil(GameTime.ToDayFraction(timer));
        }
    }

    // 定义事件
    public event Action OnCountdownFinished;
    public Countdown(float time)
    {
        timer = time;
    }

    public float Timer
    {
        get
        {
            return timer;
        }
        set
        {
            timer = value;
        }
    }

    public void ClearCountdownFinished()
    {
        // Removes every subscriber at once, which only the declaring class can do to an event.
        OnCountdownFinished = null;
    }
}
