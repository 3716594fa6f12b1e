/*
 * A condition that succeeds only when the hero's attackType equals the configured AbilityKind. It
 * fails when no HeroManager is available.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

/// <summary>
/// 检查攻击类型
/// </summary>
public class BTIsAttackType : Conditional
{
    [BehaviorDesigner.Runtime.Tasks.Tooltip("要检查的攻击类型")]
    public AbilityKind AttackTypeToCheck;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("HeroManager组件")]
    public HeroManager heroManager;

    /// <summary>
    /// An unassigned reference falls back to the HeroManager on the task's own object. That lookup
    /// may also return null, which OnUpdate then treats as Failure.
    /// </summary>
    public override void OnStart()
    {
        if (heroManager == null)
        {
            heroManager = GetComponent<HeroManager>();
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (heroManager != null)
        {
            if (heroManager.attackType == AttackTypeToCheck)
            {
                return TaskStatus.Success;
            }
            else
            {
                return TaskStatus.Failure;
            }
        }
        return TaskStatus.Failure;
    }

    /// <summary>
    /// Resets the kind to melee and clears the reference, so the next OnStart looks the component
    /// up again.
    /// </summary>
    public override void OnReset()
    {
        AttackTypeToCheck = AbilityKind.melee;
        heroManager = null;
    }
}
