/*
 * A freezing debuff. Attaching it adds a recorded -1 capped modifier to the target's speedMove and
 * speedAttack; applying it stops the target's Animator and spawns an ice effect parented to the
 * creature. OnExpire removes exactly the recorded modifiers, destroys the effect, resets animator
 * speed and recomputes attack speed, and a hero's current FSM state is exited and re-entered so it
 * restarts with normal speed. The recorded amounts are JSON-serialised so a loaded buff can still
 * undo what it wrote.
 */
using System.Collections.Generic;using System;using System.Threading.Tasks;using System.Linq;using Random = System.Random;using Newtonsoft.Json;
using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using BehaviorDesigner.Runtime;

[System.Serializable]
public class FrozenBuff : Buff
{
    /// <summary>
    /// Static, so every instance uses the same buffName.
    /// </summary>
    public static string FrozenBuffName = "Frozen";
    public GameObject frozenEffectPrefab;
    public GameObject buff_effect;

    // 内部追踪：为了在取消时精确回滚，我们记录本次实际写入的速度修改量
    [JsonProperty] private float appliedMoveSpeedModifier;
    /// <summary>
    /// A value of zero means nothing is applied for that stat, which lets ClearMemberSpeed skip the
    /// removal.
    /// </summary>
    [JsonProperty] private float appliedAttackSpeedModifier;

    public override void TickAndExpire()
    {
        base.TickAndExpire();
    }


    /// <summary>
    /// Writes the Animator parameter: 0 freezes, and other values below 1 are raised to 1, so 0.5
    /// gives 1 while 1.5 stays 1.5.
    /// </summary>
    private void SetAnimationSpeed(Animator animator, float useFrozen)
    {
        if(useFrozen == 0)
        {
            animator.SetFloat("FinalAnimSpeedMultiplier", 0);
            return;
        }

        float baseMultiplier = useFrozen < 1 ? 1 : useFrozen;
        animator.SetFloat("FinalAnimSpeedMultiplier", baseMultiplier);
    }

    private void UpdateMemberSpeed()
    {
        if (TownMng.Instance.GetMemberUnit(targetGuid) == null)
        {
            return;
        }
        // Clearing first means a repeated attach replaces the earlier pair of modifiers instead of
        // stacking a second -1 on each stat.
        ClearMemberSpeed();

        // A fixed -1 per stat, stored so that removal can later match the exact amount.
        appliedMoveSpeedModifier = -1;
        appliedAttackSpeedModifier = -1;



        TownMng.Instance.GetMemberUnit(targetGuid).AddCappedModifier("speedMove", appliedMoveSpeedModifier, BuffSource.Buff, buffId);
        TownMng.Instance.GetMemberUnit(targetGuid).AddCappedModifier("speedAttack", appliedAttackSpeedModifier, BuffSource.Buff, buffId);



        MonsterManager monsterManager = TownMng.Instance.GetCachedObject(targetGuid).GetComponent<MonsterManager>();
        MonsterAction monsterAction = TownMng.Instance.GetCachedObject(targetGuid).GetComponent<MonsterAction>();

        if(monsterManager != null)
        {
            // Only a monster whose monsterID equals this table string, and that has a
            // MonsterAction, is told to stop moving.
            if(monsterManager.monsterID == Strings.StringTable.GetString295() && monsterAction != null)
            {
                monsterAction.StopMoving();
            }
        }
    }

    public override void AttachUnit(MemberUnit targetUnit)
    {
        base.AttachUnit(targetUnit);

        // Speed modifiers are set at attach time; the animation freeze and the effect come from
        // OnApply.
        UpdateMemberSpeed();


    }

    public FrozenBuff(float duration, bool isStackable = false, int maxStacks = 1, GameObject frozenEffectPrefab = null)
    {
        buffId = Buff.FrozenBuffId;
        buffName = FrozenBuff.FrozenBuffName;
        this.duration = duration;
        isPositive = false;
        isPermanent = false;
        this.isStackable = isStackable;
        this.maxStacks = maxStacks;
        this.frozenEffectPrefab = frozenEffectPrefab;
        // With no prefab given, FXController's frozen effect is used, so FXController.Instance
        // must exist when the buff is built.
        if (frozenEffectPrefab == null)
        {
            this.frozenEffectPrefab = FXController.Instance.fx_buff_frozen;
        }
    }

    public override void OnExpire()
    {
        base.OnExpire();
        // Runs even without a scene object, but ClearMemberSpeed itself returns early in that case
        // and keeps the recorded amounts.
        ClearMemberSpeed(); // 清理速度改动

        if (TownMng.Instance.GetCachedObject(targetGuid) != null)
        {
            GameObject creature = TownMng.Instance.GetCachedObject(targetGuid);

            if (creature != null)
            {
                CreatureManager manager = creature.GetComponent<CreatureManager>();

                // 如果有特效事件时移除特效
                if (manager != null && (buff_effect != null))
                {
                    // The same CreatureManager condition guards creation in OnApply, so an effect
                    // is removed only where one could have been made.
                    GameObject.Destroy(buff_effect);
                }


                Animator animator = creature.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.speed = 1;

                    if (manager != null)
                    {
                        if (manager is HeroManager)
                        {
                            HeroManager heroManager = (HeroManager)manager;
                            // Recomputes attack speed now that the modifiers are gone, then
                            // matches the attack animation to it.
                            heroManager.heroUnit.ComputeScaledStat("speedAttack");
                            heroManager.MatchAttackAnimSpeed();
                            // change status
                            if (heroManager.fsm != null)
                            {
                                if (heroManager.fsm.currentState != null)
                                {
                                    HeroStateBase state = heroManager.fsm.currentState;
                                    // Exits and re-enters the current state directly, without
                                    // ChangeState, so the hero keeps its behavior but restarts it
                                    // with the restored speeds.
                                    state.OnExit();
                                    state.OnEnter();
                                }
                            }
                        }
                        else if (manager is MonsterManager)
                        {
                            ((MonsterManager)manager).monsterUnit.ComputeScaledStat("speedAttack");
                            // Monsters and objects without a manager get the animation parameter
                            // back at 1.
                            SetAnimationSpeed(animator, 1f);
                        }
                    }
                    else
                    {
                        SetAnimationSpeed(animator, 1f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works from targetGuid, not from the parameter. Setting both the Animator's global speed and
    /// the parameter to 0 stops playback either way.
    /// </summary>
    public override void OnApply(MemberUnit targetUnit)
    {
        GameObject creature = TownMng.Instance.GetCachedObject(targetGuid);

        if (creature != null)
        {
            Animator animator = creature.GetComponent<Animator>();
            if (animator != null)
            {
                animator.speed = 0;
                SetAnimationSpeed(animator, 0);
            }

            CreatureManager manager = creature.GetComponent<CreatureManager>();

            // buff_effect guards against spawning a second effect on a repeated apply.
            if (frozenEffectPrefab != null && manager != null && buff_effect == null)
            {
                buff_effect = GameObject.Instantiate(frozenEffectPrefab, creature.transform.position, Quaternion.identity);
                buff_effect.transform.SetParent(creature.transform);
                buff_effect.transform.localPosition = Vector3.zero; // Center the effect
            }
        }
    }

    /// <summary>
    /// Removes only amounts that are non-zero and zeroes them afterwards. Example: after an attach
    /// both fields hold -1; the first call removes both modifiers and sets the fields to 0, and a
    /// second call changes nothing.
    /// </summary>
    private void ClearMemberSpeed()
    {
        if (TownMng.Instance.GetCachedObject(targetGuid) == null)
        {
            return;
        }

        if (appliedMoveSpeedModifier != 0f)
        {
            TownMng.Instance.GetMemberUnit(targetGuid).RemoveExactModifier("speedMove", appliedMoveSpeedModifier, BuffSource.Buff, buffId);
            appliedMoveSpeedModifier = 0f;
        }

        if (appliedAttackSpeedModifier != 0f)
        {
            TownMng.Instance.GetMemberUnit(targetGuid).RemoveExactModifier("speedAttack", appliedAttackSpeedModifier, BuffSource.Buff, buffId);
            appliedAttackSpeedModifier = 0f;
        }
    }
}
