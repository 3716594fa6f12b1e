/*
 * Handles a downed hero's recovery. OnStart shows idle, widens the collider's excluded layers and
 * shows the dead emoji. OnUpdate waits until hp reaches a stat threshold, then plays the revive
 * clip once with FinishCallback. The callback sets isSoldierHealFinish; after that, each update
 * clears isDead and picks the next state: patrol in Normal mode, otherwise fight the nearest live
 * monster, or formation when there is none.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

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
        // The mask 768 covers layer bits 8 and 9 (256 + 512). FinishCallback narrows it back to
        // 256, which is bit 8 alone.
        GetComponent<Collider>().excludeLayers = 768;
        GetComponent<HeroManager>().SetEmoji(FXController.Instance.fx_emoji_dead);
    }

    /// <summary>
    /// Passed to PlayAniForce as the end callback of the revive clip. The flag it sets is what
    /// OnUpdate's second branch waits for.
    /// </summary>
    void FinishCallback()
    {
        Debug.Log("======战士复活完成======");
        isSoldierHealFinish = true;
        GetComponent<Collider>().excludeLayers = 256;

        Object.Destroy(GetComponent<HeroManager>().emoji);
    }

    /// <summary>
    /// Does a linear scan of the town's monster list using full 3D distance, skipping dead and
    /// slave monsters. Returns null when the list is empty or nothing qualifies.
    /// </summary>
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
        // isHealFinish makes the forced revive clip start only once, even though hp stays at or
        // above the threshold on later frames.
        if(!isHealFinish && GetComponent<HeroManager>().heroUnit.hp >= GetComponent<HeroManager>().heroUnit.GetStat(Strings.StringTable.StringAt761()))
        {
            Debug.Log("===============复活动画播放======== ");
            isHealFinish = true;
            GetComponent<HeroManager>().AnimatorHelp.PlayAniForce("epilogue_1", FinishCallback, true);
        }
        // The task itself always returns Running. Leaving it relies on the state machine change
        // made in this branch.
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
