/*
 * Behavior-tree action that makes a hero wait one attack interval and then switches its state
 * machine to fight. OnStart records the start time and derives the interval from attack speed.
 * OnUpdate fails early when the target is missing, in a house, already at full health for a
 * healer, or dead for a shielder, and otherwise keeps running until the interval passes. OnPause
 * moves the start time forward by the paused span.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

public class BTwait : Action
{
    private float _waitTime;
    private float _currentWaitTime;
    private float PauseTime;

    public override void OnStart()
    {
        // A zero attack speed would make the division infinite, so the interval falls back to one
        // second; with attack speed 2 it is 1 / 2 = 0.5 seconds.
        if (GetComponent<HeroManager>().heroUnit.GetPropertyValue(HeroStatKey.attackSpeed) == 0)
        {
            timer = 1f;
        }
        else
        {
            timer = 1f / GetComponent<HeroManager>().heroUnit.GetPropertyValue(HeroStatKey.attackSpeed);
        }

        _currentWaitTime = Time.time;
        // The interval is copied here, so later changes to timer do not affect a wait already in
        // progress.
        _waitTime = timer;
    }

// Update is called once per frame
    public override TaskStatus OnUpdate()
    {
        if (GetComponent<HeroManager>().target == null)
        {
            return TaskStatus.Failure;
        }

        var target = GetComponent<HeroManager>().target;
        // These checks run only when the target has a HeroManager; other targets go straight to
        // the timer.
        if (target.TryGetComponent(out HeroManager hero))
        {
            if (hero.heroUnit.isInHouse)
            {
                return TaskStatus.Failure;
            }
            if (GetComponent<HeroManager>().attackType == AbilityKind.heal &&
                hero.heroUnit.hp >= hero.heroUnit.GetPropertyValue(HeroStatKey.maxHp))
            {
                return TaskStatus.Failure;
            }

            if (GetComponent<HeroManager>().attackType == AbilityKind.shield &&
                hero.heroUnit.isDead == true)
            {
                Debug.Log("目标 " + target.name + " 已经死亡了，停止攻击");
                return TaskStatus.Failure;
            }
        }

        // The comparison is strict: if the wait started at 10.0 with a 0.5 interval, success comes
        // on the first tick after 10.5.
        if (_currentWaitTime + _waitTime < Time.time)
        {
            GetComponent<HeroManager>().fsm
                .ChangeState(NpcBehavior.fight); 
            return TaskStatus.Success;
        }

        return TaskStatus.Running;
    }

    public override void OnReset()
    {
        timer = 1f / GetComponent<HeroManager>().heroUnit.GetPropertyValue(HeroStatKey.attackSpeed);
    }


    private float timer = 1f;

    public override void OnPause(bool paused)
    {
        //paused为true，则游戏暂停  
        //paused为false，则游戏没暂停  
        //当暂停与没暂停的时候，计算方式不同。  
        if (paused)
        {
            PauseTime = Time.time;
        }
        else
        {
            // If the tree pauses at 12 and resumes at 15, the start moves forward by 3 seconds, so
            // paused time does not count toward the wait.
            _currentWaitTime += Time.time - PauseTime;
        }
    }
}
