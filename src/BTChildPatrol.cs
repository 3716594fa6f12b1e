/*
 * Drives a child hero in a Behavior Designer tree, either pacing between two randomized points or
 * trailing a nearby adult hero. OnStart builds the two points from child transforms, clamps them
 * inside the room walls and assigns them at random to the shared TargetPoint and OtherPoint
 * variables. Each OnUpdate ends the task with Success once the hero is in a house. Otherwise it
 * re-picks a follow target whenever the current one is gone, ineligible or more than 500 units
 * away, then either follows it through FollowTarget or patrols. FollowTarget and the patrol path
 * share the rigidbody, the animator and the flipped visual child, and both return Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class BTChildPatrol : Action
{
    /// <summary>
    /// X coordinate the patrol walks toward; as a shared variable it can also be read or set by
    /// other tasks in the same tree.
    /// </summary>
    public SharedVector3 TargetPoint;
    public SharedVector3 OtherPoint;
    /// <summary>
    /// Scratch slot used only to swap TargetPoint and OtherPoint when a patrol leg ends.
    /// </summary>
    public SharedVector3 SwapPoint;
    public SharedInt RouteIndex;

    /// <summary>
    /// -1 marks the first idle pause before any leg; after that the value moves between 0 and 1 and
    /// is folded back to 0 every update.
    /// </summary>
    private int patrolStep = -1;
    /// <summary>
    /// +1 keeps the follow goal to the right of the target, -1 to the left; the wall clamps force
    /// it toward the room interior.
    /// </summary>
    private int followSide = 1;
    private Vector3[] patrolPoints;
    [SerializeField]
    private Vector3 targetPosition;
    private GameObject followTarget;
    private bool isFollowing;
    /// <summary>
    /// Side switches made since the last rest; reaching maxTurns starts a rest.
    /// </summary>
    private int turnCount;
    private bool isResting;
    private float restTimer;
    private int maxTurns = 3;
    private float restDuration = 3.5f;
    private float idleTimer = 1.5f;
    private float patrolTimeout = 10f;
    private int moveDirection = 1;

    public override void OnStart()
    {
        // The integer overload excludes the upper bound, so between 3 and 6 turns are made before
        // the first rest.
        maxTurns = Random.Range(3, 7);
        patrolPoints = new Vector3[2];
        // Point 0 is offset by -150 to 300, so it leans right; point 1 below leans left. A point
        // outside a wall is pulled back inside by 50 to 399 units.
        patrolPoints[0] = transform.Find(Strings.StringTable.btv()).position + new Vector3(Random.Range(-150f, 300f), 0f, 0f);
        if (patrolPoints[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            patrolPoints[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
        }
        if (patrolPoints[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            patrolPoints[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
        }
        patrolPoints[1] = transform.Find(Strings.StringTable.btw()).position + new Vector3(Random.Range(-300f, 150f), 0f, 0f);
        if (patrolPoints[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            patrolPoints[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
        }
        if (patrolPoints[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            patrolPoints[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
        }
        // A coin flip picks which end of the patrol is walked to first.
        if (Random.Range(0f, 1f) < 0.5f)
        {
            TargetPoint.Value = patrolPoints[0];
            OtherPoint.Value = patrolPoints[1];
        }
        else
        {
            TargetPoint.Value = patrolPoints[1];
            OtherPoint.Value = patrolPoints[0];
        }
        GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxq());
        GetComponent<Collider>().excludeLayers = 768;
    }

    public override TaskStatus OnUpdate()
    {
        // The register bubble is shown every frame while waiting, but patrolling or following
        // still continues.
        if (GetComponent<HeroManager>().heroUnit.isWaitToRegister)
        {
            GetComponent<HeroManager>().ShowRegisterBubble();
        }
        if (GetComponent<HeroManager>().heroUnit.isInHouse)
        {
            Debug.Log(Strings.StringTable.bxr());
            return TaskStatus.Success;
        }
        // These checks mirror the filter in FindFollowTarget. A target that still passes them is
        // kept, even if a hero with a matching id later comes into range.
        if (followTarget == null || followTarget.GetComponent<HeroManager>() == null || followTarget.GetComponent<HeroManager>().heroUnit.isChild || followTarget.GetComponent<HeroManager>().heroUnit.isInHouse || followTarget.GetComponent<HeroManager>().heroUnit.isSleeping || followTarget.GetComponent<HeroManager>().heroUnit.isInAltar || followTarget.GetComponent<HeroManager>().heroUnit.isWaitToRegister || followTarget.GetComponent<HeroManager>().heroUnit.isCrystal || Vector3.Distance(transform.position, followTarget.transform.position) > 500f)
        {
            GameObject a = FindFollowTarget();
            if (a != followTarget)
            {
                if (followTarget != null && a == null)
                {
                    Debug.Log(Strings.StringTable.bxs() + gameObject.name + Strings.StringTable.bxt());
                }
                else if (followTarget == null && a != null)
                {
                    Debug.Log(Strings.StringTable.bxs() + gameObject.name + Strings.StringTable.bxu() + a.name);
                }
                else if (followTarget != null && a != null)
                {
                    Debug.Log(Strings.StringTable.bxs() + gameObject.name + Strings.StringTable.bxv() + followTarget.name + Strings.StringTable.bxw() + a.name);
                }
            }
            followTarget = a;
            // Dropping the target resets the rest cycle, so the next follow starts with zero turns
            // and a fresh limit.
            isFollowing = followTarget != null;
            if (!isFollowing)
            {
                isResting = false;
                turnCount = 0;
                restTimer = 0f;
                maxTurns = Random.Range(3, 7);
            }
        }
        if (isFollowing && followTarget != null)
        {
            return FollowTarget();
        }
        if (followTarget == null)
        {
            // The initial pause counts idleTimer down from 1.5 seconds, then sets patrolStep to 0
            // so patrolling begins.
            if (patrolStep == -1)
            {
                GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxx());
                idleTimer -= Time.deltaTime;
                if (idleTimer <= 0f)
                {
                    idleTimer = Random.Range(1f, 2f);
                    patrolStep++;
                }
                return TaskStatus.Running;
            }
            // Only the x gap counts, because y and z are replaced with the hero's own; being
            // within 5 units counts as arrival.
            if (Vector3.Distance(transform.position, new Vector3(TargetPoint.Value.x, transform.position.y, transform.position.z)) < 5f)
            {
                GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxx());
                idleTimer -= Time.deltaTime;
                if (idleTimer <= 0f)
                {
                    // After the arrival pause, the old target becomes OtherPoint and the new
                    // target is the old OtherPoint with -50 to 50 of x jitter added, so
                    // consecutive legs never land on the exact same spot.
                    idleTimer = Random.Range(1f, 2f);
                    patrolStep++;
                    patrolTimeout = 10f;
                    SwapPoint.Value = TargetPoint.Value;
                    TargetPoint.Value = OtherPoint.Value + new Vector3(Random.Range(-50f, 50f), TargetPoint.Value.y, TargetPoint.Value.z);
                    OtherPoint.Value = SwapPoint.Value;
                }
            }
            else
            {
                if (TargetPoint.Value.x > transform.position.x) { moveDirection = 1; } else { moveDirection = -1; }
                // Horizontal speed is direction times the scaled stat times fixedDeltaTime times
                // 450; a stat of 2 at 0.02 gives 18 units per second. Y is kept so gravity still
                // acts, and z is zeroed.
                GetComponent<Rigidbody>().velocity = new Vector3(moveDirection * GetComponent<HeroManager>().heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, GetComponent<Rigidbody>().velocity.y, 0f);
                GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxq());
                // The sprite faces right through a positive x scale and left through a negative
                // one.
                if (transform.position.x < TargetPoint.Value.x)
                {
                    transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1f, 1f, 1f);
                }
            }
            // The timeout runs while idling and while walking alike. When it expires it only bumps
            // patrolStep and restarts at 10 seconds; the target point is not changed.
            patrolTimeout -= Time.deltaTime;
            if (patrolTimeout <= 0f)
            {
                patrolStep++;
                patrolTimeout = 10f;
            }
            // patrolStep is clamped back to 0 here, so past the first pause it never grows.
            if (patrolStep >= 1)
            {
                patrolStep = 0;
                return TaskStatus.Running;
            }
            return TaskStatus.Running;
        }
        return TaskStatus.Running;
    }

    private TaskStatus FollowTarget()
    {
        // While resting, the hero idles with zero x velocity. After restDuration, which is 3.5
        // seconds at first and then 3 to 4.5, the turn count resets and a new limit is drawn.
        if (isResting)
        {
            restTimer += Time.deltaTime;
            GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxx());
            GetComponent<Rigidbody>().velocity = new Vector3(0f, GetComponent<Rigidbody>().velocity.y, 0f);
            if (restTimer >= restDuration)
            {
                isResting = false;
                restTimer = 0f;
                turnCount = 0;
                maxTurns = Random.Range(3, 7);
                restDuration = Random.Range(3f, 4.5f);
            }
            return TaskStatus.Running;
        }
        // FollowOffset returns a new random 50 to 130 on each read, so the goal jitters from frame
        // to frame. For example, a target at x 1000 with side -1 and an offset of 80 gives 920.
        Vector3 a = followTarget.transform.position + new Vector3(FollowOffset * followSide, 0f, 0f);
        // A goal past a wall is moved 50 units inside it, and the side is forced to point away
        // from that wall.
        if (a.x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            a.x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + 50f;
            followSide = 1;
        }
        if (a.x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            a.x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - 50f;
            followSide = -1;
        }
        // Within 20 units the hero switches sides and counts a turn. On reaching maxTurns it
        // starts resting without moving this frame; otherwise the goal is rebuilt for the new
        // side.
        if (Vector3.Distance(transform.position, a) < 20f)
        {
            followSide *= -1;
            turnCount++;
            if (turnCount >= maxTurns)
            {
                isResting = true;
                return TaskStatus.Running;
            }
            a = followTarget.transform.position + new Vector3(FollowOffset * followSide, 0f, 0f);
            if (a.x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
            {
                a.x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + 50f;
                followSide = 1;
            }
            if (a.x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
            {
                a.x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - 50f;
                followSide = -1;
            }
        }
        // Following uses 2.7 times the stat used for patrolling.
        float b = GetComponent<HeroManager>().heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 2.7f;
        Vector3 c = (a - transform.position).normalized;
        // Within 5 units the hero plays the idle animation, and velocity is not set in this
        // branch.
        if (Vector3.Distance(transform.position, a) > 5f)
        {
            GetComponent<Rigidbody>().velocity = new Vector3(c.x * b * Time.fixedDeltaTime * 450f, GetComponent<Rigidbody>().velocity.y, 0f);
            GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxq());
            if (c.x > 0f)
            {
                transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        else
        {
            GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.bxx());
        }
        return TaskStatus.Running;
    }

    private GameObject FindFollowTarget()
    {
        // Prefers a hero whose heroUnit.id equals this hero's own id; failing that, it takes the
        // first eligible one in TownMng list order, or null if none qualifies.
        GameObject a = null;
        string b = GetComponent<HeroManager>().heroUnit.id;
        foreach (GameObject f in TownMng.Instance.heros)
        {
            if (f == null || f == gameObject)
            {
                continue;
            }
            HeroManager g = f.GetComponent<HeroManager>();
            // To be eligible, a hero must have a HeroManager, be within 500 units and not be a
            // child, in a house, asleep, waiting to register, a crystal or at an altar.
            if (g == null || Vector3.Distance(transform.position, f.transform.position) > 500f || g.heroUnit.isChild || g.heroUnit.isInHouse || g.heroUnit.isSleeping || g.heroUnit.isWaitToRegister || g.heroUnit.isCrystal || g.heroUnit.isInAltar)
            {
                continue;
            }
            if (g.heroUnit.id == b)
            {
                a = f;
                break;
            }
            if (a == null)
            {
                a = f;
            }
        }
        return a;
    }

    private float FollowOffset
    {
        // The float overload can return both ends, from 50 to 130.
        get { return Random.Range(50f, 130f); }
    }
}
