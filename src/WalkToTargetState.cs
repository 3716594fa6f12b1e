/*
 * Hero state that walks a hero to its assigned building and enters it. Enter stops collisions with
 * the Invincible and Invisible layers and takes the building as target, or sends the FSM straight
 * to WaitToRegister when there is none. Each Update faces the hero toward the target and moves its
 * transform along x until it is within interactRange, and then calls EnterHouse. A missing target
 * or building logs a message and falls back to patrol, and nothing moves while the hero is in a
 * house.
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
public class WalkToTargetState : HeroStateBase
{
    Brain brain;
    FSM fsm;
    HeroManager hero;
    GameObject target;
    float speed;

    public WalkToTargetState(FSM owner)
    {
        fsm = owner;
        hero = owner.heroManager;
        brain = owner.brain;
        Bind(EnterWalk, UpdateWalk, ExitWalk);
    }

    public void EnterWalk()
    {
        // excludeLayers makes this collider ignore those two layers while walking.
        hero.GetComponent<Collider>().excludeLayers = LayerMask.GetMask("Invincible", "Invisible");
        brain.isWorking = true;
        if (hero.AssignedBuilding != null)
        {
            target = hero.AssignedBuilding.gameObject;
            speed = hero.heroUnit.GetStat(Strings.StringTable.GetString293()) * 0.8f;
        }
        else
            fsm.ChangeState(NpcBehavior.WaitToRegister);
        
    }
    public void ExitWalk()
    {
        brain.isWorking = false;
    }
    public void UpdateWalk()
    {
        if (target == null)
        {
            Debug.LogError(Strings.StringTable.HeroLogPrefix() + hero.gameObject.name + Strings.StringTable.MissingTargetSuffix());
            fsm.ChangeState(NpcBehavior.patrol);
            return;
        }
        if (hero.AssignedBuilding == null)
        {
            Debug.LogWarning(Strings.StringTable.HeroLogPrefix() + hero.gameObject.name + Strings.StringTable.MissingBuildingSuffix());
            fsm.ChangeState(NpcBehavior.patrol);
            return;
        }
        // While the hero is in a house, Update does nothing.
        if (hero.heroUnit.isInHouse)
        {
            return;
        }
        // The target point uses the hero's own z, so depth does not count toward the distance.
        Vector3 vector = new Vector3(target.transform.position.x, target.transform.position.y, hero.transform.position.z);
        if (Vector3.Distance(hero.transform.position, vector) < hero.heroUnit.interactRange)
        {
            hero.EnterHouse();
            return;
        }
        if (target.transform.position.x > hero.transform.position.x)
        {
            hero.transform.Find(Strings.StringTable.BodyNodeName()).localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            hero.transform.Find(Strings.StringTable.BodyNodeName()).localScale = new Vector3(-1f, 1f, 1f);
        }
        if (Vector3.Distance(hero.transform.position, vector) >= hero.heroUnit.interactRange)
        {
            speed = hero.heroUnit.GetStat(Strings.StringTable.GetString293()) * 0.8f;
            // Moves the transform directly, not the rigidbody, and along x only. Speed is re-read
            // every frame, so a stat change applies at once. For example, a stat of 10 gives a
            // speed of 8, and with a param rate of 0.25 the step is 8 × 5.5 × 1.25 = 55 units per
            // second.
            hero.transform.position = Vector3.MoveTowards(hero.transform.position, new Vector3(vector.x, hero.transform.position.y, hero.transform.position.z), speed * 5.5f * (1f + TownMng.Instance.GetParamRate(Strings.StringTable.MoveSpeedParam())) * Time.deltaTime);
            hero.AnimatorHelp.Play(Strings.StringTable.WalkAnimName());
            // The sleepy emoji is set only when no emoji is showing, so an existing one is not
            // replaced.
            if (hero.emoji == null)
            {
                hero.SetEmoji(FXController.Instance.fx_emoji_sleepy);
            }
        }
    }
}
