/*
 * A harmful, non-permanent buff limited to one stack that puts its target into fear. Attaching it
 * finds the target's scene object by guid and switches a hero's FSM to its fear state, or a
 * non-boss monster's AI to its fear state. Applying it spawns an optional effect under the target
 * and shows a fear emoji, and expiry destroys the emoji and the effect.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using Strings;
using UnityEngine;

[Serializable]
public class FearBuff : Buff
{
    private GameObject currentFearEffect;
    
    public GameObject fearEffectPrefab;

    public override void AttachUnit(MemberUnit target)
    {
        base.AttachUnit(target);
        // While isRestoring is set only the base attach runs, so the target is not forced into the
        // fear state again.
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

        // Boss monsters keep their current AI state and only get the visual effects from OnApply.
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
        
        // currentFearEffect guards against a second spawn, so applying the same buff instance
        // again adds no extra effect.
        if (fearEffectPrefab != null && currentFearEffect == null)
        {
            currentFearEffect = GameObject.Instantiate(fearEffectPrefab, targetObject.transform.position, Quaternion.identity);
            // Parenting and zeroing the local position keep the effect centred on the target as it
            // moves.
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
        // The same id HeroFearState looks up to read its countdown from this buff's duration.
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
        // Uses targetGuid, the guid kept by the base buff, since OnExpire receives no target.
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
        
        // The effect is destroyed even when the target object is no longer found, and the field is
        // cleared so a later OnApply on this instance can spawn a new one.
        if (currentFearEffect != null)
        {
            GameObject.Destroy(currentFearEffect);
            currentFearEffect = null;
        }
    }
}
