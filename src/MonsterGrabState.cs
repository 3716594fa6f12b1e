/*
 * Runs after a monster is released from a grab. Each update waits until the monster is free and on
 * the ground, then sends any non-thief, or a living thief, back to patrol. A dead thief spawns its
 * honor reward once, guarded by is_dropped_honor, and plays a dead animation. It also changes its
 * collider's exclude mask and destroys itself once MonsterTheif.deadTimer reaches
 * CorpseRemoveTime. brain.isWorking is true between StartWorking and StopWorking.
 */
using UnityEngine;

/// <summary>
/// 小偷怪物死亡状态：掉落荣誉奖励，并在计时结束后移除尸体
/// </summary>
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class MonsterGrabState : HeroStateBase
{
    private MonsterBrain brain;
    private MonsterFSM fsm;
    private MonsterManager monster;
    private const float CorpseRemoveTime = 600f;

    public void StopWorking() => this.brain.isWorking = false;

    public void UpdateAfterRelease()
    {
        // Nothing happens while the monster is grabbed or airborne; the check repeats every update
        // until both conditions hold.
        if (this.monster.isGrab || !this.monster.isGround)
            return;
        if (this.monster.monsterType != MonsterKind.theif)
        {
            this.fsm.SetState(MonsterState.patrol);
            return;
        }
        if (this.monster.monsterUnit.isDead)
        {
            if (!this.monster.monsterUnit.is_dropped_honor)
            {
                // Set first so that later updates, which keep reaching this branch while the
                // corpse lingers, never drop a second reward.
                this.monster.monsterUnit.is_dropped_honor = true;
                if (Random.value <= 0.97f)
                {
                    // If the current heat level's thief honor is 0, the previous level's value is
                    // used instead. This usual branch runs when Random.value ≤ 0.97. Example:
                    // honor 40 gives bounds 10 and 20, so 10 to 19 is spawned; honor 80 gives 20
                    // and 40, capped to 15 and 25.
                    int num3 = TownMng.Instance.HotLevel;
                    if (int.Parse(ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetThiefHonor()) == 0)
                        num3 = TownMng.Instance.HotLevel - 1;
                    int num4 = int.Parse(ConfigTable.Get(num3.ToString()).GetThiefHonor()) / 4;
                    int num5 = int.Parse(ConfigTable.Get(num3.ToString()).GetThiefHonor()) / 2;
                    if (num4 > 15)
                        num4 = 15;
                    if (num5 > 25)
                        num5 = 25;
                    TownMng.Instance.SpawnItem(Strings.StringTable.CachedString3158(), Random.Range(num4, num5), this.monster.transform.position, this.monster.monsterUnit.id.ToString(), Strings.StringTable.GetString114());
                }
                else
                {
                    int num6 = TownMng.Instance.HotLevel;
                    if (int.Parse(ConfigTable.Get(TownMng.Instance.HotLevel.ToString()).GetThiefHonor()) == 0)
                        num6 = TownMng.Instance.HotLevel - 1;
                    // Rarer branch: the bounds are the full honor and one and a half times it,
                    // capped at 100 and 150. Honor 120 gives 120 and 180, capped to 100 and 150.
                    int num7 = int.Parse(ConfigTable.Get(num6.ToString()).GetThiefHonor());
                    int num8 = Mathf.FloorToInt(int.Parse(ConfigTable.Get(num6.ToString()).GetThiefHonor()) * 1.5f);
                    if (num7 > 100)
                        num7 = 100;
                    if (num8 > 150)
                        num8 = 150;
                    TownMng.Instance.SpawnItem(Strings.StringTable.CachedString3158(), Random.Range(num7, num8), this.monster.transform.position, this.monster.monsterUnit.id.ToString(), Strings.StringTable.GetString114());
                }
                TownMng.Instance.townData.TrySpawnGoblin(this.monster.transform.position, 0.05f);
            }
            this.monster.AnimatorHelp.Play(Strings.StringTable.cmy());
            this.monster.GetComponent<CapsuleCollider>().excludeLayers = (LayerMask) 768;
            // Until the timer reaches 600, the corpse stays, and the animation and collider mask
            // are reapplied on each update.
            if (this.monster.GetComponent<MonsterTheif>().deadTimer >= CorpseRemoveTime)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, this.monster.gameObject.transform, 15f);
                this.monster.DestroySelf();
                return;
            }
        }
        else
            this.fsm.SetState(MonsterState.patrol);
    }

    public MonsterGrabState(MonsterFSM fsm)
    {
        this.fsm = fsm;
        monster = fsm.monsterManager;
        brain = fsm.brain;
        Bind(StartWorking, UpdateAfterRelease, StopWorking);
    }

    public void StartWorking() => this.brain.isWorking = true;
}
