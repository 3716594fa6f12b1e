/*
 * Shields the heroes near where it is placed, then removes itself. Setup or Configure must be
 * called first: it stores the magic unit, scales the search radius by cast_radius_mul, takes the
 * effect prefabs from FXController and starts the coroutine. After 0.5 s the heroes found are
 * given a shield buff or a stacked one, a cast effect plays for 3 s, and 2 s later the object
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Strings;

public class ShieldMagic : MonoBehaviour
{
    public MagicUnit magic_unit;
    public float detectionRadius = 100f;
    public GameObject shieldMagicEffectPrefab;
    public GameObject shieldGainEffectPrefab;
    public GameObject shieldBuffPrefab;
    private bool hasAppliedInitialShield = false;
    /// <summary>
    /// Bit 8 only, so OverlapSphere returns colliders on layer 8 and no other.
    /// </summary>
    private LayerMask TargetLayer = 1 << 8;
    #region 局部放大型
    private IEnumerator ShieldCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        ShieldGainedHero();
        hasAppliedInitialShield = true;
        if (shieldMagicEffectPrefab != null)
        {
            GameObject eff = Instantiate(shieldMagicEffectPrefab, transform.position, Quaternion.identity);

            Destroy(eff, 3f);
        }

        yield return new WaitForSeconds(2f);

        DestroySelf();
    }
    #endregion
    public void Setup(MagicUnit magic_unit)
    {
        // 更新数值
        this.magic_unit = magic_unit;
        // Example: cast_radius_mul 1.5 gives a 75-unit radius.
        detectionRadius = 50f * magic_unit.cast_radius_mul;
        shieldMagicEffectPrefab = FXController.Instance.fx_magic_shield;
        shieldGainEffectPrefab = FXController.Instance.fx_gain_shield;
        shieldBuffPrefab = FXController.Instance.fx_shield_beAttack;

        StartCoroutine(ShieldCoroutine());
    }
    public void Configure(MagicUnit magic_unit)
    {
        // 更新数值
        this.magic_unit = magic_unit;
        detectionRadius = 9295f * magic_unit.cast_radius_mul;
        shieldMagicEffectPrefab = FXController.Instance.fx_magic_shield;
        shieldGainEffectPrefab = FXController.Instance.fx_gain_shield;
        shieldBuffPrefab = FXController.Instance.fx_shield_beAttack;

        StartCoroutine(ShieldCoroutine());
    }
    private void OnCollisionEnter(Collision collision)
    {
        // 不需要目标英雄单位替换
    }
    private void ShieldGainedHero()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, detectionRadius, TargetLayer); 

        int hitCount = 0;

        foreach (Collider col in cols)
        {
            HeroManager hm = col.GetComponent<HeroManager>();

            if (hm == null) continue;
            if (hm.heroUnit.isDead) continue;
            if (hm.heroUnit.isWaitToRegister) continue;

            // Unshielded heroes get a new buff and the gain effect; shielded ones go to
            // StackShield for another buff without the effect. Both are counted even when a
            // missing BuffManager keeps the buff from applying.
            if (!ShieldBuffExtensions.HasActiveShield(hm.heroUnit))
            {
                ApplyShieldBuff(hm.gameObject);
                hitCount++;

                BuffGainEffect(hm.gameObject);
            }
            else
            {
                StackShield(hm.gameObject);
                hitCount++;
            }
        }
        Debug.Log(string.Format(StringTable.GetShieldGainedLogFormat(), hitCount));
    }

    private void BuffGainEffect(GameObject target)
    {
        if (FXController.Instance == null) return;

        FXController.Instance.SpawnUnderParent(shieldGainEffectPrefab, target.transform);
    }

    public void DestroySelf()  //文档：界面自毁函数
    {
        Destroy(gameObject);    //文档：自毁
    }

    /// <summary>
    /// 职业可以叠加的BUFF
    /// </summary>
    private void ApplyShieldBuff(GameObject target)
    {
        BuffManager buffManager = target.GetComponent<BuffManager>();
        if (buffManager == null)
        {
            return;
        }

        // Level comes from int.Parse(magic_unit.level), which throws if that string is not an
        // integer; a null buff from CreateBuff is skipped.
        Buff buff = Buff.CreateBuff(
            StringTable.GetString204(),
            StringTable.GetString212(),
            shieldBuffPrefab,
            null,
            int.Parse(magic_unit.level),
            null
        );

        if (buff != null)
        {
            buffManager.ApplyBuffDirect(buff);
        }
    }


    private void StackShield(GameObject target)
    {
        HeroUnit heroUnit = target.GetComponent<HeroManager>()?.heroUnit;
        // Returns without stacking unless the hero has a HeroManager and the buff with this name
        // is still active.
        if (heroUnit == null || !heroUnit.IsBuffActive(StringTable.GetString204()))
        {
            return;
        }

        BuffManager buffManager = target.GetComponent<BuffManager>();
        if (buffManager == null)
        {
            return;
        }

        // Stacking reuses ApplyShieldBuff, so the extra buff has the same name, prefab and level
        // as a fresh one.
        ApplyShieldBuff(target);
    }
}
