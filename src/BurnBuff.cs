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
    [JsonProperty]
    double nextDamageTime;
    [JsonProperty]
    float damagePerTick;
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
        if (burnEffectPrefab != null && currentBurnEffect == null && targetObject != null)
        {
            
            currentBurnEffect = GameObject.Instantiate(burnEffectPrefab, targetObject.transform.position, Quaternion.identity);
            currentBurnEffect.transform.SetParent(targetObject.transform);

            var gauge = targetObject.GetComponents<MonoBehaviour>().OfType<ISpriteHeight>().FirstOrDefault();
            if (gauge != null)
            {
                var height_ = gauge.SpriteHeight;
                currentBurnEffect.transform.localPosition = Vector3.zero;
                currentBurnEffect.transform.position = currentBurnEffect.transform.position + new Vector3(0, height_ / 5, 0);
            }
        }
    }

    public override void IncreaseStack()
    {
        if (currentStacks < maxStacks)
        {
            currentStacks++;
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
       
        nextDamageTime = GameTime.CurrentTime + damageInterval * GameTime.GameTimeScale;
    }

    public override void TickAndExpire()
    {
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
}[Serializable]
public class CoinMarkBuff : Buff
{
    public int coinCount;
    public float coinMarkMult;
    public float coinBonusMult = 1f;
    private GameObject currentCoinMarkEffect;
    public GameObject coinMarkEffectPrefab;

    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
    }
    public override void OnExpire()
    {
       
        GameObject targetObject = TownMng.Instance.GetCachedObject(targetGuid);
        MonsterManager monsterManager = targetObject != null ? targetObject.GetComponent<MonsterManager>() : null;

        if (TownMng.Instance.GetCachedObject(targetGuid) != null && monsterManager != null && monsterManager.monsterType != MonsterKind.theif)
        {
            TownMng.Instance.SpawnItem(StringTable.GetString284(), (int)(coinCount * coinMarkMult * coinBonusMult), TownMng.Instance.GetCachedObject(targetGuid).transform.position, monsterManager.monsterUnit.id, StringTable.GetString114());
        }

        
        if (currentCoinMarkEffect != null)
        {
            GameObject.Destroy(currentCoinMarkEffect);
            currentCoinMarkEffect = null;
        }
    }
    
    public override void OnApply(MemberUnit target)
    {
        if (coinMarkEffectPrefab != null && currentCoinMarkEffect == null)
        {
            GameObject targetObject = TownMng.Instance.GetCachedObject(target.guid);
            if (targetObject != null)
            {
                currentCoinMarkEffect = GameObject.Instantiate(coinMarkEffectPrefab, targetObject.transform.position, Quaternion.identity);
                currentCoinMarkEffect.transform.SetParent(targetObject.transform.Find(StringTable.GetString287()));
                currentCoinMarkEffect.transform.localPosition = Vector3.zero;
            }
        }
    }
    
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
[Serializable]
public class FearBuff : Buff
{
    private GameObject currentFearEffect;
    
    public GameObject fearEffectPrefab;

    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
        if (isRestoring)
        {
            return;
        }
        if (target == null)
        {
            return;
        }
        
        GameObject targetObject = TownMng.Instance.GetCachedObject(target.guid);
        if (targetObject == null)
        {
            return;
        }

        
        if (targetObject.GetComponent<HeroManager>() != null)
        {
            targetObject.GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.fear);
        }

        if (targetObject.GetComponent<MonsterManager>() != null && !targetObject.GetComponent<MonsterManager>().monsterUnit.isBoss)
        {
            targetObject.GetComponent<MonsterManager>().ai.ChangeState(MonsterState.fear);
        }
    }
    
    public override void OnApply(MemberUnit target)
    {
        if (target == null)
        {
            return;
        }
        
        GameObject targetObject = TownMng.Instance.GetCachedObject(target.guid);
        if (targetObject == null)
        {
            return;
        }
        
        if (fearEffectPrefab != null && currentFearEffect == null)
        {
            currentFearEffect = GameObject.Instantiate(fearEffectPrefab, targetObject.transform.position, Quaternion.identity);
            currentFearEffect.transform.SetParent(targetObject.transform);
            currentFearEffect.transform.localPosition = Vector3.zero;
        }
        
        // 이모지도 생성
        if (targetObject.GetComponent<HeroManager>() != null)
        {
            targetObject.GetComponent<HeroManager>().SetEmoji(FXController.Instance.fx_emoji_fear);
        }
        if (targetObject.GetComponent<MonsterManager>() != null)
        {
            targetObject.GetComponent<MonsterManager>().ShowEmojiFromTop(FXController.Instance.fx_emoji_fear);
        }
    }

    public FearBuff(float duration, GameObject fearEffectPrefab = null)
    {
        this.buffId = StringTable.GetString201();
        this.buffName = StringTable.GetString289();
        this.duration = duration;
        this.isPermanent = false;
        this.isPositive = false;
        this.maxStacks = 1;
        this.fearEffectPrefab = fearEffectPrefab;
    }

    public override void OnExpire()
    {
        base.OnExpire();
        GameObject targetObject = TownMng.Instance.GetCachedObject(targetGuid);
        if (targetObject != null)
        {
            if (targetObject.GetComponent<HeroManager>() != null && targetObject.GetComponent<HeroManager>().emoji != null)
            {
                GameObject.Destroy(targetObject.GetComponent<HeroManager>().emoji);
            }
            if (targetObject.GetComponent<MonsterManager>() != null && targetObject.GetComponent<MonsterManager>().emoji != null)
            {
                GameObject.Destroy(targetObject.GetComponent<MonsterManager>().emoji);
            }
        }
        
        if (currentFearEffect != null)
        {
            GameObject.Destroy(currentFearEffect);
            currentFearEffect = null;
        }
    }
}
