/*
 * Drives a cannon shell fired by a DecorateSlimePaotai turret. LaunchAtTarget sets the starting
 * velocity from the turret's target, and Update keeps the sprite turned along that velocity. The
 * first monster trigger hit enlarges the box collider into a blast area, spawns the particle
 * effect and hides the sprite. Monsters the blast reaches afterwards take the same turret hit
 * effects. The object is destroyed 0.3 seconds after the last monster hit, or at once when it
 * touches a building. ResetCannonCenter returns a shell to its pre-launch state.
 */
using System.Collections.Generic;
using UnityEngine;
public class CannonCol : MonoBehaviour {
    public GameObject CannonObj;
    private bool isExploded;
    private Vector3 originalSize;
    public GameObject skillParticlePrefab;
    private float destoryTimer;
    public bool isBulletStart;
    public Vector3 bulletEndPos;
    private Vector3 bulletStartVelocity;
    private float fadeEndTimer;
    /// <summary>
    /// Monster objects already hit, so each one takes effects only once until it is removed by
    /// OnCollisionExit or by the two clear methods.
    /// </summary>
    private HashSet<GameObject> collidedWith = new HashSet<GameObject>();
    /// <summary>
    /// Scale applied to every axis of the box collider on the first hit. For example, a size of
    /// (1,1,1) becomes (5,5,5).
    /// </summary>
    public float bombRangeMulti = 5f;
    public void ClearHitTargets() => collidedWith.Clear();
    void Start() {
        // 如果作为子弹启动，根据速度方向调整旋转
        if (isBulletStart) {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null && rb.velocity != Vector3.zero) {
                // Heading in degrees from the velocity's x and y. For example, velocity (100, 230)
                // gives about 66.5 degrees, so the sprite points up and to the right.
                float angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }
        }
    }

    void Awake() {
        // 记录原始大小
        BoxCollider col = GetComponent<BoxCollider>();
        if (col != null) {
            // Captured before any blast scaling so that ResetCannonCenter can undo the
            // enlargement.
            originalSize = col.size;
        }
    }
    private void Update(){
        // 如果作为子弹启动，根据速度方向调整旋转角度（使GIF始终朝向移动方向）
        if (isBulletStart) {
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null && rb.velocity != Vector3.zero) {
                float angle = Mathf.Atan2(rb.velocity.y, rb.velocity.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, 0, angle);
            }
        }
        
        // 如果炮弹爆炸了，开始计时
        if (isExploded) {
            // The timer starts counting only after the first hit. HandleSecondMonsterDamage sets
            // it back to zero, so each newly caught monster extends the blast by another 0.3
            // seconds.
            fadeEndTimer += Time.deltaTime;
            // 淡出时间完成后销毁
            if (fadeEndTimer > 0.3f) {
                Destroy(gameObject);
            }
        }
    }

    public void ResetTriggers() => collidedWith.Clear();

    /// <summary>
    /// Restores the collider size, hides the sprite, stops the body and recentres local x while
    /// keeping y and z. The hit set and fade timer are left as they are; ResetTriggers or
    /// ClearHitTargets clears the set.
    /// </summary>
    public void ResetCannonCenter() {
        isExploded = false;
        // 恢复原始大小
        BoxCollider col = GetComponent<BoxCollider>();
        if (col != null) {
            col.size = originalSize;
        }
        // 禁用渲染
        DisableRenderer();
        // 重置Rigidbody速度
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) {
            rb.velocity = new Vector3(0, 0, 0);
        }
        // 重置位置
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
    }

    /// <summary>
    /// 禁用SpriteRenderer组件
    /// </summary>
    private void DisableRenderer() {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer == null) {
            return;
        }
        renderer.enabled = false;
    }

    /// <summary>
    /// 发射炮弹（由炮台调用，传入距离和时间）
    /// </summary>
    public void LaunchAtTarget(float timer) {
        // 检查是否有CannonObj
        if (CannonObj == null) {
            Destroy(gameObject);
            return;
        }

        // 获取炮台组件
        DecorateSlimePaotai track = CannonObj.GetComponent<DecorateSlimePaotai>();
        // Without a turret target there is no direction to fire in, so the shell removes itself
        // instead of staying idle.
        if (track == null || track.target == null) {
            Destroy(gameObject);
            return;
        }

        Vector3 myPosition = transform.position;
        float xDis = track.target.transform.position.x - transform.position.x;
        // The helper returns a non-negative x speed, and the branch below gives it the sign of the
        // target's side. For example, a target 4 units to the left with timer 2 gives xDis -4,
        // then (8, 230, 0), then (-8, 230, 0).
        bulletStartVelocity = GetJumpBulletMovement(xDis, timer);
        if (track.target.transform.position.x > transform.position.x) {
            bulletStartVelocity = new Vector3(bulletStartVelocity.x, bulletStartVelocity.y, 0);
        }  
        else {
            bulletStartVelocity = new Vector3(-bulletStartVelocity.x, bulletStartVelocity.y, 0);
        }

        // 直接设置速度，不添加任何偏移
        Rigidbody rb = GetComponent<Rigidbody>();
        if (rb != null) {
            rb.velocity = bulletStartVelocity;
        }
    }

    /// <summary>
    /// 允许SpriteRenderer
    /// </summary>
    public void ShowSprite() {
        // This has no null check, unlike DisableRenderer, so it needs a SpriteRenderer on the
        // object.
        GetComponent<SpriteRenderer>().enabled = true;
    }

    private void OnCollisionExit(Collision collision) {
        collidedWith.Remove(collision.gameObject);
    }

    /// <summary>
    /// 播放电击粒子效果
    /// </summary>
    /// <param name="position">电击位置</param>
    public void SpawnSkillParticle(Vector3 position) {
        if (skillParticlePrefab == null) {
            return;
        }
        
        // 在FXTransform下实例化电击粒子
        GameObject particle = Instantiate(skillParticlePrefab, FXController.Instance.FXTransform.transform, true);
        particle.transform.position = position + new Vector3(0, 0, -3);
    }

    private bool CheckMonsterManager(Collider other, out MonsterManager monsterManager, out GameObject otherGo) {
        // 尝试从碰撞体获取MonsterManager
        monsterManager = other.GetComponent<MonsterManager>();
        
        // 如果碰撞体没有MonsterManager，尝试从父物体获取
        if (monsterManager == null) {
            // Monster colliders may sit on child objects, so the manager is also looked up on
            // parents. otherGo is the manager's object, which gives one key per monster in the hit
            // set.
            monsterManager = other.GetComponentInParent<MonsterManager>();
        }
        
        // 如果找到MonsterManager，获取对应的GameObject
        if (monsterManager != null) {
            otherGo = monsterManager.gameObject;
            return true;
        }
        
        otherGo = null;
        Debug.LogWarning("CannonCol: " + other.gameObject.name + " 不是怪物");
        return false;
    }

    /// <summary>
    /// 获取跳跃子弹的运动向量（根据x(代表x方向的距离) 和 timer(代表时间), 得到子弹的飞行路线, 使其向上抛出一定角度）
    /// </summary>
    /// <param name="x">x方向的距离</param>
    /// <param name="timer">当前飞行持续的时间</param>
    private Vector3 GetJumpBulletMovement(float x, float timer) {
        if (x < 0f) {
            // The horizontal speed is the distance times timer, so ignoring drag the target's x is
            // reached after 1/timer seconds. The upward speed is always 230.
            return new Vector3(-x * timer, 230f, 0f);
        }
        return new Vector3(x * timer, 230f, 0f);
    }

    private void HandleSecondMonsterDamage(Collider other, GameObject otherGo) {
        if (other.gameObject.CompareTag(ConstValue.MONSTER_TAG)) {
            if (CannonObj != null) {
                DecorateSlimePaotai track = CannonObj.GetComponent<DecorateSlimePaotai>();
                if (track != null) {
                    track.ApplyTypedHitEffects(otherGo);
                }
            }
            // 重置淡出计时
            fadeEndTimer = 0;
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.CompareTag(ConstValue.BUILDING_TAG)) {
            // A building hit plays the hit effect and removes the shell at once, with no blast and
            // no damage.
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_beAttack, transform, 15f);
            Destroy(gameObject);
            return;
        }
        if (other.gameObject.CompareTag(ConstValue.MONSTER_TAG)) {
            MonsterManager monsterManager;
            GameObject otherGo;
            if (!CheckMonsterManager(other, out monsterManager, out otherGo)) {
                return;
            }
            
            // 检查是否已经碰撞过这个怪物（防止碰撞两次）
            if (collidedWith.Contains(otherGo)) {
                return;
            }
            
            // 检查怪物是否已死亡或被抓住
            if (monsterManager.stateMachine == null || monsterManager.stateMachine.currentState == monsterManager.stateMachine.states[MonsterState.grab]) {
                return;
            }
            // The monster is added to the set before the branch, so it counts as hit on both the
            // first and the later paths.
            collidedWith.Add(otherGo);
            
            // 如果子弹已经爆炸（isExploded=true），对所有怪物都造成伤害
            if (isExploded) {
                HandleSecondMonsterDamage(other, otherGo);
                return;
            }
            
            // 第一次碰撞怪物，播放爆炸效果
            HandleFirstMonsterDamage(other);
            Debug.Log("======CannonCol collide with monster: " + other.gameObject.name);
            // 造成伤害
            if (CannonObj != null) {
                DecorateSlimePaotai track = CannonObj.GetComponent<DecorateSlimePaotai>();
                if (track != null) {
                    track.ApplyTypedHitEffects(otherGo);
                }
                else {
                    Debug.LogWarning("CannonCol: " + CannonObj.name + " 没有DecorateSlimePaotai组件");
                }
            }
            else {
                Debug.LogWarning("CannonCol: CannonObj为null");
            }
            // 爆炸
            isExploded = true;
            return;
        }
    }

    private void HandleFirstMonsterDamage(Collider other) {
        if (other.gameObject.CompareTag(ConstValue.MONSTER_TAG)) {
            // 应用范围倍率
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            if (boxCollider != null) {
                // The current size is multiplied, not originalSize. This only happens once per
                // shell because later hits take the exploded branch.
                boxCollider.size = new Vector3(boxCollider.size.x * bombRangeMulti,
                    boxCollider.size.y * bombRangeMulti,
                    boxCollider.size.z * bombRangeMulti);
            }

            // 播放爆炸粒子效果
            SpawnSkillParticle(transform.position);
            
            DisableRenderer();
        }
    }
}
