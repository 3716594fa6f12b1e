/*
 * Plays a hero's level-up in the hero FSM. Entry spawns the level-up effect at the bubble anchor
 * and plays the level-up animation once, the update step does nothing, and the animation's end
 * callback returns the hero to patrol. Exit clears the brain's working flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TextCore;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;

// 命名空间过混淆
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class LevelUpState : HeroStateBase
{
    Brain brain;
    FSM fsm;
    HeroManager hero;
    BehaviorTree behaviorTree;

    private void OnLevelUpAnimationEnd()
    {
        // The state may have changed while the animation played, so only a hero still in levelup
        // is sent to patrol.
        if (hero.fsm.currentState == hero.fsm.states[NpcBehavior.levelup])
        {
            hero.fsm.ChangeState(NpcBehavior.patrol);
        }
    }

    public void OnUpdateIdle()
    {

    }
    public void EnterLevelUp()
    {
        brain.isWorking = true;
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_lvup, hero.bubbleAnchor, 15f);
        hero.AnimatorHelp.PlayOnce(Strings.StringTable.LevelUpAnimName(), OnLevelUpAnimationEnd, true);
        // A child leaves for patrol at once, after the effect and animation have already been
        // started.
        if (hero.heroUnit.isChild == true)
        {
            hero.fsm.ChangeState(NpcBehavior.patrol);
        }
    }
    public void ExitLevelUp()
    {
        brain.isWorking = false;
    }
    public LevelUpState(FSM owner)
    {
        fsm = owner;
        hero = owner.heroManager;
        brain = owner.brain;
        behaviorTree = hero.GetComponent<BehaviorTree>();
        Bind(EnterLevelUp, OnUpdateIdle, ExitLevelUp);
    }
}
