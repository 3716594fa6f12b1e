/*
 * Drives a monster back and forth between two ground points, as a Behavior Designer action.
 * OnStart picks the two points near named child transforms, on the monster's side of the altar,
 * pushes any point that sits too close to a wall back inside, and randomly picks which point to
 * walk to first. While the monster is grounded, each OnUpdate may set a target and send the fight
 * state. After that it moves a marker onto the current point, walks there by setting the
 * rigidbody's x velocity, pauses, and swaps the current and next points. The task returns Failure
 * only when the unit is dead; every other path returns Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;

public class BTBossVampirePatrol : Action
{
    /// <summary>
    /// The point being walked to. After each pause it is swapped with NextPatrolPoint, so the
    /// monster alternates between the two points set in OnStart.
    /// </summary>
    public Vector3 CurrentPatrolPoint;
    public Vector3 SwapBuffer;
    public Vector3 NextPatrolPoint;
    public int PatrolStep = 0;
    Vector3[] patrolPosition;

    /// <summary>
    /// -1 means the opening idle before the first walk. Any increment is folded back to 0 at the
    /// end of OnUpdate, so after the first cycle the value held between frames is 0.
    /// </summary>
    int state = -1;

    /// <summary>
    /// Pause countdown. The first pause is 1.5 seconds; later pauses are re-rolled between 1 and 2
    /// seconds.
    /// </summary>
    float stayTime = 1.5f;
    /// <summary>
    /// Watchdog counter. It drops every frame and is reset to 10 on expiry and after each pause at
    /// a point.
    /// </summary>
    float limitTime = 10f;

    int xDir = -1;


    Vector3 oldPos;

    public override TaskStatus OnUpdate()
    {
        //绘制寻路路线
        if (GetComponent<MonsterManager>().posNowMark != null)
        {
            GetComponent<MonsterManager>().posNowMark.transform.position = CurrentPatrolPoint;
        }
        else
        {
            // The marker is created only once, parented to the monster and stored on
            // MonsterManager, so later frames only move it.
            GetComponent<MonsterManager>().posNowMark = Object.Instantiate(MainController.Instance.patrolMark, CurrentPatrolPoint, Quaternion.identity);
            GetComponent<MonsterManager>().posNowMark.transform.SetParent(transform);
            GetComponent<MonsterManager>().posNowMark.GetComponent<SpriteRenderer>().color = ColorPalette.ClayRed;
            GetComponent<MonsterManager>().posNowMark.SetActive(true);
        }
        //吸血鬼状态
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            return TaskStatus.Failure;
        }
        // Target checks run only on the ground. Charm wins over boss, and boss wins over an
        // already set target. Sending fight does not stop the rest of this frame's movement code.
        if (GetComponent<MonsterManager>().isGround)
        {
            if (GetComponent<MonsterManager>().monsterUnit.isCharm)
            {
                AlertMonstersInRange();
            }
            else
            {
                if (GetComponent<MonsterManager>().monsterUnit.isBoss)
                {
                    TargetNearbyHero();
                }
                else
                {
                    ChaseTargetIfSet();
                }
            }
        }
        if (state == -1)
        {
            GetComponent<MonsterManager>().AnimatorHelp.PlayBool(AnimationName.Idle);
            stayTime -= Time.deltaTime;
            if (stayTime <= 0)
            {
                stayTime = UnityEngine.Random.Range(1f, 2f);
                state++;
            }
            return TaskStatus.Running;
        }
        else
        {
            // Only x is compared, because y and z are copied from the monster's own position.
            // Within 5 units counts as arrived; for example, at x=100 with the point at x=103 the
            // distance is 3, so the monster idles.
            if (Vector3.Distance(transform.position, new Vector3(CurrentPatrolPoint.x, transform.position.y, transform.position.z)) < 5)
            {
                GetComponent<MonsterManager>().AnimatorHelp.PlayBool(AnimationName.Idle);
                stayTime -= Time.deltaTime;
                if (stayTime <= 0)
                {
                    stayTime = UnityEngine.Random.Range(1f, 2f);
                    state++;

                    limitTime = 10;

                    // Swapping makes the next trip head back to the other point.
                    SwapBuffer = CurrentPatrolPoint;
                    CurrentPatrolPoint = NextPatrolPoint;
                    NextPatrolPoint = SwapBuffer;
                }
            }
            else
            {
                //改向
                if (CurrentPatrolPoint.x > transform.position.x)
                {
                    xDir = 1;
                }
                else
                {
                    xDir = -1;
                }

                // x speed is direction × scaled stat × fixedDeltaTime × 450. For example, a stat
                // of 2 with fixedDeltaTime 0.02 gives 18 units per second. y is kept so falling
                // continues, and z is zeroed.
                GetComponent<Rigidbody>().velocity = new Vector3(xDir * GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0);

                // The sign of the x scale sets facing: positive when the point is to the right.
                if (transform.position.x < CurrentPatrolPoint.x)
                {
                    transform.localScale = new Vector3(1, 1, 1);
                    GetComponent<MonsterManager>().AnimatorHelp.PlayBool(AnimationName.walk);
                }
                else
                {
                    transform.localScale = new Vector3(-1, 1, 1);
                    GetComponent<MonsterManager>().AnimatorHelp.PlayBool(AnimationName.walk);
                }
            }
        }

        // On expiry this only advances state. In the opening idle that ends the wait early.
        limitTime -= Time.deltaTime;

        //如果超时，就直接到下一个目标，防止出现意外卡住的问题
        if (limitTime <= 0)
        {
            state++;
            limitTime = 10;
        }

        //需要两个周转，则将起点目标变成0
        if (state >= 1) { state = 0; return TaskStatus.Running; }

        return TaskStatus.Running;
    }
    /// <summary>
    /// Scans a 300 radius sphere and keeps the nearest qualifying player. closestDistanceSqr holds
    /// a plain distance and is updated only when a collider passes every filter, so a nearer
    /// non-hero never blocks a farther hero.
    /// </summary>
    public void TargetNearbyHero()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 300);
        GameObject closestTarget = null;
        float closestDistanceSqr = Mathf.Infinity;
        foreach (Collider hitCollider in hitColliders)
        {
            float distanceToOtherObject = Vector3.Distance(transform.position, hitCollider.transform.position);
            if (distanceToOtherObject < closestDistanceSqr)
            {
                // A hero qualifies only if it has an assigned building, is not grabbed, a child,
                // in a house, dead, waiting to register or in the altar, and is not in the build
                // state.
                if (hitCollider.gameObject.CompareTag(TargetType.playerTag) && null != hitCollider.gameObject.GetComponent<HeroManager>().AssignedBuilding && !hitCollider.gameObject.GetComponent<HeroManager>().isGrab && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isChild && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse
                    && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isDead && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isInAltar
                    && hitCollider.gameObject.GetComponent<HeroManager>().fsm.currentState != hitCollider.gameObject.GetComponent<HeroManager>().fsm.states[NpcBehavior.build])
                {
                    closestTarget = hitCollider.gameObject;
                    closestDistanceSqr = distanceToOtherObject;
                }
            }
        }
        // If no hero qualifies, the target and the fsm are left untouched.
        if (closestTarget != null)
        {
            GetComponent<MonsterManager>().target = closestTarget;
            GetComponent<MonsterManager>().fsm.Send(MonsterState.fight);
        }
    }

    public override void OnStart()
    {
        // A new array is built on each task start, so re-entering the task rolls fresh points.
        patrolPosition = new Vector3[2];
        //在祭坛左边，巡逻范围是左边
        if (transform.position.x < TownMng.Instance.altar.transform.position.x)
        {
            // Left of the altar, the first point is offset −150 to 400 from its child and the
            // second −150 to 50 from its child, which biases the walk leftward; the right side
            // mirrors this.
            patrolPosition[0] = transform.Find("Jacket_green").position + new Vector3(UnityEngine.Random.Range(-150f, 400f), 0, 0);

            patrolPosition[1] = transform.Find("Carillon_head").position + new Vector3(UnityEngine.Random.Range(-150f, 50f), 0, 0);
        }
        else//在祭坛右边，巡逻范围是右边
        {
            patrolPosition[0] = transform.Find("Jacket_green").position + new Vector3(UnityEngine.Random.Range(-50f, 150f), 0, 0);

            patrolPosition[1] = transform.Find("Carillon_head").position + new Vector3(UnityEngine.Random.Range(-400f, 150f), 0, 0);
        }
        //0点判断和左墙的距离关系
        if (patrolPosition[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + GetComponent<CapsuleCollider>().radius + 5)
        {
            // Threshold is wall x + collider radius + 5. With Wall_L at 0 and radius 20, a point
            // at x=10 is below 25, so it moves to somewhere from 100 to 399, since integer Range
            // excludes its upper bound.
            patrolPosition[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + UnityEngine.Random.Range(100, 400);
        }
        //0点判断和右墙的距离关系
        if (patrolPosition[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - GetComponent<CapsuleCollider>().radius - 5)
        {
            patrolPosition[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - UnityEngine.Random.Range(100, 400);
        }
        //1点判断和左墙的距离关系
        if (patrolPosition[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + GetComponent<CapsuleCollider>().radius + 5)
        {
            patrolPosition[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + UnityEngine.Random.Range(100, 400);
        }
        //1点判断和右墙的距离关系
        if (patrolPosition[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - GetComponent<CapsuleCollider>().radius - 5)
        {
            patrolPosition[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - UnityEngine.Random.Range(100, 400);
        }

        //随机个目标点和移向的点
        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            // A coin flip decides which end is walked to first.
            CurrentPatrolPoint = patrolPosition[0];
            NextPatrolPoint = patrolPosition[1];
        }
        else
        {
            CurrentPatrolPoint = patrolPosition[1];
            NextPatrolPoint = patrolPosition[0];
        }

        GetComponent<MonsterManager>().AnimatorHelp.PlayBool(AnimationName.walk);
    }

    public void ChaseTargetIfSet()
    {
        // Fight is sent only when some earlier step has already set a target.
        if (GetComponent<MonsterManager>().target != null)
        {
            GetComponent<MonsterManager>().fsm.Send(MonsterState.fight);
        }
    }

    public void AlertMonstersInRange()
    {
        // Every other live monster within 100 overwrites target and sends fight again, so the last
        // match in OverlapSphere order becomes the target.
        foreach (Collider collider in Physics.OverlapSphere(transform.position, 100))
        {
            if (collider.gameObject.CompareTag(TargetType.monsterTag) && !collider.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && collider.gameObject != this.gameObject)
            {
                GetComponent<MonsterManager>().target = collider.gameObject;
                GetComponent<MonsterManager>().fsm.Send(MonsterState.fight);
            }
        }
    }
}
