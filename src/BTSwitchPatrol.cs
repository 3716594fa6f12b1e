/*
 * Behavior Designer action that holds a shared patrol flag true while running and resets it to
 * false when the task ends.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;

public class BTSwitchPatrol : Action
{
    public SharedBool IsPatrolling;
    public override void OnStart()
    {
        Debug.Log("开始巡逻");
    }

    public override TaskStatus OnUpdate()
    {
        IsPatrolling.Value = true;
        // Never succeeds or fails on its own, so it keeps running until something outside ends it.
        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        Debug.Log("结束巡逻");
        IsPatrolling.Value = false;
    }
}
