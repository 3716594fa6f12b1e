/*
 * Implements a stun as a Buff that freezes a creature's animation, shows a stun effect object
 * parented under it, and lowers its move and attack speed stats through recorded modifiers.
 * AttachUnit runs the base attach and then ApplyStunEffect for the stat side, while OnApply
 * handles the animator and the visual effect. OnExpire undoes both: it destroys the effect,
 * restores the animator from the attack speed stat, then removes the exact modifiers that were
 * recorded. The two modifier fields carry JsonProperty so Newtonsoft.Json includes them when the
 * buff is serialized.
 */
using Newtonsoft.Json;
using Strings;
using UnityEngine;

[System.Serializable]
public class StunBuff : Buff
{
    public GameObject stunEffectPrefab;
    public GameObject buff_effect;
    /// <summary>
    /// Amount this buff added to the stat keyed by GetString293; zero means nothing is currently
    /// applied, which RemoveStunEffect relies on to skip removal.
    /// </summary>
    [JsonProperty] private float appliedMoveSpeedModifier;
    [JsonProperty] private float appliedAttackSpeedModifier;

    private void SetAnimatorSpeed(Animator animator, float value)
    {
        // Zero writes "Slow" as 0; any other value below 1 is raised to 1, so 0.5 becomes 1 while
        // 2.7 stays 2.7.
        if (value == 0)
        {
            animator.SetFloat("Slow", 0);
            return;
        }
        
        float clampedValue = value < 1 ? 1 : value;
        animator.SetFloat("Slow", clampedValue);
    }
    public override void AttachUnit(MemberUnit a)
    {
        base.AttachUnit(a);
        ApplyStunEffect();
    }
    public StunBuff(float duration, bool isStackable=false, int maxStacks = 1, GameObject stunEffectPrefab = null)
    {
        this.buffId = StringTable.GetString207();
        this.buffName = "기절";
        this.duration = duration;
        this.isPermanent = false;
        this.isPositive = false;
        this.isStackable = isStackable;
        this.maxStacks = maxStacks;
        this.stunEffectPrefab = stunEffectPrefab;

        // When no prefab is passed, the effect falls back to the one held by
        // FXController.Instance.
        if (stunEffectPrefab == null)
            this.stunEffectPrefab = FXController.Instance.fx_buff_stun;
    }

    public override void OnExpire()
    {
        base.OnExpire();
        if(TownMng.Instance.GetCachedObject(targetGuid) != null)
        {
            GameObject creature = TownMng.Instance.GetCachedObject(targetGuid);            
            if (creature != null)
            {
                CreatureManager creatureturnObject = creature.GetComponent<CreatureManager>();
                if(creatureturnObject != null)
                {
                    if (buff_effect != null)
                        UnityEngine.Object.Destroy(buff_effect);
                }
                
                Animator animator = creature.GetComponent<Animator>();
                if (animator != null)
                {
                    // Resetting speed to 1 undoes the freeze that OnApply set by writing speed 0.
                    animator.speed = 1;
                    if(creatureturnObject != null)
                    {
                        if(creatureturnObject is HeroManager)
                        {
                            HeroManager hero = (HeroManager)creatureturnObject;
                            // The attack speed stat times 1.8 drives "Slow"; a stat of 0.5 gives
                            // 0.9, which SetAnimatorSpeed raises to 1.
                            float attackSpeed2 = hero.heroUnit.ComputeScaledStat(StringTable.GetString294()) * 1.8f;
                            SetAnimatorSpeed(animator, attackSpeed2);
                            // Only heroes get their behavior tree refreshed here; monsters just
                            // get the animator value.
                            hero.RefreshBehaviorTree();
                        }
                        else if(creatureturnObject is MonsterManager)
                        {
                            MonsterManager monster = (MonsterManager)creatureturnObject;
                            float attackSpeed2 = monster.monsterUnit.ComputeScaledStat(StringTable.GetString294())*1.8f;
                            SetAnimatorSpeed(animator, attackSpeed2);    
                        }
                    }
                    else
                    {
                        // A creature with no CreatureManager gets "Slow" set to 1.
                        SetAnimatorSpeed(animator, 1);
                    }
                    
                }
            }
            // This runs after the animator value above was computed, so that computation still
            // read the stat with this buff's attack speed modifier in place.
            RemoveStunEffect();
        }
    }
    private void RemoveStunEffect()
    {
        if (TownMng.Instance.GetCachedObject(targetGuid) == null)
            return;

        // Each modifier is removed with the exact recorded value and buffId, then zeroed so a
        // repeated call removes nothing.
        if (appliedMoveSpeedModifier != 0)
        {
            TownMng.Instance.GetMemberUnit(targetGuid).RemoveExactModifier(StringTable.GetString293(), appliedMoveSpeedModifier, BuffSource.Buff, buffId);
            appliedMoveSpeedModifier = 0;
        }
        if (appliedAttackSpeedModifier != 0)
        {
            TownMng.Instance.GetMemberUnit(targetGuid).RemoveExactModifier(StringTable.GetString294(), appliedAttackSpeedModifier, BuffSource.Buff, buffId);
            appliedAttackSpeedModifier = 0;
        }
    }
    public override void OnApply(MemberUnit a)
    {
        GameObject temp = TownMng.Instance.GetCachedObject(targetGuid);
        if (temp != null)
        {
            Animator animator = temp.GetComponent<Animator>();
            
            if (animator != null)
            { 
                // Speed 0 freezes the animator and "Slow" is set to 0 alongside it.
                animator.speed = 0f;
                SetAnimatorSpeed(animator, 0);
            }
            CreatureManager creature = temp.GetComponent<CreatureManager>();
            
            // The buff_effect null check stops repeated OnApply calls from spawning a second
            // effect; the instance is parented to the creature and moved to its "MidPoint" child.
            if (stunEffectPrefab != null && creature != null && buff_effect == null)
            {
                buff_effect = UnityEngine.Object.Instantiate(stunEffectPrefab, temp.transform.position, Quaternion.identity);
                buff_effect.transform.SetParent(temp.transform);
                buff_effect.transform.position = temp.transform.Find("MidPoint").position;
            }
            
        }
    }
    private void ApplyStunEffect()
    {
        if (TownMng.Instance.GetMemberUnit(targetGuid) == null)
            return;
        // Clearing first keeps a repeated call from stacking another -1 onto each stat.
        RemoveStunEffect();
        appliedMoveSpeedModifier = -1f;
        appliedAttackSpeedModifier = -1f;
        TownMng.Instance.GetMemberUnit(targetGuid).AddCappedModifier(StringTable.GetString293(), appliedMoveSpeedModifier, BuffSource.Buff, buffId);
        TownMng.Instance.GetMemberUnit(targetGuid).AddCappedModifier(StringTable.GetString294(), appliedAttackSpeedModifier, BuffSource.Buff, buffId);
        var monster = (TownMng.Instance.GetCachedObject(targetGuid).GetComponent<MonsterManager>());
        var action = 
            (TownMng.Instance.GetCachedObject(targetGuid).GetComponent<MonsterAction>());
        // Only a monster whose monsterID equals GetString295 and which has a MonsterAction is told
        // to stop moving.
        if (monster != null && monster.monsterID == StringTable.GetString295() && action != null)
        {
            action.StopMoving();
        }
    }
    public override void TickAndExpire()
    {
        base.TickAndExpire();
    }
}
