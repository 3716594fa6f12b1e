/*
 * Behavior-tree action that checks whether the unit's current target is still worth acting on and,
 * if so, turns the unit to face it. OnStart copies the target from the unit's HeroManager;
 * OnUpdate then fails for a grabbed or dead monster, a hero inside a house, a full-health hero
 * when healing, or a dead hero when shielding. Only after all checks pass does it flip the sprite,
 * play the idle animation and return Success.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTFightReady : Action
{

public BehaviorDesigner.Runtime.SharedFloat ReadyThreshold;
/// <summary>
/// Set only in OnStart, so later changes to HeroManager.target are not seen until the task starts
/// again.
/// </summary>
private GameObject target;

    public override void OnStart()
    {
        //判断AI攻击目标是否存在
        if (GetComponent<HeroManager>().target != null)
        {
            target = GetComponent<HeroManager>().target;
        }
        if (GetComponent<HeroManager>().target == null)
        {
            Debug.Log("HeroManager中AI的攻击对象target为空，请检查");
        }
    }

    public override TaskStatus OnUpdate()
    {
        // 如果未找到目标，任务失败
        if (target == null)
        {
            Debug.Log("该单位攻击目标为空，寻找控制对象失败");
            return TaskStatus.Failure;
        }

        // 如果该单位类型为MonsterManager
        if (target.TryGetComponent(out MonsterManager mm))
        {
            // 目标在抓取状态
            if (mm.fsmManager.currentState == mm.fsmManager.states[MonsterState.grab])
            {
                Debug.Log("已发现目标,但目标现存在于" + target.name + "中，现在抓取,抓取结束后继续寻找其他目标");
                return TaskStatus.Failure;
            }

            // 目标如果死亡，则是失败的
            if (mm.monsterUnit.isDead == true)
            {
                Debug.LogWarning("实际此目标已经死亡，目标在" + target.name + "中，现在抓取,抓取结束后继续寻找其他目标");
                return TaskStatus.Failure;
            }
        }

        if (target.TryGetComponent(out HeroManager hm))
        {
            if (hm.heroUnit.isInHouse == true)
            {
                Debug.Log("已发现目标,但目标现存在于" + target.name + "中，寻找其他目标");
                return TaskStatus.Failure;
            }

            if (GetComponent<HeroManager>().attackType == AbilityKind.heal)
            {
                // Equal counts as full: hp 100 against an HpMax of 100 makes the task fail.
                if (hm.heroUnit.hp >= hm.heroUnit.GetProperty("HpMax"))
                {
                    Debug.Log(target.name + "生命充足，生命值：" + hm.heroUnit.hp + "  上限:" + hm.heroUnit.GetProperty("HpMax"));
                    return TaskStatus.Failure;
                }
            }
            if (GetComponent<HeroManager>().attackType == AbilityKind.shield)
            {
                if (hm.heroUnit.isDead == true)
                {
                    Debug.Log(target.name + "已经死亡，无法添加护盾");
                    return TaskStatus.Failure;
                }
            }

        }

        Vector3 self = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);

        // 目标在右
        if (target.transform.position.x > transform.position.x)
        {
            // The sign of the sprite's x scale sets facing: positive only when the target is
            // strictly to the right, negative otherwise, including equal x.
            transform.Find("Body/Sprite").localScale = new Vector3(1, 1, 1);
        }

        else
        {
            transform.Find("Body/Sprite").localScale = new Vector3(-1, 1, 1);
        }

        GetComponent<HeroManager>().AnimatorHelp.ExeActionAnimation("Rabbit_Idle");

        return TaskStatus.Success;
    }
}
