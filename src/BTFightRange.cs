/*
 * Behavior-tree action that has a hero fire a ranged attack at the target cached from its
 * HeroManager in OnStart. Each tick, OnUpdate rejects grabbed or dead monsters and heroes that are
 * housed or at full hp, and it faces the target. It returns Running until the x-gap test passes,
 * then calls StartRangedAttack for range and point_range types. The guards and geometry match the
 * point-magic action.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using BehaviorDesigner.Runtime;


public class BTFightRange : Action
{
    public SharedFloat AttackRange;
    /// <summary>
    /// Null unless OnStart found a target, and OnUpdate fails while it is null.
    /// </summary>
    private GameObject 目标;

    public override TaskStatus OnUpdate()//相当于Update
    {
        //判空
        if (目标 == null)
        {
            Debug.Log("在OnUpdate()时 target为空 ");
            return TaskStatus.Failure;
        }
        //除了以上判错以外, 还有一些失败来源
        //1.释放的目标是硬直敌
        if (目标.TryGetComponent<MonsterManager>(out MonsterManager monsterM))
        {
            if (monsterM.fsmBase.currentState == monsterM.fsmBase.states[MonsterState.grab])
            {
                Debug.Log("Range的目标 " + 目标.name + " 是硬直敌, " + " 攻击失败");
                return TaskStatus.Failure;
            }
            if (monsterM.monsterUnit.isDead)
            {
                // A dead monster fails here without any log message, unlike the grabbed case.
                return TaskStatus.Failure;
            }
        }

        if (目标.TryGetComponent<HeroManager>(out HeroManager heroM))
        {
            if (heroM.heroUnit.isInHouse)
            {
                Debug.Log("Range的目标 " + 目标.name + " 处于构筑物内 " + " 攻击失败");
                return TaskStatus.Failure;
            }

            // A hero at or above its max hp is rejected, so only hurt heroes are attacked.
            if (heroM.heroUnit.hp >= heroM.heroUnit.GetHpMax("OnUpdate"))
            {
                Debug.Log("Range的目标 " + 目标.name + " - bubu 当前hp " +heroM.heroUnit.hp +" - bibi 最大hp "+ heroM.heroUnit.GetHpMax("OnUpdate") +" - 已满，攻击失败");
                return TaskStatus.Failure;
            }
        }
        //解决了以上问题已经, 开始计算自身和目标的距离并攻击
        //获取目标的位置 Transform (始终严格按照z轴来计算)
        Vector3 otPoi = new Vector3(目标.transform.position.x, 目标.transform.position.y, transform.position.z);
        //比较谁在左边以确定朝向的key
        if (目标.transform.position.x > transform.position.x)
        {
            transform.Find("Animation").localScale = new Vector3(1, 1, 1);
        }
        else
        {
            transform.Find("Animation").localScale = new Vector3(-1, 1, 1);
            
        }
       
        
        // Only x counts: gap 6 with radius 0.5 gives 9.5, so the target is in range only if
        // attackRange exceeds 9.5.
        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0),new Vector3(otPoi.x,0,0))-目标.GetComponent<CapsuleCollider>().radius+4 // +4是为了优化计算过早失败
            < transform.GetComponent<HeroManager>().heroUnit.attackRange)
        {

            // Both range and point_range use the ranged attack; any other type returns Success
            // with no attack.
            if (transform.GetComponent<HeroManager>().attackType == AbilityKind.range||transform.GetComponent<HeroManager>().attackType == AbilityKind.point_range)
            {
                GetComponent<HeroManager>().StartRangedAttack();//有上述目标丶范围才触发...
                return TaskStatus.Success;
            }
            Debug.Log(" 当前远程到目标游戏体的距离- 过大 -- 远程失败,原因并非是目标问题,是自己攻击点除了问题");
            return TaskStatus.Success;
        }
        else { return TaskStatus.Running; }

    }

    /// <summary>
    /// Runs once each time the task begins, before any OnUpdate tick.
    /// </summary>
    public override void OnStart()
    {
        if (GetComponent<HeroManager>().target != null)
        {
            目标 = GetComponent<HeroManager>().target;
        }

        if (GetComponent<HeroManager>().target == null)
        {
            Debug.Log("在OnStart()时 target为空 ");
        }

        AttackRange = GetComponent<HeroManager>().heroUnit.attackRange;
    
        
    }

}
