/*
 * Gives heroes near the effect a rage buff once, then removes the effect. Initialize scales the
 * radius and starts a coroutine that applies RageBuffs through each hero's BuffManager after half
 * a second.
 */
using System.Collections;
using UnityEngine;
 
public class RageMagic : MonoBehaviour
{
    public float detectionRadius = 100f; // 检测半径可调
    // 只保留英雄层级
    LayerMask heroLayer = 1 << 8;

    public MagicUnit magic_unit;

    public GameObject rageBuffPrefab;

    bool HasHit;

    public void Initialize(MagicUnit unit)
    {
        magic_unit = unit;
        // Replaces the field default: a cast_radius_mul of 2 gives 100.
        detectionRadius = 50f * unit.cast_radius_mul; // 检测半径可调
        rageBuffPrefab = FXController.Instance.fx_rage;
        StartCoroutine(DelayDamgeBuffCoroutine());
    }

    void OnCollisionEnter(Collision collision)
    {
    }
    /// <summary>
    /// The effect object is destroyed 2.5 s after Initialize.
    /// </summary>
    IEnumerator DelayDamgeBuffCoroutine()
    {
        yield return new WaitForSeconds(0.5f);

        ApplyBuffToHeroOnce();
        HasHit = true;
        yield return new WaitForSeconds(2f);
        DestroySelf();
    }
    void ApplyBuffToHeroOnce()
    {
        // 扫描圆形区域内所有 hero 层对象
        Collider[] hitColliders = Physics.OverlapSphere(
            transform.position, detectionRadius, heroLayer);
        int heroCount = 0;

        foreach (var col in hitColliders)
        {
            var hero = col.GetComponent<HeroManager>();
            if (hero == null || hero.heroUnit.isDead || hero.heroUnit.isWaitToRegister || hero.heroUnit.isChild)
            {
                continue;
            }
            // Both branches reach AddBuffCommon, so a hero already raging gets another RageBuff
            // through the same path.
            if (!hero.heroUnit.IsBuffActive(Strings.StringTable.GetString205()) )
            {
                AddBuffCommon(col.gameObject);
                heroCount++;
            }
            else
            {
                StackRage(col.gameObject);
                heroCount++;
            }

        
        }
        // The count also includes heroes without a BuffManager, who received nothing.
        Debug.Log(string.Format(Strings.StringTable.hsi(), heroCount)); // 调试用
    }
    void AddBuffCommon(GameObject target)
    {
        // 获取目标身上的 BuffManager 组件
        BuffManager buffManager = target.GetComponent<BuffManager>();
        if (buffManager == null) return;
        // level must be an integer string, or int.Parse throws and ends the scan loop.
        RageBuff buff = new RageBuff(int.Parse(magic_unit.level), null);
        if (buff != null)
        {
            buffManager.ApplyBuffDirect(buff);
        }
    }
    void StackRage(GameObject target)
    {
        HeroUnit heroUnit = target.GetComponent<HeroManager>()?.heroUnit;
        if (heroUnit != null && heroUnit.IsBuffActive(Strings.StringTable.GetString205()) && target.GetComponent<BuffManager>() != null)
        {
            AddBuffCommon(target);
        }
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
