/*
 * Waits while a monster is grabbed or off the ground, then decides what happens once it lands.
 * Non-thief kinds and living thieves go back to patrol. A dead thief instead plays its death
 * animation and, after 15 seconds, spawns a birth effect and destroys itself.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTMonsterGrab : Action
{
    private float time;                         
    private const float destroyTime = 15f;      

    public override TaskStatus OnUpdate()
    {
        // The task returns Running until isGrab is false and isGround is true.
        if (!GetComponent<MonsterManager>().isGrab && GetComponent<MonsterManager>().isGround)
        {
            if (GetComponent<MonsterManager>().monsterType != MonsterKind.theif)        
                GetComponent<MonsterManager>().FSM.ChangeState(MonsterState.patrol);
            else
            {
                if (GetComponent<MonsterManager>().monsterUnit.isDead)
                {
                    GetComponent<MonsterManager>().AnimatorHelp.SetAnimatorBool(AnimatorParameter.Death);
                    GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) + (1 << 9);
                    // time is a field that nothing here resets, so the 15 seconds add up over the
                    // frames the dead thief spends on the ground.
                    time += Time.deltaTime;
                    if (time >= destroyTime)
                    {
                        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, gameObject.transform, destroyTime);
                        GetComponent<MonsterManager>().DestroySelf();
                        return TaskStatus.Failure;
                    }
                    return TaskStatus.Running;
                }
                else
                    GetComponent<MonsterManager>().FSM.ChangeState(MonsterState.patrol);
            }
            return TaskStatus.Failure;
        }
        return TaskStatus.Running;
    }

    public override void OnStart()
    {
        
    }
}
