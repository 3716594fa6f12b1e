/*
 * Turns a minion's weapon or bullet collider into a one-hit-per-object damage trigger against
 * monsters. OnTriggerEnter records every object it touches in a set, so the same object is skipped
 * until ResetTriggers, a ClearHitObjects method or OnCollisionExit removes it. A hit deals the
 * minion's attack times damageFixMul, doubled on a critical roll from the owning hero's stat, and
 * spawns a particle between the two colliders. Awake stores the box size so ResetBulletCenter can
 * later restore it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MinionWeaponCol : MonoBehaviour
{
	public void SpawnSkillParticleForward(Vector3 pos)
	{
		if (this.skillParticle == null)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.skillParticle, FXController.Instance.FXTransform.transform, true);
		gameObject.transform.position = pos + new Vector3(0f, 0f, -3f);
	}

	public void SpawnHitEffectMidpoint(Collider other)
	{
		if (this.skillParticle == null)
		{
			return;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.skillParticle, FXController.Instance.FXTransform.transform);
		Vector3 vec = base.GetComponent<Collider>().ClosestPoint(other.transform.position);
		Vector3 vec2 = other.ClosestPoint(base.transform.position);
		// Midpoint of the two closest surface points, e.g. (0,0,0) and (2,0,0) give (1,0,0), then
		// (1,0,-1) after the z offset.
		Vector3 position = (vec + vec2) / 2f;
		gameObject.transform.position = position + new Vector3(0f, 0f, -1f);
	}

	private void Awake()
	{
		this.colliderSize = base.GetComponent<BoxCollider>().size;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (this._triggeredObjects.Contains(other.gameObject))
		{
			return;
		}
		if (other.gameObject.GetComponent<MonsterManager>() != null && this.minionObj.GetComponent<MinionManager>() != null)
		{
			this.ApplyDamage(other.gameObject);
			this.SpawnHitEffectMidpoint(other);
		}
		// Added even when no damage was dealt, so non-monster objects are also ignored until the
		// set is cleared.
		this._triggeredObjects.Add(other.gameObject);
	}

	private void OnCollisionExit(Collision collision)
	{
		this._triggeredObjects.Remove(collision.gameObject);
	}

	public void ResetTriggers()
	{
		this._triggeredObjects.Clear();
	}

	private void HideRenderer()
	{
		if (base.GetComponent<SpriteRenderer>() == null)
		{
			return;
		}
		base.GetComponent<SpriteRenderer>().enabled = false;
	}

	public void ClearHitObjectsA()
	{
		this._triggeredObjects.Clear();
	}

	public void ClearHitObjectsC()
	{
		this._triggeredObjects.Clear();
	}

	private bool IsCriticalHit(HeroManager currentHero)
	{
		if (currentHero == null || currentHero.heroUnit == null)
		{
			return false;
		}
		float num = currentHero.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt760());
		// Random.value lies in 0..1, so a stat of 0.25 crits about a quarter of the time.
		return UnityEngine.Random.value < num;
	}

	public void ClearHitObjectsB()
	{
		this._triggeredObjects.Clear();
	}

	private void ApplyDamage(GameObject other)
	{
		MinionManager component = this.minionObj.GetComponent<MinionManager>();
		if (component == null)
		{
			return;
		}
		// For example, attack 10 with damageFixMul 1.5 gives 15, or 30 on a critical hit.
		float num = component.minionUnit.attack * this.damageFixMul;
		HeroManager hero = this.minionObj.GetComponent<MinionManager>().hero;
		if (hero == null)
		{
			// A minion with no hero deals no damage at all.
			return;
		}
		bool flag = this.IsCriticalHit(hero);
		if (flag)
		{
			num *= 2f;
		}
		MonsterManager monsterManager;
		if (other.TryGetComponent<MonsterManager>(out monsterManager))
		{
			monsterManager.TakeDamage(num, this.minionObj, 2f, 0f, base.transform.position, Strings.StringTable.BulletDamageKey(), flag);
		}
	}

	public void ResetBulletCenter()
	{
		// Restores the size captured in Awake and zeroes velocity so the collider can be reused.
		base.GetComponent<BoxCollider>().size = this.colliderSize;
		this.HideRenderer();
		base.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
		// Only local x is reset to zero; y and z are kept.
		base.transform.localPosition = new Vector3(0f, base.transform.localPosition.y, base.transform.localPosition.z);
	}

	public void ShowRenderer()
	{
		base.GetComponent<SpriteRenderer>().enabled = true;
	}

	public GameObject minionObj;

	public float damageFixMul = 1f;

	public GameObject skillParticle;

	public bool isInstantiate;

	public float bombRangeMulti = 5f;

	public float bulletDisapearTime = 99f;

	public bool isBulletStart;

	public Vector3 bulletEndPos;

	private HashSet<GameObject> _triggeredObjects = new HashSet<GameObject>();

	private Vector3 colliderSize;
}
