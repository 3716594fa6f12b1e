/*
 * Runs a monster's combat behaviour as a three-state loop of approach, attack and cooldown wait.
 * The owning MonsterFSM drives it through the callbacks handed to Bind. BeginBehaviour classifies
 * the monster from its unit id, copies monster.target and picks the starting state, then
 * UpdateMonsterState sends each call to the handler for the current state. UpdateAttack routes to
 * a boss-, thief- or attack-type-specific routine, and a true result starts a wait whose length
 * comes from a scaled stat. A lost or invalid target, or an exhausted chase timer, clears
 * monster.target and switches the FSM to patrol.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MonsterCombatAi : HeroStateBase
{
	/// <summary>
	/// MoveAndAttack closes or opens distance, Attack runs one attack routine per call, and Wait
	/// holds until the cooldown set by ResetAttackCooldown has passed.
	/// </summary>
	private enum AiState
	{
		MoveAndAttack,
		Attack,
		Wait
	}

	/// <summary>
	/// Chosen by DetermineKind from the unit id; Normal falls back to dispatching on
	/// monster.attackType in UpdateAttack.
	/// </summary>
	private enum MonsterKind
	{
		Normal,
		BossFlower,
		BossVampire,
		BossDragon,
		Theif,
	}

	private MonsterBrain brain;
	private MonsterFSM fsm;
	private MonsterManager monster;
	private GameObject currentTarget;
	/// <summary>
	/// +1 when the target is to the right of the monster, -1 otherwise; it multiplies the
	/// horizontal velocity.
	/// </summary>
	private int direction = 1;
	/// <summary>
	/// Chase budget for MoveAndAttack, reduced by Time.deltaTime; when it reaches zero the target
	/// is dropped. It is reset to 2 in BeginBehaviour and each time Wait ends.
	/// </summary>
	private float chaseTimer = 2f;
	private MonsterCombatAi.AiState state;
	private MonsterCombatAi.MonsterKind kind;
	private float moveSpeed;
	private float attackInterval = 1f;
	private float waitDuration;
	private float waitStartTime;
	/// <summary>
	/// Thief flag: once set, the next calls to AttackAsThief run the exit countdown instead of
	/// approaching again.
	/// </summary>
	private bool hasStolen;
	/// <summary>
	/// Countdown for the thief's exit animation, reset to 1 in BeginBehaviour and reduced by
	/// Time.deltaTime.
	/// </summary>
	private float stealTimer = 1f;
	/// <summary>
	/// Starts at zero, so the three-second cooldown window counts from game start until the first
	/// teleport or special attack.
	/// </summary>
	private float lastTeleportTime;
	private float teleportCooldown = 3f;
	/// <summary>
	/// Radius of the OverlapSphere scans in TeleportAwayFromHeroes and HasMoreMeleeHeroes;
	/// BeginBehaviour lowers it for the three bosses.
	/// </summary>
	private float detectRadius = 500f;

	/// <summary>
	/// Takes the manager and brain from the FSM, then hands Bind the begin, update and stop
	/// callbacks.
	/// </summary>
	public MonsterCombatAi(MonsterFSM a)
	{
		this.fsm = a;
		this.monster = a.monsterManager;
		this.brain = a.brain;
		this.Bind(this.BeginBehaviour, this.UpdateMonsterState, this.StopWorking);
	}

	/// <summary>
	/// Completion callback for PlayMeleeAttack: closes the hit window opened there and clears stale
	/// triggers; without a weapon collider it only logs.
	/// </summary>
	private void DisableWeaponCollider()
	{
		if (this.monster.weapon_col == null)
		{
			Debug.LogError(this.monster.gameObject.name + Strings.StringTable.bso());
			return;
		}
		this.monster.weapon_col.enabled = false;
		this.monster.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
	}

	/// <summary>
	/// Completion callback for the teleport animation; same collider shutdown as
	/// DisableWeaponCollider.
	/// </summary>
	private void OnTeleportFinished()
	{
		if (this.monster.weapon_col == null)
		{
			Debug.LogError(this.monster.gameObject.name + Strings.StringTable.bso());
			return;
		}
		this.monster.weapon_col.enabled = false;
		this.monster.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
	}

	/// <summary>
	/// Completion callback for the dragon's special attack; same collider shutdown as
	/// DisableWeaponCollider.
	/// </summary>
	private void OnSpecialAttackFinished()
	{
		if (this.monster.weapon_col == null)
		{
			Debug.LogError(this.monster.gameObject.name + Strings.StringTable.bso());
			return;
		}
		this.monster.weapon_col.enabled = false;
		this.monster.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
	}

	/// <summary>
	/// Equal x counts as left, so a target directly above gives -1.
	/// </summary>
	private void UpdateDirection(Vector3 a)
	{
		if (a.x > this.monster.transform.position.x)
		{
			this.direction = 1;
			return;
		}
		this.direction = -1;
	}

	/// <summary>
	/// Wait length is the reciprocal of a scaled stat: a stat of 2 gives 0.5 s and a stat of 0.25
	/// gives 4 s. A stat of zero is mapped to 1 s so the division never runs on zero.
	/// </summary>
	private void ResetAttackCooldown()
	{
		if (monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString294()) == 0f)
		{
			attackInterval = 1f;
		}
		else
		{
			attackInterval = 1f / monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString294());
		}
		// UpdateWait ends the wait once waitStartTime + waitDuration falls below Time.time.
		waitStartTime = Time.time;
		waitDuration = attackInterval;
	}

	/// <summary>
	/// Checks the target according to which of three component types it carries: hero, monster or
	/// minion. An object with none of these counts as valid.
	/// </summary>
	private bool IsTargetValid()
	{
		if (this.currentTarget.TryGetComponent(out HeroManager hero))
		{
			if (!hero.heroUnit.isCrystal)
			{
				// Non-crystal heroes cannot be attacked while they have no assigned building, are
				// inside a house, are in the build state, are dead or grabbed, are at the altar,
				// are waiting to register, or are children.
				if (this.currentTarget == null || hero.AssignedBuilding == null || hero.heroUnit.isInHouse || hero.fsm.currentState == hero.fsm.states[NpcBehavior.build] || hero.heroUnit.isDead || hero.isGrab || hero.heroUnit.isInAltar || hero.heroUnit.isWaitToRegister || hero.heroUnit.isChild)
				{
					return false;
				}
			}
			else if (this.currentTarget == null || hero.heroUnit.hp <= 0f)
			{
				return false;
			}
		}
		else if (this.currentTarget.TryGetComponent(out MonsterManager other))
		{
			// A monster target is invalid while it is grabbed or dead.
			if (other.fsm.currentState == other.fsm.states[MonsterState.grab] || other.monsterUnit.isDead)
			{
				return false;
			}
			// Two uncharmed monsters never fight; at least one of the pair must be charmed.
			if (!this.monster.monsterUnit.isCharm && !other.monsterUnit.isCharm)
			{
				return false;
			}
		}
		else if (this.currentTarget.TryGetComponent(out MinionManager minion))
		{
			// Minions being born, dead or out of hp are skipped.
			if (minion.currentState == UnitState.Dead || minion.currentState == UnitState.Born || minion.minionUnit.hp <= 0f)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Thief routine in three phases: walk to a building or field until within 50 units
	/// horizontally, take coins or drops, then play an exit animation and go to patrol. A true
	/// result keeps the thief in the Attack state, because UpdateAttack sets no Wait for thieves. A
	/// false result makes UpdateAttack clear the target and patrol.
	/// </summary>
	private bool AttackAsThief()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		BuildingController component = currentTarget.GetComponent<BuildingController>();
		DecorateField component2 = currentTarget.GetComponent<DecorateField>();
		// Only buildings and decorate fields can be robbed; any other target is dropped.
		if (component == null && component2 == null)
		{
			this.currentTarget = null;
			Debug.Log(Strings.StringTable.crc());
			return false;
		}
		if (this.hasStolen)
		{
			MonsterTheif component3 = this.monster.GetComponent<MonsterTheif>();
			if (component3 != null && component3.monsterUnit != null && component3.monsterUnit.isSlave)
			{
				if (component3.taxStation != null)
				{
					// For slave thieves the station label's value is compared with the stolen
					// total. Below it, the thief patrols at once. Above it, the thief animates,
					// counts down, spawns a goblin, zeroes the total and destroys itself. An equal
					// value, a parse failure or a missing station falls through to the common
					// countdown below.
					if (int.TryParse(component3.taxStation.GetLabelText(1), out int num))
					{
                        if (component3.taxStation.data.stealTotalCoin < num)
                        {
                            this.currentTarget = null;
                            this.fsm.SetState(MonsterState.patrol);
                            return true;
                        }
						if (component3.taxStation.data.stealTotalCoin > num)
						{
							this.monster.AnimatorHelp.Play(Strings.StringTable.crd());
							this.stealTimer -= Time.deltaTime;
							if (!(this.stealTimer > 0f))
							{
                                TownMng.Instance.townData.TrySpawnGoblin(component3.taxStation.transform.position, 0.2f);
                                component3.taxStation.data.stealTotalCoin = 0;
                                component3.DestroySelf();
                            }
                            return true;
						}
					}
					else
					{
						Debug.LogError(Strings.StringTable.cre());
					}
				}
				else
				{
					Debug.LogError(Strings.StringTable.crf());
				}
			}
			this.monster.AnimatorHelp.Play(Strings.StringTable.crd());
			this.stealTimer -= Time.deltaTime;
			// The countdown ends after about one second of calls. Slave and non-slave thieves get
			// different collision exclude masks before patrolling.
			if (!(this.stealTimer > 0f))
			{
				var theif = monster.GetComponent<MonsterTheif>();
				if (theif != null && theif.monsterUnit != null && theif.monsterUnit.isSlave)
                    this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
				else
					this.monster.GetComponent<CapsuleCollider>().excludeLayers = 512;
				this.fsm.SetState(MonsterState.patrol);
			}
			return true;
		}
		// Uses the monster's own z so the distance check compares positions on the same plane.
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.direction = 1;
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.direction = -1;
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		// Only horizontal distance counts here; the 50-unit threshold ends the approach phase.
		if (!(Vector3.Distance(new Vector3(this.monster.transform.position.x, 0f, 0f), new Vector3(vector.x, 0f, 0f)) < 50f))
		{
			// Velocity is written only while no knockback is active. Speed is stat × 1.15 ×
			// fixedDeltaTime × 800: a stat of 1 at a 0.02 fixed step gives 18.4 units/s. Vertical
			// velocity is kept.
			if (this.monster.knockbackVelocity.magnitude == 0f)
			{
				this.monster.GetComponent<Rigidbody>().velocity = new Vector3(
                    this.direction * monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 
                        1.15f * Time.fixedDeltaTime * 800f, this.monster.GetComponent<Rigidbody>().velocity.y, 0f);
			}
			this.monster.AnimatorHelp.Play(Strings.StringTable.btx());
			if (component != null)
			{
				// While approaching, a building with no tax left or a field on cooldown ends the
				// raid.
				if (component.buildingUnit.tax <= 0)
				{
					this.currentTarget = null;
					this.fsm.SetState(MonsterState.patrol);
					return false;
				}
			}
			else if (component2 != null && component2.is_cd)
			{
				this.currentTarget = null;
				this.fsm.SetState(MonsterState.patrol);
				return false;
			}
			return true;
		}
		// A slave thief at a field takes drops if the field is off cooldown. monster.target is
		// cleared, but currentTarget is kept so the next call enters the hasStolen branch.
		if (component2 != null && this.monster.monsterUnit.isSlave)
		{
			if (!component2.is_cd)
			{
				component2.SpawnSmallHarvestDrops();
				this.hasStolen = true;
				this.monster.target = null;
				return true;
			}
			this.currentTarget = null;
			this.fsm.SetState(MonsterState.patrol);
			return false;
		}
		if (component != null && component.buildingUnit.tax > 0)
		{
			// A non-slave thief removes 2% of the tax, truncated: 250 tax gives 5 coins, and 40
			// tax gives 0.8, which truncates to 0.
			float num2 = (float)component.buildingUnit.tax * 0.02f;
			GameObject gameObject = FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_coin_particle, this.currentTarget.transform.Find(Strings.StringTable.rj()), 15f);
			// The building's visual child is named after level - 1, so a level 3 building tweens
			// child "2".
			TweenHelper.RewindAndPlayTween(this.currentTarget.transform.Find((component.buildingUnit.level - 1).ToString()).gameObject, Strings.StringTable.wy());
			gameObject.transform.Find(Strings.StringTable.crg()).GetComponent<ParticleSystem>().collision.SetPlane(0, MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt1067()));
			if (!this.monster.monsterUnit.isSlave)
			{
				component.buildingUnit.tax -= (int)num2;
				TownMng.Instance.ShowCoinGain(-(int)num2, component.gameObject.transform.Find((component.buildingUnit.level - 1).ToString()).gameObject);
			}
			else
			{
				Debug.Log(Strings.StringTable.CachedString3111() + component.buildingUnit.tax + Strings.StringTable.CachedString3112() + (1f + float.Parse(this.monster.GetComponent<MonsterTheif>().taxStation.data.ReadEntryStatsA()[3]) / 100f));
				// A slave thief adds tax × (1 + entry[3] / 100) to the station's total, truncated.
				// For example, 200 tax with an entry of 25 adds 250. The building's tax is not
				// lowered here; OnClick is called instead.
				int num3 = (int)((float)component.buildingUnit.tax * (1f + float.Parse(this.monster.GetComponent<MonsterTheif>().taxStation.data.ReadEntryStatsA()[3]) / 100f));
				Debug.Log(Strings.StringTable.CachedString3113() + num3);
				this.monster.GetComponent<MonsterTheif>().taxStation.data.stealTotalCoin += num3;
				component.OnClick();
			}
			this.hasStolen = true;
			return true;
		}
		// Reached within 50 units when nothing was taken, such as a field with a non-slave thief
		// or a building with no tax. The walk and the abandon checks from the approach phase are
		// repeated.
		if (this.monster.knockbackVelocity.magnitude == 0f)
		{
			this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.direction * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * 1.15f * Time.fixedDeltaTime * 800f, this.monster.GetComponent<Rigidbody>().velocity.y, 0f);
		}
		this.monster.AnimatorHelp.Play(Strings.StringTable.btx());
		if (component != null)
		{
			if (component.buildingUnit.tax <= 0)
			{
				this.currentTarget = null;
				this.fsm.SetState(MonsterState.patrol);
				return false;
			}
		}
		else if (component2 != null && component2.is_cd)
		{
			this.currentTarget = null;
			this.fsm.SetState(MonsterState.patrol);
			return false;
		}
		return true;
	}

	/// <summary>
	/// The kind is set before the state because thieves start directly in Attack with a fresh steal
	/// flag and timer. brain.isWorking stays true until StopWorking.
	/// </summary>
	public void BeginBehaviour()
	{
		this.brain.isWorking = true;
		this.kind = this.DetermineKind();
		this.currentTarget = this.monster.target;
		if (this.kind == MonsterCombatAi.MonsterKind.Theif)
		{
			this.state = MonsterCombatAi.AiState.Attack;
			this.hasStolen = false;
			this.stealTimer = 1f;
		}
		else
		{
			this.state = MonsterCombatAi.AiState.MoveAndAttack;
		}
		this.chaseTimer = 2f;
		this.moveSpeed = this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293());
		// Bosses use smaller scan radii; other kinds keep the current value, which starts at 500.
		if (this.kind == MonsterCombatAi.MonsterKind.BossFlower)
		{
			this.detectRadius = 200f;
		}
		else if (this.kind == MonsterCombatAi.MonsterKind.BossVampire || this.kind == MonsterCombatAi.MonsterKind.BossDragon)
		{
			this.detectRadius = 250f;
		}
		// A missing target is only logged here; the first update then sends the monster to patrol.
		if (this.currentTarget == null)
		{
			Debug.Log(Strings.StringTable.caa());
		}
	}

	public void StopWorking()
	{
		this.brain.isWorking = false;
	}

	/// <summary>
	/// Prologue shared by the attack routines: a null target returns false. If monster.target has
	/// changed, the new target is adopted and true is returned, which costs one cooldown. An
	/// invalid target returns false.
	/// </summary>
	private bool AttackRanged()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		float num = this.GetDistanceTo(this.currentTarget, vector);
		// Too close for a ranged shot: no attack, but true still starts a wait, after which
		// MoveAndAttack backs away.
		if (this.monster.attackType == AbilityKind.range && num < this.monster.monsterUnit.nearAttackRange)
		{
			Debug.Log(num);
			return true;
		}
		// Out of range also returns true, so the monster waits one cooldown and then chases again.
		if (!(num <= this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		if (this.monster.attackType == AbilityKind.range)
		{
			this.monster.StartRangedAttack();
			return true;
		}
		// A non-ranged type reaching this point is logged but still treated as an attack.
		Debug.LogError(Strings.StringTable.crb());
		return true;
	}

	/// <summary>
	/// A true result sends non-thieves to Wait with a fresh cooldown, while thieves stay in Attack
	/// and rerun AttackAsThief on the next call. A false result drops the target and patrols. A
	/// Normal kind whose attack type matches none of the three cases leaves flag false and patrols.
	/// </summary>
	private void UpdateAttack()
	{
		bool flag = false;
		switch (this.kind)
		{
		case MonsterCombatAi.MonsterKind.Theif:
			flag = this.AttackAsThief();
			break;
		case MonsterCombatAi.MonsterKind.BossFlower:
			flag = this.AttackAsBossFlower();
			break;
		case MonsterCombatAi.MonsterKind.BossVampire:
			flag = this.AttackAsBossVampire();
			break;
		case MonsterCombatAi.MonsterKind.BossDragon:
			flag = this.AttackAsBossDragon();
			break;
		default:
			switch (this.monster.attackType)
			{
			case AbilityKind.melee:
				flag = this.AttackMelee();
				break;
			case AbilityKind.range:
				flag = this.AttackRanged();
				break;
			case AbilityKind.point_magic:
				flag = this.AttackPointMagic();
				break;
			}
			break;
		}
		if (flag)
		{
			if (this.kind != MonsterCombatAi.MonsterKind.Theif)
			{
				this.state = MonsterCombatAi.AiState.Wait;
				this.ResetAttackCooldown();
				return;
			}
		}
		else
		{
			this.monster.target = null;
			this.fsm.SetState(MonsterState.patrol);
		}
	}

	private bool AttackAsBossFlower()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		// Effective distance is the horizontal gap minus the target's capsule radius, plus 4: a
		// 100-unit gap and a 20-unit radius give 84.
		float f = Vector3.Distance(new Vector3(this.monster.transform.position.x, 0f, 0f), 
            new Vector3(vector.x, 0f, 0f)) - currentTarget.GetComponent<CapsuleCollider>().radius + 4f;
		if (!(f < this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		// When melee heroes outnumber ranged ones, melee is chosen 70% of the time; otherwise it
		// is chosen 30% of the time. The choice is also stored in monster.attackType.
		if (this.HasMoreMeleeHeroes() ? Random.value < 0.7f : Random.value >= 0.7f)
		{
			this.monster.attackType = AbilityKind.melee;
			this.PlayMeleeAttack(Strings.StringTable.btq());
		}
		else
		{
			this.monster.attackType = AbilityKind.range;
			this.PlayRangedAttack();
		}
		return true;
	}

	/// <summary>
	/// Within three seconds of the last teleport the boss marks its type point_magic and plays the
	/// melee animation. Outside that window, a melee majority leads to melee 20% of the time and a
	/// teleport 80% of the time, and these odds are reversed otherwise.
	/// </summary>
	private bool AttackAsBossVampire()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		float num = Time.time - this.lastTeleportTime;
		bool flag = num < this.teleportCooldown;
		// Logs the remaining cooldown, which becomes negative once it has expired.
		Debug.Log(Strings.StringTable.bsy() + (this.teleportCooldown - num).ToString());
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		float f = Vector3.Distance(new Vector3(this.monster.transform.position.x, 0f, 0f), 
            new Vector3(vector.x, 0f, 0f)) - currentTarget.GetComponent<CapsuleCollider>().radius + 4f;
		if (!(f < this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		if (flag)
		{
			this.monster.attackType = AbilityKind.point_magic;
			this.PlayMeleeAttack(Strings.StringTable.btq());
			return true;
		}
		bool num2 = this.HasMoreMeleeHeroes();
		if (Random.value < 0.2f ? num2 : !num2)
		{
			this.PlayMeleeAttack(Strings.StringTable.btq());
			return true;
		}
		this.TeleportAwayFromHeroes();
		// The timestamp is set even when TeleportAwayFromHeroes skips the teleport because the
		// farthest hero is close.
		this.lastTeleportTime = Time.time;
		return true;
	}

	/// <summary>
	/// Same decision flow as the vampire, with its own attack animation and PlaySpecialAttack in
	/// place of the teleport.
	/// </summary>
	private bool AttackAsBossDragon()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		float num = Time.time - this.lastTeleportTime;
		bool flag = num < this.teleportCooldown;
		Debug.Log(Strings.StringTable.bsy() + (this.teleportCooldown - num).ToString());
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		float f = Vector3.Distance(new Vector3(this.monster.transform.position.x, 0f, 0f), 
            new Vector3(vector.x, 0f, 0f)) - currentTarget.GetComponent<CapsuleCollider>().radius + 4f;
		if (!(f < this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		if (flag)
		{
			this.monster.attackType = AbilityKind.point_magic;
			this.PlayMeleeAttack(Strings.StringTable.bsw());
			return true;
		}
		bool num2 = this.HasMoreMeleeHeroes();
		if (Random.value < 0.2f ? num2 : !num2)
		{
			this.PlayMeleeAttack(Strings.StringTable.bsw());
			return true;
		}
		this.PlaySpecialAttack();
		this.lastTeleportTime = Time.time;
		return true;
	}

	/// <summary>
	/// After the shared prologue and range check it starts a melee attack. A non-melee type returns
	/// false, so UpdateAttack sends the monster to patrol, unlike the ranged and magic routines.
	/// </summary>
	private bool AttackMelee()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		float f = Vector3.Distance(new Vector3(this.monster.transform.position.x, 0f, 0f), 
            new Vector3(vector.x, 0f, 0f)) - currentTarget.GetComponent<CapsuleCollider>().radius + 4f;
		if (!(f < this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		if (this.monster.attackType == AbilityKind.melee)
		{
			this.monster.StartMeleeAttack();
			return true;
		}
		Debug.LogError(Strings.StringTable.cne());
		return false;
	}

	/// <summary>
	/// Mirrors AttackRanged for point_magic: it holds off while inside nearAttackRange and casts
	/// once within attackRange.
	/// </summary>
	private bool AttackPointMagic()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			return false;
		}
		if (this.currentTarget != this.monster.target)
		{
			this.currentTarget = this.monster.target;
			return true;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			return false;
		}
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		if (this.currentTarget.transform.position.x > this.monster.transform.position.x)
		{
			this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		float num = this.GetDistanceTo(this.currentTarget, vector);
		if (this.monster.attackType == AbilityKind.point_magic && num < this.monster.monsterUnit.nearAttackRange)
		{
			Debug.Log(num);
			return true;
		}
		if (!(num <= this.monster.monsterUnit.attackRange))
		{
			return true;
		}
		if (this.monster.attackType == AbilityKind.point_magic)
		{
			this.monster.StartMagicAttack();
			return true;
		}
		Debug.LogError(Strings.StringTable.cnd());
		return true;
	}

	private void PlayRangedAttack()
	{
		this.monster.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
		this.monster.AnimatorHelp.Play(Strings.StringTable.bsu(), -1, 0f);
	}

	/// <summary>
	/// Opens the weapon collider for the length of the animation; the completion callback closes it
	/// again. Dead monsters play nothing.
	/// </summary>
	private void PlayMeleeAttack(string a)
	{
		if (this.monster.weapon_col == null)
		{
			Debug.LogError(this.monster.gameObject.name + Strings.StringTable.bso());
			return;
		}
		if (this.monster.monsterUnit.isDead)
		{
			return;
		}
		this.monster.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
		this.monster.weapon_col.enabled = true;
		this.monster.AnimatorHelp.Play(a, delegate
		{
			this.DisableWeaponCollider();
		}, false);
	}

	/// <summary>
	/// Picks the farthest eligible tagged hero within detectRadius as the teleport destination. If
	/// even that hero is within 30 units, nothing is played. With no eligible hero the animation
	/// still plays and teleportObj is left unchanged.
	/// </summary>
	private void TeleportAwayFromHeroes()
	{
		GameObject gameObject = null;
		float num = 0f;
		Collider[] array = Physics.OverlapSphere(this.monster.transform.position, this.detectRadius);
		for (int i = 0; i < array.Length; i++)
		{
            if (array[i].gameObject.CompareTag(Strings.StringTable.bsv()))
            {
                HeroManager component = array[i].gameObject.GetComponent<HeroManager>();
                if (component != null && !component.heroUnit.isDead && 
                    !component.heroUnit.isInHouse && component.isGround && !component.heroUnit.isInAltar && !component.heroUnit.isWaitToRegister)
                {
                    // This is full 3D distance, unlike the horizontal-only distances used for
                    // range checks.
                    float distance = Vector3.Distance(this.monster.transform.position, array[i].transform.position);
                    if (distance > num)
                    {
                        num = distance;
                        gameObject = array[i].gameObject;
                    }
                }
            }
		}
		Debug.Log(Strings.StringTable.bvj() + num.ToString() + Strings.StringTable.bvk() + ((gameObject != null) ? gameObject.name : Strings.StringTable.CachedString3079()));
		if (gameObject != null && Vector3.Distance(this.monster.transform.position, gameObject.transform.position) <= 30f)
		{
			Debug.Log(Strings.StringTable.bvl());
			return;
		}
		if (gameObject != null)
		{
			this.monster.GetComponent<MonsterAction>().teleportObj = gameObject;
		}
		this.monster.AnimatorHelp.Play(Strings.StringTable.bvm(), delegate
		{
			this.OnTeleportFinished();
		}, false);
	}

	private void PlaySpecialAttack()
	{
		this.monster.AnimatorHelp.Play(Strings.StringTable.bsx(), delegate
		{
			this.OnSpecialAttackFinished();
		}, false);
	}

	/// <summary>
	/// Horizontal gap minus the target's capsule radius, plus 4. With the monster at x 0, the
	/// target at x 120 and a radius of 30, the result is 94. Without a capsule the result is the
	/// gap plus 4. Overlapping targets can give negative values.
	/// </summary>
	private float GetDistanceTo(GameObject a, Vector3 b)
    {
        if (a.TryGetComponent(out CapsuleCollider component))
            return Vector3.Distance(new Vector3(monster.transform.position.x, 0f, 0f), 
                                       new Vector3(b.x, 0f, 0f)) - component.radius + 4f;
        return Vector3.Distance(new Vector3(monster.transform.position.x, 0f, 0f), new Vector3(b.x, 0f, 0f)) + 4f;
    }

	/// <summary>
	/// Drops the target when it is missing, invalid or has been chased too long. After that it
	/// attacks, retreats or advances according to distance.
	/// </summary>
	private void UpdateMoveAndAttack()
	{
		if (this.currentTarget == null)
		{
			this.monster.target = null;
			this.fsm.SetState(MonsterState.patrol);
			return;
		}
		if (!this.IsTargetValid())
		{
			this.monster.target = null;
			this.fsm.SetState(MonsterState.patrol);
			return;
		}
		this.chaseTimer -= Time.deltaTime;
		if (this.chaseTimer <= 0f)
		{
			this.monster.target = null;
			this.fsm.SetState(MonsterState.patrol);
			return;
		}
		Vector3 vector = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.monster.transform.position.z);
		float num2 = this.GetDistanceTo(this.currentTarget, vector);
		// Switches to Attack when the target is within attackRange, unless a ranged or magic
		// attacker is inside nearAttackRange. With attackRange 150 and nearAttackRange 60, a
		// ranged monster attacks at 100, retreats at 40 and advances at 200, while a melee monster
		// attacks at 40.
		if (num2 < this.monster.monsterUnit.attackRange && (!(this.monster.attackType == AbilityKind.range || this.monster.attackType == AbilityKind.point_magic) || !(num2 < this.monster.monsterUnit.nearAttackRange)))
		{
			if (this.monster.transform.position.x < vector.x)
			{
				this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			this.state = MonsterCombatAi.AiState.Attack;
			return;
		}
		this.UpdateDirection(vector);
		if ((this.monster.attackType == AbilityKind.range || this.monster.attackType == AbilityKind.point_magic) && num2 < this.monster.monsterUnit.nearAttackRange)
		{
			// The retreat moves opposite to direction, without the thief's 1.15 factor, and writes
			// velocity even during knockback.
			this.monster.GetComponent<Rigidbody>().velocity = new Vector3(-this.direction * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 800f, this.monster.GetComponent<Rigidbody>().velocity.y, 0f);
			this.monster.AnimatorHelp.Play(Strings.StringTable.btx());
			// Faces away from the target, which is the direction of travel while backing off.
			if (this.monster.transform.position.x < vector.x)
			{
				this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			return;
		}
		if (!(num2 < this.monster.monsterUnit.attackRange))
		{
			if (this.monster.knockbackVelocity.magnitude == 0f)
			{
				this.monster.GetComponent<Rigidbody>().velocity = new Vector3(this.direction * this.monster.monsterUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 800f, this.monster.GetComponent<Rigidbody>().velocity.y, 0f);
			}
			this.monster.AnimatorHelp.Play(Strings.StringTable.btx());
			if (this.monster.transform.position.x < vector.x)
			{
				this.monster.transform.localScale = new Vector3(1f, 1f, 1f);
				return;
			}
			this.monster.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	/// <summary>
	/// After the cooldown, returns to MoveAndAttack with a fresh two-second chase budget.
	/// </summary>
	private void UpdateWait()
	{
		if (this.waitStartTime + this.waitDuration < Time.time)
		{
			this.state = MonsterCombatAi.AiState.MoveAndAttack;
			this.chaseTimer = 2f;
		}
	}

	/// <summary>
	/// Counts eligible tagged heroes within detectRadius as melee or ranged; other attack types are
	/// ignored, and a tie returns false.
	/// </summary>
	private bool HasMoreMeleeHeroes()
	{
		int num = 0;
		int num2 = 0;
		Collider[] array = Physics.OverlapSphere(this.monster.transform.position, this.detectRadius);
		for (int i = 0; i < array.Length; i++)
		{
            if (array[i].gameObject.CompareTag(Strings.StringTable.bsv()))
            {
                HeroManager component = array[i].gameObject.GetComponent<HeroManager>();
                if (component != null && !component.heroUnit.isDead && !component.heroUnit.isInHouse && component.isGround && !component.heroUnit.isInAltar && !component.heroUnit.isWaitToRegister)
                {
                    if (component.attackType == AbilityKind.melee)
                    {
                        num++;
                    }
                    else if (component.attackType == AbilityKind.range || component.attackType == AbilityKind.point_magic || component.attackType == AbilityKind.point_range)
                    {
                        num2++;
                    }
                }
            }
		}
		return num > num2;
	}

	/// <summary>
	/// Compares the unit id with four fixed strings in order; the first match wins and anything
	/// else is Normal.
	/// </summary>
	private MonsterCombatAi.MonsterKind DetermineKind()
	{
		if (this.monster.monsterUnit.id == Strings.StringTable.CachedString3109())
		{
			return MonsterCombatAi.MonsterKind.Theif;
		}
		if (this.monster.monsterUnit.id == Strings.StringTable.CachedString2998())
		{
			return MonsterCombatAi.MonsterKind.BossFlower;
		}
		if (this.monster.monsterUnit.id == Strings.StringTable.CachedString2999())
		{
			return MonsterCombatAi.MonsterKind.BossVampire;
		}
		if (this.monster.monsterUnit.id == Strings.StringTable.CachedString3110())
		{
			return MonsterCombatAi.MonsterKind.BossDragon;
		}
		return MonsterCombatAi.MonsterKind.Normal;
	}

	/// <summary>
	/// A dead monster only gets its collider exclude mask set, and no state handler runs.
	/// </summary>
	public void UpdateMonsterState()
	{
		if (this.monster.monsterUnit.isDead)
		{
			this.monster.GetComponent<CapsuleCollider>().excludeLayers = 768;
			return;
		}
		switch (this.state)
		{
		case MonsterCombatAi.AiState.MoveAndAttack:
			this.UpdateMoveAndAttack();
			return;
		case MonsterCombatAi.AiState.Attack:
			this.UpdateAttack();
			return;
		case MonsterCombatAi.AiState.Wait:
			this.UpdateWait();
			return;
		default:
			return;
		}
	}
}
