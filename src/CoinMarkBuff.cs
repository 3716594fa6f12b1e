/*
 * Debuff that marks a unit for a coin payout. While active, an effect object is attached to a
 * child of the target. When it expires on a monster whose kind is not theif, it spawns an item
 * worth coinCount × coinMarkMult × coinBonusMult at the monster's position and destroys the
 * effect. It is created as a permanent, non-stacking, single-stack buff, falling back to
 * FXController's coin-mark effect when no prefab is passed.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Strings;
using UnityEngine;

[Serializable]
public class CoinMarkBuff : Buff
{
    public int coinCount;
    public float coinMarkMult;
    /// <summary>
    /// Extra multiplier applied on expiry. It defaults to 1, so it has no effect unless set.
    /// </summary>
    public float coinBonusMult = 1f;
    private GameObject currentCoinMarkEffect;
    public GameObject coinMarkEffectPrefab;

    /// <summary>
    /// Adds nothing to the base attach behaviour.
    /// </summary>
    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
    }
    public override void OnExpire()
    {
       
        GameObject targetObject = TownMng.Instance.GetCachedObject(targetGuid);
        MonsterManager monsterManager = targetObject != null ? targetObject.GetComponent<MonsterManager>() : null;

        // Only monsters still present in the object cache pay out. Units without a MonsterManager
        // and thief-kind monsters get nothing.
        if (TownMng.Instance.GetCachedObject(targetGuid) != null && monsterManager != null && monsterManager.monsterType != MonsterKind.theif)
        {
            // The product is truncated by the int cast. For example, 10 × 1.25 × 1 = 12.5 spawns
            // 12, and 10 × 1.5 × 1 spawns 15.
            TownMng.Instance.SpawnItem(StringTable.GetString284(), (int)(coinCount * coinMarkMult * coinBonusMult), TownMng.Instance.GetCachedObject(targetGuid).transform.position, monsterManager.monsterUnit.id, StringTable.GetString114());
        }

        
        // The effect is removed whether or not a payout happened.
        if (currentCoinMarkEffect != null)
        {
            GameObject.Destroy(currentCoinMarkEffect);
            currentCoinMarkEffect = null;
        }
    }
    
    public override void OnApply(MemberUnit target)
    {
        // Repeated applies create at most one effect, and a missing prefab or a target absent from
        // the cache creates none.
        if (coinMarkEffectPrefab != null && currentCoinMarkEffect == null)
        {
            GameObject targetObject = TownMng.Instance.GetCachedObject(target.guid);
            if (targetObject != null)
            {
                currentCoinMarkEffect = GameObject.Instantiate(coinMarkEffectPrefab, targetObject.transform.position, Quaternion.identity);
                // The effect is reparented under a named child of the target and zeroed locally,
                // so it follows that child as it moves.
                currentCoinMarkEffect.transform.SetParent(targetObject.transform.Find(StringTable.GetString287()));
                currentCoinMarkEffect.transform.localPosition = Vector3.zero;
            }
        }
    }
    
    /// <summary>
    /// Stacking defers to the base class; with maxStacks 1 there is nothing further to add.
    /// </summary>
    public override void IncreaseStack()
    {
        base.IncreaseStack();
    }

    public CoinMarkBuff(int coinCount, float coinMarkMult, GameObject coinMarkEffectPrefab = null)
    {
        this.buffId = StringTable.GetString206();
        this.buffName = StringTable.GetString288();
        this.isPositive = false;
        this.coinCount = coinCount;
        this.coinMarkMult = coinMarkMult;

        this.isPermanent = true; // 영구 지속
        this.isStackable = false; // 스택 불가
        this.maxStacks = 1; // 1회 적중
        this.coinMarkEffectPrefab = coinMarkEffectPrefab;
        if (coinMarkEffectPrefab == null)
        {
            this.coinMarkEffectPrefab = FXController.Instance.fx_buff_coin_mark;
        }
    }
}
