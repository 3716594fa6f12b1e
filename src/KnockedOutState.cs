/*
 * Runs a hero's knocked-out spell in the hero FSM. Entry plays the faint animation, shows the dead
 * emoji and adds Invisible to the collider's excluded layers. After that, each update waits until
 * hp is back up to the stat read by the key HeroStatKey.maxHp uses. Reaching it starts the recover
 * animation once, and its end callback marks the hero recovered. The next update clears isDead and
 * leaves for patrol in Normal waves, or else fights the nearest living non-slave monster, falling
 * back to formation when none is left. Exit restores the collider mask and the brain flag.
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
public class KnockedOutState : HeroStateBase
{
    Brain brain;
    FSM fsm;
    HeroManager hero;
    /// <summary>
    /// Set only by OnRecovered, the recover animation's end callback; EnterFainted resets both
    /// flags on each entry.
    /// </summary>
    private bool recovered;
    private bool standingUp;
    public KnockedOutState(FSM owner)
    {
        fsm = owner;
        hero = owner.heroManager;
        brain = owner.brain;
        Bind(EnterFainted, UpdateFainted, ExitFainted);
    }
    private void OnRecovered()
    {
        recovered = true;
        hero.GetComponent<Collider>().excludeLayers = LayerMask.GetMask("Invincible");
        UnityEngine.Object.Destroy(hero.emoji);
    }

    public void EnterFainted()
    {
        brain.isWorking = true;
        recovered = false;
        standingUp = false;
        hero.AnimatorHelp.Play(Strings.StringTable.FaintAnimName());
        hero.GetComponent<Collider>().excludeLayers =  LayerMask.GetMask("Invincible", "Invisible");
        hero.SetEmoji(FXController.Instance.fx_emoji_dead);
    }
    public void UpdateFainted()
    {
        if (standingUp == false)
        {
            // standingUp keeps this from starting the recover animation again on later frames
            // while it plays.
            if (hero.heroUnit.hp >= hero.heroUnit.GetStat(Strings.StringTable.StringAt761()))
            {
                standingUp = true;
                hero.AnimatorHelp.PlayOnce(Strings.StringTable.RecoverAnimName(), OnRecovered, true);
            }
            return;
        }
        if (recovered == true)
        {
            hero.heroUnit.isDead = false;
            if (TownMng.Instance.game_mode == WaveType.Normal)
            {
                fsm.ChangeState(NpcBehavior.patrol);
                return;
            }
            GameObject value = this.FindNearestMonster();
            if (value != null)
            {
                hero.target = value;
                fsm.ChangeState(NpcBehavior.fight);
                return;
            }
            fsm.ChangeState(NpcBehavior.formation);
            return;
        }
        else
        {
            return;
        }
    }

    private GameObject FindNearestMonster()
    {
        GameObject result = null;
        float num = float.MaxValue;
        foreach (GameObject gameObject in TownMng.Instance.monsters)
        {
            // Dead and slave monsters are skipped; with none left the result stays null and the
            // hero goes to formation.
            if (!gameObject.GetComponent<MonsterManager>().monsterUnit.isDead && !gameObject.GetComponent<MonsterManager>().monsterUnit.isSlave)
            {
                float num2 = Vector3.Distance(hero.transform.position, gameObject.transform.position);
                if (num2 < num)
                {
                    num = num2;
                    result = gameObject;
                }
            }
        }
        return result;
    }

    public void ExitFainted()
    {
        brain.isWorking = false;
        hero.heroUnit.isDead = false;
        hero.GetComponent<Collider>().excludeLayers = LayerMask.GetMask("Invincible");
    }
}
