/*
 * A behaviour-tree action that moves a monster along the x axis toward its current target until it
 * is in attack range. OnStart takes the target from MonsterManager and resets a two-second chase
 * timer. Each OnUpdate drops the target (clearing MonsterManager.target) and fails if the target
 * is gone, unusable or the timer runs out. Ranged and point_magic attackers back away when the
 * target is inside nearAttackRange. Success means the monster is in range and facing the target.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Strings;
using UnityEngine;

public class BTMonsterMoveAndAttack : Action
{
	public SharedFloat ChaseDistance;

	/// <summary>
	/// Seconds left to reach attack range; reset to 2 in OnStart and counted down with
	/// Time.deltaTime in OnUpdate.
	/// </summary>
	private float chaseTimer = 2f;

	private GameObject targetGO;

	/// <summary>
	/// +1 when the target is to the right on x, -1 otherwise; sets the sign of the chase or retreat
	/// velocity.
	/// </summary>
	private int dir = 1;

	private float GetHorizontalDistance(GameObject targetGO, Vector3 targetPosition)
	{
		// Only x is compared, so height and depth gaps are ignored; with an x gap of 10 and a
		// collider radius of 1, the result is 10 - 1 + 4 = 13.
		float num = Vector3.Distance(new Vector3(base.transform.position.x, 0f, 0f), new Vector3(targetPosition.x, 0f, 0f));
		if (targetGO.TryGetComponent<CapsuleCollider>(out var component))
		{
			num = num - component.radius + 4f;
		}
		else
		{
			num += 4f;
		}
		return num;
	}

	public override void OnStart()
	{
		chaseTimer = 2f;
		if (base.GetComponent<MonsterManager>().target != null)
		{
			targetGO = base.GetComponent<MonsterManager>().target;
		}
		if (base.GetComponent<MonsterManager>().target == null)
		{
			targetGO = null;
			Debug.Log(StringTable.caa());
		}
		// Overwrites the ChaseDistance field each start with the unit's value for this key; the
		// same key supplies the movement speed in OnUpdate.
		ChaseDistance = (SharedFloat)base.GetComponent<MonsterManager>().monsterUnit.GetValue(StringTable.GetString293());
	}

	public override TaskStatus OnUpdate()
	{
		// A dead monster stays Running, so the tree stays parked on this task.
		if (base.GetComponent<MonsterManager>().monsterUnit.isDead)
		{
			return TaskStatus.Running;
		}
		if (targetGO == null)
		{
			base.GetComponent<MonsterManager>().target = null;
			return TaskStatus.Failure;
		}
		if (targetGO.TryGetComponent<HeroManager>(out var component))
		{
			if (!component.heroUnit.isCrystal)
			{
				// A non-crystal hero is rejected if it has no assigned building, is building,
				// indoors, dead, grabbed, at the altar, waiting to register or a child.
				if (targetGO == null || component.AssignedBuilding == null || component.heroUnit.isInHouse || component.fsm.currentState == component.fsm.states[NpcBehavior.build] || component.heroUnit.isDead || component.isGrab || component.heroUnit.isInAltar || component.heroUnit.isWaitToRegister || component.heroUnit.isChild)
				{
					base.GetComponent<MonsterManager>().target = null;
					return TaskStatus.Failure;
				}
			}
			else if (targetGO == null || component.heroUnit.hp <= 0f)
			{
				base.GetComponent<MonsterManager>().target = null;
				return TaskStatus.Failure;
			}
		}
		else if (targetGO.TryGetComponent<MonsterManager>(out var component2))
		{
			if (component2.aiFSM.currentState == component2.aiFSM.states[MonsterState.grab] || component2.monsterUnit.isDead)
			{
				base.GetComponent<MonsterManager>().target = null;
				return TaskStatus.Failure;
			}
		}
		else if (targetGO.TryGetComponent<MinionManager>(out var component3) && (component3.currentState == UnitState.Dead || component3.currentState == default(UnitState) || component3.minionUnit.hp <= 0f))
		{
			base.GetComponent<MonsterManager>().target = null;
			return TaskStatus.Failure;
		}
		// The timer is not refreshed while chasing, so a target not reached in about two seconds
		// of updates is dropped.
		chaseTimer -= Time.deltaTime;
		if (chaseTimer <= 0f)
		{
			Debug.Log(StringTable.MoveTimeoutLog());
			base.GetComponent<MonsterManager>().target = null;
			return TaskStatus.Failure;
		}
		Vector3 vector = new Vector3(targetGO.transform.position.x, targetGO.transform.position.y, base.transform.position.z);
		float num = GetHorizontalDistance(targetGO, vector);
		// Succeeds when inside attackRange, except that ranged and point_magic attackers must also
		// be at least nearAttackRange away; with attackRange 10 and nearAttackRange 5, a ranged
		// monster at 7 succeeds and at 3 retreats.
		if (num < base.transform.GetComponent<MonsterManager>().monsterUnit.attackRange && (base.transform.GetComponent<MonsterManager>().attackType != AbilityKind.range && base.transform.GetComponent<MonsterManager>().attackType != AbilityKind.point_magic || !(num < base.transform.GetComponent<MonsterManager>().monsterUnit.nearAttackRange)))
		{
			if (base.transform.position.x < vector.x)
			{
				// A positive x scale faces right, toward a target that lies further right.
				base.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				base.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			return TaskStatus.Success;
		}
		dir = ((targetGO.transform.position.x > base.transform.position.x) ? 1 : (-1));
		if (base.transform.GetComponent<MonsterManager>().attackType == AbilityKind.range || base.transform.GetComponent<MonsterManager>().attackType == AbilityKind.point_magic)
		{
			if (num < base.transform.GetComponent<MonsterManager>().monsterUnit.nearAttackRange)
			{
				// Speed is the unit value times fixedDeltaTime times 800, applied opposite to dir,
				// and vertical velocity is kept.
				GetComponent<Rigidbody>().velocity = new Vector3((float)(-dir) * base.GetComponent<MonsterManager>().monsterUnit.GetValue(StringTable.GetString293()) * Time.fixedDeltaTime * 800f, GetComponent<Rigidbody>().velocity.y);
				base.GetComponent<MonsterManager>().AnimatorHelp.AnimatorPlay("Back");
				// This facing is the reverse of the approach and success branches.
				if (base.transform.position.x < vector.x)
				{
					base.transform.localScale = new Vector3(-1f, 1f, 1f);
				}
				else
				{
					base.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				return TaskStatus.Running;
			}
		}
		if (num >= base.transform.GetComponent<MonsterManager>().monsterUnit.attackRange)
		{
			// Chase velocity is not set while a knockback is active, so the push is not cancelled.
			if (base.GetComponent<MonsterManager>().knockbackVelocity.magnitude == 0f)
			{
				GetComponent<Rigidbody>().velocity = new Vector3((float)dir * base.GetComponent<MonsterManager>().monsterUnit.GetValue(StringTable.GetString293()) * Time.fixedDeltaTime * 800f, GetComponent<Rigidbody>().velocity.y);
			}
			base.GetComponent<MonsterManager>().AnimatorHelp.AnimatorPlay("Back");
			if (base.transform.position.x < vector.x)
			{
				base.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				base.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		return TaskStatus.Running;
	}
}
