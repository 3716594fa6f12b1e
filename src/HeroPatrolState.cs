/*
 * Runs a hero's patrol behaviour as a state of an FSM, with BeginPatrol, UpdatePatrol and
 * StopPatrol bound as its enter, per-frame and exit callbacks. Each update refreshes the patrol
 * points after a grab landing, moves the marker, checks conditions that hand control to another
 * state, scans nearby colliders every 0.3–0.5 seconds, and then runs the walk/idle loop. Patrol
 * uses two points that differ only in x and are clamped inside the walls; the hero walks to
 * posNow, pauses, then picks a fresh pair. A scan that finds a target stores it in hm.target and
 * moves the FSM to fight_ready unless it is already in the fight state.
 */
using UnityEngine;
using Strings;

public class HeroPatrolState : HeroStateBase
{
    private Brain _brain;
    private FSM _fsm;
    private HeroManager hm;

    /// <summary>
    /// posNow is the point currently walked toward and posNext the other end; only their x matters
    /// to arrival and facing.
    /// </summary>
    private Vector3 posNow = new Vector3();
    private Vector3 posNext = new Vector3();
    private Vector3[] allPoints = new Vector3[2];

    private bool isPatrol = false;
    private float timeSinceScan = 0;
    private float idleTime = 1.5f;
    /// <summary>
    /// -1 means the opening idle, 0 means walking or pausing at a point, and 1 or more makes
    /// move_idle_tree pick new points and reset to 0.
    /// </summary>
    private int walkOrIdle = -1;
    /// <summary>
    /// Seconds left before the current leg is given up and new points are picked, so a hero that
    /// cannot reach posNow does not walk forever.
    /// </summary>
    private float waitForMove = 10f;
    private float scanInterval = 0.3f;
    /// <summary>
    /// Horizontal direction for go_to: 1 moves toward +x, -1 toward -x.
    /// </summary>
    private int sign = 1;

    public HeroPatrolState(FSM fsm)
    {
        _fsm = fsm;
        hm = fsm.heroManager;
        _brain = fsm.brain;
        Bind(BeginPatrol, UpdatePatrol, StopPatrol);
    }

    /// <summary>
    /// The marker is instantiated once, parented to the hero, and moved on later frames; StopPatrol
    /// destroys it and clears the reference so the next patrol creates a new one.
    /// </summary>
    void drawPatrolMarkPosNow()
    {
        if (hm.posNowMark != null)
        {
            hm.posNowMark.transform.position = posNow;
        }
        else
        {
            hm.posNowMark = MonoBehaviour.Instantiate(MainController.Instance.patrolMark, posNow, Quaternion.identity);
            hm.posNowMark.transform.SetParent(hm.transform);
            hm.posNowMark.SetActive(true);
        }
    }

    /// <summary>
    /// Grabbed, dead and isSlave monsters are skipped; of the rest the nearest by 3D distance
    /// becomes the target, and nothing changes if none qualify.
    /// </summary>
    void TargetNearestMonster(Collider[] cols)
    {
        float closetDis = float.MaxValue;
        GameObject closetMonster = null;
        foreach (Collider col in cols)
        {
            if (col.gameObject.CompareTag(StringTable.MonsterTag()))
            {
                MonsterManager mm = col.gameObject.GetComponent<MonsterManager>();
                if(mm.isGrab || mm.monsterUnit.isDead || mm.monsterUnit.isSlave)
                {
                    continue;
                }

                float dis = Vector3.Distance(hm.transform.position, col.transform.position);

                if (dis < closetDis)
                {
                    closetDis = dis;
                    closetMonster = col.gameObject;
                }
            }
        }

        if (closetMonster != null)
        {
            hm.target = closetMonster;
            // Comparing against the fight state keeps a hero that is already fighting from being
            // pushed back to fight_ready.
            if (_fsm.currentState != _fsm.states[NpcBehavior.fight])
            {
                _fsm.ChangeState(NpcBehavior.fight_ready);
            }
        }
    }

    void move_idle_tree()
    {

        // Opening idle: plays idle for 1.5 s, then draws a new pause length of 1–2 s for later use
        // and moves to walking.
        if (walkOrIdle == -1)
        {
            //======idle
            hm.AnimatorHelp.Play(StringTable.IdleAnimation());
            idleTime -= Time.deltaTime;
            if (idleTime <= 0)
            {
                idleTime = Random.Range(1f, 2f);
                walkOrIdle++;
            }
            return;
        }
        else
        {
            // Only the x difference counts, because y and z are taken from the hero itself; for
            // example hero x 100 and posNow x 103 gives 3, which is treated as arrived.
            float dis = Vector3.Distance(hm.transform.position,
                  new Vector3(posNow.x, hm.transform.position.y, hm.transform.position.z));
            if (dis < 5)
            {
                // wait for a while
                hm.AnimatorHelp.Play(StringTable.IdleAnimation());
                idleTime -= Time.deltaTime;
                if (idleTime <= 0)
                {
                    idleTime = Random.Range(1f, 2f);
                    // Ending the pause sets walkOrIdle to 1, which triggers
                    // CalculatePatrolPosition at the end of this method.
                    walkOrIdle++;
                    waitForMove = 10f;
                    (posNow, posNext) = (posNext, posNow);
                }

            }
            else
            {
                // go to
                go_to();
            }
        }

        // This timer also runs while pausing, but it is reset to 10 whenever a pause ends, so in
        // practice it only limits how long one leg can take.
        waitForMove -= Time.deltaTime;
        if (waitForMove <= 0)
        {
            walkOrIdle += 1;
            waitForMove = 10f;
        }

        if (walkOrIdle >= 1)
        {
            walkOrIdle = 0;
            CalculatePatrolPosition();
        }
    }
    /// <summary>
    /// allPoints is rebuilt, filled by one of two strategies, clamped, and then assigned to posNow
    /// and posNext in random order, so the first leg goes to either end with equal chance.
    /// </summary>
    void CalculatePatrolPosition()
    {
        allPoints = new Vector3[2];

        bool isFreePatrol = false;
        // For 5 seconds after grabLandingTime the manager setting is ignored and the basic
        // strategy is used; after that the timestamp is cleared to -1.
        if (hm.grabLandingTime >= 0)
        {
            if ((Time.time - hm.grabLandingTime) <= 5f)
            {
                isFreePatrol = true;            //patrol is mandatory
            }
            else
            {
                hm.grabLandingTime = -1;        //mandatory time over
            }
        }

        bool managerSetting = true;
        
        if (!isFreePatrol && UIController.Instance != null && UIController.Instance.pnSetting != null)
        {
            var sp = UIController.Instance.pnSetting.GetComponent<PnSetting>();
            if (sp != null && sp.settingData != null)
            {
                managerSetting = sp.settingData.isFreePatrol;    //manager choose to patrol
            }
        }

        // Own-building patrol applies only when the manager setting is off, the post-landing
        // window is not active, and the game is in Normal mode. Boss mode or a missing setting
        // panel falls back to basic patrol.
        if (!managerSetting && !isFreePatrol && TownMng.Instance.game_mode == WaveType.Normal)
        {
            CalculatePatrolPositionByOwnBuilding();
        }
        else
        {
            CalculatePatrolPositionBasic();
        }

        ClampPatrolPointsToWalls();

        if (Random.Range(0f, 1f) < 0.5f)
        {
            posNow = allPoints[0];
            posNext = allPoints[1];
        }
        else
        {
            posNow = allPoints[1];
            posNext = allPoints[0];
        }
    }
    /// <summary>
    /// Targets the nearest hero that is not in a house and whose hp is below the level attribute
    /// named by the string table. No check excludes this hero's own object here, unlike the shield
    /// search.
    /// </summary>
    void TryToCheck_Heal(Collider[] cols)
    {
        float closetDis = float.MaxValue;
        GameObject closetPeople = null;
        foreach (Collider col in cols)
        {
            if (col.gameObject.CompareTag(StringTable.HeroTag()))
            {
                HeroManager other = col.gameObject.GetComponent<HeroManager>();
                if(other.heroUnit.isInHouse)
                {
                    continue;
                }
                if(other.heroUnit.hp >= other.heroUnit.returnAttrByLevel(StringTable.StringAt761()))
                {
                    continue;
                }

                float dis = Vector3.Distance(hm.transform.position, col.transform.position);
                if (dis < closetDis)
                {
                    closetDis = dis;
                    closetPeople = col.gameObject;
                }
            }
        }
        if (closetPeople != null)
        {
            hm.target = closetPeople;
            if (_fsm.currentState != _fsm.states[NpcBehavior.fight])
            {
                _fsm.ChangeState(NpcBehavior.fight_ready);
            }
        }
    }
    void TryToCheck_Shield(Collider[] cols)
    {
        // The first pass only checks whether at least one live, ungrabbed, non-slave monster is in
        // range; with none, no shield target is chosen at all.
        bool flagAnyMonster = false;        //check if there's any monster
        foreach (Collider col in cols)
        {
            if (col.gameObject.CompareTag(StringTable.MonsterTag()))
            {
                MonsterManager mm = col.gameObject.GetComponent<MonsterManager>();
                if (mm != null && !mm.isGrab && !mm.monsterUnit.isDead && !mm.monsterUnit.isSlave)
                {
                    flagAnyMonster = true;
                    break;
                }
            }
        }

        if(!flagAnyMonster)
        {
            return;			//no monster nearby
        }

        float closetHeroDis = float.MaxValue;
        GameObject closetHero = null, closetUnshieldedHero = null, FirstCallHero = null;
        float closetHeroDisForUnshielded = float.MaxValue, closetHeroDisForFighter = float.MaxValue;

        // The second pass tracks three candidates at once: the nearest hero without an active
        // shield, the nearest melee hero, and the nearest hero overall, skipping self, heroes in
        // houses and dead heroes.
        foreach (Collider col in cols)
        {
            if (col.gameObject.CompareTag(StringTable.HeroTag()) && col.gameObject != hm.gameObject)
            {
                HeroManager other = col.gameObject.GetComponent<HeroManager>();
                if(other.heroUnit.isInHouse || other.heroUnit.isDead)
                {
                    continue;
                }

                float dis = Vector3.Distance(hm.transform.position, col.transform.position);
                if(!ShieldBuffExtensions.HasActiveShield(other.heroUnit))
                {
                    if(dis < closetHeroDisForUnshielded)
                    {
                        closetHeroDisForUnshielded = dis;
                        closetUnshieldedHero = col.gameObject;
                    }
                }
                if(other.attackType == AbilityKind.melee && dis < closetHeroDisForFighter)
                {
                    closetHeroDisForFighter = dis;
                    FirstCallHero = col.gameObject;
                }
                if (dis < closetHeroDis)
                {
                    closetHeroDis = dis;
                    closetHero = col.gameObject;
                }
            }
        }

        GameObject closetHeroPick = closetUnshieldedHero != null ? closetUnshieldedHero : (FirstCallHero != null ? FirstCallHero : closetHero);       //unshielded hero first, melee hero second, most close hero third

        if (closetHeroPick != null)
        {
            hm.target = closetHeroPick;
            if (_fsm.currentState != _fsm.states[NpcBehavior.fight])
            {
                _fsm.ChangeState(NpcBehavior.fight_ready);
            }
        }
    }
    /// <summary>
    /// Checks run in a fixed order and the first match wins. A true result makes UpdatePatrol skip
    /// scanning and movement for this frame. Being in a house returns true without changing state,
    /// and the coin case calls CheckCoinStorage instead of changing state here.
    /// </summary>
    bool TryLeavePatrol()
    {
        if (hm.heroUnit.isWaitToRegister)
        {
            _fsm.ChangeState(NpcBehavior.WaitToRegister);
            return true;
        }
        if (hm.heroUnit.isChild)
        {
            _fsm.ChangeState(NpcBehavior.child);
            return true;
        }
        if (hm.AssignedBuilding != null && TownMng.Instance.game_mode == WaveType.Normal && hm.AssignedBuilding.buildingUnit.isBuild)
        {
            _fsm.ChangeState(NpcBehavior.build);
            return true;
        }
        if (hm.heroUnit.isInHouse)
        {
            return true;
        }
        if (TownMng.Instance.game_mode == WaveType.Normal && hm.heroUnit.coin >= hm.heroUnit.EnterBuildingCoin)
        {
            hm.CheckCoinStorage();
            return true;
        }
        return false;
    }
    /// <summary>
    /// Only the x velocity is driven. For example, an attribute value of 2 with fixedDeltaTime 0.02
    /// gives 2 × 0.02 × 450 = 18 units per second. y velocity is kept and z is zeroed.
    /// </summary>
    void go_to()
    {
        if (posNow.x > hm.transform.position.x)
        {
            sign = 1;
        }
        else
        {
            sign = -1;
        }

        {
            // While knockbackVelocity is nonzero the velocity is left alone, so the knockback is
            // not overwritten by walking.
            if (hm.knockbackVelocity.magnitude == 0)
            {
                hm.GetComponent<Rigidbody>().velocity =
                    new Vector3(sign * hm.heroUnit.returnAttrByLevel(StringTable.GetString293()) * Time.fixedDeltaTime * 450, hm.GetComponent<Rigidbody>().velocity.y, 0);
            }
        }


        hm.AnimatorHelp.Play(StringTable.WalkAnimation());
        face_dir();
    }
    /// <summary>
    /// Heal and shield heroes get the same collider excludeLayers mask that BeginPatrol sets for
    /// every hero.
    /// </summary>
    void StartWalking()
    {
        hm.AnimatorHelp.Play(StringTable.WalkAnimation());
        if (hm.attackType == AbilityKind.heal || hm.attackType == AbilityKind.shield)
            hm.GetComponent<CapsuleCollider>().excludeLayers = 768;
    }
    /// <summary>
    /// A hero with no building guid, or whose building cannot be found, counts as inside. Otherwise
    /// only horizontal distance is compared; for example, a radius of 300 and a gap of 250 gives
    /// true.
    /// </summary>
    bool IsWithinAssignedBuildingRadius()
    {
        if (string.IsNullOrEmpty(hm.heroUnit.buildingGuid))
        {
            return true;
        }

        BuildingController myHouse = TownMng.Instance.GetBuildingByGuid(hm.heroUnit.buildingGuid);
        if (myHouse == null || myHouse.buildingUnit == null)
        {
            return true;
        }

        float dis = Mathf.Abs(hm.transform.position.x - myHouse.transform.position.x);
        float radius = myHouse.buildingUnit.housePatrolRadius;
        return dis <= radius;
    }
    /// <summary>
    /// Resets the timers and walkOrIdle to their initial values, so the next BeginPatrol starts
    /// again with a 1.5 s idle and a fresh scan timer.
    /// </summary>
    public void StopPatrol()
    {
        _brain.isWorking = false;
        isPatrol = false;
        if (hm.posNowMark != null)
        {
            MonoBehaviour.Destroy(hm.posNowMark);
            hm.posNowMark = null;
        }
        walkOrIdle = -1;
        idleTime = 1.5f;
        waitForMove = 10f;
        timeSinceScan = 0f;
    }
    /// <summary>
    /// Without a resolvable building, the hero's own position and a 150 radius are used and a
    /// warning is logged. One point falls on each side of the centre at 30–100% of the radius; with
    /// radius 150 that is offsets -150..-45 and 45..150.
    /// </summary>
    void CalculatePatrolPositionByOwnBuilding()
    {
        BuildingController building = null;
        float patrolRadius = 150f;
        Vector3 center = hm.transform.position;

        if (!string.IsNullOrEmpty(hm.heroUnit.buildingGuid))
        {
            building = TownMng.Instance.GetBuildingByGuid(hm.heroUnit.buildingGuid);
            if (building != null && building.buildingUnit != null)
            {
                patrolRadius = building.buildingUnit.housePatrolRadius;
                center = building.transform.position;
            }
        }

        if (building == null)
        {
            Debug.LogWarning(StringTable.NoBuildingWarningPrefix() + hm.gameObject.name + StringTable.NoBuildingWarningSuffix());
            center = hm.transform.position;
        }

        allPoints[0] = center + new Vector3(Random.Range(-patrolRadius, -patrolRadius * 0.3f), 0, 0);
        allPoints[1] = center + new Vector3(Random.Range(patrolRadius * 0.3f, patrolRadius), 0, 0);

        // y and z are copied from the hero so that the x-only arrival check in move_idle_tree
        // matches these points.
        allPoints[0].y = hm.transform.position.y;
        allPoints[0].z = hm.transform.position.z;
        allPoints[1].y = hm.transform.position.y;
        allPoints[1].z = hm.transform.position.z;
    }
    /// <summary>
    /// Offsets are taken from the hero's two anchor child transforms, so both children must exist.
    /// Which side of the altar the hero is on decides which point gets the wider random range: up
    /// to +400 for the first point, or down to -400 for the second.
    /// </summary>
    void CalculatePatrolPositionBasic()
    {
        if (hm.transform.position.x < TownMng.Instance.altar.transform.position.x)
        {
            allPoints[0] = hm.transform.Find(StringTable.PatrolAnchorA()).position + new Vector3(Random.Range(-150f, 400f), 0, 0);
            allPoints[1] = hm.transform.Find(StringTable.PatrolAnchorB()).position + new Vector3(Random.Range(-150f, 50f), 0, 0);
        }
        else
        {
            allPoints[0] = hm.transform.Find(StringTable.PatrolAnchorA()).position + new Vector3(Random.Range(-50f, 150f), 0, 0);
            allPoints[1] = hm.transform.Find(StringTable.PatrolAnchorB()).position + new Vector3(Random.Range(-400f, 150f), 0, 0);
        }
    }
    /// <summary>
    /// The margin is the capsule radius plus 5. A point past either wall's margin is moved 100–399
    /// units inside that wall, because the integer Random.Range excludes its upper bound. For
    /// example, radius 20 gives a margin of 25.
    /// </summary>
    void ClampPatrolPointsToWalls()
    {
        float margin = hm.GetComponent<CapsuleCollider>().radius + 5f;
        for (int i = 0; i < allPoints.Length; i++)
        {
            if (allPoints[i].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + margin)
            {
                allPoints[i].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(100, 400);
            }
            if (allPoints[i].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - margin)
            {
                allPoints[i].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(100, 400);
            }
        }
    }
    /// <summary>
    /// The body child is flipped by its x scale: 1 when posNow lies to the right, -1 otherwise,
    /// including when the x values are equal.
    /// </summary>
    void face_dir()
    {
        if (hm.transform.position.x < posNow.x)
        {
            hm.transform.Find(StringTable.BodyChildName()).localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            hm.transform.Find(StringTable.BodyChildName()).localScale = new Vector3(-1f, 1f, 1f);
        }
    }
    void ScanAround()
    {
        bool isFreePatrol = false;
        if (hm.grabLandingTime >= 0)
        {
            if ((Time.time - hm.grabLandingTime) <= 5f)
            {
                isFreePatrol = true;            //patrol is mandatory
            }
            else
            {
                hm.grabLandingTime = -1;        //mandatory time over
            }
        }

        bool managerSetting = true;
        Collider[] cols;

        if (!isFreePatrol && UIController.Instance != null && UIController.Instance.pnSetting != null)
        {
            var sp = UIController.Instance.pnSetting.GetComponent<PnSetting>();
            if (sp != null && sp.settingData != null)
            {
                managerSetting = sp.settingData.isFreePatrol;    //manager choose to patrol
            }
        }

        // Outside the post-landing window, with free patrol turned off in Normal mode, a hero
        // beyond its building's radius does not scan at all, so it cannot pick up targets while
        // returning.
        if (!managerSetting && !isFreePatrol && TownMng.Instance.game_mode == WaveType.Normal && !IsWithinAssignedBuildingRadius())
        {
            return;
        }

        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            // Boss mode uses a fixed 2500 search radius instead of the hero's patrolView.
            cols = Physics.OverlapSphere(hm.transform.position, 2500f);
        }
        else
        {
            cols = Physics.OverlapSphere(hm.transform.position, hm.heroUnit.patrolView);
        }

        // Attack kinds not listed here perform no target search.
        switch (hm.attackType)
        {
            case AbilityKind.melee:
            case AbilityKind.range:
            case AbilityKind.point_magic:
            case AbilityKind.point_range:
            case AbilityKind.Summon:
                TargetNearestMonster(cols);
                break;
            case AbilityKind.heal:
                TryToCheck_Heal(cols);
                break;
            case AbilityKind.shield:
                TryToCheck_Shield(cols);
                break;
        }
    }
    /// <summary>
    /// Child heroes are sent straight to the child state and none of the patrol setup runs. Points
    /// must be computed before walking starts so that go_to and face_dir have a destination.
    /// </summary>
    public void BeginPatrol()
    {
        if (hm.heroUnit.isChild)
        {
            _fsm.ChangeState(NpcBehavior.child);
            return;
        }
        hm.GetComponent<CapsuleCollider>().excludeLayers = 768;
        _brain.isWorking = true;
        CalculatePatrolPosition();
        StartWalking();
        timeSinceScan = 0f;
        // Randomising the interval to 0.3–0.5 s spreads scans across frames instead of running
        // them at a fixed rhythm.
        scanInterval = Random.Range(0.3f, 0.5f);
        isPatrol = true;
    }
    public void UpdatePatrol()
    {
        if (!isPatrol)
        {
            return;
        }
        // In the first 0.1 s after a grab landing, points are recomputed every frame. In the
        // window just after 5 s, the landing time is cleared and the points are recomputed once
        // more, now without the landing override.
        if (hm.grabLandingTime >= 0)
        {
            float elapsed = Time.time - hm.grabLandingTime;
            if (elapsed <= 0.1f)
            {
                CalculatePatrolPosition();
            }
            else if (elapsed > 5f && elapsed <= 5.1f)
            {
                hm.grabLandingTime = -1;
                CalculatePatrolPosition();
            }
        }

        // The marker is updated before the leave checks, so it reflects posNow even on a frame
        // where the hero leaves patrol.
        drawPatrolMarkPosNow();
        if (TryLeavePatrol())
        {
            return;
        }

        timeSinceScan += Time.deltaTime;
        if (timeSinceScan >= scanInterval)
        {
            ScanAround();
            timeSinceScan = 0f;
            scanInterval = Random.Range(0.3f, 0.5f);
        }

        move_idle_tree();
    }
}
