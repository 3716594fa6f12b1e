/*
 * Behavior-tree action that keeps a monster attacking its current melee target. OnStart caches the
 * MonsterManager's target, and each OnUpdate checks that this cached target still matches the
 * manager's target and is still a valid hero, monster or minion. It then turns the monster toward
 * the target and starts the melee attack while in range. Success means the target was dropped (the
 * manager's target is cleared), Failure means the monster is dead, the target changed or the
 * target is out of range, and Running means the attack continues.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTMonsterMeleeAttack : Action
{
    public SharedFloat AttackRangeValue;
    UnityEngine.GameObject target;

    public override TaskStatus OnUpdate()
    {
        // A dead attacker fails before any target is inspected.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            return TaskStatus.Failure;
        }
        if (target == null)
        {
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Success;
        }
        // When the manager has switched targets, the new one is cached and this tick fails, so the
        // next run starts from a fresh check.
        if (target != GetComponent<MonsterManager>().target)
        {
            target = GetComponent<MonsterManager>().target;
            return TaskStatus.Failure;
        }
        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager hero = target.GetComponent<HeroManager>();
            // Crystal heroes only need positive hp, while other heroes are dropped for any of the
            // listed states.
            if (!hero.heroUnit.isCrystal)
            {
                if (target == null || hero.AssignedBuilding == null || hero.heroUnit.isInHouse || hero.fsm.currentState == hero.fsm.states[NpcBehavior.build] || hero.heroUnit.isDead || hero.isGrab || hero.heroUnit.isInAltar || hero.heroUnit.isWaitToRegister || hero.heroUnit.isChild)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Success;
                }
            }
            else
            {
                if (target == null || hero.heroUnit.hp <= 0)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Success;
                }
            }
        }
        else if (target.GetComponent<MonsterManager>() != null)
        {
            MonsterManager monster = target.GetComponent<MonsterManager>();
            if (monster.fsm.currentState == monster.fsm.states[MonsterState.grab] || monster.monsterUnit.isDead)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
            // A monster is a valid target only if the attacker or the target is charmed.
            if (!GetComponent<MonsterManager>().monsterUnit.isCharm && !monster.monsterUnit.isCharm)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
        }
        else if (target.GetComponent<MinionManager>() != null)
        {
            MinionManager minion = target.GetComponent<MinionManager>();
            // A minion is dropped when its state is Dead or equals 0, or its hp is at most zero.
            if (minion.currentState == UnitState.Dead || minion.currentState == 0 || minion.minionUnit.hp <= 0)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Success;
            }
        }
        // Only pos.x is used later.
        UnityEngine.Vector3 pos = new UnityEngine.Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
        // A positive x scale faces right and a negative one faces left.
        if (target.transform.position.x > transform.position.x)
        {
            transform.localScale = new UnityEngine.Vector3(1, 1, 1);
        }
        else
        {
            transform.localScale = new UnityEngine.Vector3(-1, 1, 1);
        }
        // The range test uses horizontal distance only, minus the target's capsule radius, plus 4.
        // For example, a distance of 10 and a radius of 1 give 13, which passes an attackRange of
        // 15.
        if (UnityEngine.Vector3.Distance(new UnityEngine.Vector3(transform.position.x, 0, 0), new UnityEngine.Vector3(pos.x, 0, 0)) - target.GetComponent<UnityEngine.CapsuleCollider>().radius + 4 < transform.GetComponent<MonsterManager>().monsterUnit.attackRange)
        {
            if (transform.GetComponent<MonsterManager>().attackType == AbilityKind.melee)
            {
                // StartMeleeAttack is called again on every tick that stays in range while the
                // task is Running.
                GetComponent<MonsterManager>().StartMeleeAttack();

                return TaskStatus.Running;
            }
            else
            {
                UnityEngine.Debug.LogError(Strings.StringTable.GetUnsupportedAttackTypeMessage());
                return TaskStatus.Success;
            }
        }
        else
        {
            return TaskStatus.Failure;
        }
    }

    public override void OnStart()
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            target = GetComponent<MonsterManager>().target;
        }
        // The stat name passed to ComputeScaledStat comes from the string table.
        AttackRangeValue = GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(Strings.StringTable.GetString294());
    }
}
