/*
 * Behavior tree action that moves a grounded monster toward the town altar and switches it to its
 * fight state once it has a target. Each OnUpdate searches a 100-unit sphere for other monsters
 * when the monster is charmed, or for eligible heroes otherwise. It then drops targets that are
 * too far apart along x. With no target, it walks toward the altar and may target the crystal.
 * OnUpdate always returns Running. ResumeFight and RefreshFight re-enter the fight state only for
 * an existing target.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class BTMonsterAdvance : Action
{
    int direction = 1;
    /// <summary>
    /// Picked once per task instance in the range 10 to 25, so different monsters stop at different
    /// distances from the crystal.
    /// </summary>
    float crystalAttackDistance = Random.Range(10f, 25f);

    public override void OnStart()
    {
    }

    public void TargetNearbyMonsters()//攻击除自身以外的怪物
    {
        // The loop does not break, so the last matching monster in the sphere ends up as the
        // target, and each match sets the fight state again.
        foreach (Collider col in Physics.OverlapSphere(transform.position, 100))
        {
            if (col.gameObject.CompareTag(Strings.StringTable.buf()) && !col.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && col.gameObject != gameObject)
            {
                GetComponent<MonsterManager>().target = col.gameObject;
                GetComponent<MonsterManager>().fsm.SetState(MonsterState.fight);
            }
        }
    }

    /// <summary>
    /// Does nothing when no target is set.
    /// </summary>
    public void ResumeFight()//驯心转攻击其他怪物
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            GetComponent<MonsterManager>().fsm.SetState(MonsterState.fight);
        }
    }

    public override TaskStatus OnUpdate()
    {
        // A grabbed monster loses its target before any search below runs.
        if (GetComponent<MonsterManager>().isGrab)
        {
            GetComponent<MonsterManager>().target = null;
        }

        // Searching, steering and movement happen only on the ground; in the air the task just
        // keeps running.
        if (GetComponent<MonsterManager>().isGround)
        {
            if (GetComponent<MonsterManager>().monsterUnit.isCharm)
            {
                TargetNearbyMonsters();
            }
            else
            {
                TargetNearbyHeroes();
            }

            // Compares x coordinates only. For example, a monster at x 0 and a target at x 150 are
            // 150 apart, which is over 100, so the target is dropped and the monster resumes
            // advancing.
            if (GetComponent<MonsterManager>().target != null && Vector3.Distance(new Vector3(transform.position.x, 0f, 0f), new Vector3(GetComponent<MonsterManager>().target.transform.position.x, 0f, 0f)) > 100f)
            {
                GetComponent<MonsterManager>().target = null;
            }

            if (GetComponent<MonsterManager>().target == null)
            {
                GameObject a = TownMng.Instance.altar;

                // Direction and facing follow the altar's side; the negative x scale mirrors the
                // object.
                if (a.transform.position.x > transform.position.x)
                {
                    direction = 1;
                    transform.localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    direction = -1;
                    transform.localScale = new Vector3(-1, 1, 1);
                }

                // Velocity is overwritten only while knockback is zero, so knockback motion is not
                // cancelled. With a stat of 2 and fixedDeltaTime 0.02, the x speed is 2 × 0.02 ×
                // 450 = 18, and vertical velocity is kept.
                if (GetComponent<MonsterManager>().knockbackVelocity.magnitude == 0)
                {
                    GetComponent<Rigidbody>().velocity = new Vector3(direction * GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0);
                }

                GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.btx());
                if (TownMng.Instance.crystal != null)
                {
                    float rad = TownMng.Instance.crystal.GetComponent<CapsuleCollider>().radius;
                    // The gap is measured along x to the altar, while the radius comes from the
                    // crystal's capsule collider.
                    float dis = Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(a.transform.position.x, 0, 0));
                    // For example, with radius 2 and crystalAttackDistance 18, the crystal is
                    // targeted when the gap is between 12 and 20 inclusive; closer or farther, the
                    // monster keeps walking.
                    if (dis >= 10 + rad && dis <= crystalAttackDistance + rad && TownMng.Instance.crystal != null)
                    {
                        GetComponent<MonsterManager>().target = TownMng.Instance.crystal;
                        GetComponent<MonsterManager>().fsm.SetState(MonsterState.fight);
                    }
                }
            }
        }

        return TaskStatus.Running;
    }

    void TargetNearbyHeroes()//找寻进入搜索范围的英雄
    {
        foreach (Collider col in Physics.OverlapSphere(transform.position, 100))
        {
            // A hero qualifies only if it is not grabbed, not a child, not in a house or the
            // altar, not dead, not waiting to register and not in the build state; the first
            // qualifying collider wins.
            if (col.gameObject.CompareTag(Strings.StringTable.bsv()) && !col.gameObject.GetComponent<HeroManager>().isGrab && !col.gameObject.GetComponent<HeroManager>().heroUnit.isChild && !col.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse && !col.gameObject.GetComponent<HeroManager>().heroUnit.isDead && !col.gameObject.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !col.gameObject.GetComponent<HeroManager>().heroUnit.isInAltar && col.gameObject.GetComponent<HeroManager>().fsm.currentState != col.gameObject.GetComponent<HeroManager>().fsm.states[NpcBehavior.build])
            {
                GetComponent<MonsterManager>().target = col.gameObject;
                GetComponent<MonsterManager>().fsm.SetState(MonsterState.fight);
                break;
            }
        }
    }

    /// <summary>
    /// Does nothing when no target is set.
    /// </summary>
    public void RefreshFight()//转攻击英雄
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            GetComponent<MonsterManager>().fsm.SetState(MonsterState.fight);
        }
    }
}
