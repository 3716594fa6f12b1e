/*
 * A stacking damage-over-time buff. On each tick and each added stack, it hits the target for
 * damagePerTick times the stack count, doubled for a HeroManager and tripled for a MonsterManager.
 * The target is looked up again by guid through TownMng each time, so a target missing from the
 * cache takes no damage, but the timer still moves on. AttachUnit starts the tick clock, OnApply
 * hangs one fire effect on the target and OnExpire removes it.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Strings;
using UnityEngine;


[Serializable]
public class BurnBuff : Buff
{
    private GameObject currentBurnEffect;
    
    public GameObject burnEffectPrefab;
    /// <summary>
    /// A point on GameTime.CurrentTime; each reschedule adds damageInterval times
    /// GameTime.GameTimeScale.
    /// </summary>
    [JsonProperty]
    double nextDamageTime;
    [JsonProperty]
    float damagePerTick;
    /// <summary>
    /// The full duration that IncreaseStack scales down from.
    /// </summary>
    [JsonProperty]
    float baseDuration;
    [JsonProperty]
    double damageInterval = 1d;
    
    public BurnBuff(float duration, float damagePerTick, bool isStackable = false, int maxStacks = 1, GameObject burnEffectPrefab = null)
    {
        this.buffId = StringTable.GetString199();
        this.buffName = StringTable.GetString274();
        this.isPositive = false;
        this.baseDuration = duration;
        this.duration = duration;
        this.isPermanent = false;
        this.isStackable = isStackable;
        this.maxStacks = maxStacks;
        this.damagePerTick = damagePerTick;
        this.burnEffectPrefab = burnEffectPrefab;
        if (burnEffectPrefab == null)
        {
            // With no prefab given, the shared burn effect from FXController is used.
            this.burnEffectPrefab = FXController.Instance.fx_buff_burn;
        }
    }

    // 버프 제거시 불 효과 제거
    public override void OnExpire()
    {
        base.OnExpire();
        if (currentBurnEffect != null)
        {
            GameObject.Destroy(currentBurnEffect);
            currentBurnEffect = null;
        }
    }

    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
        nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale;
    }

    public override void OnApply(MemberUnit target)
    {
        GameObject targetObject = TownMng.Instance.GetCachedObject(target.guid);
        // Only one effect is made per buff, and only while the target's object is in the cache.
        if (burnEffectPrefab != null && currentBurnEffect == null && targetObject != null)
        {
            
            currentBurnEffect = GameObject.Instantiate(burnEffectPrefab, targetObject.transform.position, Quaternion.identity);
            currentBurnEffect.transform.SetParent(targetObject.transform);

            var gauge = targetObject.GetComponents<MonoBehaviour>().OfType<ISpriteHeight>().FirstOrDefault();
            if (gauge != null)
            {
                var height_ = gauge.SpriteHeight;
                currentBurnEffect.transform.localPosition = Vector3.zero;
                // With a sprite height of 5, the effect sits 1 unit above the target's origin.
                currentBurnEffect.transform.position = currentBurnEffect.transform.position + new Vector3(0, height_ / 5, 0);
            }
        }
    }

    public override void IncreaseStack()
    {
        if (currentStacks < maxStacks)
        {
            currentStacks++;
            // Each stack takes one thirty-fifth of the base off the duration, with 0.4 as the
            // floor: base 10 at 2 stacks gives 10 × 34 / 35 ≈ 9.71.
            duration = baseDuration * (35 - currentStacks + 1) / 35f; 
            if (duration < 0.4f)
            {
                duration = 0.4f; 
            }
            if (!isPermanent)
            {
                remainingTime = duration; 
            }
        }

        
        // Each call hits at once, even when maxStacks is already reached. With damagePerTick 5 at
        // 3 stacks, a hero takes 30 and a monster 45.
        GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObj != null)
        {
            if (targetObj.GetComponent<HeroManager>() != null)
            {
                
                targetObj.GetComponent<HeroManager>().ReceiveDamage(damagePerTick * currentStacks * 2f,0,0,Vector3.zero);
            }
            else if (targetObj.GetComponent<MonsterManager>() != null)
            {
                
                targetObj.GetComponent<MonsterManager>().TakeDamage(damagePerTick * currentStacks * 3f,null,0,0,Vector3.zero,StringTable.GetString154(),false);
            }
        }
       
        // The immediate hit restarts the interval, so the next tick comes one full interval later.
        nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale;
    }

    public override void TickAndExpire()
    {
        // The base class runs its own tick first; damage then falls only once the scheduled time
        // has come.
        base.TickAndExpire();
        if (GameTime.CurrentTime >= nextDamageTime)
        {

            GameObject targetObj = TownMng.Instance.GetCachedObject(targetGuid);
            if (targetObj != null)
            {
                if (targetObj.GetComponent<HeroManager>() != null)
                {
                    
                    targetObj.GetComponent<HeroManager>().ReceiveDamage(damagePerTick * currentStacks * 2f,0,0,Vector3.zero);
                }
                else if (targetObj.GetComponent<MonsterManager>() != null)
                {
                    
                    targetObj.GetComponent<MonsterManager>().TakeDamage(damagePerTick * currentStacks * 3f, null, 0, 0, Vector3.zero,StringTable.GetString154(),false);
                }
                
            }
            nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale;
        }
    }
}
