/*
 * Holds a grabbed hero in its held animation until it has been released and has landed. The
 * constructor passes StartWorking, Tick and StopWorking to Bind; the other methods only set or
 * clear brain.isWorking.
 */
using System;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class HeroGrabbedState : HeroStateBase
{
    private Brain brain;
    private FSM fsm;
    private HeroManager heroManager;

    public HeroGrabbedState(FSM fsm)
    {
        this.fsm = fsm;
        this.heroManager = fsm.heroManager;
        this.brain = fsm.brain;
        Bind(StartWorking, Tick, StopWorking);
    }
    /// <summary>
    /// The animation depends on whether the hero is a child. HeroManager clears isGrab in
    /// ReleaseThrow and sets isGround on touching the ground-tagged object, so a thrown hero stays
    /// here while airborne, then goes to the child state if it is a child and to patrol otherwise.
    /// </summary>
    public void Tick()
    {
        if (this.heroManager.heroUnit.isChild)
        {
            this.heroManager.AnimatorHelp.Play(Strings.StringTable.bxx());
        }
        else
        {
            this.heroManager.AnimatorHelp.Play(Strings.StringTable.clb());
        }
        if (!this.heroManager.isGrab)
        {
            if (this.heroManager.isGround)
            {
                if (this.heroManager.heroUnit.isChild)
                {
                    this.fsm.ChangeState(NpcBehavior.child);
                    return;
                }
                this.fsm.ChangeState(NpcBehavior.patrol);
            }
        }
    }
    public void StopWorking()
    {
        this.brain.isWorking = false;
    }

    public void HaltWorking()
    {
        this.brain.isWorking = false;
    }
    public void StartWorking()
    {
        this.brain.isWorking = true;
    }
    public void PauseWorking()
    {
        this.brain.isWorking = false;
    }
    public void ClearWorking()
    {
        this.brain.isWorking = false;
    }
    public void ResumeWorking()
    {
        this.brain.isWorking = true;
    }
    public void SuspendWorking()
    {
        this.brain.isWorking = false;
    }
}
