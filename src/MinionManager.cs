/*
 * Runs a spawned minion that stays near its hero, fights whatever the hero is targeting, and dies
 * after a set lifetime or when its hp reaches zero. InitializeMinion must be called to set hp,
 * attack, hero and follow range, and it starts two coroutines. LifeTimer plays the born animation
 * and later kills the minion. UpdateLoop ticks every 0.1 s and calls HandleCombat when the hero
 * has a target, or HandleMovement when it does not. Movement is horizontal only: it sets the
 * Rigidbody's x velocity and flips the sprite child's x scale. On death the death animation plays,
 * then the minion is removed from the hero's minions list and destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Minion behavior manager.
/// Minions follow hero, attempt to deal damage to monsters when within attackRange.
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class MinionManager : MonoBehaviour
{


	/// <summary>
	/// Scaled in MoveTowards by fixedDeltaTime and 800; with a 0.02 fixed step, 18 gives 18 × 0.02
	/// × 800 = 288 units/s, or 432 when chasing a target at 1.5x.
	/// </summary>
	[Header("Movement Settings")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float moveSpeed = 18f;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float followDistance = 45f;
	// 攻击检测范围
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float attackRange = 40f;
	/// <summary>
	/// Attacks per second: the cooldown is 1 / attackSpeed, so 2 gives 0.5 s. At zero the cooldown
	/// is infinite and Attack is never reached.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float attackSpeed = 1f;

	[Header("Minion Settings")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public MinionUnit minionUnit;
	
	[Header("Timing")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float lifeTime = 8f;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float moveTimeoutDuration = 3f; // 移动超时时间

	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public HeroManager hero;
	/// <summary>
	/// Gates every handler. InitializeMinion sets Born. ApplyDamage, LifeTimer and UpdateLoop set
	/// Dead, after which UpdateLoop exits and damage is ignored.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public UnitState currentState;
	/// <summary>
	/// Time.time of the last attack, read against the 1 / attackSpeed cooldown.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float lastAttackTime = 0f;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public float moveTimeoutTimer = 0f;

	[Header("Animation")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Animator animator;
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public AnimatorUtil AnimatorHelp;
	
	[Header("Combat")]
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Collider weapon_col;

	/// <summary>
	/// Sprite child whose x scale is set to +1 or -1 so the minion faces right or left.
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Transform minion_img;
	
	/// <summary>
	/// Material of the Img/jt sprite; its _TakeDamageAmount property drives the hit flash.
	/// </summary>
	private Material imgMaterial;


	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject target = null;
	
	/// <summary>
	/// Random 30 to 60 per minion, set in InitializeMinion; it stays 0 until then.
	/// </summary>
	private float followRange;
	private bool isInitialized = false;
	
	/// <summary>
	/// Set by BornFinished or OnBornAnimationComplete; until then a minion in Born state ignores
	/// both handlers.
	/// </summary>
	private bool isBornFinished = false;
	/// <summary>
	/// +1 for right, -1 for left; written by MoveTowards and read by FlipByDirection.
	/// </summary>
	private int moveDirection = 1;

	private Rigidbody body;

    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void Start()
	{
		// A warning is logged when Start runs before InitializeMinion has been called.
		if (isInitialized==false)
		{
			Debug.LogWarning("初始化");
		}
		
		if (minion_img == null)
		{
			minion_img = transform.Find("Img");
		}

		// The animator is only filled in here when the helper itself was missing.
		if (AnimatorHelp == null)
		{
			AnimatorHelp = gameObject.GetOrAddComponent<AnimatorUtil>();
			
			if (AnimatorHelp.animator == null)
			{
				AnimatorHelp.animator = GetComponent<Animator>();
			}
		}

		if (weapon_col == null)
		{
			weapon_col = GetComponentInChildren<Collider>();
		}

		if (body == null)
		{
			body = GetComponent<Rigidbody>();
		}

		attackRange = Random.Range(20f, 45f);


		// Requires a child at Img/jt with a SpriteRenderer; otherwise the chained calls throw.
		imgMaterial = transform.Find("Img/jt").GetComponent<SpriteRenderer>().material;
	}

	private void HandleMovement()
	{
		// && binds tighter than ||, so this returns while still being born or once Dead.
		if (currentState == UnitState.Born && isBornFinished == false || currentState == UnitState.Dead) return;

		// After the born animation finishes, this is where the state first leaves Born.
		currentState = UnitState.Following;
		
		
		// Compares x only. For example, with the minion at x 10, the hero at x 80 and followRange
		// 45, the gap of 70 exceeds 45, so the minion walks.
		if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(hero.transform.position.x, 0, 0)) > followRange)
		{
			
			// Passing false makes the sprite face the direction of travel rather than a target.
			MoveTowards(hero.transform.position, followRange, false);
			PlayAnim(MinionAnimNames.Move());
			return;
		}

		StopMoving();
		PlayIdleAnimation();
	}

	private void HandleCombat()
	{
		if (currentState == UnitState.Born && isBornFinished == false || currentState == UnitState.Dead) return;

		// UpdateLoop reassigns target from the hero every tick, so clearing it here lasts one tick
		// at most.
		if (!IsTargetValid())
		{
			target = null;
			StopMoving();
			PlayIdleAnimation();
			return;
		}

		// The timer drains by frame delta once per 0.1 s tick. Outside Attacking it is refilled
		// and logged when it runs out.
		moveTimeoutTimer -= Time.deltaTime;
		if (moveTimeoutTimer <= 0f && currentState != UnitState.Attacking)
		{
			Debug.Log("move timeout");
			moveTimeoutTimer = moveTimeoutDuration;
		}
		
		// Walking is skipped while the attack animation plays, so a swing that has started is not
		// cut off. The chase runs at 1.5x speed and faces the target.
		if (GetDistanceToTarget() >= attackRange && AnimatorHelp.GetCurrentStateName()!=MinionAnimNames.Attack())
		{
			currentState = UnitState.Following;
			MoveTowards(target.transform.position, attackRange, true, 1.5f);
			PlayAnim(MinionAnimNames.Move());

			return;
		}

		currentState = UnitState.Attacking;
		StopMoving();
		FlipTowardsTarget();
		// Attack fires only when the cooldown has passed. In range but on cooldown, the minion
		// just stands facing the target.
		if (Time.time - lastAttackTime >= 1f / attackSpeed)
		{
			Attack();
			lastAttackTime = Time.time;
		}
	}
	
	/// <summary>
	/// The target may be a monster or a hero. It is invalid when null, when a monster is dead, or
	/// when a hero is in any of the listed states.
	/// </summary>
	private bool IsTargetValid()
	{
		if (target == null)
		{
			return false;
		}
		
		
		if (target.TryGetComponent<MonsterManager>(out MonsterManager mm))
		{
			if (mm.monsterUnit.isDead)
			{
				return false;
			}
		}

		if (target.TryGetComponent<HeroManager>(out HeroManager hm))
		{
			if(hm.heroUnit.isInHouse||
			   hm.heroUnit.isDead||
			   hm.isGrab||
			   hm.heroUnit.isInAltar||
			   hm.heroUnit.isWaitToRegister||
			   hm.heroUnit.isChild)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Sets only the x velocity toward dest and keeps y so gravity and jumps continue. When dest.x
	/// equals the minion's x, the else branch picks -1.
	/// </summary>
	private void MoveTowards(Vector3 dest, float x, bool refice, float tmpspeed = 1f)
	{
		if (body == null || currentState == UnitState.Dead) return;

		// Check for move timeout
		if (moveTimeoutTimer <= 0f)
		{
			moveTimeoutTimer = moveTimeoutDuration;
		}

		// Move towards target position 
		if (dest.x > transform.position.x)
		{
			moveDirection = 1;
		}
		else
		{
			moveDirection = -1;
		}

		body.velocity = new Vector3(moveDirection * moveSpeed * Time.fixedDeltaTime * 800f*tmpspeed, body.velocity.y, 0);
		
		// refice true makes FlipByDirection read target, so callers passing true need a non-null
		// target; HandleCombat only does so after IsTargetValid.
		FlipByDirection(refice);
	}

	private void StopMoving()
	{
		if (body != null)
		{
			
			// A dead minion's velocity is left untouched.
			if (currentState==UnitState.Dead)
			{
				return;
			}
			
			// Keep y velocity (fall/jump) but stop x movement
			body.velocity = new Vector3(0, body.velocity.y, 0);
		}
	}

	private void FlipTowardsTarget()
	{
		if (target != null && minion_img != null)
		{
			if (transform.position.x < target.transform.position.x)
				minion_img.localScale = new Vector3(1, 1, 1);
			else
				minion_img.localScale = new Vector3(-1, 1, 1);
		}
	}

	/// <summary>
	/// Faces the target when refice is true, otherwise the sign of moveDirection.
	/// </summary>
	private void FlipByDirection(bool refice)
	{

		if (minion_img == null) return;
		if (refice)
		{
			if (transform.position.x < target.transform.position.x)
				minion_img.localScale = new Vector3(1, 1, 1);
			else
				minion_img.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			if (moveDirection>0)
				minion_img.localScale = new Vector3(1, 1, 1);
			else
				minion_img.localScale = new Vector3(-1, 1, 1);
		}
		
	}

	/// <summary>
	/// 攻击 - 使用攻击动画
	/// </summary>
	private void Attack()
	{
		// Requires a MinionWeaponCol on the weapon's object. ResetTriggers is called before the
		// collider is enabled for the swing.
		if (weapon_col != null)
		{
			weapon_col.transform.GetComponent<MinionWeaponCol>().ResetTriggers();
			weapon_col.enabled = true;
		}

		if (AnimatorHelp != null)
		{
			AnimatorHelp.Play(MinionAnimNames.Attack());
			SetAttackAnimationSpeed();
		}
		else
		{
			Debug.LogError("miss animatorHelper");
		}
	}

	/// <summary>
	/// Speeds up a clip that is longer than the cooldown. A 1.5 s clip at attackSpeed 1 exceeds 1
	/// s, so speed becomes 1.5 × 1 × 1.2 = 1.8 and the clip plays in about 0.83 s. Shorter clips
	/// play at speed 1.
	/// </summary>
	public void SetAttackAnimationSpeed()
	{
		// The length is a float read from AnimatorHelp under the state's name.
		float clipLength = GetStateLength(MinionAnimNames.Attack());


		if (clipLength > 1f / attackSpeed)
		{
			AnimatorHelp.SetSpeed(clipLength * attackSpeed*1.2f, false);
		}
		else
		{
			AnimatorHelp.SetSpeed(1f, false);
		}
	
	}


	
	
	/// <summary>
	/// 受伤
	/// </summary>
	public void ApplyDamage(float amount, GameObject attacker, float knockbackForce = 2f, float up = 0, Vector3 attackerPos = default)
	{
		
		if (currentState==UnitState.Dead)
		{
			return;
		}
		
		// The flash plays even on the killing blow, but a killed minion gets no knockback.
		minionUnit.hp -= amount;
		FlashOnHit();

		if (minionUnit.hp <= 0)
		{
			currentState = UnitState.Dead;
			DieInstant();
			return;
		}

		if (body != null)
		{
			// Pushes away from attackerPos, which defaults to the origin. When attackerPos equals
			// the position, the normalized vector is zero and only the upward impulse applies.
			Vector3 dir = (transform.position-attackerPos).normalized;
			body.AddForce(dir * knockbackForce+Vector3.up*up, ForceMode.Impulse);
		}
		
		
	}

	/// <summary>
	/// With the helper, Deathcall runs as the animation's completion callback. Without it,
	/// Deathcall runs after a fixed 1 s.
	/// </summary>
	private void DieInstant()
	{
		if (AnimatorHelp!=null)
		{
			AnimatorHelp.Play(MinionAnimNames.Death(), Deathcall,true);
		}
		else
		{
			PlayAnim(MinionAnimNames.Death());
			Invoke(nameof(Deathcall),1f);
		}
	}

	/// <summary>
	/// Mirrors the hero's current target each tick, or null when there is no hero.
	/// </summary>
	GameObject GetTarget()
	{
		
		if (hero!=null&& hero.target!=null)
		{
			return hero.target;
		}

		return null;
	}

	void PlayIdleAnimation()
	{
		if (currentState == UnitState.Born && isBornFinished == false) return;

		PlayAnim(MinionAnimNames.Idle());
		
	}
	
	/// <summary>
	/// Prefers AnimatorHelp, falls back to the raw Animator, and does nothing if both are null.
	/// </summary>
	void PlayAnim(string tmp)
	{
		if (AnimatorHelp != null)
		{
			AnimatorHelp.Play(tmp);
			return;
		}

		if (animator != null)
		{
			animator.Play(tmp);
		}
	}



	/// <summary>
	/// Call once after spawning. State is set to Born before the coroutines start, so the handlers
	/// wait for the born animation.
	/// </summary>
	public void InitializeMinion(float hp, float atk, HeroManager hero)
	{
		minionUnit = new MinionUnit();
		minionUnit.AssignHpAndAttack(hp, atk);
		this.hero = hero;

		followRange = Random.Range(30f, 60f);

		if (animator == null)
			animator = GetComponent<Animator>();
		if (AnimatorHelp == null)
			AnimatorHelp = gameObject.GetOrAddComponent<AnimatorUtil>();
		
		
		if (AnimatorHelp.animator==null)
		{
			AnimatorHelp.animator = animator;
		}

		// Gives the weapon a back-reference to this minion.
		if (weapon_col != null && weapon_col.GetComponent<MinionWeaponCol>() != null)
		{
			weapon_col.GetComponent<MinionWeaponCol>().minionObj=gameObject;
		}

		moveTimeoutTimer = moveTimeoutDuration;
		isInitialized = true;

		currentState = UnitState.Born;
		
		StartCoroutine(LifeTimer());
		StartCoroutine(UpdateLoop());
	}


	public float GetClipLength(string anim)
	{
		return AnimatorHelp.GetFloat(anim);
	}

	public float GetStateLength(string animationName)
	{
		return AnimatorHelp.GetFloat(animationName);
	}

	/// <summary>
	/// Horizontal gap to the target, minus a capsule radius, plus 4. For example, x 0 to x 50 with
	/// radius 10 gives 50 − 10 + 4 = 44; with attackRange 40, 44 ≥ 40, so the minion keeps chasing.
	/// With no target it returns MaxValue, which always counts as out of range.
	/// </summary>
	float GetDistanceToTarget()
	{
		if (target==null)
		{
			return float.MaxValue;
		}
		
		
		Vector3 adp = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
		float ads = Vector3.Distance(new Vector3(transform.position.x,0,0), new Vector3(adp.x,0,0));
		
		
		if (target.TryGetComponent<CapsuleCollider>(out CapsuleCollider aer))
		{
			ads = ads - aer.radius+4;
		}
		else
		{
			ads = ads+4;
		}
		
		return ads;
	}

	IEnumerator UpdateLoop()
	{
		// The first decision happens after the first 0.1 s wait, and the loop ends once the state
		// is Dead.
		while (currentState != UnitState.Dead)
		{
			yield return new WaitForSeconds(0.1f);
			// Missing hero/owner reference -> die and remove
			if (hero == null)
			{
				currentState = UnitState.Dead;
				DieInstant();
				yield break;

			}

			target = GetTarget();

			if (target != null && currentState != UnitState.Dead)
			{
				HandleCombat();
			}
			else
			{
				HandleMovement();
			}

		}
	}
	
/// <summary>
/// 销毁=生命时间到
/// </summary>
	IEnumerator LifeTimer()
	{
		// Simple life timer: after lifeTime seconds -> die
		PlayBornAnimation();
		// The born animation starts immediately, so lifeTime counts from spawn, including the born
		// phase.
		yield return new WaitForSeconds(lifeTime);
		// Setting Dead here ends UpdateLoop and makes ApplyDamage ignore hits during the 0.2 s
		// before the death animation.
		currentState = UnitState.Dead;
		
		yield return new WaitForSeconds(0.2f);
		DieInstant();
		
	}

	
	
	
	
	/// <summary>
	/// Without the helper, the born phase ends on a fixed 1 s Invoke instead of an animation
	/// callback.
	/// </summary>
	void PlayBornAnimation()
	{
		if (AnimatorHelp != null)
		{
			AnimatorHelp.Play(MinionAnimNames.Born(), BornFinished,true);
		}
		else
		{
			PlayAnim(MinionAnimNames.Born());
			Invoke(nameof(OnBornAnimationComplete), 1f);
		}

	}

	void BornFinished()
	{
		isBornFinished = true;
	}

	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void OnDrawGizmosSelected()
	{
		// Editor-only, while the minion is selected: green shows the follow range around the hero
		// and red the attack range around the target.
		if (hero!=null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(hero.transform.position,followRange);
			
		}

		if (target!=null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(target.transform.position,attackRange);
		}
	}

	private void FlashOnHit()
	{
		// Each hit sets the flash and schedules a reset 0.1 s later.
		imgMaterial.SetFloat("_TakeDamageAmount", 0.8f);

		Invoke(nameof(ResetTakeDamageAnim), 0.1f);
	}
	
	
	#region MonoEvent
	
	/// <summary>
	/// 出生动画结束
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
	void OnBornAnimationComplete()
	{
		isBornFinished = true;
		Debug.Log("OnBornAnimationComplete");
	}
	
	/// <summary>
	/// 销毁动画播放结束
	/// </summary>
	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
	void OnDeathAnimationComplete()
	{
		// Removes the minion from the hero's list before Destroy, so the list never holds a
		// destroyed minion.
		if (hero != null)
		{
			hero.minions.Remove(gameObject);
		}
		Destroy(gameObject);
	}

	#endregion
	#region 动画事件

	[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a method called through reflection.")]
	private void ResetTakeDamageAnim()
	{
		imgMaterial.SetFloat("_TakeDamageAmount", 0);
	}

	/// <summary>
	/// Completion callback handed to AnimatorHelp.Play and to Invoke by DieInstant.
	/// </summary>
	void Deathcall()
	{
		OnDeathAnimationComplete();
	}
	

	#endregion
	
}
