/*
 * Runs while a hero is held. Each frame it plays the held clip, "plone" for a child and "plone1"
 * otherwise. Once the hero is neither grabbed nor airborne, it sends the state machine to child or
 * patrol and succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

public class BTGrab : Action
{
    public override void OnStart()
    {

    }

    public override TaskStatus OnUpdate()
    {
        if (GetComponent<HeroManager>().heroUnit.isChild)
        {
            GetComponent<HeroManager>().AnimatorHelp.PlayAni("plone");
        }
        else
        {
            GetComponent<HeroManager>().AnimatorHelp.PlayAni("plone1");
        }
        // Both conditions must hold. A hero that has been released but is still in the air keeps
        // returning Running.
        if (!GetComponent<HeroManager>().isGrab && GetComponent<HeroManager>().isGround)
        {
            if (GetComponent<HeroManager>().heroUnit.isChild)
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.child);
            }
            else
            {
                GetComponent<HeroManager>().fsm.Enter(NpcBehavior.patrol);
            }
            return TaskStatus.Success;
        }
        return TaskStatus.Running;
    }
}
