/*
 * Makes a monster run away from its manager's target for a limited time, then hands control back
 * to patrol. OnStart copies the target from MonsterManager once. Each frame, OnUpdate either ends
 * the task when the target is gone or the timer has run out, or flips the sprite and sets a
 * horizontal velocity that points away from the target.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTMonsterEscape : Action
{
    public SharedFloat SharedSpeed;             // 存取移動速度    
    /// <summary>
    /// Counts down in OnUpdate. It starts at 1.5 seconds but is set to 2.0 after a timeout, so
    /// later runs of the same task instance flee for 2 seconds.
    /// </summary>
    private float duration = 1.5f;               // 反向跑的持續時間       
    GameObject target;                          // 存取目標位置                      
    int face = 1;                               // 面向的方向

    public override TaskStatus OnUpdate()
    {
        // A dead monster keeps the task Running without moving, so the tree stays on this node.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
            return TaskStatus.Running;

        // 目標死亡時回復正常手續
        if (target == null)
        {
            GetComponent<MonsterManager>().target = null;
            // The slave flag is read from the MonsterTheif component. Slaves exclude layers 8 and
            // 9 (mask 768); other monsters exclude only layer 9 (mask 512).
            if (GetComponent<MonsterTheif>().monsterUnit.isSlave)
                GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) + (1 << 9);
            else
                GetComponent<CapsuleCollider>().excludeLayers = (1 << 9);
            GetComponent<MonsterManager>().FSM.ChangeState(MonsterState.patrol);
            return TaskStatus.Success;
        }
        // 逃跑時間用盡，回復正常手續
        duration -= Time.deltaTime;
        if (duration <= 0)
        {
            GetComponent<MonsterManager>().target = null;
            target = null;
            if (GetComponent<MonsterTheif>().monsterUnit.isSlave)
                GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) + (1 << 9);
            else
                GetComponent<CapsuleCollider>().excludeLayers = (1 << 9);
            GetComponent<MonsterManager>().FSM.ChangeState(MonsterState.patrol);
            duration = 2.0f;
            return TaskStatus.Failure;
        }
        // 判定目標在左還是右
        else if (target.transform.position.x > transform.position.x)
        {
            face = -1;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            face = 1;
            transform.localScale = new Vector3(1, 1, 1);
        }
        // With movespeed 1 and fixedDeltaTime 0.02 this gives 1 × 1.7 × 0.02 × 800 = 27.2 units
        // per second. The vertical velocity is kept as it is.
        GetComponent<Rigidbody>().velocity = new Vector3(face * GetComponent<MonsterManager>().monsterUnit.movespeed * 1.7f * Time.fixedDeltaTime * 800, GetComponent<Rigidbody>().velocity.y, 0f);
        GetComponent<MonsterManager>().AnimatorHelp.SetAnimatorBool(AnimatorParameter.Run);
        return TaskStatus.Running;
    }

    public override void OnStart()
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            target = GetComponent<MonsterManager>().target;
        }
        if (GetComponent<MonsterManager>().target == null)
        {
            target = null;
            Debug.Log("近戰攻擊找不到Target");
        }
        SharedSpeed = GetComponent<MonsterManager>().monsterUnit.movespeed;
    }
}
