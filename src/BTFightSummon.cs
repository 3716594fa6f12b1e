/*
 * Behavior-tree action that decides when a summoner hero may summon against its cached target. It
 * fails for a missing target, a monster that is grabbed or dead, or a hero that is in a house or
 * at full health. It then faces the sprite toward the target and compares the x distance, adjusted
 * by the target collider radius plus 4, with a fixed threshold and with the attack range. Within
 * range it succeeds, calling StartSummonAttack only while the minion count is below the HeroAction
 * summon limit. Beyond range it returns Running so the tree keeps ticking it.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTFightSummon : Action
{

public BehaviorDesigner.Runtime.SharedFloat SummonRange;
/// <summary>
/// Assigned only in OnStart and only when HeroManager.target is non-null, so OnUpdate works with
/// the target captured when the task started.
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

        SummonRange = (BehaviorDesigner.Runtime.SharedFloat)GetComponent<HeroManager>().heroUnit.summonRange;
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
            // A hero target at or above its HpMax property fails the task, so the checks below
            // only go on for heroes below full health or for non-hero targets.
            if (hm.heroUnit.hp >= hm.heroUnit.GetProperty("HpMax"))
            {
                Debug.Log(target.name + "生命充足，生命值：" + hm.heroUnit.hp + "  上限:" + hm.heroUnit.GetProperty("HpMax"));
                return TaskStatus.Failure;
            }

        }

        Vector3 self = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);



        if (target.transform.position.x > transform.position.x)
        {
            transform.Find("Body/Sprite").localScale = new Vector3(1, 1, 1);
        }

        else
        {
            transform.Find("Body/Sprite").localScale = new Vector3(-1, 1, 1);
        }

        // For a summoner, an adjusted x distance under 50 returns Success here without calling
        // StartSummonAttack, so the attack-range branch below is only reached for it at 50 or
        // more.
        if (GetComponent<HeroManager>().attackType == AbilityKind.Summon)
        {
            if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(self.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4f < 50f)
            {
                Debug.Log(Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(self.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4f);
                return TaskStatus.Success;
            }
        }

        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(self.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4f < gameObject.GetComponent<HeroManager>().heroUnit.attackRange)
        {
            if (gameObject.GetComponent<HeroManager>().attackType == AbilityKind.Summon)
            {
                // Summoning happens only while minions.Count is below summon_limit; once the limit
                // is reached the task still reports Success.
                if (gameObject.GetComponent<HeroManager>().minions.Count<GetComponent<HeroAction>().summon_limit)
                {
                    GetComponent<HeroManager>().StartSummonAttack();
                }
                return TaskStatus.Success;
            }
            else
            {
                Debug.Log("非召唤机制无法使用召唤术式，请检查单位行为");
                return TaskStatus.Success;
            }

        }

        else
        {
            return TaskStatus.Running;
        }


    }
}
