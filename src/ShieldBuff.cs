/*
 * Implements a stackable positive buff that keeps a pool of shield points, which soaks up incoming
 * damage before it reaches the unit. A constructor sets the buff's identity and its duration and
 * per-stack shield value, taken either from the data-table row matching a level or from explicit
 * arguments, and starts the pool at one stack's worth. AttachUnit and OnApply spawn visuals under
 * the target looked up by guid, and can strip negative buffs. IncreaseStack refreshes the duration
 * and raises the pool. AbsorbIncomingDamage drains the pool and, once it is empty, asks the
 * target's BuffManager to remove this buff. OnExpire destroys both visual instances.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using System.Collections.Generic;
using Strings;

/// <summary>
/// Only shieldAmount and currentShield carry JsonProperty, so they are the shield state that
/// Newtonsoft writes and restores besides whatever the base class serializes.
/// </summary>
[System.Serializable]
public class ShieldBuff : Buff
{
    /// <summary>
    /// When true, both AttachUnit and IncreaseStack remove every buff on the unit whose isPositive
    /// is false.
    /// </summary>
    [SerializeField] public bool hasCleanseEffect = false; // 是否清除减益效果
    /// <summary>
    /// Non-null also serves as the guard that stops OnApply from creating a second instance.
    /// </summary>
    private GameObject currentShieldEffect; // 当前护盾特效实例
    [SerializeField] public GameObject shieldEffectPrefab;
    [JsonProperty]
    private float shieldAmount;    // 每层护盾值
    [JsonProperty]
    private float currentShield;   // 当前护盾值
    /// <summary>
    /// Set by PlayShieldMaintainEffect and cleared by StopShieldMaintainEffect, which runs both on
    /// expiry and when the shield breaks.
    /// </summary>
    private GameObject currentHaloInstance;

    /// <summary>
    /// Newtonsoft calls this constructor with the saved "level", then assigns the JsonProperty
    /// fields, so a saved currentShield replaces the starting value set here.
    /// </summary>
    [JsonConstructor]
    public ShieldBuff(int level, GameObject shieldEffectPrefab = null)
    {
        buffId = StringTable.GetString204();
        buffName = StringTable.ow();
        isPermanent = false;
        isPositive = true;
        isStackable = true;
        maxStacks = 5;
        // Every table row is scanned; each row whose skill name and level string both match
        // overwrites duration and shieldAmount, so the last match wins, and with no match both
        // stay 0; float.Parse throws on non-numeric text.
        foreach (var item in BuffDataTable.GetAll())
        {
            if (item.GetSkillName() == StringTable.GetString204())
            {
                if (item.GetLevel() == level.ToString())
                {
                    duration = float.Parse(item.GetDuration());
                    shieldAmount = float.Parse(item.GetAttackSpeedMultiplier());
                }
            }
        }
        // 初始护盾量至少为每层护盾值
        if (currentShield < shieldAmount)
        {
            // A fresh object has currentShield 0, so the pool starts at one stack, e.g.
            // shieldAmount 50 gives 50.
            currentShield = shieldAmount;
        }
        
        // 设置护盾特效预制体
        this.shieldEffectPrefab = shieldEffectPrefab;
        if (shieldEffectPrefab == null)
        {
            // 如果没有提供特效，使用FXController中的默认特效
            this.shieldEffectPrefab = FXController.Instance.fx_shield_buff;
        }
    }

    // 清理角色身上的所有减益效果
    private void CleanseAllNegativeBuffs(MemberUnit unit)
    {
        // 创建一个副本列表，避免在迭代过程中修改集合
        List<string> buffsToRemove = new List<string>();

        // 遍历角色身上的所有Buff
        foreach (var buff in unit.activeBuffs.Values)
        {
            // 检查是否是减益效果
            if (!buff.isPositive)
            {
                buffsToRemove.Add(buff.buffId);
            }
        }

        // 移除所有减益效果
        foreach (var buffId in buffsToRemove)
        {
            // 获取BuffManager组件
            GameObject unitObj = TownMng.Instance.GetCachedObject(unit.guid);
            // The object is looked up again for each id; if it or its BuffManager is missing, that
            // id is silently skipped.
            if (unitObj != null)
            {
                BuffManager buffManager = unitObj.GetComponent<BuffManager>();
                if (buffManager != null)
                {
                    buffManager.RemoveBuff(buffId);

                    Debug.Log(StringTable.ox() + buffId);
                }
            }
        }
    }

    public override void AttachUnit(MemberUnit unit)
    {
        base.AttachUnit(unit);

        // 播放护盾获得特效
        GameObject target = TownMng.Instance.GetCachedObject(targetGuid);
        if (target != null)
        {
            // One-shot pickup effect, parented under the target so it follows it.
            FXController.Instance.SpawnUnderParent(FXController.Instance.fx_gain_shield, target.transform);
        }

        // 如果有清理减益效果属性却设为true，就在这里清除
        if (hasCleanseEffect)
        {
            CleanseAllNegativeBuffs(unit);
        }

        // 播放护盾维持特效
        PlayShieldMaintainEffect();

    }

    public override void OnExpire()
    {
        base.OnExpire();

        // 清除护盾特效
        if (currentShieldEffect != null)
        {
            GameObject.Destroy(currentShieldEffect);
            currentShieldEffect = null;
        }

        // 停止护盾维持特效
        StopShieldMaintainEffect();
    }

    /// <summary>
    /// 播放护盾维持特效
    /// </summary>
    private void PlayShieldMaintainEffect()
    {
        GameObject target = TownMng.Instance.GetCachedObject(targetGuid);
        if (target != null && FXController.Instance != null)
        {
            // 播放护盾维持特效并获取特效实例
            currentHaloInstance = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_shield_buff, target.transform);
        }
    }

    /// <summary>
    /// 停止护盾维持特效
    /// </summary>
    private void StopShieldMaintainEffect()
    {
        if (currentHaloInstance != null)
        {
            FXController.Instance.DestroyEffect(currentHaloInstance);
            currentHaloInstance = null;
        }
    }

    public override void OnApply(MemberUnit unit)
    {
        // 在目标身上创建护盾特效
        GameObject target = TownMng.Instance.GetCachedObject(unit.guid);
        // Needs a prefab, a live target and no existing instance, so repeated OnApply calls add no
        // duplicate visuals.
        if (shieldEffectPrefab != null && currentShieldEffect == null && target != null)
        {
            currentShieldEffect = GameObject.Instantiate(
                shieldEffectPrefab,
                target.transform.position,
                Quaternion.identity
            );
            // Spawned at the target's world position and then parented; the localPosition
            // assignment below pins it to the target's origin.
            currentShieldEffect.transform.SetParent(target.transform);

            var gauge = target
                .GetComponents<MonoBehaviour>()
                .OfType<ISpriteHeight>()
                .FirstOrDefault();
            // Either branch leaves the effect at local (0,0,0).
            if (gauge != null)
            {
                _ = gauge.SpriteHeight;
                // 保持相对父级的局部坐标为 (0,0,0)
                currentShieldEffect.transform.localPosition = Vector3.zero;
            }
            else
            {
                currentShieldEffect.transform.localPosition = Vector3.zero;
            }

        }
    }

    public override void IncreaseStack()
    {
        base.IncreaseStack();

        // 播放护盾获得特效
        GameObject target = TownMng.Instance.GetCachedObject(targetGuid);
        if (target != null)
        {
            FXController.Instance.SpawnUnderParent(FXController.Instance.fx_gain_shield, target.transform);
        }

        // 重置持续时间（刷新）
        remainingTime = duration;

        // The pool only grows here: with shieldAmount 50 at 3 stacks it becomes 150 if it was 20,
        // but stays 160 if already 160.
        if (shieldAmount * currentStacks > currentShield)
        {
            // 护盾量提升为每层护盾值 × 当前层数
            currentShield = shieldAmount * currentStacks;
        }

        // 如果有清理减益效果属性却设为true，就在这里清除
        if (hasCleanseEffect && target != null)
        {
            // 通过targetGuid获取MemberUnit
            MemberUnit unit = null;
            // The unit is resolved from HeroManager first, then MonsterManager; with neither
            // component no cleanse happens.
            HeroManager heroManager = target.GetComponent<HeroManager>();
            if (heroManager != null)
            {
                unit = heroManager.heroUnit;
            }
            else
            {
                MonsterManager monsterManager = target.GetComponent<MonsterManager>();
                if (monsterManager != null)
                {
                    unit = monsterManager.monsterUnit;
                }
            }

            if (unit != null)
            {
                CleanseAllNegativeBuffs(unit);
            }
        }

    }

    /// <summary>
    /// 获取当前护盾值
    /// </summary>
    /// <returns>当前护盾值</returns>
    public float GetCurrentShield()
    {
        return currentShield;
    }

    /// <summary>
    /// 消耗护盾以吸收伤害
    /// </summary>
    /// <param name="damageAmount">待吸收的伤害值</param>
    /// <returns>实际未被吸收的伤害值</returns>
    public float AbsorbIncomingDamage(float damageAmount)
    {
        // 如果护盾值不足，则直接返回原始伤害值
        if (currentShield <= 0f)
        {
            // An empty or negative pool passes damage through unchanged and does not trigger
            // removal again.
            return damageAmount;
        }

        // 吸收伤害并减少对应的护盾值
        float absorbedDamage = Mathf.Min(damageAmount, currentShield);
        // Example: pool 30 and damage 50 absorb 30, leave 0 and return 20, breaking the shield;
        // damage 10 leaves 20 and returns 0.
        currentShield -= absorbedDamage;

        // 计算未被吸收的剩余伤害
        float unabsorbedDamage = damageAmount - absorbedDamage;

        // 检查护盾是否已被彻底破坏（剩余护盾值耗尽）
        if (currentShield <= 0f)
        {
            // 护盾破裂时停止维持特效
            StopShieldMaintainEffect();
            // 获取目标对象并移除护盾Buff
            GameObject target = TownMng.Instance.GetCachedObject(targetGuid);
            if (target != null)
            {
                BuffManager buffManager = target.GetComponent<BuffManager>();
                if (buffManager != null)
                {
                    // Removal is requested by buffId through the target's BuffManager; if the
                    // target or component is absent, the empty buff stays attached.
                    buffManager.RemoveBuff(buffId);
                }
            }
        }

        // 返回最终穿透护盾的伤害值
        return unabsorbedDamage;
    }

    /// <summary>
    /// Skips the table lookup and takes the per-stack shield value and duration directly; the int
    /// value is stored as a float.
    /// </summary>
    public ShieldBuff(int value, float duration)
    {
        buffId = StringTable.GetString204();
        buffName = StringTable.ow();
        isPermanent = false;
        isPositive = true;
        isStackable = true;
        maxStacks = 5;
        shieldAmount = value;
        this.duration = duration;
        // 初始护盾量至少为每层护盾值
        if (currentShield < shieldAmount)
        {
            currentShield = shieldAmount;
        }

        // 设置护盾特效预制体
        if (shieldEffectPrefab == null)
        {
            // 如果没有提供特效，使用FXController中的默认特效
            shieldEffectPrefab = FXController.Instance.fx_shield_buff;
        }
    }
}
