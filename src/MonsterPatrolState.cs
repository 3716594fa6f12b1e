/*
 * Runs a monster's non-combat behaviour. On entry DetermineMode picks a mode once, and each update
 * dispatches to that mode's routine. The patrol modes walk back and forth between two x points
 * planned around the nearest inhabited building, or around the monster's Bonfire child.
 * patrolStep, waitTimer and patrolTimeout control the idle pauses, leg timeouts and re-planning.
 * The Advance mode walks toward the altar and can switch to fighting heroes or the crystal. Modes
 * leave the state through fsm.SetState, to fight or escape, after setting monster.target.
 * StopWorking resets the step and timers, so every entry starts with an idle wait.
 */
using UnityEngine;

public class MonsterPatrolState : HeroStateBase
{
  /// <summary>
  /// Chosen once per entry by DetermineMode; ApplyModeUpdate switches on it every update.
  /// </summary>
  private enum PatrolMode
  {
    Normal = 0,
    Advance = 1,
    Thief = 2,
    FoxMerchant = 3,
    BossFlower = 4,
    BossVampire = 5
  }

  private MonsterBrain brain;
  private MonsterFSM fsm;
  private MonsterManager monster;
  /// <summary>
  /// The point the monster is walking to. It is swapped with nextPoint after each completed idle
  /// wait at a point.
  /// </summary>
  private Vector3 currentPoint;
  private Vector3 nextPoint;
  /// <summary>
  /// -1 means the first idle wait before any walking; 0 means walking between points. Reaching 1,
  /// by arrival or timeout, triggers re-planning or, for the two bosses, a reset to 0.
  /// </summary>
  private int patrolStep = -1;
  private Vector3[] patrolPoints;
  /// <summary>
  /// Starts at 1.5 s (2.5 s for thieves, set on entry). After each wait it is refilled with a
  /// random 1 to 2 s.
  /// </summary>
  private float waitTimer = 1.5f;
  /// <summary>
  /// The longest time spent on one leg. When it runs out, the leg counts as done even if the point
  /// was never reached.
  /// </summary>
  private float patrolTimeout = 10f;
  private int moveDirection = -1;
  /// <summary>
  /// Rolled between 10 and 25 on each Advance entry. It sets the far edge of the distance band in
  /// which the monster turns on the crystal.
  /// </summary>
  private float crystalRange;
  private MonsterPatrolState.PatrolMode mode;

  public MonsterPatrolState(MonsterFSM fsm)
  {
    this.fsm = fsm;
    this.monster = fsm.monsterManager;
    this.brain = fsm.brain;
    // Hands ActivateAndPatrol, ApplyModeUpdate and StopWorking to the base state through Bind.
    this.Bind(this.ActivateAndPatrol, this.ApplyModeUpdate, this.StopWorking);
  }

  /// <summary>
  /// Advance mode plans no patrol points, because it steers toward the altar instead. Thieves get a
  /// longer first wait and play Run instead of Walk if their unit is already dead.
  /// </summary>
  public void ActivateAndPatrol()
  {
    this.brain.isWorking = true;
    this.mode = this.DetermineMode();
    if (this.mode == MonsterPatrolState.PatrolMode.Advance)
    {
      this.crystalRange = UnityEngine.Random.Range(10f, 25f);
      return;
    }
    if (this.mode == MonsterPatrolState.PatrolMode.Thief)
    {
      this.waitTimer = 2.5f;
      this.SetupPatrolPoints();
      if (this.monster.GetComponent<MonsterTheif>().monsterUnit.isDead)
      {
        this.monster.AnimatorHelp.Play("Run");
        return;
      }
      this.monster.AnimatorHelp.Play("Walk");
      return;
    }
    this.SetupPatrolPoints();
    this.monster.AnimatorHelp.Play("Walk");
  }

  public void ApplyModeUpdate()
  {
    // A dead monster only has its collider exclude mask set each update and does no mode work.
    if (this.monster.monsterUnit.isDead)
    {
      this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
      return;
    }
    switch (this.mode)
    {
      case MonsterPatrolState.PatrolMode.Advance:
        this.UpdateAdvance();
        return;
      case MonsterPatrolState.PatrolMode.Thief:
        this.UpdateThief();
        return;
      case MonsterPatrolState.PatrolMode.BossFlower:
        this.UpdateBossFlower();
        return;
      case MonsterPatrolState.PatrolMode.BossVampire:
        this.UpdateBossVampire();
        return;
      case MonsterPatrolState.PatrolMode.FoxMerchant:
        this.UpdateFoxMerchant();
        return;
      default:
        this.UpdateNormal();
        return;
    }
  }

  /// <summary>
  /// Resetting patrolStep to -1 and the timers to their starting values makes the next entry begin
  /// with the initial idle wait. The marker is destroyed so a new one is created on the next entry.
  /// </summary>
  public void StopWorking()
  {
    this.brain.isWorking = false;
    if (this.monster.posNowMark != null)
    {
      UnityEngine.Object.Destroy(this.monster.posNowMark);
      this.monster.posNowMark = null;
    }
    this.patrolStep = -1;
    this.waitTimer = 1.5f;
    this.patrolTimeout = 10f;
  }

  /// <summary>
  /// The order of checks matters. In Defense mode every non-thief, named bosses included, gets
  /// Advance. A thief in Defense mode falls through to the id checks and then to Thief.
  /// </summary>
  private MonsterPatrolState.PatrolMode DetermineMode()
  {
    if (TownMng.Instance.game_mode == WaveType.Defense && this.monster.monsterType != global::MonsterKind.theif)
      return MonsterPatrolState.PatrolMode.Advance;
    if (this.monster.monsterUnit.id == "BossFlower")
      return MonsterPatrolState.PatrolMode.BossFlower;
    if (this.monster.monsterUnit.id == "BossVampire")
      return MonsterPatrolState.PatrolMode.BossVampire;
    if (this.monster.monsterUnit.id == "FoxMerchant")
      return MonsterPatrolState.PatrolMode.FoxMerchant;
    return this.monster.monsterType == global::MonsterKind.theif ? MonsterPatrolState.PatrolMode.Thief : MonsterPatrolState.PatrolMode.Normal;
  }

  /// <summary>
  /// Builds two points on either side of the nearest inhabited building, or uses the Bonfire
  /// fallback, then pulls points that are too close to a wall back inside.
  /// </summary>
  private void SetupPatrolPoints()
  {
    this.patrolPoints = new Vector3[2];
    GameObject buildingObj = this.FindNearestInhabitedBuilding();
    if (buildingObj != null)
    {
      BuildingController component = buildingObj.GetComponent<BuildingController>();
      if (component != null && component.buildingUnit != null)
      {
        Vector3 position = buildingObj.transform.position;
        // r is PatrolRadius + 100. The left offset is in [-r, -0.3r] and the right in [0.3r, r].
        // Example: PatrolRadius 200 gives r = 300, so the offsets are -300 to -90 and 90 to 300.
        float num = component.buildingUnit.PatrolRadius + 100f;
        this.patrolPoints[0] = position + new Vector3(UnityEngine.Random.Range(-num, -num * 0.3f), 0.0f, 0.0f);
        this.patrolPoints[1] = position + new Vector3(UnityEngine.Random.Range(num * 0.3f, num), 0.0f, 0.0f);
        // y and z are copied from the monster, so the marker sits at the monster's height and only
        // x differs.
        this.patrolPoints[0].y = this.monster.transform.position.y;
        this.patrolPoints[0].z = this.monster.transform.position.z;
        this.patrolPoints[1].y = this.monster.transform.position.y;
        this.patrolPoints[1].z = this.monster.transform.position.z;
      }
      else
      {
        this.SetupBonfirePatrolPoints();
      }
    }
    else
    {
      this.SetupBonfirePatrolPoints();
    }
    // The wall margin is the collider radius plus 5. A point inside that margin is moved 100 to
    // 399 units in from the wall.
    float num1 = this.monster.GetComponent<CapsuleCollider>().radius + 5f;
    for (int index = 0; index < this.patrolPoints.Length; ++index)
    {
      if (this.patrolPoints[index].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + num1)
        this.patrolPoints[index].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + UnityEngine.Random.Range(100, 400);
      if (this.patrolPoints[index].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - num1)
        this.patrolPoints[index].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - UnityEngine.Random.Range(100, 400);
    }
    // A coin flip picks which side is walked to first.
    if (UnityEngine.Random.Range(0.0f, 1f) < 0.5f)
    {
      this.currentPoint = this.patrolPoints[0];
      this.nextPoint = this.patrolPoints[1];
    }
    else
    {
      this.currentPoint = this.patrolPoints[1];
      this.nextPoint = this.patrolPoints[0];
    }
  }

  /// <summary>
  /// Requires the monster to have a child named Bonfire; Find is called on the monster's own
  /// transform. The offset ranges lean the points toward the altar's side of the Bonfire: on its
  /// left, point 0 spans -150 to 400; on its right, point 1 spans -400 to 150.
  /// </summary>
  private void SetupBonfirePatrolPoints()
  {
    if (this.monster.transform.position.x < TownMng.Instance.altar.transform.position.x)
    {
      this.patrolPoints[0] = this.monster.transform.Find("Bonfire").position + new Vector3(UnityEngine.Random.Range(-150f, 400f), 0.0f, 0.0f);
      this.patrolPoints[1] = this.monster.transform.Find("Bonfire").position + new Vector3(UnityEngine.Random.Range(-150f, 50f), 0.0f, 0.0f);
    }
    else
    {
      this.patrolPoints[0] = this.monster.transform.Find("Bonfire").position + new Vector3(UnityEngine.Random.Range(-50f, 150f), 0.0f, 0.0f);
      this.patrolPoints[1] = this.monster.transform.Find("Bonfire").position + new Vector3(UnityEngine.Random.Range(-400f, 150f), 0.0f, 0.0f);
    }
  }

  /// <summary>
  /// Returns the closest building, by 3D distance, that is built and has at least one resident.
  /// Returns null if no building qualifies.
  /// </summary>
  private GameObject FindNearestInhabitedBuilding()
  {
    GameObject gameObject = null;
    float num = float.MaxValue;
    Vector3 position = this.monster.transform.position;
    foreach (GameObject building in TownMng.Instance.buildings)
    {
      if (building != null)
      {
        BuildingController component = building.GetComponent<BuildingController>();
        if (component != null && component.buildingUnit != null && component.buildingUnit.is_already_build && component.buildingUnit.residents != null && component.buildingUnit.residents.Count != 0)
        {
          float magnitude = (position - building.transform.position).magnitude;
          if (magnitude < num)
          {
            num = magnitude;
            gameObject = building;
          }
        }
      }
    }
    return gameObject;
  }

  /// <summary>
  /// The marker is created once, parented to the monster and tinted. After that it is moved to
  /// currentPoint on each call, which keeps it at the patrol point rather than carried along by the
  /// parent.
  /// </summary>
  private void UpdatePatrolMarker()
  {
    if (this.monster.posNowMark != null)
    {
      this.monster.posNowMark.transform.position = this.currentPoint;
    }
    else
    {
      this.monster.posNowMark = UnityEngine.Object.Instantiate<GameObject>(MainController.Instance.patrolMark, this.currentPoint, Quaternion.identity);
      this.monster.posNowMark.transform.SetParent(this.monster.transform);
      this.monster.posNowMark.GetComponent<SpriteRenderer>().color = ColorPalette.ClayRed;
      this.monster.posNowMark.SetActive(true);
    }
  }

  /// <summary>
  /// Scans a 300-unit sphere and keeps the nearest hero that has an assigned building and is not
  /// grabbed, a child, housed, dead, waiting to register, at the altar or building. If none is
  /// found, monster.target is left as it was.
  /// </summary>
  private void SearchHeroTarget()
  {
    Collider[] colliders = Physics.OverlapSphere(this.monster.transform.position, 300f);
    GameObject gameObject = null;
    float num = float.MaxValue;
    foreach (Collider collider in colliders)
    {
      if (collider.gameObject.CompareTag("Hero") && collider.gameObject.GetComponent<HeroManager>().AssignedBuilding != null && !collider.gameObject.GetComponent<HeroManager>().isGrab && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isChild && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isDead && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isInAltar && collider.gameObject.GetComponent<HeroManager>().fsm.currentState != collider.gameObject.GetComponent<HeroManager>().fsm.states[NpcBehavior.build])
      {
        float magnitude = (this.monster.transform.position - collider.transform.position).magnitude;
        if (magnitude < num)
        {
          num = magnitude;
          gameObject = collider.gameObject;
        }
      }
    }
    if (gameObject == null)
      return;
    this.monster.target = gameObject;
    this.fsm.SetState(MonsterState.fight);
  }

  /// <summary>
  /// Scans a 100-unit sphere with no nearest-first choice. Every living other monster found sets
  /// the target and calls SetState, so the last one in the overlap array is kept.
  /// </summary>
  private void SearchMonsterTarget()
  {
    foreach (Collider collider in Physics.OverlapSphere(this.monster.transform.position, 100f))
    {
      if (collider.gameObject.CompareTag("Monster") && !collider.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && collider.gameObject != this.monster.gameObject)
      {
        this.monster.target = collider.gameObject;
        this.fsm.SetState(MonsterState.fight);
      }
    }
  }

  /// <summary>
  /// Only acts on a target set elsewhere; it searches nothing itself.
  /// </summary>
  private void EngageIfHasTarget()
  {
    if (this.monster.target == null)
      return;
    this.fsm.SetState(MonsterState.fight);
  }

  /// <summary>
  /// The smoke effect is destroyed after 2 s. The collider mask is changed before the switch to
  /// escape.
  /// </summary>
  private void EscapeIfTargeted()
  {
    if (this.monster.target == null)
      return;
    UnityEngine.Object.Destroy(FXController.Instance.SpawnUnderParent(FXController.Instance.fx_run_smoke, this.monster.transform), 2f);
    this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
    this.fsm.SetState(MonsterState.escape);
  }

  /// <summary>
  /// A slave unit takes the first decorate that is not cooling down. Otherwise the building with
  /// the highest tax / TaxValue ratio wins. Example: 30/60 = 0.5 beats 20/80 = 0.25. A ratio must
  /// exceed 0, so with no taxed building the state falls back to patrol.
  /// </summary>
  private void ChooseTheftTarget()
  {
    GameObject gameObject = null;
    float num = 0.0f;
    if (this.monster.monsterUnit.isSlave)
    {
      foreach (GameObject decorate in TownMng.Instance.decorates)
      {
        if (decorate != null)
        {
          DecorateField component = decorate.GetComponent<DecorateField>();
          if (component != null && !component.is_cd)
          {
            this.monster.target = decorate;
            this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
            this.fsm.SetState(MonsterState.fight);
            return;
          }
        }
      }
    }
    foreach (GameObject building in TownMng.Instance.buildings)
    {
      BuildingController component = building.GetComponent<BuildingController>();
      if (component.buildingUnit.tax > 0 && component.buildingUnit.TaxValue > 0)
      {
        float num1 = (float) component.buildingUnit.tax / (float) component.buildingUnit.TaxValue;
        if (num1 > num)
        {
          num = num1;
          gameObject = building;
        }
      }
    }
    if (gameObject != null)
    {
      this.monster.target = gameObject;
      this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
      this.fsm.SetState(MonsterState.fight);
    }
    else
      this.fsm.SetState(MonsterState.patrol);
  }

  private void UpdateAdvance()
  {
    // A grabbed monster drops its target. Nothing else runs until the monster is grounded.
    if (this.monster.isGrab)
      this.monster.target = null;
    if (!this.monster.isGround)
      return;
    if (this.monster.monsterUnit.isCharm)
      this.SearchMonsterTarget();
    else
      this.SearchHeroTarget();
    // Only x is compared, so a target more than 100 units away horizontally is dropped even right
    // after the search chose it.
    if (this.monster.target != null && Vector3.Distance(new Vector3(this.monster.transform.position.x, 0.0f, 0.0f), new Vector3(this.monster.target.transform.position.x, 0.0f, 0.0f)) > 100f)
      this.monster.target = null;
    if (this.monster.target == null)
    {
      GameObject altar = TownMng.Instance.altar;
      if (altar.transform.position.x > this.monster.transform.position.x)
      {
        this.moveDirection = 1;
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
      }
      else
      {
        this.moveDirection = -1;
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
      }
      // Velocity is written only when knockbackVelocity is zero, so knockback is not overwritten.
      // Example: stat 2 and a fixed step of 0.02 give 18 units per second toward the altar.
      if (this.monster.knockbackVelocity.magnitude == 0.0f)
        this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      this.monster.AnimatorHelp.Play("Walk");
      if (TownMng.Instance.crystal != null)
      {
        float radius = TownMng.Instance.crystal.GetComponent<CapsuleCollider>().radius;
        // The distance is measured to the altar's x, but it is widened by the crystal collider's
        // radius. Example: radius 50 and crystalRange 20 give a band of 60 to 70 units in which
        // the crystal becomes the target.
        float num = Vector3.Distance(new Vector3(this.monster.transform.position.x, 0.0f, 0.0f), new Vector3(altar.transform.position.x, 0.0f, 0.0f));
        if (num >= 10f + radius && num <= this.crystalRange + radius && TownMng.Instance.crystal != null)
        {
          this.monster.target = TownMng.Instance.crystal;
          this.fsm.SetState(MonsterState.fight);
        }
      }
    }
  }

  private void UpdateThief()
  {
    // A thief that has a target escapes rather than fights.
    this.UpdatePatrolMarker();
    this.EscapeIfTargeted();
    MonsterTheif component = this.monster.GetComponent<MonsterTheif>();
    if (component != null)
    {
      component.patrolTimer += Time.deltaTime;
      // patrolTimer accumulates on the MonsterTheif component across updates. Once it reaches
      // patrol_time, a theft target is chosen, the timer is reset and the rest of this update is
      // skipped.
      if (component.patrolTimer >= component.patrol_time)
      {
        this.ChooseTheftTarget();
        component.patrolTimer = 0.0f;
        return;
      }
    }
    // First idle wait after entry. Walking starts only when waitTimer reaches 0.
    if (this.patrolStep == -1)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
      }
      return;
    }
    // Both positions share the monster's y and z, so arrival means within 5 units on x.
    if (Vector3.Distance(this.monster.transform.position, new Vector3(this.currentPoint.x, this.monster.transform.position.y, this.monster.transform.position.z)) < 5f)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      // After the pause the step advances, the leg timeout is refilled and the two points are
      // swapped.
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
        this.patrolTimeout = 10f;
        (this.currentPoint, this.nextPoint) = (this.nextPoint, this.currentPoint);
      }
    }
    else
    {
      this.moveDirection = this.currentPoint.x <= this.monster.transform.position.x ? -1 : 1;
      if (this.monster.knockbackVelocity.magnitude == 0.0f)
        this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      if (this.monster.transform.position.x < this.currentPoint.x)
      {
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
      else
      {
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
    }
    // A leg that takes 10 s without arriving also advances the step.
    this.patrolTimeout -= Time.deltaTime;
    if (this.patrolTimeout <= 0.0f)
    {
      ++this.patrolStep;
      this.patrolTimeout = 10f;
    }
    // Reaching step 1 re-plans fresh points, so the swap above is replaced by SetupPatrolPoints'
    // own random order.
    if (this.patrolStep >= 1)
    {
      this.patrolStep = 0;
      this.SetupPatrolPoints();
    }
  }

  /// <summary>
  /// The same walking cycle as the thief, but without the theft timer. A target still triggers
  /// escape.
  /// </summary>
  private void UpdateFoxMerchant()
  {
    this.UpdatePatrolMarker();
    this.EscapeIfTargeted();
    if (this.patrolStep == -1)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
      }
      return;
    }
    if (Vector3.Distance(this.monster.transform.position, new Vector3(this.currentPoint.x, this.monster.transform.position.y, this.monster.transform.position.z)) < 5f)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
        this.patrolTimeout = 10f;
        (this.currentPoint, this.nextPoint) = (this.nextPoint, this.currentPoint);
      }
    }
    else
    {
      this.moveDirection = this.currentPoint.x <= this.monster.transform.position.x ? -1 : 1;
      if (this.monster.knockbackVelocity.magnitude == 0.0f)
        this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      if (this.monster.transform.position.x < this.currentPoint.x)
      {
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
      else
      {
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
    }
    this.patrolTimeout -= Time.deltaTime;
    if (this.patrolTimeout <= 0.0f)
    {
      ++this.patrolStep;
      this.patrolTimeout = 10f;
    }
    if (this.patrolStep >= 1)
    {
      this.patrolStep = 0;
      this.SetupPatrolPoints();
    }
  }

  /// <summary>
  /// Looks for a hero only when it has no target, and engages an existing target otherwise. The
  /// rest of this update still runs after SetState. The velocity is written even during knockback.
  /// </summary>
  private void UpdateBossFlower()
  {
    this.UpdatePatrolMarker();
    if (this.monster.isGround)
    {
      if (this.monster.target == null)
        this.SearchHeroTarget();
      else
        this.EngageIfHasTarget();
    }
    if (this.patrolStep == -1)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
      }
      return;
    }
    if (Vector3.Distance(this.monster.transform.position, new Vector3(this.currentPoint.x, this.monster.transform.position.y, this.monster.transform.position.z)) < 5f)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
        this.patrolTimeout = 10f;
        (this.currentPoint, this.nextPoint) = (this.nextPoint, this.currentPoint);
      }
    }
    else
    {
      this.moveDirection = this.currentPoint.x <= this.monster.transform.position.x ? -1 : 1;
      this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      if (this.monster.transform.position.x < this.currentPoint.x)
      {
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
      else
      {
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
    }
    this.patrolTimeout -= Time.deltaTime;
    if (this.patrolTimeout <= 0.0f)
    {
      ++this.patrolStep;
      this.patrolTimeout = 10f;
    }
    // No re-plan: the bosses keep the points from entry, and the swap makes them walk back and
    // forth between the same two.
    if (this.patrolStep >= 1)
      this.patrolStep = 0;
  }

  /// <summary>
  /// A charmed unit hunts monsters, a boss unit hunts heroes, and any other unit only engages a
  /// target it already has. Movement works as in UpdateBossFlower.
  /// </summary>
  private void UpdateBossVampire()
  {
    this.UpdatePatrolMarker();
    if (this.monster.isGround)
    {
      if (this.monster.monsterUnit.isCharm)
        this.SearchMonsterTarget();
      else if (this.monster.monsterUnit.isBoss)
        this.SearchHeroTarget();
      else
        this.EngageIfHasTarget();
    }
    if (this.patrolStep == -1)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
      }
      return;
    }
    if (Vector3.Distance(this.monster.transform.position, new Vector3(this.currentPoint.x, this.monster.transform.position.y, this.monster.transform.position.z)) < 5f)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
        this.patrolTimeout = 10f;
        (this.currentPoint, this.nextPoint) = (this.nextPoint, this.currentPoint);
      }
    }
    else
    {
      this.moveDirection = this.currentPoint.x <= this.monster.transform.position.x ? -1 : 1;
      this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      if (this.monster.transform.position.x < this.currentPoint.x)
      {
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
      else
      {
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
    }
    this.patrolTimeout -= Time.deltaTime;
    if (this.patrolTimeout <= 0.0f)
    {
      ++this.patrolStep;
      this.patrolTimeout = 10f;
    }
    if (this.patrolStep >= 1)
      this.patrolStep = 0;
  }

  /// <summary>
  /// The target selection matches UpdateBossVampire. Velocity respects knockback, and points are
  /// re-planned after every leg.
  /// </summary>
  private void UpdateNormal()
  {
    this.UpdatePatrolMarker();
    if (this.monster.isGround)
    {
      if (this.monster.monsterUnit.isCharm)
        this.SearchMonsterTarget();
      else if (this.monster.monsterUnit.isBoss)
        this.SearchHeroTarget();
      else
        this.EngageIfHasTarget();
    }
    if (this.patrolStep == -1)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
      }
      return;
    }
    if (Vector3.Distance(this.monster.transform.position, new Vector3(this.currentPoint.x, this.monster.transform.position.y, this.monster.transform.position.z)) < 5f)
    {
      this.monster.AnimatorHelp.Play("Idle");
      this.waitTimer -= Time.deltaTime;
      if (this.waitTimer <= 0.0f)
      {
        this.waitTimer = UnityEngine.Random.Range(1f, 2f);
        ++this.patrolStep;
        this.patrolTimeout = 10f;
        (this.currentPoint, this.nextPoint) = (this.nextPoint, this.currentPoint);
      }
    }
    else
    {
      this.moveDirection = this.currentPoint.x <= this.monster.transform.position.x ? -1 : 1;
      if (this.monster.knockbackVelocity.magnitude == 0.0f)
        this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.moveDirection * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, this.monster.GetComponent<Rigidbody>().velocity.y, 0.0f);
      if (this.monster.transform.position.x < this.currentPoint.x)
      {
        this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
      else
      {
        this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
        this.monster.AnimatorHelp.Play("Walk");
      }
    }
    this.patrolTimeout -= Time.deltaTime;
    if (this.patrolTimeout <= 0.0f)
    {
      ++this.patrolStep;
      this.patrolTimeout = 10f;
    }
    if (this.patrolStep >= 1)
    {
      this.patrolStep = 0;
      this.SetupPatrolPoints();
    }
  }
}
