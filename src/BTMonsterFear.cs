/*
 * Makes a monster flee toward a point chosen at start until a buff's time runs out. OnStart picks
 * a spot 500 units away from the target, or from the altar when there is no target, pulls it back
 * inside the two walls and stores it in the shared FearPosition. OnUpdate then runs toward that x
 * each frame and switches the FSM to patrol when the timer reaches zero.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTMonsterFear : Action
{
    public SharedVector3 FearPosition;        
    private float time;                         // 當前時間
    private Vector3 direction;
    private MonsterManager mon;
    int face = -1;                              // 面向方向

    public override TaskStatus OnUpdate()
    {
        // 如果怪物死亡，退守手續結束
        if (mon.monsterUnit.isDead)
        {
            return TaskStatus.Success;
        }
        time -= Time.deltaTime;
        if (time <= 0)
        {
            // 退守結束，回復正常
            if (mon.target != null)
            {
                mon.target = null;
                mon.FSM.ChangeState(MonsterState.patrol);
            }
            else
            {
                mon.FSM.ChangeState(MonsterState.patrol);
            }
            return TaskStatus.Failure;
        }
        // 判定面向誰
        else if (FearPosition.Value.x > transform.position.x)
        {
            face = 1;
            transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            face = -1;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        // For each unit of movespeed, with fixedDeltaTime 0.02, this gives 0.02 × 450 = 9 units
        // per second.
        GetComponent<Rigidbody>().velocity = new Vector3(face * mon.monsterUnit.movespeed * Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0f);
        mon.AnimatorHelp.SetAnimatorBool(AnimatorParameter.Run);
        return TaskStatus.Running;
    }

    public override void OnStart()
    {
        mon = GetComponent<MonsterManager>();
        if (mon == null || mon.monsterUnit == null || mon.monsterUnit.isDead)
            return;
        // The flee time is taken from the duration of the monster's Buff_MobBT buff when the task
        // starts.
        time = mon.monsterUnit.GetBuffOrNull("Buff_MobBT").duration;
        if (mon.target != null) 
        { 
            direction = this.transform.position - mon.target.transform.position; 
        }
        else
        {
            direction = this.transform.position - TownMng.Instance.altar.transform.position;
        }
        // Only the horizontal offset is kept, so after normalizing the direction is (1,0,0) or
        // (-1,0,0), or zero when both x positions match.
        direction.y = 0;
        direction.z = 0;
        direction.Normalize();
        Vector3 pos = this.transform.position + direction * 500;
        // 兩邊墻壁，且要隨機出現
        if (pos.x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            pos.x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
        }
        if (pos.x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            pos.x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
        }
        FearPosition.Value = pos;
        mon.AnimatorHelp.SetAnimatorBool(AnimatorParameter.Run);
    }
}
