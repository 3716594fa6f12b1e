/*
 * Behavior Designer action that drives a monster's ranged attack on the target held by its
 * MonsterManager. OnStart caches that target and fills RangeValue. OnUpdate rechecks the target on
 * every tick: it clears the shared target and fails when the target is gone or invalid, and
 * returns Running when the manager has switched targets. For a valid target, the monster turns to
 * face it, and the horizontal distance decides whether the task ends early, starts an attack or
 * keeps running.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.UI;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform;
using Strings;

public class BTMonsterRangeAttack : Action
{
   
    public SharedFloat RangeValue;
    GameObject target_;
    public override TaskStatus OnUpdate()
    {
        // A dead monster returns Running, so the tree stays on this task rather than failing or
        // succeeding.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            
            return TaskStatus.Running;
        }
        // target_ is null when OnStart found no target or the object was destroyed; the manager's
        // target is cleared too, so other tasks also see no target.
        if (target_ == null)
        {
            GetComponent<MonsterManager>().target = null;
            
            return TaskStatus.Failure;
        }
        // When the manager has switched targets, the cache is replaced and this tick ends Running,
        // so the validity checks run against the new target on the next tick.
        if (target_ != GetComponent<MonsterManager>().target)
        {
            target_ = GetComponent<MonsterManager>().target;
           
            return TaskStatus.Running;
        }
        else
        {
            if (target_.TryGetComponent(out HeroManager r_script))
            {
                // Non-crystal heroes are dropped in many states (in a house, building, dead,
                // grabbed, at an altar, waiting to register, child), while crystal heroes are
                // dropped only once hp reaches zero.
                if (!r_script.heroUnit.isCrystal)
                {
                    if (target_ == null || r_script.heroUnit.isInHouse || r_script.fsm.currentState == r_script.fsm.states[NpcBehavior.build] || r_script.heroUnit.isDead || r_script.isGrab || r_script.heroUnit.isInAltar
                    || r_script.heroUnit.isWaitToRegister || r_script.heroUnit.isChild)
                    {
                        GetComponent<MonsterManager>().target = null;
                        return TaskStatus.Failure;
                    }
                }
                else if (target_ == null || r_script.heroUnit.hp <= 0)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
                
            }
            else if (target_.GetComponent<MonsterManager>() != null)
            {
                MonsterManager m_script = target_.GetComponent<MonsterManager>();
                if (m_script.fsm.currentState == m_script.fsm.states[MonsterState.grab] || m_script.monsterUnit.isDead)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
                Debug.Log(StringTable.CharmLogSelfText() + GetComponent<MonsterManager>().monsterUnit.isCharm + StringTable.CharmLogTargetText() + m_script.monsterUnit.isCharm);
                // Another monster stays a valid target only if this monster or the target is
                // charmed.
                if (!GetComponent<MonsterManager>().monsterUnit.isCharm && !m_script.monsterUnit.isCharm)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
            }
            
            else if (target_.GetComponent<MinionManager>() != null)
            {
                MinionManager minion_script = target_.GetComponent<MinionManager>();
                // Minions are dropped while dead, while being born, or at zero hp.
                if (minion_script.currentState == UnitState.Dead || minion_script.currentState == UnitState.Born || minion_script.minionUnit.hp <= 0)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
            }
            // dir keeps the target's x and y with the monster's own z, and DistanceToTarget uses
            // only its x.
            Vector3 dir = new Vector3(target_.transform.position.x, target_.transform.position.y, transform.position.z);
            // Facing is set by flipping the x scale: 1 when the target is to the right, -1
            // otherwise.
            if (target_.transform.position.x > transform.position.x)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            float distance = DistanceToTarget(target_, dir);
            // A ranged monster closer than nearAttackRange ends with Success without starting an
            // attack.
            if (transform.GetComponent<MonsterManager>().attackType == AbilityKind.range && distance < transform.GetComponent<MonsterManager>().monsterUnit.nearAttackRange)
            {
                Debug.Log(distance);
                return TaskStatus.Success;
            }
            else if (distance <= transform.GetComponent<MonsterManager>().monsterUnit.attackRange)
            {
                // Within attackRange, only ranged monsters start an attack; others log an error
                // but still return Success.
                if (transform.GetComponent<MonsterManager>().attackType == AbilityKind.range)
                {
                    GetComponent<MonsterManager>().StartRangedAttack();
                    return TaskStatus.Success;
                }
                else
                {
                    Debug.LogError(StringTable.NonRangeAttackErrorText());
                    return TaskStatus.Success;
                }
            }
            // Out of range, the task returns Running and repeats on the next tick.
            return TaskStatus.Running;
        }
       

    }

    private float DistanceToTarget(GameObject target, Vector3 newTargetTr)
    {
        // Only x positions count, so height is ignored. For example, monster x=0 and target x=10
        // with capsule radius 2 give 10 - 2 + 4 = 12; without a capsule the result is 14.
        var distance = Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(newTargetTr.x, 0, 0));
        if (target.TryGetComponent(out CapsuleCollider collider))
        {
            distance = distance - collider.radius + 4f;
        }
        else
        {
            distance += 4f;
        }
        return distance;
    }

    public override void OnStart()
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            target_ = GetComponent<MonsterManager>().target;
        }
        // RangeValue is set from the monster's scaled stat each time the task starts.
        RangeValue = (SharedFloat)GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(StringTable.GetString294());

    }
}
