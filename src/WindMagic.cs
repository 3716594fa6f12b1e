/*
 * Spawns a wind tornado spell that drifts left or right and repeatedly damages monsters inside a
 * sphere around it. Initialize must be called once: it derives the radius, prepares the Rigidbody,
 * resizes the particles and starts the TriggerSkillEffect coroutine. Each frame the coroutine
 * steers the Rigidbody through UpdateMovement and, on a fixed interval, runs TornadoEffect. When
 * casting ends it swaps the active effect object for the finishing one, waits one second and
 * destroys the whole GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WindMagic : MonoBehaviour
{

    public MagicUnit magic_unit;

    public GameObject durGobj;
    public GameObject overGobj;

    private LayerMask enemyLayer;

    public GameObject tornadoEffectPrefab;

    /// <summary>
    /// Stays at 100 only until Initialize replaces it; the editor gizmo reads it either way.
    /// </summary>
    public float detectionRadius = 100f;

    /// <summary>
    /// Bit masks for layers 8 and 9; Initialize ORs them into enemyLayer for the overlap query.
    /// </summary>
    private LayerMask heroLayer = 1 << 8;
    private LayerMask monsterLayer = 1 << 9;

    private bool isMoving = false;
    private float moveSpeed = 0f;
    private Vector3 moveDirection;
    /// <summary>
    /// Holds an absolute Time.time value at which the direction may next flip, not a length of
    /// time.
    /// </summary>
    private float directionChangeInterval = 0f;
    private Rigidbody rb;




    public void Initialize(MagicUnit mUnit)
    {
        magic_unit = mUnit;
        // Example: cast_radius_mul 1.2 gives a radius of 60, and AdjustEffects then widens
        // particle shapes to 105. The radius must be set before AdjustEffects, and magic_unit
        // before SetupPhysics, which reads param3.
        detectionRadius = 50f * mUnit.cast_radius_mul;
        enemyLayer = monsterLayer | heroLayer;
        // 初始化物理组件
        SetupPhysics();
        // 调整特效参数
        AdjustEffects();

        // 开始触发技能效果
        StartCoroutine(TriggerSkillEffect());
    }

    void ApplyDamageToEnemy(MonsterManager enemy, GameObject windMagicGb)
    {
        // 应用伤害
        enemy.TakeDamage(magic_unit.base_damage, 
            null, 
            magic_unit.base_hor_force, 
            magic_unit.base_ver_force, 
            windMagicGb.transform.position, "Magic_Wind", false);

        Debug.Log($"对 {enemy.monsterUnit.monsterName} 造成了 {magic_unit.base_damage} 伤害");
    }


    // 初始化随机方向
    void InitializeDirection()
    {
        // 只左右移动，方向为左或右
        float direction = Random.Range(0f, 1f) > 0.5f ? 1f : -1f;
        moveDirection = new Vector3(direction, 0f, 0f); // 只左右移动
    }

    void ApplyDamageToEnemy(HeroManager enemy, GameObject windMagicGb)
    {

        // The wind object's position is passed as the knockback origin.
        enemy.ReceiveDamage(magic_unit.base_damage, magic_unit.base_hor_force, magic_unit.base_ver_force, windMagicGb.transform.position);
        Debug.Log($"对英雄 {enemy.heroUnit.heroName} 造成了 {magic_unit.base_damage} 伤害");
    }


    // 调整特效参数
    void AdjustEffects()
    {
        ParticleSystem[] psArray = GetComponentsInChildren<ParticleSystem>();

        foreach (var ps in psArray)
        {
            if (ps != null)
            {
                // The shape module is a handle onto the particle system, so writing shape.scale
                // changes the system itself.
                var shape = ps.shape;
                Vector3 scale = shape.scale;
                //宽
                scale.x = detectionRadius * 1.75f;
                shape.scale = scale;

                Debug.Log($"调整粒子 {ps.name} 的范围为 {detectionRadius}");
            }
        }
    }



    //////最重要的风术
    // 触发技能效果
    IEnumerator TriggerSkillEffect()
    {
        // param1 is the total cast time and param2 the seconds between damage pulses.
        float manaDuration = magic_unit.param1;
        float tornadoDuration = magic_unit.param2;

        float elapsedTime = 0f;
        // Starting at 0 means the first pulse waits a full param2 interval. Example: param1 5 and
        // param2 1 give pulses near 1, 2, 3, 4 and, on the final frame, 5 seconds.
        float lastEffectTime = 0f;

        Debug.Log($"龙卷风术，施法持续 {manaDuration} 秒，移动速度 {tornadoDuration} 每秒 {moveSpeed * magic_unit.param3}");

        // 龙卷风作用持续期间
        while (elapsedTime < manaDuration)
        {
            elapsedTime += Time.deltaTime;

            // 更新移动方向和速度
            UpdateMovement();

            // 龙卷风作用：持续范围内伤害
            if (elapsedTime - lastEffectTime >= tornadoDuration)
            {
                TornadoEffect();
                // Resetting to the actual elapsed time lets frame overshoot push later pulses
                // slightly back.
                lastEffectTime = elapsedTime;
            }

            yield return null;
        }

        // 龙卷风术施法完毕
        Debug.Log($"{this.name}完成,更换为 {magic_unit.overAfterDestTime}");

        // 切换到完毕特效
        durGobj.SetActive(false);
        // durGobj is turned off before overGobj is shown, so the two effects never play together.
        overGobj.SetActive(true);

        // 等待完毕特效完成
        yield return new WaitForSeconds(1f);

        // 销毁整个龙卷风技能
        DestroySelf();
    }

    // 移动更新方向
    void UpdateMovement()
    {
        // 如果到达方向变化时间点，可以改变方向（保持X轴移动，只改变左右方向）
        if (Time.time >= directionChangeInterval)
        {
            // 保持X轴移动
            moveDirection.x = Random.Range(0f, 1f) > 0.5f ? 1f : -1f; // 只改变左右方向
            moveDirection.y = 0f;           // 保持Y轴不变
            moveDirection.z = 0f;           // 保持Z轴不变

            // 下一次方向变化时间点
            SetNextDirectionChangeTime();

            Debug.Log($"ShaDoWind改变风向,现向量 {moveDirection}");
        }

        // 更新速度
        if (rb != null)
        {
            Vector3 currentVelocity = moveDirection * moveSpeed;
            // Gravity is off, so this only preserves whatever vertical velocity the body already
            // had.
            currentVelocity.y = rb.velocity.y; // 保持当前Y轴速度（重力）
            rb.velocity = currentVelocity;
        }
    }

    // 设置下一次方向变化时间
    void SetNextDirectionChangeTime()
    {
        // param3 scales the 3 to 6 second gap; a param3 of 0 makes the check pass every frame.
        float nextChangeTime = Random.Range(3f, 6f) * magic_unit.param3;
        directionChangeInterval = Time.time + nextChangeTime;
        Debug.Log($"ShaDoWind下一次变换在: {nextChangeTime} 秒后.");
    }



    // 设置物理组件
    void SetupPhysics()
    {
        rb = GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody>();
        }

        // 设置物理属性
        rb.useGravity = false;
        rb.drag = 0f;
        rb.freezeRotation = true;

        // param3 also scales speed, so a param3 of 0.5 gives a speed between 2.5 and 7.5.
        moveSpeed = Random.Range(5f, 15f) * magic_unit.param3;
        InitializeDirection();
        SetNextDirectionChangeTime();

        Debug.Log($"ShaDoWind持续施法 {moveSpeed} 方向: {moveDirection}.");
    }





    // 龙卷风作用 - 范围内伤害
    void TornadoEffect()
    {

        // 检测范围内的敌人
        Collider[] colliders = Physics.OverlapSphere(transform.position, detectionRadius, enemyLayer);

        // One GameObject can own several colliders; the set ensures each is damaged at most once
        // per pulse.
        HashSet<GameObject> monsterSet = new HashSet<GameObject>();
        foreach (Collider collider in colliders)
        {
            GameObject currObj = collider.gameObject;
            // 检查是否已经添加过该对象
            if (monsterSet.Contains(currObj))
            {
                // 已经存在，跳过
                continue;
            }
            else
            {
                // 添加新对象
                monsterSet.Add(currObj);
            }
            // 检查是否是敌人
            if (currObj != null)
            {
                MonsterManager enemy = currObj.GetComponent<MonsterManager>();
                // Only objects carrying a MonsterManager whose unit is not dead take damage here.
                if (enemy != null && !enemy.monsterUnit.isDead)
                {
                    ApplyDamageToEnemy(enemy, this.gameObject);
                }
            }
        }
    }

    // 销毁整个风术技能
    public void DestroySelf()
    {
        Destroy(gameObject);
    }



    // 在编辑器中显示检测范围
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, detectionRadius);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // 风术通常没有碰撞
        // 清理逻辑在TriggerSkillEffect中完成
    }

}
