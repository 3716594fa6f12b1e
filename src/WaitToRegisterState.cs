/*
 * Hero state for a hero that has no building yet: on entry it shows a register bubble and wanders
 * between two randomised points, then looks through TownMng's buildings every three seconds for
 * one with a free slot that CanHeroEnter accepts. The first search comes about six seconds after
 * entry: three seconds of start delay, then one search interval. A building within enterDistance
 * along x gets the hero assigned at once and the FSM switches to patrol. A farther one becomes
 * targetBuilding, and the hero walks to it each frame instead of wandering. The constructor binds
 * Enter, Update and Exit, and Exit clears the target, step, search timer and start delay.
 */
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class WaitToRegisterState : HeroStateBase
{
	private Brain brain;

	private FSM fsm;

	private HeroManager heroManager;

	private BehaviorDesigner.Runtime.BehaviorTree behaviorTree;

	/// <summary>
	/// Wander end points, read from two child transforms on each Enter and shifted by a random x
	/// within ±50.
	/// </summary>
	private Vector3 leftPoint;

	private Vector3 rightPoint;

	/// <summary>
	/// currentTarget is where the hero walks now and nextTarget is the point after it; Patrol swaps
	/// them on arrival.
	/// </summary>
	private Vector3 currentTarget;

	private Vector3 nextTarget;

	private Vector3 previousTarget;

	private GameObject targetBuilding;

	private bool patrolStarted;

	private float searchTimer;

	/// <summary>
	/// -1 marks the one-off idle pause at the start of an entry; after that Patrol keeps it at 0.
	/// </summary>
	private int patrolStep = -1;

	/// <summary>
	/// Starts at 5 s and is later reloaded with 5 to 7 s. Exit does not reset it, so a later
	/// entry's first pause uses whatever time is left.
	/// </summary>
	private float waitTimer = 5f;

	private float stepTimer = 10f;

	private int direction = 1;

	/// <summary>
	/// Compared with distance along x only, so differences in height and depth never block an
	/// assignment.
	/// </summary>
	private float enterDistance = 20f;

	/// <summary>
	/// Seconds of plain wandering after entry before any building check; it is reloaded to 3 when
	/// it runs out and on Exit.
	/// </summary>
	private float startDelay = 3f;

	private float searchInterval = 3f;

	public void UpdateWaitToRegister()
	{
		// When the delay runs out in this frame, control falls through to the building logic in
		// the same frame instead of wandering.
		if (!patrolStarted)
		{
			startDelay -= Time.deltaTime;
			if (startDelay <= 0f)
			{
				patrolStarted = true;
				startDelay = 3f;
			}
			else
			{
				Patrol();
				return;
			}
		}
		// Unity's null check is also true for a destroyed building, so the search then resumes.
		if (targetBuilding != null)
		{
			if (Vector3.Distance(new Vector3(heroManager.transform.position.x, 0f, 0f), new Vector3(targetBuilding.transform.position.x, 0f, 0f)) < enterDistance)
			{
				// The result of TryAssignHero is not checked: the FSM goes to patrol whether or
				// not the building took the hero.
				targetBuilding.GetComponent<BuildingController>().TryAssignHero(heroManager.gameObject);
				fsm.ChangeState(NpcBehavior.patrol);
			}
			else
			{
				MoveTowards(targetBuilding.transform.position);
			}
			return;
		}
		searchTimer += Time.deltaTime;
		if (searchTimer < searchInterval)
		{
			Patrol();
			return;
		}
		searchTimer = 0f;
		GameObject[] buildings = TownMng.Instance.buildings.ToArray();
		// The first building in list order that is non-null, has a BuildingController, has a free
		// slot and accepts this hero is chosen; later ones are not looked at in this round.
		foreach (GameObject building in buildings)
		{
			if (building != null)
			{
				BuildingController component = building.GetComponent<BuildingController>();
				if (component != null && component.HasFreeSlot() && component.CanHeroEnter(heroManager.gameObject))
				{
					if (Vector3.Distance(new Vector3(heroManager.transform.position.x, 0f, 0f), new Vector3(building.transform.position.x, 0f, 0f)) < enterDistance)
					{
						component.TryAssignHero(heroManager.gameObject);
						fsm.ChangeState(NpcBehavior.patrol);
					}
					else
					{
						targetBuilding = building;
					}
					return;
				}
			}
		}
		Patrol();
	}

	private void Patrol()
	{
		// Opening idle pause; stepTimer is not counted down here because the method returns early.
		if (patrolStep == -1)
		{
			heroManager.AnimatorHelp.Play(Strings.StringTable.cwg());
			waitTimer -= Time.deltaTime;
			if (waitTimer <= 0f)
			{
				waitTimer = Random.Range(5f, 7f);
				patrolStep++;
			}
			return;
		}
		// Only x matters, since the target is given the hero's own y and z. Within 5 units counts
		// as arrived.
		if (Vector3.Distance(heroManager.transform.position, new Vector3(currentTarget.x, heroManager.transform.position.y, heroManager.transform.position.z)) < 5f)
		{
			heroManager.AnimatorHelp.Play(Strings.StringTable.cwg());
			waitTimer -= Time.deltaTime;
			if (waitTimer <= 0f)
			{
				waitTimer = Random.Range(5f, 7f);
				patrolStep++;
				stepTimer = 10f;
				previousTarget = currentTarget;
				// After the wait the targets trade roles: the old current target becomes next, and
				// the new current is the old next plus the vector built here, whose x is random
				// within ±50.
				currentTarget = nextTarget + new Vector3(Random.Range(-50f, 50f), currentTarget.y, currentTarget.z);
				nextTarget = previousTarget;
			}
		}
		else
		{
			if (currentTarget.x > heroManager.transform.position.x)
			{
				direction = 1;
			}
			else
			{
				direction = -1;
			}
			// Sets only the x velocity and keeps the rigidbody's vertical speed. For example, a
			// scaled stat of 2 with fixedDeltaTime 0.02 gives 2 × 0.02 × 450 = 18 units per
			// second.
			heroManager.GetComponent<Rigidbody>().velocity = new Vector3(direction * heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, heroManager.GetComponent<Rigidbody>().velocity.y, 0f);
			heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
			// Faces the body child toward the target by mirroring its x scale.
			if (heroManager.transform.position.x < currentTarget.x)
			{
				heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1f, 1f, 1f);
			}
		}
		// Every 10 s of walking without arriving also advances the step.
		stepTimer -= Time.deltaTime;
		if (stepTimer <= 0f)
		{
			patrolStep++;
			stepTimer = 10f;
		}
		// Keeps patrolStep at 0 once the opening pause is over; only Exit sets it back to -1.
		if (patrolStep >= 1)
		{
			patrolStep = 0;
		}
	}

	public WaitToRegisterState(FSM a)
	{
		fsm = a;
		// heroManager and brain are read from the FSM here, so they must already be set on it when
		// the state is built.
		heroManager = a.heroManager;
		brain = a.brain;
		behaviorTree = heroManager.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
		Bind(EnterWaitToRegister, UpdateWaitToRegister, ExitWaitToRegister);
	}

	private void MoveTowards(Vector3 a)
	{
		// Uses the same speed formula as Patrol; a target at exactly the hero's x counts as left
		// (-1).
		int num = ((a.x > heroManager.transform.position.x) ? 1 : (-1));
		heroManager.GetComponent<Rigidbody>().velocity = new Vector3(num * heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450f, heroManager.GetComponent<Rigidbody>().velocity.y, 0f);
		heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
		heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(num, 1f, 1f);
	}

	public void ExitWaitToRegister()
	{
		// The next entry then repeats the start delay and the opening idle pause.
		brain.isWorking = false;
		targetBuilding = null;
		patrolStarted = false;
		patrolStep = -1;
		searchTimer = 0f;
		startDelay = 3f;
	}

	public void EnterWaitToRegister()
	{
		brain.isWorking = true;
		leftPoint = heroManager.transform.Find(Strings.StringTable.btv()).position;
		rightPoint = heroManager.transform.Find(Strings.StringTable.btw()).position;
		// Both end points are re-randomised on every entry, and a coin flip below picks which one
		// comes first.
		leftPoint = new Vector3(Random.Range(leftPoint.x - 50f, leftPoint.x + 50f), leftPoint.y, leftPoint.z);
		rightPoint = new Vector3(Random.Range(rightPoint.x - 50f, rightPoint.x + 50f), rightPoint.y, rightPoint.z);
		if (Random.Range(0f, 1f) < 0.5f)
		{
			currentTarget = leftPoint;
			nextTarget = rightPoint;
		}
		else
		{
			currentTarget = rightPoint;
			nextTarget = leftPoint;
		}
		heroManager.ShowRegisterBubble();
		heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
		patrolStarted = false;
	}
}
