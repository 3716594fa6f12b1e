/*
 * Behavior Designer action that never finishes, with an empty start step.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTCrystal : Action
{
    public override TaskStatus OnUpdate()
    {
        // Always Running, so this task never reports success or failure.
        return TaskStatus.Running;
    }

    public override void OnStart()
    {
    }
}
