/*
 * Drives a monster's attack object, a projectile or hit box that the owning monster's
 * MonsterManager uses to deal damage. The launch methods set a Rigidbody velocity toward the
 * owner's target. OnTriggerEnter sorts each contact by attackType and the other object's tag, and
 * every hit goes through MonsterManager.AttackTarget. The HaveStayColliderTarget set stops the
 * same object being hit twice until it is cleared. Range attacks stop on their first valid
 * contact, grow their BoxCollider and hide the sprite, and Update destroys them after 0.3 seconds
 * without a new hit; ResetAtOrigin undoes that launch state.
 */
using System;
using System.Collections.Generic;
using Strings;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class MonsterWeaponCol : MonoBehaviour
{
    /// <summary>
    /// Owner of this attack; its MonsterManager supplies the target, the attack type and the damage
    /// call. Awake reads it, so it must be set before the object wakes, and Update and
    /// OnTriggerEnter destroy this object once it is gone.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject monsterObj;
    /// <summary>
    /// Objects already hit by this attack. OnTriggerEnter skips any object in it, so each target
    /// takes one hit until OnCollisionExit removes it or one of the clear methods empties the set.
    /// </summary>
    HashSet<GameObject> HaveStayColliderTarget = new HashSet<GameObject>();
    /// <summary>
    /// Factor applied to every side of the BoxCollider when a range attack bursts; with 5, a 1×1×1
    /// box becomes 5×5×5.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float bombRangeMulti = 5;
    /// <summary>
    /// Damage multiplier passed to every AttackTarget call; LaunchAtTarget overwrites it with its
    /// second argument.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public float damagemulti = 1;
    /// <summary>
    /// Chooses which branches of OnTriggerEnter and Update run; Awake replaces the serialized value
    /// with the owner's attack type.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public AbilityKind attackType;
    /// <summary>
    /// Set on the first valid contact of a range attack; after that, further contacts only deal
    /// damage and Update starts the explosion timer.
    /// </summary>
    bool isRangeHit;
    /// <summary>
    /// Collider size captured in Awake, before any burst, so ResetAtOrigin can undo the
    /// multiplication.
    /// </summary>
    Vector3 size;
    /// <summary>
    /// Effect prefab cloned by both particle helpers; when it is null they do nothing.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject skillParticle;
    float maxTimeL;
    /// <summary>
    /// When true, Update turns a range attack to face its direction of flight.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public bool isBulletStart;
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public Vector3 bulletEndPos;
    /// <summary>
    /// Last velocity computed by a launch method.
    /// </summary>
    Vector3 finalPos;
    /// <summary>
    /// Time since the range burst or since the last damage dealt by DamageOperation, which sets it
    /// back to zero.
    /// </summary>
    float explodeTimer;

    /// <summary>
    /// Turns the sprite back on after HideSprite; like the other EnableSprite methods it assumes a
    /// SpriteRenderer exists.
    /// </summary>
    public void EnableSpriteOnSpawn()
    {
        SpriteRenderer getSpriteRenderer = GetComponent<SpriteRenderer>();
        getSpriteRenderer.enabled = true;
    }

    /// <summary>
    /// Deal damage to the collided object and remember it
    /// </summary>
    /// <param name="other"></param>
    public void HitPointMagic(Collider other)
    {
        monsterObj.GetComponent<MonsterManager>().AttackTarget(other.gameObject, damagemulti);
        // Recording the object keeps later trigger entries from hitting it again.
        HaveStayColliderTarget.Add(other.gameObject);
    }

    /// <summary>
    /// Launches toward the owner's target with a horizontal speed of 50 times param1 and a vertical
    /// speed of 230, and sets damagemulti to param2. With param1 2 and the target on the left,
    /// GetLaunchVelocity returns (100, 230, 0), which the branch below flips to (-100, 230, 0).
    /// With no target the object is destroyed.
    /// </summary>
    public void LaunchAtTarget(float param1, float param2)
    {
        if (monsterObj.GetComponent<MonsterManager>().target == null)
        {
            Destroy(gameObject);
            return;
        }
        damagemulti = param2;
        float distance = monsterObj.GetComponent<MonsterManager>().target.transform.position.x - transform.position.x;
        float sign = distance > 0 ? 50f : -50f;
        finalPos = GetLaunchVelocity(sign, param1);
        // GetLaunchVelocity returns a non-negative x, so the direction is applied here from the
        // target's side; a target at the same x counts as left.
        if (monsterObj.GetComponent<MonsterManager>().target.transform.position.x > transform.position.x)
        {
            finalPos = new Vector3(finalPos.x, finalPos.y, 0);
        }
        else
        {
            finalPos = new Vector3(-finalPos.x, finalPos.y, 0);
        }
        GetComponent<Rigidbody>().velocity = finalPos;
    }

    //position distance setting and calculation
    Vector3 GetLaunchVelocity(float sign, float multi)
    {
        if (sign < 0)
            return new Vector3(-sign * multi, 230f, 0);
        else
            return new Vector3(sign * multi, 230f, 0);
    }

    /// <summary>
    /// Works like LaunchAtTarget except that the horizontal distance to the target, not a fixed 50,
    /// is multiplied by param1, and damagemulti is left unchanged. A target 4 units to the left
    /// with param1 3 gives (12, 230, 0), then (-12, 230, 0).
    /// </summary>
    public void LaunchTowardTarget(float param1)
    {
        if (monsterObj.GetComponent<MonsterManager>().target == null)
        {
            Destroy(gameObject);
            return;
        }
        float distance = monsterObj.GetComponent<MonsterManager>().target.transform.position.x - transform.position.x;
        finalPos = GetLaunchVelocity(distance, param1);
        if (monsterObj.GetComponent<MonsterManager>().target.transform.position.x > transform.position.x)
        {
            finalPos = new Vector3(finalPos.x, finalPos.y, 0);
        }
        else
        {
            finalPos = new Vector3(-finalPos.x, finalPos.y, 0);
        }
        GetComponent<Rigidbody>().velocity = finalPos;
    }

    /// <summary>
    /// Bursts a range attack when it meets an object tagged by StringAt1067, a player or
    /// non-selectable character, a minion, a charmed monster, or any monster while the owner itself
    /// is charmed.
    /// </summary>
    private void ExpandBombRange(Collider other)
    {
        if (other.gameObject.CompareTag(StringTable.PlayerCharactorTag()) ||
            other.gameObject.CompareTag(StringTable.StringAt1067()) ||
            other.gameObject.CompareTag(StringTable.NonSelectCharactorTag()) ||
            other.gameObject.GetComponent<MinionManager>() != null || (other.gameObject.CompareTag(StringTable.MonsterTag()) && other.gameObject.GetComponent<MonsterManager>().monsterUnit.isCharm == true ||
            (other.gameObject.CompareTag(StringTable.MonsterTag()) && monsterObj.GetComponent<MonsterManager>().monsterUnit.isCharm == true)))
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            // The growth compounds: a second burst without ResetAtOrigin would turn a side of 1
            // into 5 and then 25.
            boxCollider.size = new Vector3(boxCollider.size.x * bombRangeMulti, boxCollider.size.y * bombRangeMulti, boxCollider.size.z * bombRangeMulti);
            // The effect is spawned at the projectile's own position, and hiding the sprite leaves
            // only the grown collider and the effect.
            SpawnParticleAt(transform.position, 1);
            HideSprite();
        }
    }

    public void EnableSpriteOnReuse()
    {
        SpriteRenderer getSpriteRenderer = GetComponent<SpriteRenderer>();
        getSpriteRenderer.enabled = true;
    }

    /// <summary>
    ///set the initial value in the first start
    ///also determine the enemy object´s attack type
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Awake()
    {
        // Must run before any burst so the stored size is the original one.
        size = GetComponent<BoxCollider>().size;
        attackType = monsterObj.GetComponent<MonsterManager>().attackType;
    }

    /// <summary>
    /// Collider의 충돌이 끝나면 -> HaveStayColliderTarget에서 빼서 다시 공격하도록 만들어주는 기능
    /// </summary>
    /// <param name="collision"></param>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnCollisionExit(Collision collision)
    {
        HaveStayColliderTarget.Remove(collision.gameObject);
    }

    public void EnableSpriteOnShow()
    {
        SpriteRenderer getSpriteRenderer = GetComponent<SpriteRenderer>();
        getSpriteRenderer.enabled = true;
    }

    /// <summary>
    /// 충돌 후 특정 공격 주체에 따라 기능 수행
    /// </summary>
    /// <param name="other"></param>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnTriggerEnter(Collider other)
    {
        // A range or point_range attack that meets an object tagged by StringAt1067 bursts and
        // stops on its first such contact, before the owner checks below; no damage is dealt here.
        if (other.gameObject.CompareTag(StringTable.StringAt1067()) && (attackType == AbilityKind.range || attackType == AbilityKind.point_range))
        {
            if (isRangeHit == false)
            {
                ExpandBombRange(other);
                GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                isRangeHit = true;
                return;
            }
        }
        if (monsterObj == null)
        {
            Destroy(gameObject);
            return;
        }
        // An attack never hits its own owner.
        if (other.gameObject == monsterObj) return;

        MonsterManager monsterCs = monsterObj.GetComponent<MonsterManager>();

        // 가드에 막히는 기능
        if (other.gameObject.CompareTag(StringTable.StringAt1067()) && attackType == AbilityKind.range)
        {
            if (isRangeHit == false)
            {
                Destroy(gameObject);
            }
        }

        //heal
        if (attackType == AbilityKind.heal && other.gameObject.CompareTag(StringTable.MonsterTag()))
        {
            Debug.Log(StringTable.MonsterHpHeal() + other.gameObject.name + StringTable.hpHealValue() + monsterCs.monsterUnit.attack.ToString() + StringTable.Healing());
            monsterCs.OnGameObjectIdle(other.gameObject);
            HaveStayColliderTarget.Add(other.gameObject);
            SpawnParticleAt(other.gameObject.transform.position, 1);
            return;
        }
        // charaterCheck holds for every attack type but heal; monsterCheck holds when the other
        // object is hostile to the owner, using the same tests as ExpandBombRange without the
        // StringAt1067 tag.
        bool charaterCheck = false;
        bool monsterCheck = false;
        if (attackType != AbilityKind.heal)
        {
            charaterCheck = true;
        }
        if (other.gameObject.CompareTag(StringTable.PlayerCharactorTag()) ||
            other.gameObject.CompareTag(StringTable.NonSelectCharactorTag()))
        {
            monsterCheck = true;
        }
        if (other.gameObject.GetComponent<MinionManager>() != null)
        {
            monsterCheck = true;
        }
        if (other.gameObject.CompareTag(StringTable.MonsterTag()) && other.gameObject.GetComponent<MonsterManager>().monsterUnit.isCharm == true)
        {
            monsterCheck = true;
        }
        if (other.gameObject.CompareTag(StringTable.MonsterTag()) && monsterObj.GetComponent<MonsterManager>().monsterUnit.isCharm == true)
        {
            monsterCheck = true;
        }
        if (charaterCheck && monsterCheck && HaveStayColliderTarget.Contains(other.gameObject) == false)
        {
            //magic attack
            if (attackType == AbilityKind.point_magic)
            {
                HitPointMagic(other);
                return;
            }
            //arrow attack
            if (attackType == AbilityKind.range)
            {
                // After the burst, each new target inside the grown collider is handled by
                // DamageOperation, which also keeps the explosion alive.
                if (isRangeHit == true)
                {
                    DamageOperation(other);
                }
                else
                {
                    // First hostile contact: burst, damage this target once, and stop the
                    // projectile.
                    ExpandBombRange(other);
                    monsterCs.AttackTarget(other.gameObject, damagemulti);
                    HaveStayColliderTarget.Add(other.gameObject);
                    GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
                    isRangeHit = true;
                }
            }
            //melée attack
            if (attackType == AbilityKind.melee)
            {
                monsterCs.AttackTarget(other.gameObject, damagemulti);
                SpawnHitParticle(other);
                HaveStayColliderTarget.Add(other.gameObject);
            }
        }
    }

    public void SpawnHitParticle(Collider other)
    {
        if (skillParticle == null) return;
        GameObject effect = Instantiate(skillParticle, FXController.Instance.FXTransform.transform);

        // Each collider's closest point to the other's centre marks the contact from each side.
        Vector3 contactPoint = this.GetComponent<Collider>().ClosestPoint(other.transform.position);
        Vector3 targetContactPoint = other.ClosestPoint(transform.position);

        // 두 접점의 중간 지점을 찾아 효과를 생성
        Vector3 middlePoint = (contactPoint + targetContactPoint) / 2f;

        // 표현을 보정 (중간 지점에 카메라에 가깝게 이펙트를 더 앞당김)
        effect.transform.position = middlePoint + new Vector3(0, 0, -1.0f);
    }

    /// <summary>
    /// monsterObj가 없으면 해당 이펙트 삭제
    /// + 화살일 때 Rigidbody의 속도를 받아서 계산 후 rotation으로 방향 보내기 
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Update()
    {

        if (monsterObj == null)
        {
            Destroy(gameObject);
            return;
        }
        // 몬스터 공격이 원거리면
        if (attackType == AbilityKind.range)
        {
            if (isBulletStart)
            {
                // 방향으로 gameobject의 회전 설정
                float angle = Mathf.Atan2(GetComponent<Rigidbody>().velocity.y, GetComponent<Rigidbody>().velocity.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }

            if (isRangeHit)
            {
                explodeTimer += Time.deltaTime;
                // The explosion lasts until 0.3 seconds pass with no new damage, since
                // DamageOperation resets the timer.
                if (explodeTimer > 0.3f)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Unlike the EnableSprite methods, returns quietly when there is no SpriteRenderer.
    /// </summary>
    void HideSprite()
    {
        SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            return;
        }
        spriteRenderer.enabled = false;
    }

    /// <summary>
    /// 충돌 데이터 초기화 
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Because the method might be a animation method.")]
    public void ResetTriggers()
    {
        // Emptying the set lets every object be hit again on its next trigger entry;
        // ClearHitTargets and ClearTrackedHits do the same.
        HaveStayColliderTarget.Clear();
    }

    public void ClearHitTargets()
    {
        HaveStayColliderTarget.Clear();
    }

    public void EnableSpriteOnActivate()
    {
        SpriteRenderer getSpriteRenderer = GetComponent<SpriteRenderer>();
        getSpriteRenderer.enabled = true;
    }

    public void EnableSpriteOnRestart()
    {
        SpriteRenderer getSpriteRenderer = GetComponent<SpriteRenderer>();
        getSpriteRenderer.enabled = true;
    }

    public void ClearTrackedHits()
    {
        HaveStayColliderTarget.Clear();
    }

    /// <summary>
    /// Places a clone of skillParticle 3 units toward negative z from the given point; the x scale
    /// is -direction, so the default of 1 mirrors the effect horizontally.
    /// </summary>
    public void SpawnParticleAt(Vector3 otherTransform, int direction = 1)
    {
        if (skillParticle == null) return;
        // Passing true keeps the clone's world transform when it is parented under the effect
        // container.
        GameObject effect = Instantiate(skillParticle, FXController.Instance.FXTransform.transform, true);
        effect.transform.position = otherTransform + new Vector3(0, 0, -3);
        effect.transform.localScale = new Vector3(-direction, 1, 1);
    }

    /// <summary>
    /// 총알 초기화
    /// </summary>
    public void ResetAtOrigin()
    {
        // Restores the pre-launch state: clears the burst flag, undoes the collider growth, hides
        // the sprite, stops motion and returns to local x 0 while keeping y and z.
        isRangeHit = false;
        GetComponent<BoxCollider>().size = size;
        HideSprite();
        GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
    }

    /// <summary>
    /// Damages only objects that pass the hostility tests, then restarts the 0.3-second explosion
    /// window counted in Update.
    /// </summary>
    private void DamageOperation(Collider other)
    {
        if (other.gameObject.CompareTag(StringTable.PlayerCharactorTag()) ||
            other.gameObject.CompareTag(StringTable.NonSelectCharactorTag()) ||
            other.gameObject.GetComponent<MinionManager>() != null || (other.gameObject.CompareTag(StringTable.MonsterTag()) && other.gameObject.GetComponent<MonsterManager>().monsterUnit.isCharm == true ||
            (other.gameObject.CompareTag(StringTable.MonsterTag()) && monsterObj.GetComponent<MonsterManager>().monsterUnit.isCharm == true)))
        {
            monsterObj.GetComponent<MonsterManager>().AttackTarget(other.gameObject, damagemulti);
            explodeTimer = 0f;
        }
    }
}
