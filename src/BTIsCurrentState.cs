/*
 * A condition comparing a shared string state variable against StateName. OnStart binds
 * StateVariable to the tree variable named "CurrentState" when it is unset or empty. OnUpdate
 * succeeds only when the bound value is non-empty and exactly equals StateName.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

/// <summary>
/// 检查当前状态（CurrentState变量）
/// </summary>
public class BTIsCurrentState : Conditional
{
    [BehaviorDesigner.Runtime.Tasks.Tooltip("要检查的状态名称（如：patrol, fight, follow, grab, sleep, heal等）")]
    public SharedString StateName = "standby";

    [BehaviorDesigner.Runtime.Tasks.Tooltip("当前状态变量（通常为CurrentState）")]
    public SharedString StateVariable;

    public override void OnStart()
    {
        // The lookup also runs when the variable is bound but holds an empty string, in which case
        // it may be rebound to the tree's "CurrentState".
        if (StateVariable == null || string.IsNullOrEmpty(StateVariable.Value))
        {
            BehaviorTree behaviorTree = GetComponent<BehaviorTree>();
            if (behaviorTree != null)
            {
                List<SharedVariable> variables = behaviorTree.GetAllVariables();
                if (variables != null)
                {
                    foreach (var v in variables)
                    {
                        if (v.Name == "CurrentState")
                        {
                            // The "as" cast gives null if a variable named "CurrentState" exists
                            // but is not a SharedString. OnUpdate then always fails.
                            StateVariable = v as SharedString;
                            break;
                        }
                    }
                }
            }
        }
    }

    public override TaskStatus OnUpdate()
    {
        // A null or empty state always fails, whatever StateName holds. The comparison is ordinal
        // and case-sensitive, so "Fight" does not match "fight".
        if (StateVariable != null && !string.IsNullOrEmpty(StateVariable.Value))
        {
            if (!StateVariable.Value.Equals(StateName.Value))
            {
                return TaskStatus.Failure;
            }
            else
            {
                                // 条件满足
                return TaskStatus.Success;
            }
        }
        else
        {
            return TaskStatus.Failure;
        }
    }

    /// <summary>
    /// Restores the "standby" default and unbinds the variable, so the next OnStart searches the
    /// tree again.
    /// </summary>
    public override void OnReset()
    {
        StateName = "standby";
        StateVariable = null;
    }
}
