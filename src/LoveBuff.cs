/*
 * Charm debuff for monsters. Attaching it marks a non-boss monster as charmed and clears its
 * target, then sends it to patrol. Applying it hangs a love effect on the creature. Expiry lifts
 * the mark, clears the target again, returns the monster to patrol and destroys the effect. Every
 * step finds the creature by guid through TownMng's cache, and the monster-side work is skipped
 * when the creature is no longer there.
 */
using System;
using Newtonsoft.Json;
using Random = System.Random;

using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using TMPro;

using BehaviorDesigner.Runtime;

[System.Serializable]
public class LoveBuff : Buff
{
    public static string LoveBuffName = "Charm";
    private GameObject fx;
    public GameObject loveEffectPrefab;

    public override void IncreaseStack()
    {
        base.IncreaseStack();
    }

    public override void OnExpire()
    {
        if (TownMng.Instance.GetCachedObject(targetGuid) != null)
        {
            GameObject creature = TownMng.Instance.GetCachedObject(targetGuid);

            if (creature != null)
            {
                MonsterManager monster = creature.GetComponent<MonsterManager>();
                HeroManager hero = creature.GetComponent<HeroManager>();

                if (monster != null)
                {
                    monster.monsterUnit.isCharm = false;
                    monster.target = null;
                    monster.agent.TransitionTo(MonsterState.patrol);
                }
            }
            if (fx != null)
            {
                GameObject.Destroy(fx);
                fx = null;
            }
        }
    }

    public override void OnApply(MemberUnit targetUnit)
    {
        GameObject creature = TownMng.Instance.GetCachedObject(targetUnit.guid);
        if (creature != null)
        {
            // fx == null keeps a second apply from adding another effect. The effect is parented
            // to the creature and then moved to its centerPoint child, which must exist, or Find
            // returns null and reading its position throws.
            if (loveEffectPrefab != null && fx == null)
            {
                fx = GameObject.Instantiate(loveEffectPrefab, creature.transform.position, Quaternion.identity);
                fx.transform.SetParent(creature.transform);
                fx.transform.position = creature.transform.Find("centerPoint").position;
            }
        }
    }



    public LoveBuff(float duration, GameObject loveEffectPrefab = null)
    {
        buffId = Buff.LoveBuffId;
        buffName = LoveBuff.LoveBuffName;
        this.duration = duration;
        isPermanent = false;
        isPositive = false;
        this.loveEffectPrefab = loveEffectPrefab;
        // Without a prefab argument, the shared love effect from FXController is used.
        if (loveEffectPrefab == null)
        {
            this.loveEffectPrefab = FXController.Instance.fx_buff_love;
        }

    }

    public override void AttachUnit(MemberUnit targetUnit)
    {
        base.AttachUnit(targetUnit);

        GameObject creature = TownMng.Instance.GetCachedObject(targetGuid);

        if (creature != null)
        {
            MonsterManager monster = creature.GetComponent<MonsterManager>();
            HeroManager hero = creature.GetComponent<HeroManager>();

            if (monster != null)
            {
                // Bosses return here after the base attach, neither marked charmed nor stripped of
                // their target.
                if (monster.monsterUnit.isBoss == true)
                {
                    return;
                }
                monster.monsterUnit.isCharm = true;
                monster.target = null;
                // When restoring, the charm mark and cleared target still apply, but the patrol
                // transition is skipped.
                if (this.isRestoring)
                {
                    return;
                }
                monster.agent.TransitionTo(MonsterState.patrol);
            }
        }
    }
}
