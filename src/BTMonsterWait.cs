/*
 * A behaviour-tree action that reports Running until a wait passes, then Success. The wait is one
 * divided by a monster attribute, or one second when that attribute is zero. OnStart starts the
 * timer, and OnPause moves the start forward so paused time is not counted.
 */
#pragma warning disable CS0642 //Possible mistaken empty statement

using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
#pragma warning disable //

///等待
public class BTMonsterWait : Action
{
    float startTime;
    float deltaTime;
    float curPausedTime;
    //等待时长
    float waitTime = 1;

    public override void OnStart()
    {
        // Zero takes the one-second default, which avoids dividing by zero; an attribute of 2
        // gives a 0.5-second wait.
        if ((float)GetComponent<MonsterManager>().monsterUnit.FindAttrOfKeyType(Strings.StringTable.GetString294()) == 0)
        {
            waitTime = 1;
        }
        else
        {
            waitTime = 1 / (float)GetComponent<MonsterManager>().monsterUnit.FindAttrOfKeyType(Strings.StringTable.GetString294());
        }
        startTime = Time.time;
        // deltaTime is fixed here, so OnUpdate only uses the wait computed at start.
        deltaTime = waitTime;
    }

    public override void OnReset()
    {
        waitTime = 1.0f / (float)GetComponent<MonsterManager>().monsterUnit.FindAttrOfKeyType(Strings.StringTable.GetString294());
    }
    //OnUpdate 执行体 状态返回
    public override TaskStatus OnUpdate()
    {
        // The comparison is strict, so Success comes on the first update after the deadline has
        // passed.
        if (startTime + deltaTime < Time.time)
        {
            return TaskStatus.Success;
        }
        else
        {

            return TaskStatus.Running;
        }

    }
    public override void OnPause(bool paused)
    {
        if (paused)
        {
            curPausedTime = Time.time;
        }
        else
        {
            // A pause from 5.0 to 7.5 shifts startTime by 2.5 seconds.
            startTime += Time.time - curPausedTime;
        }
    }
}
