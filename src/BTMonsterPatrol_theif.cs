/*
 * Behavior Designer action that makes a thief monster walk back and forth along the x axis between
 * two randomized points and periodically pick a building to steal from. OnStart builds the two
 * points from the UpL and DownL child transforms, keeps them off the side walls and picks which
 * point is walked to first. OnUpdate runs each tick: it moves a shared position marker, fails once
 * the unit is dead, and switches to the escape state whenever MonsterManager has a target. Once
 * patrolTimer reaches patrol_time, it runs ChooseTheftTarget, which sends the state machine to
 * fight or patrol. Otherwise it idles near the current point, swaps target and origin, or drives
 * the rigidbody toward the target.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class BTMonsterPatrol_theif : Action
{
    /// <summary>
    /// -1 marks the first idle before any walking; after that, OnUpdate folds it back to 0 whenever
    /// it reaches 1.
    /// </summary>
    private int patrolStep = -1;
    /// <summary>
    /// Point the monster is currently walking to; only its x is used for the arrival test and the
    /// direction.
    /// </summary>
    public Vector3 PatrolTarget;
    /// <summary>
    /// Point the monster came from; it trades places with PatrolTarget on each arrival.
    /// </summary>
    public Vector3 PatrolOrigin;
    public Vector3 SwapBuffer;
    public int PatrolIndex;
    private Vector3[] randomRoute;
    private Vector3 randomPoint;
    /// <summary>
    /// Seconds to wait: 2.5 for the first idle, then re-rolled between 1 and 2 after each wait
    /// ends.
    /// </summary>
    private float idleTime = 2.5f;
    public GameObject smokeEffect;
    /// <summary>
    /// Seconds left before patrolStep is bumped; reset to 10 on each arrival swap.
    /// </summary>
    private float turnTimer = 10f;
    private int dirTemp = -1;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        //创建移动目标标识
        if (GetComponent<MonsterManager>().posNowMark != null)
        {
            // The marker is created once per MonsterManager and afterwards only repositioned, so
            // it follows PatrolTarget every tick.
            GetComponent<MonsterManager>().posNowMark.transform.position = PatrolTarget;
        }
        else
        {
            GetComponent<MonsterManager>().posNowMark =
                Object.Instantiate(MainController.Instance.patrolMark, PatrolTarget, Quaternion.identity);
            // SetParent keeps the world position by default, so the marker stays at PatrolTarget
            // after being attached to the monster.
            GetComponent<MonsterManager>().posNowMark.transform.SetParent(transform);
            GetComponent<MonsterManager>().posNowMark.GetComponent<SpriteRenderer>().color = ColorPalette.ClayRed;
            GetComponent<MonsterManager>().posNowMark.SetActive(true);
        }

        // Checked after the marker update, so a dead unit still moves its marker on the tick the
        // task fails.
        if (GetComponent<MonsterManager>().monsterUnit.isDead)
        {
            return TaskStatus.Failure;
        }

        EscapeIfTargeted();

        // The theft timer lives on MonsterTheif and keeps counting across ticks; arrivals don't
        // reset it, only a ChooseTheftTarget call does.
        GetComponent<MonsterTheif>().patrolTimer += Time.deltaTime;
        if (GetComponent<MonsterTheif>().patrolTimer >= GetComponent<MonsterTheif>().patrol_time)
        {
            ChooseTheftTarget();
            GetComponent<MonsterTheif>().patrolTimer = 0;
            return TaskStatus.Running;
        }

        // Initial idle: the monster plays the walk animation until idleTime (2.5 s at first) runs
        // out, then patrolStep becomes 0 and moving starts next tick.
        if (patrolStep == -1)
        {
            GetComponent<MonsterManager>().AnimatorHelp.setAnimatorRun(MonsterMoveNames.Walk);
            idleTime -= Time.deltaTime;
            if (idleTime <= 0)
            {
                idleTime = UnityEngine.Random.Range(1f, 2f);
                patrolStep++;
            }

            return TaskStatus.Running;
        }

        // Only the x gap counts because y and z are copied from the monster, so monster x 100 and
        // target x 103 are 3 apart and count as arrived at any height.
        if (Vector3.Distance(transform.position, new Vector3(PatrolTarget.x, transform.position.y, transform.position.z)) < 5)
        {
            GetComponent<MonsterManager>().AnimatorHelp.setAnimatorRun(MonsterMoveNames.Walk);
            idleTime -= Time.deltaTime;
            if (idleTime <= 0)
            {
                idleTime = UnityEngine.Random.Range(1f, 2f);
                patrolStep++;
                turnTimer = 10;

                // SwapBuffer holds the old target so the two points trade places and the next leg
                // walks back.
                SwapBuffer = PatrolTarget;
                PatrolTarget = PatrolOrigin;
                PatrolOrigin = SwapBuffer;
            }
        }
        else
        {
            if (PatrolTarget.x > transform.position.x)
            {
                dirTemp = 1;
            }
            else
            {
                dirTemp = -1;
            }

            // Velocity is left alone while a knockback is active so the push isn't overwritten.
            if (GetComponent<MonsterManager>().knockbackVelocity.magnitude == 0)
            {
                // x speed is scaled MoveSpeed × fixedDeltaTime × 450, e.g. speed 2 with a 0.02 s
                // fixed step gives 18 units per second; y velocity is kept so vertical motion
                // continues, and z is zeroed.
                GetComponent<Rigidbody>().velocity =
                    new Vector3(
                        dirTemp * GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(MonsterMoveStat.MoveSpeed) *
                        Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0);
            }

            if (transform.position.x < PatrolTarget.x)
            {
                // A scale x of -1 mirrors the monster when the target lies at lower x, matching
                // dirTemp.
                transform.localScale = new Vector3(1, 1, 1);
                GetComponent<MonsterManager>().AnimatorHelp.setAnimatorRun(MonsterMoveNames.Walk);
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);
                GetComponent<MonsterManager>().AnimatorHelp.setAnimatorRun(MonsterMoveNames.Walk);
            }
        }

        // Counts down even while waiting at a point, so without an arrival the step is still
        // bumped every 10 seconds.
        turnTimer -= Time.deltaTime;
        if (turnTimer <= 0)
        {
            patrolStep++;
            turnTimer = 10;
        }

        // Any bump, from an arrival or from the turn timer, is folded back to 0 here, and both
        // paths return Running.
        if (patrolStep >= 1)
        {
            patrolStep = 0;
            return TaskStatus.Running;
        }

        return TaskStatus.Running;
    }

    //搜索最近的塔
    private void SearchForTheClosestBuilding()
    {
        GameObject closestBuilding = null;
        float minDis = float.MaxValue;
        for (int i = 0; i < TownMng.Instance.buildings.Count; i++)
        {
            // Only buildings with a positive tax are considered; the nearest by straight-line
            // distance wins, and ties keep the earlier list entry.
            if (TownMng.Instance.buildings[i].GetComponent<BuildingController>().buildingUnit.tax > 0)
            {
                var dis = Vector3.Distance(transform.position,
                    TownMng.Instance.buildings[i].transform.position);
                if (dis < minDis)
                {
                    minDis = dis;
                    closestBuilding = TownMng.Instance.buildings[i];
                }
            }
        }

        if (closestBuilding != null)
        {
            GetComponent<MonsterManager>().target = closestBuilding;
            //隔墙触发效果
            GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
            GetComponent<MonsterManager>().monsterFsm.ChangeState(MonsterState.fight);
        }
        else
        {
            // With no taxed building, the state machine is sent back to patrol.
            GetComponent<MonsterManager>().monsterFsm.ChangeState(MonsterState.patrol);
        }
    }

    private void ChooseTheftTarget()
    {
        GameObject largestConsumingHpBuilding = null;
        float maxConsumingHpRATIO = 0f; 
        for (int i = 0; i < TownMng.Instance.buildings.Count; i++)
        {
            var building = TownMng.Instance.buildings[i].GetComponent<BuildingController>();
            // Both checks are needed: tax > 0 so there is something to take, and TaxValue > 0 so
            // the division below never divides by zero.
            if (building.buildingUnit.tax > 0 && building.buildingUnit.TaxValue > 0)
            {
                
                // The float cast keeps the fraction: tax 30 of 60 gives 0.5 and tax 10 of 10 gives
                // 1.0, so the second building wins; the best starts at 0 and the comparison is
                // strict, so ties keep the first.
                float consumingHpRATIO = (float)building.buildingUnit.tax / building.buildingUnit.TaxValue;
                if (consumingHpRATIO > maxConsumingHpRATIO)
                {
                    maxConsumingHpRATIO = consumingHpRATIO;
                    largestConsumingHpBuilding = TownMng.Instance.buildings[i];
                }
            }
        }

        if (largestConsumingHpBuilding != null)
        {
            GetComponent<MonsterManager>().target = largestConsumingHpBuilding;
            GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
            GetComponent<MonsterManager>().monsterFsm.ChangeState(MonsterState.fight);
        }
        else
        {
            GetComponent<MonsterManager>().monsterFsm.ChangeState(MonsterState.patrol);
        }
    }    
    
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override void OnStart()
    {
        randomRoute = new Vector3[2];
        // The spread depends on which side of the altar the monster starts: left of it, UpL gets
        // -150..400 and DownL -150..50; otherwise UpL gets -50..150 and DownL -400..150, all on x
        // only.
        if (transform.position.x < TownMng.Instance.altar.transform.position.x)
        {
            randomRoute[0] = transform.Find("UpL").position +
                             new Vector3(UnityEngine.Random.Range(-150f, 400f), 0, 0);
            randomRoute[1] = transform.Find("DownL").position +
                             new Vector3(UnityEngine.Random.Range(-150f, 50f), 0, 0);
        }
        else
        {
            randomRoute[0] = transform.Find("UpL").position +
                             new Vector3(UnityEngine.Random.Range(-50f, 150f), 0, 0);
            randomRoute[1] = transform.Find("DownL").position +
                             new Vector3(UnityEngine.Random.Range(-400f, 150f), 0, 0);
        }


        //Check it when it out of border
        if (randomRoute[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x +
            GetComponent<CapsuleCollider>().radius + 5)
        {
            // A point within collider radius plus 5 of the left wall is moved 100 to 399 units
            // inside it (integer Range excludes 400) rather than placed just past the limit.
            randomRoute[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x +
                               UnityEngine.Random.Range(100, 400);
        }

        // Same rule against the right wall, measured inward from it.
        if (randomRoute[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x -
            GetComponent<CapsuleCollider>().radius - 5)
        {
            randomRoute[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x -
                               UnityEngine.Random.Range(100, 400);
        }

        // The second route point gets the same two wall checks.
        if (randomRoute[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x +
            GetComponent<CapsuleCollider>().radius + 5)
        {
            randomRoute[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x +
                               UnityEngine.Random.Range(100, 400);
        }

        if (randomRoute[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x -
            GetComponent<CapsuleCollider>().radius - 5)
        {
            randomRoute[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x -
                               UnityEngine.Random.Range(100, 400);
        }
        //End check

        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            // A coin flip decides whether the first leg heads to the UpL point or the DownL point.
            PatrolTarget = randomRoute[0];
            PatrolOrigin = randomRoute[1];
        }
        else
        {
            PatrolTarget = randomRoute[1];
            PatrolOrigin = randomRoute[0];
        }

        GetComponent<MonsterManager>().AnimatorHelp.setAnimatorRun(MonsterMoveNames.Walk);
    }

    public void EscapeIfTargeted()
    {
        // Runs on every OnUpdate tick while MonsterManager has a target: smoke is spawned under
        // the monster and removed after 2 seconds, and the state machine switches to escape.
        if (GetComponent<MonsterManager>().target != null)
        {
            smokeEffect = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_run_smoke, transform);
            Object.Destroy(smokeEffect, 2f);

            // Same layer mask as the theft path, so layers 8 and 9 stay excluded while escaping.
            GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
            GetComponent<MonsterManager>().monsterFsm.ChangeState(MonsterState.escape);
        }
    }
}
