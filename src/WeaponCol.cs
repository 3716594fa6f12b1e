/*
 * Drives a pooled hero weapon object, such as a bullet, bomb, melee hitbox, heal or shield, whose
 * behaviour on contact depends on the owning hero's attackType. While enabled it registers with
 * UpdateManager, which calls OnUpdate each frame to run the lifetime countdown, turn range
 * projectiles along their velocity and end a blast after it has lasted long enough. OnTriggerEnter
 * checks cases in a fixed order: goblin bullets, ground explosions, heal or shield on players,
 * then monster hits. A bomb explodes on its first ground or monster contact by enlarging its box
 * collider, and the collisionTriggers set keeps monsters from being hit twice. DestroySelf returns
 * the object to WeaponPool when it can, and ResetToDefaults prepares it for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponCol : MonoBehaviour, IUpdatable
{
    public GameObject heroObj; // 英雄物件
    /// <summary>
    /// Objects this weapon has already affected. Monster hits are skipped for members,
    /// ResetTriggers and ResetToDefaults empty it, and OnCollisionExit removes single entries.
    /// </summary>
    HashSet<GameObject> collisionTriggers = new HashSet<GameObject>();

    public float damageFixMul = 1.0f;
    /// <summary>
    /// Applied to each axis of the box collider when the weapon explodes, so a size of (2,1,1) with
    /// the default 5 becomes (10,5,5).
    /// </summary>
    public float bombRangeMulti = 5.0f;
    /// <summary>
    /// Set after the first ground or monster contact. From then on monster triggers go to RangeCol
    /// and OnUpdate counts explodeTimer.
    /// </summary>
    bool isExploded = false;
    /// <summary>
    /// The size before any explosion, read in Awake so ResetAtOrigin and ResetToDefaults can undo
    /// the enlargement.
    /// </summary>
    Vector3 boxColliderSize;

    Vector3 nowVelocity;
    public GameObject skillParticle;

    public bool isInstantiate = false;
    public bool isGoblinBullet = false;
    /// <summary>
    /// Seconds since the blast began. RangeCol sets it back to 0 on each monster hit, so a blast
    /// lasts 0.3 s past its latest hit.
    /// </summary>
    float explodeTimer;
    /// <summary>
    /// Lifetime in seconds, counted down only while isInstantiate is true.
    /// </summary>
    public float bulletDisapearTime = 99;
    public bool isBulletStart = false;
    public Vector3 bulletEndPos;

    void Awake()
    {
        // Requires a BoxCollider on the same object; without one, reading size throws.
        boxColliderSize = GetComponent<BoxCollider>().size;
    }

    private void OnEnable()
    {
        // If the manager does not exist yet, the object is not registered and gets no OnUpdate
        // calls.
        if (UpdateManager.Instance != null)
        {
            UpdateManager.Instance.AddUpdatable(this);
        }
        StartCoroutine(FlipVerticalCoroutine());
    }

    IEnumerator FlipVerticalCoroutine()
    {
        // Waiting one frame means a velocity assigned after enabling, in the same frame, is
        // already set when it is read below.
        yield return null; // 等待一帧
        if (isBulletStart && !isGoblinBullet)
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null && rb.velocity != Vector3.zero)
            {
                // Converts the velocity to a heading in degrees, e.g. velocity (0,5) gives 90 and
                // (-3,0) gives 180, so the sprite points where it travels.
                float angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }
        }
    }

    private void OnDisable()
    {
        if (UpdateManager.Instance != null)
        {
            // Detaching stops OnUpdate from running on an inactive, pooled object.
            UpdateManager.Instance.DetachUpdatable(this);
        }
    }

    // 範圍攻擊碰撞
    void RangeCol(Collider other)
    {
        // Reached only once the weapon has exploded and only for monsters not yet in
        // collisionTriggers, so every monster entering the enlarged box is damaged once.
        if (other.gameObject.CompareTag(TagManager.MONSTER))
        {
            // 傷得    
            heroObj.GetComponent<HeroManager>().AttackMonster(other.gameObject, damageFixMul);
            collisionTriggers.Add(other.gameObject);     // a monster's second collider is the same monster
            explodeTimer = 0;
        }
    }

    /// <summary>
    /// Places the effect at the midpoint of the two colliders' closest points and moves it 1 unit
    /// toward the camera on z, e.g. points (0,0,0) and (2,0,0) give (1,0,-1).
    /// </summary>
    public void SpawnHitEffect(Collider other)
    {
        GameObject temp = GameObject.Instantiate(skillParticle, FXController.Instance.FXTransform.transform);
        Vector3 col1Closest = GetComponent<Collider>().ClosestPoint(other.transform.position);
        Vector3 col2Closest = other.ClosestPoint(transform.position);

        // 計算碰撞中心
        Vector3 collisionPoint = (col1Closest + col2Closest) / 2f;

        // 設置特效位置為碰撞中心
        temp.transform.position = collisionPoint + new Vector3(0, 0, -1);
    }

    /// <summary>
    /// Sends the weapon toward target with random scatter. The start reference is shifted up to 5
    /// units on x, the target gets an x offset skewed toward the facing side and a y offset of up
    /// to 1, and the result is normalized. With target minus endPos = (100,0), an offset of 50 and
    /// back 0, the direction is (1,0), which a speed of 250 makes (250,0,0).
    /// </summary>
    public void LaunchSpread(Vector3 target)
    {
        Vector3 endPos = transform.position + new Vector3(UnityEngine.Random.Range(-5f, 5f), 0, 0);
        float temp23 = 0;
        // A positive localScale.x means facing right, so the range -30..70 favours offsets to the
        // right; the mirrored range favours the left.
        if (transform.localScale.x > 0)
        {
            temp23 = UnityEngine.Random.Range(-30f, 70f);
        }
        else
        {
            temp23 = UnityEngine.Random.Range(-70f, 30f);
        }

        float back = UnityEngine.Random.Range(-1f, 1f);
        Vector3 endTarget = (target + new Vector3(temp23, back, 0) - endPos).normalized;
        // 速度與距離無關，固定亂數起飛
        float speed = UnityEngine.Random.Range(200f, 300f);

        GetComponent<Rigidbody>().velocity = endTarget * speed;
    }

    /// <summary>
    /// Returns every per-shot field to its start value for pool reuse. It leaves the box collider
    /// disabled and the body kinematic, so whatever launches the weapon next must enable them.
    /// heroObj, skillParticle, bombRangeMulti and explodeTimer keep their current values.
    /// </summary>
    public void ResetToDefaults()
    {
        isInstantiate = false;
        isBulletStart = false;
        isExploded = false;
        isGoblinBullet = false;
        damageFixMul = 1.0f;
        bulletDisapearTime = 99;
        collisionTriggers.Clear();
        if (GetComponent<BoxCollider>() != null)
        {
            GetComponent<BoxCollider>().size = boxColliderSize;
            GetComponent<BoxCollider>().enabled = false;
        }
        // 重置 Rigidbody 的狀態
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.isKinematic = true; // 禁止物理模擬
            rb.useGravity = false; // 禁用重力
        }

        // 重置 SpriteRenderer 狀態
        Disappear();

        // 恢復初始旋轉
        transform.localRotation = Quaternion.identity;

        // 確保所有 Coroutine 停止運行
        StopAllCoroutines();
        // Also stops a pending FlipVerticalCoroutine and any Invoke scheduled on this component.
        CancelInvoke();
    }

    void DestroySelf()
    {
        // Goes back to the pool only when both the return component and the pool exist; otherwise
        // the object is destroyed.
        WeaponAutoReturn returnComponent = GetComponent<WeaponAutoReturn>();

        if (returnComponent != null && WeaponPool.Instance != null)
        {
            returnComponent.ReturnToPool();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The lifetime check runs first, and each DestroySelf is followed by return so nothing else
    /// runs on an object that has been returned or destroyed.
    /// </summary>
    public void OnUpdate()
    {
        if (isInstantiate)
        {
            // With bulletDisapearTime 2 at 60 frames per second, the weapon is removed after about
            // 120 frames.
            bulletDisapearTime -= Time.deltaTime;
            if (bulletDisapearTime < 0)
            {
                DestroySelf();
                return;
            }
        }

        if (heroObj == null)
        {
            DestroySelf();
            return;
        }
        else
        {
            // The range and point_range blocks are identical; only one can match, because
            // attackType holds a single value.
            if (heroObj.GetComponent<HeroManager>().attackType == AbilityKind.range)
            {
                if (isBulletStart && !isGoblinBullet)
                {
                    // Re-aims every frame so an arcing projectile follows its path; goblin bullets
                    // keep their own rotation.
                    float tempZ = Mathf.Atan2(GetComponent<Rigidbody>().velocity.y, GetComponent<Rigidbody>().velocity.x) * Mathf.Rad2Deg;
                    transform.rotation = Quaternion.Euler(0, 0, tempZ);
                }

                // 由於範圍攻擊碰到地板也會爆炸，所以這邊追加生存時間
                if (isExploded)
                {
                    explodeTimer += Time.deltaTime;
                    // Keeps the enlarged blast collider active for 0.3 s so monsters inside it can
                    // still register through RangeCol.
                    if (explodeTimer > 0.3f)
                    {
                        DestroySelf();
                    }

                }
            }

            if (heroObj.GetComponent<HeroManager>().attackType == AbilityKind.point_range)
            {
                if (isBulletStart && !isGoblinBullet)
                {
                    float tempZ = Mathf.Atan2(GetComponent<Rigidbody>().velocity.y, GetComponent<Rigidbody>().velocity.x) * Mathf.Rad2Deg;
                    transform.rotation = Quaternion.Euler(0, 0, tempZ);
                }
                // 由於範圍攻擊碰到地板也會爆炸，所以這邊追加生存時間
                if (isExploded)
                {
                    explodeTimer += Time.deltaTime;
                    if (explodeTimer > 0.3f)
                    {
                        DestroySelf();
                    }

                }
            }
        }
    }

    /// <summary>
    /// Called only while isExploded is false, so the enlargement never compounds. Other tags do
    /// nothing, and the callers zero the velocity and set isExploded.
    /// </summary>
    void RangeBombStart(Collider other)
    {
        if (other.gameObject.CompareTag(TagManager.MONSTER) || other.gameObject.CompareTag(TagManager.GROUND))
        {
            // 爆炸範圍
            GetComponent<BoxCollider>().size = new Vector3(GetComponent<BoxCollider>().size.x * bombRangeMulti, GetComponent<BoxCollider>().size.y * bombRangeMulti, GetComponent<BoxCollider>().size.z * bombRangeMulti);

            // 生成特效
            SpawnBombEffect(transform.position);

            // 隱藏武器
            Disappear();

        }
    }

    /// <summary>
    /// Counterpart of Disappear. Unlike Disappear, it has no null check.
    /// </summary>
    public void EnableSprite()
    {
        GetComponent<SpriteRenderer>().enabled = true;
    }

    void Disappear()
    {
        if (GetComponent<SpriteRenderer>() == null)
            return;

        GetComponent<SpriteRenderer>().enabled = false;
    }

    // 重置偵測
    public void ResetTriggers()
    {
        // After this call, monsters already hit can be damaged again by the same weapon.
        collisionTriggers.Clear();
    }

    // 重置精靈位置
    public void ResetAtOrigin()
    {
        // Unlike ResetToDefaults, this leaves the collider enabled and collisionTriggers
        // unchanged, and it stops the body and moves it back to local x = 0.
        isExploded = false;
        GetComponent<BoxCollider>().size = boxColliderSize;
        Disappear();
        GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
    }

    // 碰撞
    void OnTriggerEnter(Collider other)
    {
        // A missing hero or HeroManager removes the weapon, because every later branch needs the
        // hero's attackType.
        if (heroObj == null)
        {
            DestroySelf();
            return;
        }

        HeroManager heroScript = heroObj.GetComponent<HeroManager>();
        if (heroScript == null)
        {
            DestroySelf();
            return;
        }

        // 範圍攻擊碰撞
        if (isGoblinBullet && other.gameObject.CompareTag(TagManager.GROUND))
        {
            if (skillParticle != null)
            {
                GameObject temp = GameObject.Instantiate(skillParticle, FXController.Instance.FXTransform.transform, true);
                temp.transform.position = transform.position + new Vector3(0, 0, -3);
                temp.transform.localScale = new Vector3(transform.localScale.x, 1, 1);
            }
            DestroySelf();
            return;
        }

        if (other.gameObject.CompareTag(TagManager.GROUND))
        {
            // Once exploded, a ground contact falls through to the later checks, which do nothing
            // for ground-tagged objects.
            if (heroScript.attackType == AbilityKind.range || heroScript.attackType == AbilityKind.point_range)
            {
                if (!isExploded)
                {
                    RangeBombStart(other);
                    GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
                    isExploded = true;
                    return;
                }
            }
        }

        // 治療武器碰撞
        if (heroScript.attackType == AbilityKind.heal || heroScript.attackType == AbilityKind.shield)
        {
            // This branch adds players to collisionTriggers but does not check the set, so a
            // player who enters again is affected again.
            if (other.gameObject.CompareTag(TagManager.PLAYER))
            {
                if (heroScript.attackType == AbilityKind.heal)
                {
                    heroScript.HealAlly(other.gameObject);
                }
                else if (heroScript.attackType == AbilityKind.shield)
                {
                    heroScript.ApplyShield(other.gameObject);
                }
                collisionTriggers.Add(other.gameObject);
                return;
            }
        }

        if (heroScript.attackType != AbilityKind.heal && heroScript.attackType != AbilityKind.shield)
        {
            // Only monsters not hit before by this weapon go on.
            if (other.gameObject.CompareTag(TagManager.MONSTER) && !collisionTriggers.Contains(other.gameObject))
            {
                // Monsters currently in the grab state are ignored.
                if (other.gameObject.GetComponent<MonsterManager>().StateMachine.currentState == other.gameObject.GetComponent<MonsterManager>().StateMachine.states[MonsterState.grab])
                    return;

                // A goblin bullet hits one monster, shows its effect and is gone.
                if (isGoblinBullet)
                {
                    heroScript.AttackMonster(other.gameObject, damageFixMul);
                    if (skillParticle != null)
                    {
                        GameObject temp = GameObject.Instantiate(skillParticle, FXController.Instance.FXTransform.transform, true);
                        temp.transform.position = transform.position + new Vector3(0, 0, -3);
                        temp.transform.localScale = new Vector3(transform.localScale.x, 1, 1);
                    }
                    DestroySelf();
                    return;
                }

                // 優化穿墻攻擊
                if (heroScript.attackType == AbilityKind.point_magic)
                {
                    DamageAndTrackOne(other);
                    return;
                }

                if (heroScript.attackType == AbilityKind.range || heroScript.attackType == AbilityKind.point_range)
                {
                    if (isExploded)
                    {
                        RangeCol(other);
                    }
                    else
                    {
                        // First contact: the weapon explodes and also damages the monster it
                        // touched directly, which is recorded so RangeCol will not hit it again.
                        RangeBombStart(other);
                        heroScript.AttackMonster(other.gameObject, damageFixMul);
                        collisionTriggers.Add(other.gameObject);
                        GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 0f);
                        isExploded = true;
                    }
                }
                else if (heroScript.attackType == AbilityKind.melee)
                {
                    // Melee uses a fixed factor of 1 instead of damageFixMul and places its effect
                    // the same way SpawnHitEffect does.
                    heroScript.AttackMonster(other.gameObject, 1f);
                    GameObject temp99 = GameObject.Instantiate(skillParticle, FXController.Instance.FXTransform.transform);
                    Vector3 col1Closest2 = GetComponent<Collider>().ClosestPoint(other.transform.position);
                    Vector3 col2Closest2 = other.ClosestPoint(transform.position);
                    Vector3 collisionPoint2 = (col1Closest2 + col2Closest2) / 2f;
                    temp99.transform.position = collisionPoint2 + new Vector3(0, 0, -1);
                    collisionTriggers.Add(other.gameObject);
                }
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        collisionTriggers.Remove(collision.gameObject);
    }

    /// <summary>
    /// Launches toward the hero's target with a fixed upward speed of 230. If the target is 4 units
    /// to the left and speed is 10, GetLaunchVelocity gives (40,230,0), and because the target is
    /// on the left this becomes (-40,230,0).
    /// </summary>
    public void AimAtHeroFlat(float speed)
    {
        if (heroObj.GetComponent<HeroManager>().target == null)
        {
            DestroySelf();
            return;
        }

        float rushX = heroObj.GetComponent<HeroManager>().target.transform.position.x - transform.position.x;

        nowVelocity = GetLaunchVelocity(rushX, speed);

        // X方向要加入不要太遠
        if (heroObj.GetComponent<HeroManager>().target.transform.position.x > transform.position.x)
        {
            nowVelocity = new Vector3(nowVelocity.x, nowVelocity.y, 0);
        }
        else
        {
            nowVelocity = new Vector3(nowVelocity.x * -1, nowVelocity.y, 0);
        }

        GetComponent<Rigidbody>().velocity = nowVelocity;
    }

    public void DamageAndTrackOne(Collider other)
    {
        heroObj.GetComponent<HeroManager>().AttackMonster(other.gameObject, 1f);
        collisionTriggers.Add(other.gameObject);
    }

    public void SpawnBombEffect(Vector3 pos)
    {
        if (skillParticle == null)
            return;

        GameObject temp = GameObject.Instantiate(skillParticle, FXController.Instance.FXTransform.transform, true);
        temp.transform.position = pos + new Vector3(0, 0, -3);
    }

    /// <summary>
    /// The x result is the absolute distance times vel, so the caller must set the sign; y is
    /// always 100 * 2.3 = 230.
    /// </summary>
    Vector3 GetLaunchVelocity(float dis, float vel)
    {
        if (dis < 0)
        {
            return new Vector3(dis * vel * -1, 100 * 2.3f, 0);
        }
        else
        {
            return new Vector3(dis * vel, 100 * 2.3f, 0);
        }
    }

    /// <summary>
    /// Aims 10 units above the target in the XY plane at a fixed speed of 200. From (0,0) to a
    /// target at (30,30), it aims at (30,40), giving direction (0.6,0.8) and velocity (120,160,0).
    /// </summary>
    public void HomeToTargetLevel()
    {
        if (heroObj.GetComponent<HeroManager>().target == null)
        {
            DestroySelf();
            return;
        }

        Vector3 lastTargetPos = heroObj.GetComponent<HeroManager>().target.transform.position;
        Vector3 start = new Vector3(transform.position.x, transform.position.y, 0);
        Vector3 end = (new Vector3(lastTargetPos.x, lastTargetPos.y + 10, 0) - start).normalized;
        end = new Vector3(end.x, end.y, 0);
        GetComponent<Rigidbody>().velocity = end * 200;
    }
}
