/*
 * A Behavior Designer action that walks a ground monster back and forth along the x axis between
 * two patrol points, pausing at each one, while it watches for a reason to switch its
 * MonsterManager state machine into fight. OnStart picks the two points once, near two child
 * transforms, keeps them off the side walls and randomly chooses which one comes first. OnUpdate
 * then moves a marker object to the current point, checks for targets while grounded, and either
 * walks toward the point or counts down the pause before swapping the two points. The task reports
 * Running every frame unless the unit is dead.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class BTMonsterPatrol : Action
{
	// 移动位点进度
	private int pointIndex = -1;

	// 位点停留计时器
	private float pointTimer = 1.5f;

	// 位点位置
	public Vector3 currentPatrolPoint;

	public Vector3 nextPatrolPoint;

	public Vector3 swapBuffer;

	public int spareCount;

	// 所有位点
	private Vector3[] pointPosArr;

	private Vector3 pointNextPos;

	// 切换位点时间
	private float movePointTimer = 10f;

	// 方向
	private int dir = -1;

	/// <summary>
	/// Only hands over to fight when MonsterManager already has a target; this method picks no
	/// target itself.
	/// </summary>
	public void EngageTarget()
	{
		if (GetComponent<MonsterManager>().target != null)
		{
			GetComponent<MonsterManager>().monsterFSM.ChangeState(MonsterState.fight);
		}
	}

	public override TaskStatus OnUpdate()
	{
		// 生成路标
		if (GetComponent<MonsterManager>().posNowMark != null)
		{
			GetComponent<MonsterManager>().posNowMark.transform.position = currentPatrolPoint;
		}
		else
		{
			// The marker is made once, parented to the monster, and then only moved. This block
			// runs before the death check, so the marker is still updated on the frame the task
			// fails.
			GetComponent<MonsterManager>().posNowMark = GameObject.Instantiate(MainController.Instance.patrolMark, currentPatrolPoint, Quaternion.identity);
			GetComponent<MonsterManager>().posNowMark.transform.SetParent(transform);
			GetComponent<MonsterManager>().posNowMark.GetComponent<SpriteRenderer>().color = ColorPalette.ClayRed;
			GetComponent<MonsterManager>().posNowMark.SetActive(value: true);
		}
		if (GetComponent<MonsterManager>().monsterUnit.isDead)
		{
			return TaskStatus.Failure;
		}
		// Targets are only checked while grounded. A charmed unit takes the first branch even if
		// it is also a boss.
		if (GetComponent<MonsterManager>().isGround)
		{
			if (GetComponent<MonsterManager>().monsterUnit.isCharm)
			{
				AcquireNearbyTarget();
			}
			else if (GetComponent<MonsterManager>().monsterUnit.isBoss)
			{
				TargetClosestHero();
			}
			else
			{
				EngageTarget();
			}
		}
		if (pointIndex == -1)
		{
			GetComponent<MonsterManager>().AnimatorHelp.ChangeState(Strings.StringTable.StringAt1203());
			// Example: the first pause lasts 1.5 seconds; later pauses get a fresh random 1 to 2
			// seconds.
			pointTimer -= Time.deltaTime;
			if (pointTimer <= 0f)
			{
				pointTimer = UnityEngine.Random.Range(1f, 2f);
				pointIndex++;
			}
			return TaskStatus.Running;
		}
		// Only x is compared because y and z are copied from the monster, so a monster at x = 100
		// has arrived at a point at x = 103 (3 < 5).
		if (Vector3.Distance(transform.position, new Vector3(currentPatrolPoint.x, transform.position.y, transform.position.z)) < 5f)
		{
			GetComponent<MonsterManager>().AnimatorHelp.ChangeState(Strings.StringTable.StringAt1203());
			pointTimer -= Time.deltaTime;
			if (pointTimer <= 0f)
			{
				pointTimer = UnityEngine.Random.Range(1f, 2f);
				pointIndex++;
				movePointTimer = 10f;
				// Swapping the two fields makes the monster walk back to the point it came from,
				// so it keeps going between the same two points.
				swapBuffer = currentPatrolPoint;
				currentPatrolPoint = nextPatrolPoint;
				nextPatrolPoint = swapBuffer;
			}
		}
		else
		{
			if (currentPatrolPoint.x > transform.position.x)
			{
				dir = 1;
			}
			else
			{
				dir = -1;
			}
			// Velocity is only written while there is no knockback, so movement never overwrites a
			// knockback. Z velocity is forced to 0.
			if (GetComponent<MonsterManager>().knockbackVelocity.magnitude == 0f)
			{
				GetComponent<Rigidbody>().velocity = new Vector3((float)dir * GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, GetComponent<Rigidbody>().velocity.y, 0f);
			}
			// A scale x of 1 faces right and -1 faces left. When the positions are equal, the dir
			// above is also -1.
			if (transform.position.x < currentPatrolPoint.x)
			{
				transform.localScale = new Vector3(1f, 1f, 1f);
				GetComponent<MonsterManager>().AnimatorHelp.ChangeState(Strings.StringTable.StringAt1193());
			}
			else
			{
				transform.localScale = new Vector3(-1f, 1f, 1f);
				GetComponent<MonsterManager>().AnimatorHelp.ChangeState(Strings.StringTable.StringAt1193());
			}
		}
		// When this 10 second timer runs out, it only advances pointIndex and does not swap the
		// points.
		movePointTimer -= Time.deltaTime;
		if (movePointTimer <= 0f)
		{
			pointIndex++;
			movePointTimer = 10f;
		}
		if (pointIndex >= 1)
		{
			pointIndex = 0;
			return TaskStatus.Running;
		}
		return TaskStatus.Running;
	}

	public override void OnStart()
	{
		pointPosArr = new Vector3[2];
		// Which side of the altar the monster starts on sets which way the random offsets lean.
		if (transform.position.x < TownMng.Instance.altar.transform.position.x)
		{
			pointPosArr[0] = base.transform.Find(Strings.StringTable.StringAt1191()).position + new Vector3(UnityEngine.Random.Range(-150f, 400f), 0f, 0f);
			pointPosArr[1] = base.transform.Find(Strings.StringTable.StringAt1192()).position + new Vector3(UnityEngine.Random.Range(-150f, 50f), 0f, 0f);
		}
		else
		{
			pointPosArr[0] = base.transform.Find(Strings.StringTable.StringAt1191()).position + new Vector3(UnityEngine.Random.Range(-50f, 150f), 0f, 0f);
			pointPosArr[1] = base.transform.Find(Strings.StringTable.StringAt1192()).position + new Vector3(UnityEngine.Random.Range(-400f, 150f), 0f, 0f);
		}
		// A point closer than the collider radius plus 5 to a wall is moved inward. Example:
		// Wall_L at x = 0, radius 10, point at 12 < 15 becomes 100 to 399, because the integer
		// Random.Range excludes its upper bound.
		if (pointPosArr[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + base.GetComponent<CapsuleCollider>().radius + 5f)
		{
			pointPosArr[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + UnityEngine.Random.Range(100, 400);
		}
		if (pointPosArr[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - base.GetComponent<CapsuleCollider>().radius - 5f)
		{
			pointPosArr[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - UnityEngine.Random.Range(100, 400);
		}
		if (pointPosArr[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + base.GetComponent<CapsuleCollider>().radius + 5f)
		{
			pointPosArr[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + UnityEngine.Random.Range(100, 400);
		}
		if (pointPosArr[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - base.GetComponent<CapsuleCollider>().radius - 5f)
		{
			pointPosArr[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - UnityEngine.Random.Range(100, 400);
		}
		if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
		{
			currentPatrolPoint = pointPosArr[0];
			nextPatrolPoint = pointPosArr[1];
		}
		else
		{
			currentPatrolPoint = pointPosArr[1];
			nextPatrolPoint = pointPosArr[0];
		}
		GetComponent<MonsterManager>().AnimatorHelp.ChangeState(Strings.StringTable.StringAt1193());
	}

	// 怪物搶人
	public void AcquireNearbyTarget()
	{
		Collider[] array = Physics.OverlapSphere(transform.position, 100f);
		foreach (Collider collider in array)
		{
			// The loop does not stop at the first match, so the last match wins, and ChangeState
			// runs once for each match.
			if (collider.gameObject.CompareTag(Strings.StringTable.StringAt1201()) && !collider.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && collider.gameObject != gameObject)
			{
				GetComponent<MonsterManager>().target = collider.gameObject;
				GetComponent<MonsterManager>().monsterFSM.ChangeState(MonsterState.fight);
			}
		}
	}

	// Boss主動打人
	public void TargetClosestHero()
	{
		Collider[] array = Physics.OverlapSphere(transform.position, 300f);
		GameObject gameObject = null;
		float num = float.MaxValue;
		Collider[] array2 = array;
		foreach (Collider collider in array2)
		{
			// The only heroes that count have an assigned building, are not grabbed, a child, in a
			// house, dead, waiting to register or in the altar, and are not in their build state.
			if (collider.gameObject.CompareTag(Strings.StringTable.StringAt1165()) && collider.gameObject.GetComponent<HeroManager>().AssignedBuilding != null && !collider.gameObject.GetComponent<HeroManager>().isGrab && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isChild && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isDead && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !collider.gameObject.GetComponent<HeroManager>().heroUnit.isInAltar && collider.gameObject.GetComponent<HeroManager>().fsm.currentState != collider.gameObject.GetComponent<HeroManager>().fsm.states[NpcBehavior.build])
			{
				float num2 = Vector3.Distance(transform.position, collider.transform.position);
				// num starts at float.MaxValue, so the first valid hero is always taken and later
				// ones only replace it when strictly closer.
				if (num2 < num)
				{
					num = num2;
					gameObject = collider.gameObject;
				}
			}
		}
		if (gameObject != null)
		{
			GetComponent<MonsterManager>().target = gameObject;
			GetComponent<MonsterManager>().monsterFSM.ChangeState(MonsterState.fight);
		}
	}
}
