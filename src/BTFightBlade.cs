/*
 * Walks a hero's melee attack against its HeroManager target, failing when there is no valid
 * target and succeeding once StartMeleeAttack is called in range. OnUpdate rereads the target
 * every tick and rejects grabbed or dead monsters, heroes inside a house and heroes at full hp.
 * While the target is still out of range it only faces the target and returns Running, so moving
 * closer is left to other code.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTFightBlade : Action
{
    public SharedFloat AttackDistance;
    private GameObject target;

    public override TaskStatus OnUpdate()
    {
        target = GetComponent<HeroManager>().target;
        if (target == null)
        {
            var ac = GetComponent<HeroManager>().AnimatorHelp.GetCurrentStateName();
            // With no target, the task keeps running while the current animator state name
            // contains any of three strings, rather than failing partway through that state.
            if (ac.Contains(Strings.StringTable.bzo()) || ac.Contains(Strings.StringTable.bzp()) || ac.Contains(Strings.StringTable.bzq()))
            {
                return TaskStatus.Running;
            }

            Debug.Log(Strings.StringTable.bzr());

            return TaskStatus.Failure;
        }
        if (target.TryGetComponent<MonsterManager>(out var mm))
        {
            if (mm.fsm.currentState == mm.fsm.states[MonsterState.grab])
            {
                Debug.Log(Strings.StringTable.bzs() + target.name + Strings.StringTable.bzt());
                return TaskStatus.Failure;
            }
            if (mm.monsterUnit.isDead)
            {
                return TaskStatus.Failure;
            }
        }

        if (target.TryGetComponent<HeroManager>(out var hm))
        {
            if (hm.heroUnit.isInHouse)
            {
                Debug.Log(Strings.StringTable.bzs() + target.name + Strings.StringTable.bzu());
                return TaskStatus.Failure;
            }
            // A hero target is attacked only while its hp is below MaxHp.
            if (hm.heroUnit.hp >= hm.heroUnit.MaxHp)
            {
                Debug.Log(string.Format(Strings.StringTable.bzv(),target.name,hm.heroUnit.hp,hm.heroUnit.MaxHp));
                return TaskStatus.Failure;
            }
        }
        // Only the x of this vector is used below; y and z are ignored by the distance check.
        var vector = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
        if (target.transform.position.x > transform.position.x)
        {
            transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
        }
        // Range is measured on x only, minus the target's capsule radius, plus 4. Example: self
        // x=0, target x=30, radius 10 gives 24, which is in range when attackRange is 25.
        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(vector.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4 < transform.GetComponent<HeroManager>().heroUnit.attackRange)
        {
            if (transform.GetComponent<HeroManager>().attackType == AbilityKind.melee)
            {
                GetComponent<HeroManager>().StartMeleeAttack();
                return TaskStatus.Success;
            }
            // In range but not melee: the task logs an error and fails.
            Debug.LogError(Strings.StringTable.bzw());
            return TaskStatus.Failure;
        }

        return TaskStatus.Running;
    }

    public override void OnStart()
    {
        if (GetComponent<HeroManager>().target != null)
        {
            target = GetComponent<HeroManager>().target;
        }

        if (GetComponent<HeroManager>().target == null)
        {
            Debug.Log(Strings.StringTable.caa());
        }

        // OnUpdate reads heroUnit.attackRange directly and does not read this field.
        AttackDistance = GetComponent<HeroManager>().heroUnit.attackRange;
    }
}
