/*
 * A Behavior Designer action that makes a hero walk back and forth between two randomized x
 * positions, and hands control to other state-machine states when conditions call for it. OnStart
 * must run first, because it builds the two points from child anchors, keeps them inside the walls
 * and picks which one is visited first. Each OnUpdate moves a shared marker to the current point
 * and checks conditions that change the hero's FSM state and return Failure. It then looks for a
 * target based on attack type, and finally runs the wait, walk and swap cycle, sharing patrolPhase
 * and both timers across frames.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTPatrol : Action
{
	/// <summary>
	/// Starts at -1 so the first updates play an initial wait before walking; after that wait it
	/// stays at 0, because any later increment is reset to 0 at the end of the same update.
	/// </summary>
	private int patrolPhase = -1;
	private float waitTimer = 1.5f;
	/// <summary>
	/// Counts down between increments of patrolPhase and is reset to 10 seconds whenever a point is
	/// reached.
	/// </summary>
	private float switchTimer = 10f;
	private int moveDirection = 1;
	public Vector3 CurrentPatrolPoint;
	public Vector3 NextPatrolPoint;

	/// <summary>
	/// Temporary holder used only to exchange the current and next points.
	/// </summary>
	public Vector3 SwapPoint;
	public int PatrolCount;
	private Vector3[] patrolPoints;

	[SerializeField]
	private Vector3 targetPosition;

	public override void OnStart()
	{
		//根據巡邏方向隨機位置
		patrolPoints = new Vector3[2];
		// The offset ranges depend on which side of the altar the hero starts. On the left, the
		// first point shifts -150 to 400 from Ally_L and the second shifts -150 to 50 from
		// Ally_hide_L; on the right, the ranges are -50 to 150 and -400 to 150.
		if (transform.position.x < TownMng.Instance.altar.transform.position.x)
		{
			patrolPoints[0] = transform.Find("Ally_L").position + new Vector3(Random.Range(-150f, 400f), 0, 0);
			patrolPoints[1] = transform.Find("Ally_hide_L").position + new Vector3(Random.Range(-150f, 50f), 0, 0);
		}
		else
		{
			patrolPoints[0] = transform.Find("Ally_L").position + new Vector3(Random.Range(-50f, 150f), 0, 0);
			patrolPoints[1] = transform.Find("Ally_hide_L").position + new Vector3(Random.Range(-400f, 150f), 0, 0);
		}

		// A point within the collider radius plus 5 of a wall is moved inward. For example, with
		// Wall_L at x 0 and radius 10, a point at 12 is below 15 and is replaced by 100 to 399,
		// since the integer Random.Range excludes its maximum.
		if (patrolPoints[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + GetComponent<CapsuleCollider>().radius + 5)
		{
			patrolPoints[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(100, 400);
		}
		if (patrolPoints[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - GetComponent<CapsuleCollider>().radius - 5)
		{
			patrolPoints[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(100, 400);
		}
		if (patrolPoints[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + GetComponent<CapsuleCollider>().radius + 5)
		{
			patrolPoints[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(100, 400);
		}
		if (patrolPoints[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - GetComponent<CapsuleCollider>().radius - 5)
		{
			patrolPoints[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(100, 400);
		}

		// Picks the starting point with roughly even odds.
		if (Random.Range(0.0f, 1.0f) < 0.5f)
		{
			CurrentPatrolPoint = patrolPoints[0];
			NextPatrolPoint = patrolPoints[1];
		}
		else
		{
			CurrentPatrolPoint = patrolPoints[1];
			NextPatrolPoint = patrolPoints[0];
		}

		GetComponent<HeroManager>().AnimatorHelp.Play("anim_walk");

		if (GetComponent<HeroManager>().attackType == AbilityKind.heal || GetComponent<HeroManager>().attackType == AbilityKind.shield)
		{
			// Healers and shielders get a collider layer-exclusion mask so some layers no longer
			// collide with them.
			GetComponent<CapsuleCollider>().excludeLayers = 768;
		}
	}

	public override TaskStatus OnUpdate()
	{
		// The marker is created once, parented to the hero and then only moved, so it follows
		// CurrentPatrolPoint after every swap.
		if (GetComponent<HeroManager>().posNowMark != null)
		{
			GetComponent<HeroManager>().posNowMark.transform.position = CurrentPatrolPoint;
		}
		else
		{
			GetComponent<HeroManager>().posNowMark =
				Object.Instantiate(MainController.Instance.patrolMark, CurrentPatrolPoint, Quaternion.identity);
			GetComponent<HeroManager>().posNowMark.transform.SetParent(transform);
			GetComponent<HeroManager>().posNowMark.SetActive(true);
		}

		// The checks below run in priority order, and the first match ends patrolling for this
		// frame by returning Failure.
		if (GetComponent<HeroManager>().heroUnit.isWaitToRegister)
		{
			GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.WaitToRegister);
			return TaskStatus.Failure;
		}

		if (GetComponent<HeroManager>().heroUnit.isChild)
		{
			GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.child);
			return TaskStatus.Failure;
		}

		if (GetComponent<HeroManager>().AssignedBuilding != null && TownMng.Instance.game_mode == GameMode.PvE && GetComponent<HeroManager>().AssignedBuilding.buildingUnit.isBuild)
		{
			GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.build);
			return TaskStatus.Failure;
		}


		//進屋子
		if (GetComponent<HeroManager>().heroUnit.isInHouse)
		{
			return TaskStatus.Failure;

		}

		// In PvE, a hero carrying coins at or above its ProductionRate stops to store them.
		if (TownMng.Instance.game_mode == GameMode.PvE && GetComponent<HeroManager>().heroUnit.coin >= GetComponent<HeroManager>().heroUnit.ProductionRate)
		{
			GetComponent<HeroManager>().CheckCoinStorage();
			return TaskStatus.Failure;

		}

		//找敵人
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, GetComponent<HeroManager>().heroUnit.patrolView);
		// Attackers choose the nearest monster inside patrolView that is not grabbed, dead or a
		// slave. A found target switches to fight_ready unless the hero is already fighting, but
		// patrol movement still runs below in the same update.
		if ((GetComponent<HeroManager>().attackType == AbilityKind.melee || GetComponent<HeroManager>().attackType == AbilityKind.range || GetComponent<HeroManager>().attackType == AbilityKind.point_range || GetComponent<HeroManager>().attackType == AbilityKind.point_magic || GetComponent<HeroManager>().attackType == AbilityKind.Summon))
		{
			float closestDistance = Mathf.Infinity;
			GameObject closestTarget = null;
			foreach (var hitCollider in hitColliders)
			{
				if (hitCollider.gameObject.CompareTag("Monster") && !hitCollider.gameObject.GetComponent<MonsterManager>().isGrab && !hitCollider.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && !hitCollider.gameObject.GetComponent<MonsterManager>().monsterUnit.isSlave)
				{
					var distance = Vector3.Distance(transform.position, hitCollider.transform.position);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						closestTarget = hitCollider.gameObject;
					}
				}
			}
			if (closestTarget != null)
			{
				GetComponent<HeroManager>().target = closestTarget;
				if (GetComponent<HeroManager>().fsm.currentState != GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
				{
					GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.fight_ready);
				}
			}
		}
		else if (GetComponent<HeroManager>().attackType == AbilityKind.heal)
		{
			float closestDistance = Mathf.Infinity;
			GameObject closestTarget = null;
			foreach (var hitCollider in hitColliders)
			{
				// Healers choose the nearest hero who is outside a house and whose hp is below
				// their scaled maxHP.
				if (hitCollider.gameObject.CompareTag("Hero") && !hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse && !(hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.hp >= hitCollider.gameObject.GetComponent<HeroManager>().heroUnit.ComputeScaledStat("maxHP")))
				{
					var distance = Vector3.Distance(transform.position, hitCollider.transform.position);
					if (distance < closestDistance)
					{
						closestDistance = distance;
						closestTarget = hitCollider.gameObject;
					}
				}
			}
			if (closestTarget != null)
			{
				GetComponent<HeroManager>().target = closestTarget;
				if (GetComponent<HeroManager>().fsm.currentState != GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
				{
					GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.fight_ready);

				}
			}
		}
		else if (GetComponent<HeroManager>().attackType == AbilityKind.shield)
		{
			float closestDistance = Mathf.Infinity;
			GameObject closestTarget = null;

			GameObject closestTargetMelee = null;
			GameObject closestTargetRange = null;

			float closestDistanceTarget1 = float.MaxValue;
			float closestDistanceTarget2 = float.MaxValue;

			// Tracks three nearest heroes at once, excluding itself and anyone in a house or dead:
			// one without an active shield, one with melee attack, and one of any kind.
			foreach (var hitCollider in hitColliders)
			{
				if (hitCollider.gameObject.CompareTag("Hero") && !(hitCollider.gameObject == gameObject))
				{

					var hero = hitCollider.gameObject.GetComponent<HeroManager>();

					if (!hero.heroUnit.isInHouse && !hero.heroUnit.isDead)
					{
						var distance = Vector3.Distance(transform.position, hitCollider.transform.position);
						if (!ShieldBuffExtensions.HasActiveShield(hero.heroUnit) && distance < closestDistanceTarget1)
						{
							closestDistanceTarget1 = distance;
							closestTargetRange = hitCollider.gameObject;
						}

						if (hero.attackType == AbilityKind.melee && distance < closestDistanceTarget2)
						{
							closestDistanceTarget2 = distance;
							closestTargetMelee = hitCollider.gameObject;
						}

						if (distance < closestDistance)
						{
							closestDistance = distance;
							closestTarget = hitCollider.gameObject;
						}
					}
				}
			}

			// Priority is the nearest unshielded hero, then the nearest melee hero, then the
			// nearest hero of any kind.
			var CT = closestTargetRange;
			if (closestTargetRange != null)
			{
				CT = closestTargetRange;
			}
			else if (closestTargetMelee != null)
			{
				CT = closestTargetMelee;
			}
			else CT = closestTarget;

			if (CT != null)
			{
				GetComponent<HeroManager>().target = CT;
				if (GetComponent<HeroManager>().fsm.currentState != GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
				{
					GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.fight_ready);

				}
			}
		}

		// Initial pause: the hero stands and animates until waitTimer, starting at 1.5 seconds,
		// runs out, then moves to phase 0 with a new 1 to 2 second wait.
		if (patrolPhase == -1)
		{
			GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.cwg());
			this.waitTimer -= Time.deltaTime;
			if (this.waitTimer <= 0f)
			{
				this.waitTimer = Random.Range(1f, 2f);
				this.patrolPhase++;
			}
			return TaskStatus.Running;
		}

		// Only the x distance counts, since the comparison point takes y and z from the hero
		// itself.
		if (Vector3.Distance(transform.position, new Vector3(CurrentPatrolPoint.x, transform.position.y, transform.position.z)) < 5f)
		{
			GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.cwg());
			this.waitTimer -= Time.deltaTime;
			// After waiting 1 to 2 seconds at the point, the current and next points swap, so the
			// hero heads back the other way.
			if (this.waitTimer <= 0f)
			{
				this.waitTimer = Random.Range(1f, 2f);
				this.patrolPhase++;

				this.switchTimer = 10f;
				this.SwapPoint = this.CurrentPatrolPoint;
				this.CurrentPatrolPoint = this.NextPatrolPoint;
				this.NextPatrolPoint = this.SwapPoint;

			}
		}
		else
		{
			if (this.CurrentPatrolPoint.x > this.transform.position.x)
			{
				this.moveDirection = 1;
			}
			else
			{
				this.moveDirection = -1;
			}

			// Movement is skipped while knockback is active, so knockback is not overwritten.
			// Horizontal speed is the scaled stat times fixedDeltaTime times 450; for example, 2 ×
			// 0.02 × 450 gives 18, with y velocity kept and z set to 0.
			if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
			{
				GetComponent<Rigidbody>().velocity = new Vector3(moveDirection * GetComponent<HeroManager>().heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, GetComponent<Rigidbody>().velocity.y, 0f);
			}
			GetComponent<HeroManager>().AnimatorHelp.Play("anim_walk");
			// Flips the named child's x scale so it faces the direction of travel.
			if (this.transform.position.x < this.CurrentPatrolPoint.x)
			{
				transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1, 1, 1);
			}
			else
			{
				transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
			}
		}

		// The timer runs during walking and waiting alike.
		this.switchTimer -= Time.deltaTime;
		if (this.switchTimer <= 0.0f)
		{
			this.patrolPhase++;
			this.switchTimer = 10f;
		}

		// Every branch returns Running, so this task only stops through the Failure returns above.
		if (this.patrolPhase >= 1)
		{
			this.patrolPhase = 0;
			return TaskStatus.Running;
		}
		else
		{
			return TaskStatus.Running;
		}
	}
}
