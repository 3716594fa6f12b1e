/*
 * Keeps a hero waiting in formation until a live monster comes near. Each update scans a sphere
 * whose radius depends on the game mode. If a qualifying monster is found and the hero is not
 * already fighting, the task switches the hero's state machine to fight, sets that monster as the
 * target and succeeds. Otherwise it turns the body sprite relative to the altar and keeps the
 * sleep animation looping, returning Running.
 */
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
            // Defense mode scans a radius of 300; every other mode scans 500.
            monsters = Physics.OverlapSphere(this.transform.position, 300);
        }
        else
        {
            monsters = Physics.OverlapSphere(this.transform.position, 500);
        }
        
        // The first qualifying collider in overlap order wins, not the nearest one. Dead monsters
        // and slave monsters are skipped. A hero already in the fight state never matches here, so
        // it falls through to the facing and sleep steps.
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

        // Boss and Defense flip the sprite in opposite directions: a hero left of the altar gets
        // scale x 1 in Boss mode but -1 in Defense mode. Other modes leave the facing unchanged.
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


        // The clip is requested only when the current animator state name lacks "sleep", so it is
        // not restarted on every frame.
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
