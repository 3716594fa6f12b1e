using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTFormation : Action
{
    public SharedFloat SearchRange;
    private GameObject nearestMonster;
    private float attackRadius = 5f;
    private int findMonsterRate = 1;

    public override TaskStatus OnUpdate()
    {
        Collider[] monsters;
        if(TownMng.Instance.game_mode == WaveType.Defense)
        {
            monsters = Physics.OverlapSphere(this.transform.position, 300);
        }
        else
        {
            monsters = Physics.OverlapSphere(this.transform.position, 500);
        }
        
        foreach (Collider c in monsters)
        {
            // 记录范围内的怪物
            if (c.gameObject.CompareTag("monster") && GetComponent<HeroManager>().fsm.currentState != GetComponent<HeroManager>().fsm.states[NpcBehavior.fight] && !c.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && !c.gameObject.GetComponent<MonsterManager>().monsterUnit.isSlave)
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.fight);
                GetComponent<HeroManager>().target = c.gameObject;
                return TaskStatus.Success;
            }
        }

        if(TownMng.Instance.game_mode == WaveType.Boss)
        {
            if (this.transform.position.x < TownMng.Instance.altar.transform.position.x)
            {
                this.transform.Find("Body").localScale = new Vector3(1, 1f, 1f);
            }
            else
            {
                this.transform.Find("Body").localScale = new Vector3(-1, 1f, 1f);
            }
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            if (this.transform.position.x < TownMng.Instance.altar.transform.position.x)
            {
                this.transform.Find("Body").localScale = new Vector3(-1, 1f, 1f);
            }
            else
            {
                this.transform.Find("Body").localScale = new Vector3(1, 1f, 1f);
            }
        }


        if (!GetComponent<HeroManager>().AnimatorHelp.CheckCurrentStateName().Contains("sleep"))
        {
            GetComponent<HeroManager>().AnimatorHelp.PlayAni("sleep");
        }
        return TaskStatus.Running;
    }

    public override void OnStart()
    {

    }
}

public class BTGrab : Action
{
    public override void OnStart()
    {

    }

    public override TaskStatus OnUpdate()
    {
        if (GetComponent<HeroManager>().heroUnit.isChild)
        {
            GetComponent<HeroManager>().AnimatorHelp.PlayAni("plone");
        }
        else
        {
            GetComponent<HeroManager>().AnimatorHelp.PlayAni("plone1");
        }
        if (!GetComponent<HeroManager>().isGrab && GetComponent<HeroManager>().isGround)
        {
            if (GetComponent<HeroManager>().heroUnit.isChild)
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.child);
            }
            else
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.patrol);
            }
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}

public class BTHeal : Action
{
    public SharedVector3 HomePosition;
    public SharedVector3 RetreatPosition;
    public SharedVector3 StartPosition;
    public SharedVector3 LastPosition;
    public SharedVector3 HealPosition;
    public SharedInt HealCount;

    [SerializeField]
    private Vector3 targetPosition;

    bool isSoldierHealFinish = false;

    bool isHealFinish = false;

    private int shootArrowTargetIndex = -1;

    private float cooldown = 1.5f;

    private float runTimer = 10f;

    private int findMonsterRate = 1;

    public override void OnStart()
    {

        GetComponent<HeroManager>().AnimatorHelp.PlayAni("idle");
        GetComponent<Collider>().excludeLayers = 768;
        GetComponent<HeroManager>().SetEmoji(FXController.Instance.fx_emoji_dead);
    }

    void FinishCallback()
    {
        Debug.Log("======战士复活完成======");
        isSoldierHealFinish = true;
        GetComponent<Collider>().excludeLayers = 256;

        Object.Destroy(GetComponent<HeroManager>().emoji);
    }

    GameObject FindNearestMonster()
    {
        GameObject nearest = null;
        float minDistance = float.MaxValue;
        foreach (GameObject monster in TownMng.Instance.monsters)
        {
            if (!monster.GetComponent<MonsterManager>().monsterUnit.isDead && !monster.GetComponent<MonsterManager>().monsterUnit.isSlave)
            {
                float dist = Vector3.Distance(this.transform.position, monster.transform.position);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    nearest = monster;
                }
            }
        }
        return nearest;
    }

    public override TaskStatus OnUpdate()
    {
        if(!isHealFinish && GetComponent<HeroManager>().heroUnit.hp >= GetComponent<HeroManager>().heroUnit.GetStat(Strings.StringTable.StringAt761()))
        {
            Debug.Log("===============复活动画播放======== ");
            isHealFinish = true;
            GetComponent<HeroManager>().AnimatorHelp.PlayAniForce("epilogue_1", FinishCallback, true);
        }
        if (isSoldierHealFinish)
        {
            GetComponent<HeroManager>().heroUnit.isDead = false;
            if (TownMng.Instance.game_mode == WaveType.Normal)
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.patrol);
            }
            else
            {
                GameObject closestMonster = FindNearestMonster();
                if (closestMonster != null)
                {
                    GetComponent<HeroManager>().target = closestMonster;
                    GetComponent<HeroManager>().fsm.Enter(NpcBehavior.fight);
                }
                else
                {
                    GetComponent<HeroManager>().fsm.Enter(NpcBehavior.formation);
                }
            }
        }
        return TaskStatus.Running;
    }
}

/// <summary>
/// 检查攻击类型
/// </summary>
public class BTIsAttackType : Conditional
{
    [BehaviorDesigner.Runtime.Tasks.Tooltip("要检查的攻击类型")]
    public AbilityKind AttackTypeToCheck;

    [BehaviorDesigner.Runtime.Tasks.Tooltip("HeroManager组件")]
    public HeroManager heroManager;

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

    public override void OnReset()
    {
        AttackTypeToCheck = AbilityKind.melee;
        heroManager = null;
    }
}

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

    public override void OnReset()
    {
        StateName = "standby";
        StateVariable = null;
    }
}
