/*
 * A building that fires bullets at nearby monsters, in a mode chosen by the slime it absorbs. When
 * a slime child is removed, OnChildRemoved and ApplyAbsorbedSlimeType map the slime's monster id
 * to one of three types. SetSlimeType then sets the bullet count, interval, weapon sprite and
 * bullet animator, and ResetCooldownAndStart begins a timed attack period. During that period,
 * Update tracks a target in range and fires bullet_num delayed shots each interval through
 * ShootBullet, DelayedShot and LaunchBullet. When the period expires, the mode is reset. State
 * lives in data.slime_paotai_data, so LoadData can reapply the saved type.
 */
using System;
using System.Collections;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class DecorateSlimePaotai : DecorateController
{
	/// <summary>
	/// Base loading runs first so this.data holds the saved record; the type is then reapplied with
	/// a null slime, which restores visuals and bullet settings without spawning effects or
	/// destroying anything.
	/// </summary>
	public override void LoadData(DecorateData decorateData, bool apply = true)
	{
		base.LoadData(decorateData, apply);
		this.SetSlimeType(decorateData.slime_paotai_data.current_type, null);
	}

	/// <summary>
	/// Damage is read from the level table, and the parameter depends on the type: Param2, Param3
	/// or Param4 for the three types. Any other type leaves damage at 0, but TakeDamage is still
	/// called. Worked chances at level 4: 4 * 0.025 = 0.1, so a 10% freeze or fear chance; 4 *
	/// 0.015 = 0.06, so a 6% poison chance. From level 40 the freeze and fear chance reaches 1 and
	/// always triggers.
	/// </summary>
	public void ApplyTypedHitEffects(GameObject monster)
	{
		if (monster == null)
		{
			return;
		}
		MonsterManager component = monster.GetComponent<MonsterManager>();
		if (component == null || component.buffManager == null)
		{
			return;
		}
		float value = 0f;
		string id = this.data.slime_paotai_data.current_type;
		if (id != Strings.StringTable.GetString158())
		{
			if (id != Strings.StringTable.gmm())
			{
				if (id == Strings.StringTable.gmn())
				{
					// Fear is skipped for bosses; only the damage applies to them.
					value = float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam4());
					if (UnityEngine.Random.value < (float)this.data.lv * 0.025f && !component.monsterUnit.isBoss)
					{
						Buff fear = new FearBuff(2f, null);
						component.buffManager.AddBuff(fear);
					}
				}
			}
			else
			{
				value = float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam3());
				if (UnityEngine.Random.value < (float)this.data.lv * 0.025f && !component.monsterUnit.isBoss)
				{
					Buff frozen = new FrozenBuff(2f, false, 1, FXController.Instance.fx_buff_frozen);
					component.buffManager.AddBuff(frozen);
				}
			}
		}
		else
		{
			value = float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam2());
			// Unlike the freeze and fear branches, poison has no boss check, and its second
			// argument scales as level * 15.
			if (UnityEngine.Random.value < (float)this.data.lv * 0.015f)
			{
				Buff poison = new PoisonBuff(5f, (float)this.data.lv * 15f, true, 10, FXController.Instance.fx_buff_poison);
				component.buffManager.AddBuff(poison);
			}
		}
		component.TakeDamage(value, null, 1f, 0f, default(Vector3), Strings.StringTable.se(), false);
	}

	/// <summary>
	/// Scans a sphere whose radius is the level's Param1. Every collider that passes the checks
	/// overwrites target, so the last qualifying entry in the returned array wins, not the nearest
	/// one. If none qualify, target is left unchanged. Tagged objects are assumed to carry a
	/// MonsterManager.
	/// </summary>
	public void AcquireTargetInRange()
	{
		foreach (Collider collider in Physics.OverlapSphere(base.transform.position, float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam1())))
		{
			if (collider.gameObject.CompareTag(Strings.StringTable.buf()) && !collider.gameObject.GetComponent<MonsterManager>().isGrab && !(collider.gameObject.GetComponent<MonsterManager>().monsterUnit.hp <= 0f) && !collider.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && !collider.gameObject.GetComponent<MonsterManager>().monsterUnit.isSlave)
			{
				this.target = collider.gameObject;
			}
		}
	}

	/// <summary>
	/// While cd_current is positive, attacking is forced on and the timer counts down. On the frame
	/// it reaches zero or below, the idle animation plays, the type is reset and cd_current is set
	/// to -1. Because is_attack_time is now false, this branch cannot fire again. Example:
	/// cd_current 0.01 with deltaTime 0.02 gives -0.01, and the mode ends in that same frame
	/// without shooting.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	public override void Update()
	{
		base.Update();
		if (this.data.cd_current > 0f)
		{
			this.data.slime_paotai_data.is_attack_time = true;
			this.data.cd_current -= Time.deltaTime;
		}
		if (this.data.cd_current <= 0f && this.data.slime_paotai_data.is_attack_time)
		{
			this.animatorHelp.Play(Strings.StringTable.gmo());
			this.data.slime_paotai_data.is_attack_time = false;
			this.data.slime_paotai_data.current_type = Strings.StringTable.GetString114();
			this.data.cd_current = -1f;
		}
		if (!this.data.slime_paotai_data.is_attack_time)
		{
			return;
		}
		// shoot_time keeps counting down even with no target, so the first shot after a target is
		// acquired can fire at once.
		this.data.slime_paotai_data.shoot_time -= Time.deltaTime;
		if (this.target == null)
		{
			// Returning here means shooting starts on a later frame at the earliest.
			this.AcquireTargetInRange();
			return;
		}
		// Acquisition uses a 3D sphere, but dropping a target checks only horizontal distance. A
		// target moving away only vertically or in depth therefore stays locked.
		if (Math.Abs(this.target.transform.position.x - base.transform.position.x) > float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam1()) || this.target.GetComponent<MonsterManager>().monsterUnit.hp <= 0f || this.target.GetComponent<MonsterManager>().monsterUnit.isDead || this.target.GetComponent<MonsterManager>().monsterUnit.isSlave || this.target.GetComponent<MonsterManager>().isGrab)
		{
			this.target = null;
			return;
		}
		if (this.data.slime_paotai_data.shoot_time <= 0f)
		{
			// A target at the same x counts as left, so the muzzle is mirrored with a negative x
			// scale.
			if (this.target.transform.position.x > base.transform.position.x)
			{
				this.muzzle_obj.transform.localScale = new Vector3(1f, 1f, 1f);
				TweenHelper.RewindAndPlayTween(this.muzzle_obj, Strings.StringTable.gmp());
				this.ShootBullet(1f);
			}
			else
			{
				this.muzzle_obj.transform.localScale = new Vector3(-1f, 1f, 1f);
				TweenHelper.RewindAndPlayTween(this.muzzle_obj, Strings.StringTable.gmq());
				this.ShootBullet(1f);
			}
			// Sets the wait to the interval, which SetSlimeType sets to 3 seconds for every
			// absorbed type.
			this.data.slime_paotai_data.shoot_time = this.data.slime_paotai_data.shoot_interval;
		}
	}

	/// <summary>
	/// Clones weapon_col as a template under a named child of the game scene, places the clone at
	/// the template's position, and enables its physics and collider. It then launches the clone
	/// with the given power.
	/// </summary>
	private void LaunchBullet(float power)
	{
		GameObject bullet = UnityEngine.Object.Instantiate<GameObject>(base.GetComponent<DecorateSlimePaotai>().weapon_col.gameObject, MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt762()));
		bullet.transform.position = base.GetComponent<DecorateSlimePaotai>().weapon_col.transform.position;
		bullet.GetComponent<CannonCol>().isBulletStart = true;
		bullet.GetComponent<Rigidbody>().isKinematic = false;
		bullet.GetComponent<BoxCollider>().enabled = true;
		bullet.GetComponent<CannonCol>().LaunchAtTarget(power);
		bullet.GetComponent<CannonCol>().ShowSprite();
	}

	/// <summary>
	/// Bullet i gets power 0.5 + 0.4 * i * branching_factor and delay 0.3 * i. With a factor of 1
	/// and three bullets, powers are 0.5, 0.9 and 1.3, fired at 0, 0.3 and 0.6 seconds.
	/// </summary>
	[NotObfuscatedCause("Because the method might be a animation method.")]
	public void ShootBullet(float branching_factor)
	{
		for (int i = 0; i < this.data.slime_paotai_data.bullet_num; i++)
		{
			base.StartCoroutine(this.DelayedShot(0.5f + (float)i * 0.4f * branching_factor, 0.3f * (float)i));
		}
	}

	/// <summary>
	/// An unrecognized slime id returns early: the type does not change and the cooldown does not
	/// restart.
	/// </summary>
	public void ApplyAbsorbedSlimeType(GameObject slime)
	{
		string id = slime.GetComponent<MonsterManager>().monsterUnit.id;
		if (!(id == Strings.StringTable.goa()))
		{
			if (!(id == Strings.StringTable.gob()))
			{
				if (!(id == Strings.StringTable.goc()))
				{
					return;
				}
				this.SetSlimeType(Strings.StringTable.gmn(), slime);
			}
			else
			{
				this.SetSlimeType(Strings.StringTable.gmm(), slime);
			}
		}
		else
		{
			this.SetSlimeType(Strings.StringTable.GetString158(), slime);
		}
		this.ResetCooldownAndStart();
	}

	/// <summary>
	/// The type is stored before branching, so even an unrecognized value is kept. Each of the
	/// three types destroys the slime when one is given, spawns fragment and birth effects at its
	/// transform, tints the fragment with its colour texture, and sets 3 bullets every 3 seconds. A
	/// zero-length type stops the attack; null or other values are only stored.
	/// </summary>
	public void SetSlimeType(string slimeType, GameObject slime)
	{
		this.data.slime_paotai_data.current_type = slimeType;
		if (!(slimeType == Strings.StringTable.GetString158()))
		{
			if (!(slimeType == Strings.StringTable.gmm()))
			{
				if (!(slimeType == Strings.StringTable.gmn()))
				{
					if (slimeType != null)
					{
						if (slimeType.Length == 0)
						{
							this.animatorHelp.Play(Strings.StringTable.gmo());
							this.data.cd_current = -1f;
							this.data.slime_paotai_data.is_attack_time = false;
						}
					}
				}
				else
				{
					if (slime != null)
					{
						// The effects are spawned from the slime's transform before DestroySelf
						// removes the slime.
						this.fx_slime_fragment = FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_slime_fragment, slime.transform, 15f);
						FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, slime.transform, 15f);
						slime.GetComponent<MonsterManager>().DestroySelf();
						this.fx_slime_fragment.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetTexture(Strings.StringTable.goe(), this.yellow_fragment);
					}
					this.animatorHelp.Play(Strings.StringTable.gol());
					this.data.slime_paotai_data.bullet_num = 3;
					this.data.slime_paotai_data.shoot_interval = 3f;
					// Changing the template's sprite and animator changes every bullet cloned from
					// it afterwards.
					this.weapon_col.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(Strings.StringTable.gom());
					this.weapon_col.GetComponent<CannonCol>().skillParticlePrefab.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(Strings.StringTable.gon());
				}
			}
			else
			{
				if (slime != null)
				{
					this.fx_slime_fragment = FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_slime_fragment, slime.transform, 15f);
					FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, slime.transform, 15f);
					slime.GetComponent<MonsterManager>().DestroySelf();
					this.fx_slime_fragment.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetTexture(Strings.StringTable.goe(), this.blue_fragment);
				}
				this.animatorHelp.Play(Strings.StringTable.goi());
				this.data.slime_paotai_data.bullet_num = 3;
				this.data.slime_paotai_data.shoot_interval = 3f;
				this.weapon_col.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(Strings.StringTable.goj());
				this.weapon_col.GetComponent<CannonCol>().skillParticlePrefab.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(Strings.StringTable.gok());
			}
		}
		else
		{
			if (slime != null)
			{
				this.fx_slime_fragment = FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_slime_fragment, slime.transform, 15f);
				FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, slime.transform, 15f);
				slime.GetComponent<MonsterManager>().DestroySelf();
				this.fx_slime_fragment.GetComponent<ParticleSystem>().GetComponent<Renderer>().material.SetTexture(Strings.StringTable.goe(), this.green_fragment);
			}
			this.animatorHelp.Play(Strings.StringTable.gof());
			this.data.slime_paotai_data.bullet_num = 3;
			this.data.slime_paotai_data.shoot_interval = 3f;
			this.weapon_col.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(Strings.StringTable.gog());
			this.weapon_col.GetComponent<CannonCol>().skillParticlePrefab.GetComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(Strings.StringTable.goh());
		}
	}

	/// <summary>
	/// Runs as a coroutine on this component, so pending shots are lost if the object is destroyed
	/// or deactivated.
	/// </summary>
	private IEnumerator DelayedShot(float power, float delay)
	{
		yield return new WaitForSeconds(delay);
		this.LaunchBullet(power);
	}

	/// <summary>
	/// Resets the type with no slime before the base recycle, so no effects are spawned.
	/// </summary>
	[NotObfuscatedCause("Because the method might be a method called through reflection.")]
	public override void RecycleBuilding()
	{
		this.SetSlimeType(Strings.StringTable.GetString114(), null);
		base.RecycleBuilding();
	}

	/// <summary>
	/// Param5 sets the length of the attack period in seconds; Update subtracts deltaTime from it
	/// each frame.
	/// </summary>
	public void ResetCooldownAndStart()
	{
		this.data.cd_current = float.Parse(this.data.FindLevelEntry(this.data.id, this.data.lv).GetParam5());
		this.data.slime_paotai_data.is_attack_time = true;
	}

	/// <summary>
	/// Only slimes are handled. In Boss or Defense modes, a translated tip is shown and the slime
	/// is not absorbed. The shake plays even when the slime id is unrecognized.
	/// </summary>
	public override void OnChildRemoved(GameObject slime)
	{
		if (slime.GetComponent<MonsterManager>().monsterType == MonsterKind.slime)
		{
			if (TownMng.Instance.game_mode == WaveType.Boss || TownMng.Instance.game_mode == WaveType.Defense)
			{
				UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(Strings.StringTable.goz(), null), Strings.StringTable.GetString154(), null, 0f);
				return;
			}
			this.ApplyAbsorbedSlimeType(slime);
			this.PlayShake();
		}
	}

	/// <summary>
	/// Fragment textures for the three types, applied to the spawned fragment effect's material.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Texture2D blue_fragment;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Texture2D green_fragment;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public Texture2D yellow_fragment;

	/// <summary>
	/// Holds the most recently spawned fragment effect.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject fx_slime_fragment;

	/// <summary>
	/// Template cloned for every bullet; SetSlimeType changes its sprite and animator.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject weapon_col;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject muzzle_obj;

	/// <summary>
	/// Current target; cleared when it leaves range or stops being valid.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
	public GameObject target;
}
