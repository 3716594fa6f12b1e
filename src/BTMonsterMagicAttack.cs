/*
 * Keeps a point-magic monster aimed at its target and casts once the target is in range. OnStart
 * caches MonsterManager's target. OnUpdate follows target changes made on the manager and drops
 * targets that are no longer valid by clearing the manager's target and returning Success. It then
 * faces the target and uses the horizontal distance to decide whether to give up because the
 * target is too close, cast, or keep waiting. This task sets no velocity, so while waiting it only
 * watches for the distance to change.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTMonsterMagicAttack : Action
{
    public SharedFloat SharedRange;

    GameObject target;                      // 目標物件

    public override void OnStart()
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            target = GetComponent<MonsterManager>().target;
        }
        // SharedRange is given the unit's attackSpeed value.
        SharedRange = GetComponent<MonsterManager>().monsterUnit.attackSpeed;
    }

    /// <summary>
    /// Measures x distance only, subtracts the target's capsule radius and adds 4. For example,
    /// self at x 0 and target at x 30 with radius 5 gives 29, or 34 when the target has no capsule.
    /// </summary>
    private float DistanceToTarget(GameObject target, Vector3 position)
    {
        float distance = Vector3.Distance(new Vector3(this.transform.position.x, 0, 0), new Vector3(position.x, 0, 0));
        CapsuleCollider cap;
        if (target.TryGetComponent<CapsuleCollider>(out cap))
            distance = distance - cap.radius + 4f;
        else
            distance += 4f;
        return distance;
    }

    public override TaskStatus OnUpdate()
    {
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
            return TaskStatus.Running;

        // 目標死亡時回復正常手續
        if (target == null)
        {
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Success;
        }
        else if (target != GetComponent<MonsterManager>().target)
        {
            target = GetComponent<MonsterManager>().target;
            return TaskStatus.Running;
        }

        if (target.TryGetComponent(out HeroManager DetectAsAlive))
        {
            // Ordinary heroes are dropped for any listed status, such as having no assigned
            // building, being in a house, building, grabbed or a child. Crystal heroes are dropped
            // only once hp reaches 0.
            if (!DetectAsAlive.heroUnit.isCrystal)
            {
                if (target == null || DetectAsAlive.AssignedBuilding == null ||
                DetectAsAlive.heroUnit.isInHouse || DetectAsAlive.fsm.currentState == DetectAsAlive.fsm.states[NpcBehavior.build] ||
                DetectAsAlive.heroUnit.isDead || DetectAsAlive.isGrab || DetectAsAlive.heroUnit.isInAltar || DetectAsAlive.heroUnit.isWaitToRegister || DetectAsAlive.heroUnit.isChild)

                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Success;        //關閉BT
                }
            }
            else
            {
                if (target == null ||
                DetectAsAlive.heroUnit.hp <= 0)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Success;        //關閉BT
                }
            }


        }
        else if (target.GetComponent<MonsterManager>() != null)
        {
            MonsterManager monster = target.GetComponent<MonsterManager>();
            if (monster.FSM.currentState == monster.FSM.states[MonsterState.grab] || monster.monsterUnit.isDead)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
            Debug.Log("是否自己魅惑" + GetComponent<MonsterManager>().monsterUnit.isCharm + "目標是否被魅惑" + monster.monsterUnit.isCharm);
            // Two monsters keep fighting only when at least one of them is charmed.
            if (!GetComponent<MonsterManager>().monsterUnit.isCharm && !monster.monsterUnit.isCharm)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
        }
        else if (target.GetComponent<MinionManager>() != null)
        {
            MinionManager minion = target.GetComponent<MinionManager>();
            // Minions are dropped while dead, while being born, or at 0 hp or below.
            if (minion.currentState == UnitState.Dead || minion.currentState == UnitState.Born || minion.minionUnit.hp <= 0)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
        }

        // DistanceToTarget uses only the x of this position.
        Vector3 position = new Vector3(target.transform.position.x, target.transform.position.y, this.transform.position.z); 

        // 判定目標在左還是右
        if (target.transform.position.x > transform.position.x)
            transform.localScale = new Vector3(1, 1, 1);
        else    
            transform.localScale = new Vector3(-1, 1, 1);

        float distance = DistanceToTarget(target, position);

        // For example, with nearAttackRange 20 and attackRange 100: distance 15 ends with Failure
        // and no cast, 60 casts, and 150 keeps Running.
        if (this.GetComponent<MonsterManager>().attackType == AbilityKind.point_magic && distance < this.GetComponent<MonsterManager>().monsterUnit.nearAttackRange)
        {
            Debug.Log(distance);
            return TaskStatus.Failure;      //關閉BT
        }
        if (distance <= this.GetComponent<MonsterManager>().monsterUnit.attackRange)
        {
            if (this.GetComponent<MonsterManager>().attackType == AbilityKind.point_magic)
            {
                this.GetComponent<MonsterManager>().StartMagicAttack();
                return TaskStatus.Failure;      
            }
            // Any attack type other than point_magic within range logs an error and ends with
            // Failure without attacking.
            Debug.LogError("MonsterAttackType類型錯誤，機率是怪怪的");
            return TaskStatus.Failure;      
        }
        return TaskStatus.Running;
    }
}
