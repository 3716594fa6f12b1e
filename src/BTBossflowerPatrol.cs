/*
 * A behaviour-tree action that patrols a boss back and forth between two points and hands it to
 * the fight state when a suitable hero is nearby. OnStart picks two randomized points beside the
 * boss's child markers, keeps them clear of the level walls and chooses which one to walk to
 * first. OnUpdate runs every tick: it keeps a coloured marker on the current point, scans for
 * heroes while the boss is grounded and has no target, then either walks toward the point or waits
 * there before swapping points. All of these methods work through the MonsterManager component on
 * the same object.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class BTBossflowerPatrol : Action
{
    /// <summary>
    /// The point the boss heads for after the current one. It is swapped with CurrentPatrolPoint
    /// each time the boss finishes waiting at a point.
    /// </summary>
    public Vector3 NextPatrolPoint;

    public Vector3 CurrentPatrolPoint;
    /// <summary>
    /// Temporary holder that lets the current and next points trade places in OnUpdate.
    /// </summary>
    public Vector3 SwapPatrolPoint;
    public int PatrolIndex;
    /// <summary>
    /// A value of -1 marks the opening idle wait before the first walk. From then on it only moves
    /// between 0 and 1, and OnUpdate resets it to 0 on the same tick it reaches 1.
    /// </summary>
    private int patrolPhase = -1;
    /// <summary>
    /// Seconds left to stand idle. It starts at 1.5 for the opening wait and is redrawn from 1 to 2
    /// after each wait ends.
    /// </summary>
    private float patrolstayTime = 1.5f;
    /// <summary>
    /// Ten-second countdown that bumps patrolPhase when it runs out. It is reset to 10 on expiry
    /// and on each arrival swap.
    /// </summary>
    private float patrolTurnTime = 10;
    /// <summary>
    /// Walking direction along x: 1 toward larger x, -1 toward smaller x.
    /// </summary>
    private int facedir = -1;
    /// <summary>
    /// The two endpoints built in OnStart. Element 0 comes from the first child marker and element
    /// 1 from the second.
    /// </summary>
    private Vector3[] patrolPos;

    #region boss

    /// <summary>
    /// Picks the closest eligible hero within 300 units, makes it the monster's target and switches
    /// the monster to its fight state. If no hero qualifies, nothing changes.
    /// </summary>
    public void FindNearestHero()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, 300);

        GameObject target = null;

        float dis = float.MaxValue;
        foreach (var col in cols)
        {
            // A hero qualifies only if every check passes. It must have an assigned building, not
            // be grabbed, a child, inside a house, dead, waiting to register or in the altar, and
            // its state machine must not be in the build state.
            if (col.gameObject.CompareTag(Strings.StringTable.HeroTag()))
                if (col.gameObject.GetComponent<HeroManager>().AssignedBuilding !=
                    null)
                    if (!col.gameObject.GetComponent<HeroManager>().isGrab)
                        if (!col.gameObject.GetComponent<HeroManager>()
                            .heroUnit.isChild)
                            if (!col.gameObject.GetComponent<HeroManager>()
                                .heroUnit.isInHouse)
                                if (!col.gameObject.GetComponent<HeroManager>()
                                    .heroUnit.isDead)
                                    if (!col.gameObject.GetComponent<HeroManager>()
                                        .heroUnit.isWaitToRegister)
                                        if (!col.gameObject.GetComponent<HeroManager>()
                                            .heroUnit.isInAltar)
                                            if (col.gameObject.GetComponent<HeroManager>()
                                                    .fsm.currentState !=
                                                col.gameObject
                                                    .GetComponent<HeroManager>()
                                                .fsm.states[
                                                    NpcBehavior.build])



                            {
                                float curdis = Vector3.Distance(transform.position, col.transform.position);

                                // Strict less-than, so on a distance tie the hero met first in the
                                // overlap results is kept.
                                if (curdis < dis)
                                {
                                    dis = curdis;

                                    target = col.gameObject;
                                }
                            }
        }

        if (target != null)
        {
            GetComponent<MonsterManager>().target = target;
            GetComponent<MonsterManager>().fsm.ChangeState(MonsterState.fight);
        }
    }

    /// <summary>
    /// Switches straight back to fighting when a target is still set. Otherwise it does nothing.
    /// </summary>
    public void ReengageTarget()
    {
        if (GetComponent<MonsterManager>().target != null)
            GetComponent<MonsterManager>().fsm.ChangeState(MonsterState.fight);
    }

    /// <summary>
    /// Builds the patrol route each time the task starts. It does not reset patrolPhase,
    /// patrolstayTime or patrolTurnTime, so those carry over from any earlier run of this task.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override void OnStart()
    {
        patrolPos = new Vector3[2];
        // The x offset ranges depend on which side of the altar the boss stands. To the left of
        // the altar, point A may shift from -150 to +400 and point B from -150 to +50. On the
        // right, A shifts from -50 to +150 and B from -400 to +150. Only x is changed; y and z
        // come from the marker.
        if (transform.position.x < TownMng.Instance.altar.transform.position.x)
        {
            patrolPos[0] = transform.Find(Strings.StringTable.PatrolPointA()).position +
                           new Vector3(Random.Range(-150f, 400f), 0, 0);
            patrolPos[1] = transform.Find(Strings.StringTable.PatrolPointB()).position +
                           new Vector3(Random.Range(-150f, 50f), 0, 0);
        }
        else
        {
            patrolPos[0] = transform.Find(Strings.StringTable.PatrolPointA()).position +
                           new Vector3(Random.Range(-50f, 150f), 0, 0);
            patrolPos[1] = transform.Find(Strings.StringTable.PatrolPointB()).position +
                           new Vector3(Random.Range(-400f, 150f), 0, 0);
        }

        // A point closer than the collider radius plus 5 to a wall is moved 100 to 399 units
        // inward from that wall. For example, with the left wall at x = 0 and radius 20, a point
        // at x = 10 falls below 25 and is moved to somewhere from 100 to 399. The integer
        // Random.Range overload excludes 400.
        if (patrolPos[0].x < MainController.Instance.wallAutoAdapter.Wall_L
                .transform.position.x +
            GetComponent<CapsuleCollider>().radius + 5)
            patrolPos[0].x = MainController.Instance.wallAutoAdapter.Wall_L
                                 .transform.position.x +
                             Random.Range(100, 400);

        if (patrolPos[0].x > MainController.Instance.wallAutoAdapter.Wall_R
                .transform.position.x -
            GetComponent<CapsuleCollider>().radius - 5)
            patrolPos[0].x = MainController.Instance.wallAutoAdapter.Wall_R
                                 .transform.position.x -
                             Random.Range(100, 400);

        if (patrolPos[1].x < MainController.Instance.wallAutoAdapter.Wall_L
                .transform.position.x +
            GetComponent<CapsuleCollider>().radius + 5)
            patrolPos[1].x = MainController.Instance.wallAutoAdapter.Wall_L
                                 .transform.position.x +
                             Random.Range(100, 400);

        if (patrolPos[1].x > MainController.Instance.wallAutoAdapter.Wall_R
                .transform.position.x -
            GetComponent<CapsuleCollider>().radius - 5)
            patrolPos[1].x = MainController.Instance.wallAutoAdapter.Wall_R
                                 .transform.position.x -
                             Random.Range(100, 400);


        // A coin flip decides which endpoint the boss walks to first.
        if (Random.Range(0f, 1f) < 0.5f)
        {
            CurrentPatrolPoint = patrolPos[0];
            NextPatrolPoint = patrolPos[1];
        }
        else
        {
            CurrentPatrolPoint = patrolPos[1];
            NextPatrolPoint = patrolPos[0];
        }



        GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.WalkAnimation());
    }

    #endregion

    /// <summary>
    /// Always returns Running unless the monster is dead, so the task never ends with success on
    /// its own.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        // One marker object per monster is created on first use, parented to the boss and tinted.
        // On later ticks it is only moved to the current patrol point.
        if (GetComponent<MonsterManager>().posNowMark != null)
        {
            GetComponent<MonsterManager>().posNowMark.transform.position =
                CurrentPatrolPoint;
        }
        else
        {
            GetComponent<MonsterManager>().posNowMark =
                Object.Instantiate(MainController.Instance.patrolMark,
                    CurrentPatrolPoint,
                    Quaternion.identity);
            GetComponent<MonsterManager>().posNowMark.transform.SetParent(
                transform);
            GetComponent<MonsterManager>().posNowMark
                .GetComponent<SpriteRenderer>().color = ColorPalette.ClayRed;
            GetComponent<MonsterManager>().posNowMark.SetActive(true);
        }

        // Death ends the task with Failure before any scanning or movement happens.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            return TaskStatus.Failure;
        }

        // Heroes are only searched for while the boss is on the ground and has no target. Once a
        // target is set, the scan stops.
        if (GetComponent<MonsterManager>().isGround &&
            GetComponent<MonsterManager>().target == null)
            FindNearestHero();


        // Opening wait: the boss plays idle until the 1.5 second stay time runs out. Until then it
        // skips movement and the turn timer.
        if (patrolPhase == -1)
        {
            GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.IdleAnimation());
            patrolstayTime -= Time.deltaTime;
            if (patrolstayTime <= 0)
            {
                patrolstayTime = Random.Range(1f, 2f);
                patrolPhase += 1;
            }

            return TaskStatus.Running;
        }

        // Arrival is judged on x alone, because y and z are copied from the boss's own position.
        // For example, boss x = 203 and point x = 200 gives 3, which counts as arrived even if the
        // heights differ.
        if (Vector3.Distance(transform.position,
                new Vector3(CurrentPatrolPoint.x,
                    transform.position.y,
                    transform.position.z)) < 5)
        {
            GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.IdleAnimation());
            patrolstayTime -= Time.deltaTime;
            if (patrolstayTime <= 0)
            {
                patrolstayTime = Random.Range(1f, 2f);
                patrolPhase += 1;
                patrolTurnTime = 10;
                // After the wait at a point, the current and next points trade places, so the boss
                // walks back and forth between the two endpoints.
                SwapPatrolPoint = CurrentPatrolPoint;
                CurrentPatrolPoint = NextPatrolPoint;
                NextPatrolPoint = SwapPatrolPoint;
            }
        }
        else
        {
            // When x is exactly equal, the boss faces -1. In practice the arrival branch usually
            // takes that case first.
            if (CurrentPatrolPoint.x > transform.position.x)
                facedir = 1;
            else
                facedir = -1;

            // Horizontal speed is the scaled stat times fixedDeltaTime times 450, while vertical
            // velocity is kept and z is zeroed. For example, a stat of 2 with a fixedDeltaTime of
            // 0.02 gives 2 × 0.02 × 450 = 18 units per second.
            GetComponent<Rigidbody>().velocity =
                new Vector3(
                    facedir *
                    GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(
                        Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450,
                    GetComponent<Rigidbody>().velocity.y,
                    0);

            // Mirrors the sprite through localScale x so it faces the direction of travel.
            if (transform.position.x < CurrentPatrolPoint.x)
            {
                transform.localScale = new Vector3(1, 1, 1);
                GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.WalkAnimation());
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);
                GetComponent<MonsterManager>().AnimatorHelp.Play(Strings.StringTable.WalkAnimation());
            }
        }

        // This countdown runs whether the boss is walking or waiting. When it expires it only
        // bumps patrolPhase; it does not swap the patrol points.
        patrolTurnTime -= Time.deltaTime;
        if (patrolTurnTime <= 0)
        {
            patrolPhase += 1;
            patrolTurnTime = 10;
        }

        // Both paths return Running. This branch only clamps patrolPhase back to 0.
        if (patrolPhase >= 1)
        {
            patrolPhase = 0;
            return TaskStatus.Running;
        }

        return TaskStatus.Running;
    }


    /// <summary>
    /// Looks for living, linked-tag monsters other than itself within 100 units. For each one
    /// found, it sets that monster as this monster's target and switches to fighting, so the last
    /// match in the overlap results ends up as the target.
    /// </summary>
    public void AggroMonstersNear()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, 100);
        foreach (var col in cols)
            if (col.gameObject.CompareTag(Strings.StringTable.LinkedMonsterTag()))

                if (!col.gameObject.GetComponent<MonsterManager>()
                    .monsterUnit.isDead)
                    if (col.gameObject != gameObject)
                    {
                        GetComponent<MonsterManager>().target = col.gameObject;
                        GetComponent<MonsterManager>().fsm
                            .ChangeState(MonsterState.fight);
                    }
    }
}
