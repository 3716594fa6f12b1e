/*
 * Runs a timed fire area. InitializeStandard takes a MagicUnit, sets the scan radius from
 * cast_radius_mul, widens the child particle shapes to match and starts a coroutine. The coroutine
 * counts frame time and calls ScanAndDamage every param2 seconds until param1 seconds have passed,
 * then destroys the GameObject. Each scan hits each living monster in range once with the unit's
 * damage and forces, and may paralyze it with probability param3.
 */
using System.Collections;
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class FireWallMagic : MonoBehaviour
{
    public MagicUnit magic_unit;  // 当前生效的怪物技能数值单位

    public float detectionRadius = 100f;  // 扫描半径

    private LayerMask targetLayers;  // 需要扫描的层级

    private LayerMask heroLayer = 1 << 8;

    private LayerMask monsterLayer = 1 << 9;

    public GameObject fireWallBuffPrefab;

    /// <summary>
    /// 设置角色数值的方法
    /// </summary>
    /// <param name="mu">角色数值</param>
    public void InitializeStandard(MagicUnit mu)
    {
        this.magic_unit = mu;

        // The radius is 50 units per unit of cast_radius_mul, e.g. a multiplier of 2 gives 100,
        // and it replaces the inspector default.
        this.detectionRadius = mu.cast_radius_mul * 50f;  //默认攻击半径

        this.targetLayers = heroLayer | monsterLayer;  // 需要扫描的层级

        this.fireWallBuffPrefab = FXController.Instance.fx_buff_burn;  // 需要生成的预制体

        // Particle scaling reads detectionRadius, so it must come after the radius is set, and the
        // coroutine reads magic_unit.
        this.ScaleParticle();
        StartCoroutine(DestoryDelay());

    }

    /// <summary>
    /// 倒计时方法
    /// </summary>
    /// <returns></returns>
    private IEnumerator DestoryDelay()
    {
        float lasting_time = magic_unit.param1;  // 存在的时间（生命周期）
        float damage_interval = magic_unit.param2;  // 周期造成伤害的间隔时间
        float paralyze_chance = magic_unit.param3;  // 麻痹概率
        Debug.Log(string.Format(ScriptLocalization.warn.no_comment_surname, lasting_time, damage_interval, paralyze_chance * 100));
        float elapsedTime = 0f;
        float lastDamageTime = 0f;

        while (elapsedTime < lasting_time)  // 遍历时间
        {
            elapsedTime += Time.deltaTime;  // 获取过去时间
            // Because lastDamageTime starts at 0, the first hit waits a full param2, and a param2
            // of 0 or less hits every frame. Each interval counts from the frame time of the last
            // hit, so frame overshoot delays later hits slightly. With param1 3 and param2 1, hits
            // land near 1, 2 and 3 seconds, because the check still runs in the frame that crosses
            // the lifetime.
            if (elapsedTime - lastDamageTime >= damage_interval)  // 距上次伤害的时间>=周期伤害间隔时间 时执行
            {
                ScanAndDamage();
                lastDamageTime = elapsedTime;  // 记录本次伤害时间
            }

            yield return null;  //回到方法遍历
        }
        // 生命周期结束
        Debug.Log(ScriptLocalization.warn.no_comment_worry);

        // 销毁对象（包括特效）
        DestroySelf();
    }

    /// <summary>
    /// 方法结束时执行，时间到了会执行带用的方法
    /// </summary>
    public void DestroySelf()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 扫描周围伤害返回
    /// </summary>
    private void ScanAndDamage()
    {
        Collider[] results = Physics.OverlapSphere(transform.position, detectionRadius, targetLayers);  // 创建一个球体获取周围目标
        // Heroes on layer 8 are scanned too, but only objects with a MonsterManager are damaged. A
        // monster with several colliders appears several times in the results, and this set keeps
        // it to one hit per scan.
        HashSet<GameObject> overlapSet = new HashSet<GameObject>();  // 创建不重复名单

        foreach (var collider in results)  // 遍历球体内的物体
        {
            GameObject go = collider.gameObject;  //  获取物体游戏对象

            if (!overlapSet.Contains(go))  // 当球体内物体位置对象不存在时加入
            {
                overlapSet.Add(go);

                var mm = go.GetComponent<MonsterManager>();  // 怪物管理器

                if (mm != null && !mm.monsterUnit.isDead)  // 当目标不为空和死亡时执行
                {
                    ApplyBurn(mm, go);
                }
            }
        }
    }

    /// <summary>
    /// 应用火焰伤害与DEBUFF
    /// </summary>
    /// <param name="mm">怪物管理器</param>
    /// <param name="go">遍历物体</param>
    void ApplyBurn(MonsterManager mm, GameObject go)
    {
        mm.TakeDamage(this.magic_unit.base_damage, null, this.magic_unit.base_hor_force, this.magic_unit.base_ver_force, this.transform.position, Strings.StringTable.GetString154(), false);

        float paralyze_chance = this.magic_unit.param3;

        // param3 is a chance per hit: 0.3 paralyzes roughly three hits in ten and 0 never does.
        // The startup log shows it times 100 as a percent.
        if (UnityEngine.Random.Range(0f, 1f) < paralyze_chance)
        {
            CreateParalyze(mm);
        }
        Debug.Log(string.Format(ScriptLocalization.war.no_comment_snow, mm.monsterUnit.monsterName, this.magic_unit.base_damage));

    }

    /// <summary>
    /// 麻痹怪物方法
    /// </summary>
    /// <param name="mm">怪物管理器</param>
    void CreateParalyze(MonsterManager mm)
    {
        if (mm.buffManager != null)  //当怪物管理器的buff管理器不是空时执行
        {
            var debuff = Buff.CreateBuff(Strings.StringTable.GetString207(), Strings.StringTable.GetString197(), this.gameObject, mm.gameObject, 1, null);  //创建怪物麻痹buff
            if (debuff != null)
            {
                mm.buffManager.AddBuff(debuff);
                Debug.Log("小怪_" + mm.monsterUnit.monsterName + "_被麻痹住了!");
            }
        }
    }

    // 在场景中绘制扫描范围
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, detectionRadius);
    }

    void ScaleParticle()
    {
        foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
        {
            if (ps != null)
            {
                // The shape module is a handle into the particle system, so writing scale back
                // applies it. Only x is widened, to 1.75 times the radius, e.g. 175 for a radius
                // of 100.
                var shape = ps.shape;
                Vector3 scale = shape.scale;
                scale.x = detectionRadius * 1.75f;
                shape.scale = scale;

                Debug.Log(string.Format(ScriptLocalization.atk.firewall_radius, ps.name, detectionRadius));
            }
        }
    }


    void OnCollisionEnter(Collision collision)
    {
    }
}
