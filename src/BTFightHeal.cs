/*
 * A Behavior Designer action that makes a hero heal its target once it is in range. OnStart caches
 * HeroManager.target and refreshes HealValue; OnUpdate fails when there is no target, when a
 * monster target is grabbed or dead, or when a hero target is in its house or at full hp.
 * Otherwise it turns the model toward the target, starts the heal attack when close enough, and
 * stays Running while out of range.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTFightHeal : Action
{
    public SharedFloat HealValue;

    private GameObject tar;

    public override TaskStatus OnUpdate()
        {
        if (tar == null)
        {
            Debug.Log("BTFightAttack中没有");
            return TaskStatus.Failure;
        }

        if (tar.TryGetComponent<MonsterManager>(out var monsterManager))
        {
            // Grabbed is detected by comparing the current state object with the FSM's grab state
            // entry.
            if (monsterManager.RFSM.currentState == monsterManager.RFSM.states[MonsterState.grab])
            {
                Debug.Log("BTFightHeal目标" + tar.name + "已被抓取");
                return TaskStatus.Failure;
            }
            if (monsterManager.monsterUnit.isDead)
            {
                Debug.LogWarning("BTFightHeal目标" + tar.name + "已经死亡");
                return TaskStatus.Failure;
            }
        }

        if (tar.TryGetComponent<HeroManager>(out var heroManager))
        {
            if (heroManager.heroUnit.isInHouse)
            {
                Debug.Log("BTFightHeal目标" + tar.name + "正在住所");
                return TaskStatus.Failure;
            }

            // A hero at or above max hp needs no healing, so the task fails and the tree can
            // choose something else.
            if (heroManager.heroUnit.hp >= heroManager.heroUnit.maxhp)
            {
                return TaskStatus.Failure;
            }
        }
        

        // Only x matters in the range check below: the horizontal gap minus the target's capsule
        // radius plus 4 must be under healAttackDistance. A gap of 10 with radius 1 gives 10 - 1 +
        // 4 = 13, so healAttackDistance must exceed 13.
        Vector3 tarPos = new Vector3(tar.transform.position.x, tar.transform.position.y, transform.position.z);

        // 调整朝向
        if (tar.transform.position.x > transform.position.x)
        {
            transform.Find("Model").localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.Find("Model").localScale = new Vector3(-1, 1, 1);
        }

        // 距离判定
        if (
            Vector3.Distance(new Vector3(transform.position.x, 0, 0),
                new Vector3(tarPos.x, 0, 0)) - tar.GetComponent<CapsuleCollider>().radius + 4.0f <
            transform.GetComponent<HeroManager>().heroUnit.healAttackDistance)
        {
            // 当前行为是治疗
            if (transform.GetComponent<HeroManager>().attackType == AbilityKind.heal)
            {
                // Heals only when the hero's current attack type is heal; any other type fails the
                // task with an error log.
                this.GetComponent<HeroManager>().StartHealAttack();
                return TaskStatus.Success;
            }
            else
            {
                Debug.LogError("原有判定不符合");
                return TaskStatus.Failure;
            }
        }
        else
        {
            // Out of range, the task stays Running and is checked again next tick; it does not
            // move the hero itself.
            return TaskStatus.Running;
        }
    }

    public override void OnStart()
        {
        if (GetComponent<HeroManager>().target != null)
        {
            tar = GetComponent<HeroManager>().target;
        }

        if (GetComponent<HeroManager>().target == null)
        {
            Debug.Log("BTFightHeal会在目标死亡后死亡");
        }

        // Refreshed on each start from the hero's stat named by StringTable.GetString294.
        HealValue = GetComponent<HeroManager>().heroUnit.GetAttr(Strings.StringTable.GetString294());
    }
}
