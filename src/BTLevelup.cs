/*
 * Behavior tree action that plays a hero's level-up effect and animation, then keeps the tree in
 * Running until the animation finishes. OnStart resolves the hero, spawns the effect and starts
 * the animation with OnLevelUpAnimationEnd as its completion callback. OnUpdate polls the flag
 * that callback sets, and OnEnd writes a variable into a behavior tree once the task stops.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class BTLevelup : Action
{
    [BehaviorDesigner.Runtime.Tasks.TooltipAttribute("HeroManager组件")]
    public HeroManager Hero;
    [BehaviorDesigner.Runtime.Tasks.TooltipAttribute("升级动画是否已完成")]
    private bool isAnimationDone;
    [BehaviorDesigner.Runtime.Tasks.TooltipAttribute("是否已播放升级特效")]
    private bool isEffectPlayed;

    public override void OnStart()
    {
        if (Hero == null)
        {
            // Falls back to the HeroManager on the task's own object when none is assigned in the
            // tree.
            Hero = GetComponent<HeroManager>();
        }

        isAnimationDone = false;
        isEffectPlayed = false;

        if (FXController.Instance != null && Hero != null)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_lvup, Hero.bubbleAnchor, 15f);
            isEffectPlayed = true;
        }

        if (Hero != null)
        {
            Hero.AnimatorHelp.Play(Strings.StringTable.clt(), new System.Action(OnLevelUpAnimationEnd), true);
        }

        // Child heroes are marked done at once, so OnUpdate ends the task on its next tick without
        // waiting for the animation callback.
        if (Hero != null && Hero.heroUnit.isChild)
        {
            isAnimationDone = true;
        }
    }

    public override TaskStatus OnUpdate()
    {
        if (Hero == null)
        {
            return TaskStatus.Failure;
        }

        // Completion is reported as Failure rather than Success, so a parent composite sees this
        // task as failed once the animation ends.
        if (isAnimationDone)
        {
            return TaskStatus.Failure;
        }

        return TaskStatus.Running;
    }

    public override void OnEnd()
    {
        // Prefers the tree on the hero's object and falls back to one on the task's own object; if
        // neither exists, nothing is written.
        if (Hero != null && Hero.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>() != null)
        {
            Hero.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().SetVariableValue(Strings.StringTable.cls(), Strings.StringTable.clq());
        }
        else
        {
            BehaviorDesigner.Runtime.BehaviorTree bt = GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            if (bt != null)
            {
                bt.SetVariableValue(Strings.StringTable.cls(), Strings.StringTable.clq());
            }
        }
    }

    private void OnLevelUpAnimationEnd()
    {
        isAnimationDone = true;
    }

    public override void OnReset()
    {
        // Clearing Hero makes the next OnStart look the component up again.
        Hero = null;
        isAnimationDone = false;
        isEffectPlayed = false;
    }
}
