/*
 * Behavior Designer action that drives a boss's attack choice against the target held in its own
 * MonsterManager. OnStart caches that target, and each OnUpdate checks that it is still valid by
 * its kind (hero, monster or minion). It faces the target and, once within horizontal attack
 * range, either starts a melee swing through StartAttack or plays the teleport animation through
 * TeleportToFarthestHero. The choice depends on a cooldown timed from the last teleport and on a
 * random roll weighted by the mix of melee and ranged heroes nearby, counted by
 * MeleeHeroesOutnumberRanged. Dropping the target on failure lets the tree pick a new one.
 */
using UnityEngine;
using System.Collections;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class BTBossVampireAttack : BehaviorDesigner.Runtime.Tasks.Action {
    public SharedFloat SharedDistance;
    private GameObject currentTarget;
    public float SearchRadius = 500f;
    /// <summary>
    /// Time.time of the last teleport branch. It starts at 0, so onCooldown holds for the first
    /// AttackCooldown seconds of play.
    /// </summary>
    private float lastTeleportTime;
    public float AttackCooldown = 3f;

    public override void OnStart() {
        if (this.GetComponent<MonsterManager>().target != null) {
            this.currentTarget = this.GetComponent<MonsterManager>().target;
        }
        // Replaces the shared variable with the scaled "enemy_num" stat of this monster.
        this.SharedDistance = (SharedFloat) this.GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat("enemy_num");
    }

    public override TaskStatus OnUpdate() {
        if (this.GetComponent<MonsterManager>().monsterUnit.isDead) {
            // A dead boss keeps the task Running rather than ending it.
            return TaskStatus.Running;
        }
        else {
            float elapsed = Time.time - this.lastTeleportTime;
            bool onCooldown = elapsed < this.AttackCooldown;
            Debug.Log("cd time: " + (this.AttackCooldown - elapsed).ToString());
            if (this.currentTarget == null) {
                this.GetComponent<MonsterManager>().target = null;
                return TaskStatus.Failure;
            }
            else if (this.currentTarget != this.GetComponent<MonsterManager>().target) {
                this.currentTarget = this.GetComponent<MonsterManager>().target;
                return TaskStatus.Running;
            }
            else {
                if (this.currentTarget.GetComponent<HeroManager>() != null) {
                    HeroManager heroManager = this.currentTarget.GetComponent<HeroManager>();
                    if (!heroManager.heroUnit.isCrystal) {
                        // Non-crystal heroes are dropped when unassigned, indoors, building, dead,
                        // grabbed, at the altar, waiting to register or a child. Crystal heroes
                        // are dropped only when hp reaches zero.
                        if (this.currentTarget == null || heroManager.AssignedBuilding == null || heroManager.heroUnit.isInHouse || heroManager.fsm.currentState == heroManager.fsm.states[NpcBehavior.build] || heroManager.heroUnit.isDead || heroManager.isGrab || heroManager.heroUnit.isInAltar || heroManager.heroUnit.isWaitToRegister || heroManager.heroUnit.isChild) {
                            this.GetComponent<MonsterManager>().target = null;
                            return TaskStatus.Failure;
                        }
                    }
                    else {
                        if (this.currentTarget == null || heroManager.heroUnit.hp <= 0.0f) {
                            this.GetComponent<MonsterManager>().target = null;
                            return TaskStatus.Failure;
                        }
                    }
                }
                else if (this.currentTarget.GetComponent<MonsterManager>() != null) {
                    MonsterManager monsterManager = this.currentTarget.GetComponent<MonsterManager>();
                    if (monsterManager.fsm.currentState == monsterManager.fsm.states[MonsterState.grab] || monsterManager.monsterUnit.isDead) {
                        this.GetComponent<MonsterManager>().target = null;
                        return TaskStatus.Failure;
                    }
                    // A monster target stays valid only if this boss or that monster is charmed.
                    if (!this.GetComponent<MonsterManager>().monsterUnit.isCharm && !monsterManager.monsterUnit.isCharm) {
                        this.GetComponent<MonsterManager>().target = null;
                        return TaskStatus.Failure;
                    }
                }
                else if (this.currentTarget.GetComponent<MinionManager>() != null) {
                    MinionManager minionManager = this.currentTarget.GetComponent<MinionManager>();
                    if (minionManager.currentState == UnitState.Dead || minionManager.currentState == UnitState.Born || minionManager.minionUnit.hp <= 0.0f) {
                        this.GetComponent<MonsterManager>().target = null;
                        return TaskStatus.Failure;
                    }
                }

                // Keeps this object's own z so only the target's x and y count.
                Vector3 targetPos = new Vector3(this.currentTarget.transform.position.x, this.currentTarget.transform.position.y, this.transform.position.z);

                // Faces the target by mirroring the x scale. An equal x counts as facing left
                // (-1).
                if (this.currentTarget.transform.position.x > this.transform.position.x) {
                    this.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else {
                    this.transform.localScale = new Vector3(-1f, 1f, 1f);
                }

                // Measures horizontal distance only, less the target's capsule radius, plus a
                // margin of 4. Example: x gap 10, radius 2 gives 10 - 2 + 4 = 12, in range when
                // attackRange is above 12. The target needs a CapsuleCollider here.
                if (Vector3.Distance(new Vector3(this.transform.position.x, 0f, 0f), new Vector3(targetPos.x, 0f, 0f)) - this.currentTarget.GetComponent<CapsuleCollider>().radius + 4f < this.transform.GetComponent<MonsterManager>().monsterUnit.attackRange) {
                    // Within the cooldown after a teleport, the boss always attacks, with
                    // attackType set to point_magic.
                    if (onCooldown) {
                        this.GetComponent<MonsterManager>().attackType = AbilityKind.point_magic;
                        this.StartAttack();
                        return TaskStatus.Success;
                    }

                    bool meleeOutnumbers = this.MeleeHeroesOutnumberRanged();
                    bool useAttack;
                    // The 20% branch keeps the comparison result and the 80% branch inverts it.
                    // When melee heroes outnumber ranged ones, the boss attacks 20% of the time
                    // and teleports 80%; otherwise it attacks 80% and teleports 20%.
                    if (UnityEngine.Random.value < 0.2f) {
                        useAttack = meleeOutnumbers;
                    }
                    else {
                        useAttack = !meleeOutnumbers;
                    }

                    if (useAttack) {
                        this.StartAttack();
                        return TaskStatus.Success;
                    }
                    else {
                        this.TeleportToFarthestHero();
                        // The cooldown restarts even when TeleportToFarthestHero declines to
                        // teleport because the farthest hero is within 30 units.
                        this.lastTeleportTime = Time.time;
                        return TaskStatus.Success;
                    }
                }

                return TaskStatus.Running;
            }
        }
    }

    public void ResetAttackState() {
        MonsterManager component = this.GetComponent<MonsterManager>();
        component.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        component.AnimatorHelp.Play("attack2", -1, 0.0f);
    }

    /// <summary>
    /// Counts grounded, living, available heroes within SearchRadius by attack type. Other attack
    /// kinds count for neither side. A tie returns false, for example 2 melee against 2 ranged.
    /// </summary>
    private bool MeleeHeroesOutnumberRanged() {
        int meleeCount = 0;
        int rangedCount = 0;

        Collider[] overlapSphere = Physics.OverlapSphere(this.transform.position, this.SearchRadius);
        foreach (Collider collider in overlapSphere) {
            if (collider.gameObject.CompareTag("Hero")) {
                HeroManager component = collider.gameObject.GetComponent<HeroManager>();

                if (component != null && !component.heroUnit.isDead && !component.heroUnit.isInHouse && component.isGround && !component.heroUnit.isInAltar && !component.heroUnit.isWaitToRegister) {
                    if (component.attackType == AbilityKind.melee) {
                        ++meleeCount;
                    }
                    else if (component.attackType == AbilityKind.range || component.attackType == AbilityKind.point_magic || component.attackType == AbilityKind.point_range) {
                        ++rangedCount;
                    }
                }
            }
        }

        return meleeCount > rangedCount;
    }

    /// <summary>
    /// Arms the weapon collider for the "attack1" animation, and the callback given to Play disarms
    /// it. Triggers are reset before and after, so hits from an earlier swing are cleared. Nothing
    /// is armed when the boss is dead or weapon_col is missing.
    /// </summary>
    public void StartAttack() {
        MonsterManager component = this.GetComponent<MonsterManager>();

        if (component.weapon_col == null) {
            Debug.LogError(this.gameObject.name + ":攻撃用のColリストに入っていません");
        }
        else {
            if (component.monsterUnit.isDead) return;
            component.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
            component.weapon_col.enabled = true;
            component.AnimatorHelp.Play("attack1", () => {
                if (component.monsterUnit.isDead) return;
                component.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
                component.weapon_col.enabled = false;
            }, false);
        }
    }

    public void TeleportToFarthestHero() {
        MonsterManager component = this.GetComponent<MonsterManager>();
        GameObject teleportTargetObj = null;
        // Starting at 0 means a hero at zero distance is never chosen.
        float maxDistance = 0.0f;

        Collider[] overlapSphere = Physics.OverlapSphere(this.transform.position, this.SearchRadius);
        foreach (Collider collider in overlapSphere) {
            if (collider.gameObject.CompareTag("Hero")) {
                HeroManager hero = collider.gameObject.GetComponent<HeroManager>();

                if (hero != null && !hero.heroUnit.isDead && !hero.heroUnit.isInHouse && hero.isGround && !hero.heroUnit.isInAltar && !hero.heroUnit.isWaitToRegister) {
                    float distance = Vector3.Distance(this.transform.position, collider.transform.position);
                    if (distance > maxDistance) {
                        maxDistance = distance;
                        teleportTargetObj = collider.gameObject;
                    }
                }
            }
        }

        Debug.Log("最も遠い子のDist: " + maxDistance.ToString() + "、対象: " + (teleportTargetObj != null ? teleportTargetObj.name : "null"));

        // If the farthest eligible hero is within 30 units, no animation plays.
        if (teleportTargetObj != null && Vector3.Distance(this.transform.position, teleportTargetObj.transform.position) <= 30f) {
            Debug.Log("対象の子が近くなのでテレポートしない");
        }
        else {
            // With no eligible hero, "attack2" still plays, but teleportObj on MonsterAction is
            // left unchanged.
            if (teleportTargetObj != null) {
                this.GetComponent<MonsterAction>().teleportObj = teleportTargetObj;
            }

            component.AnimatorHelp.Play("attack2", () => {
                // Guards against the manager having been destroyed before the callback runs.
                if (!component) return;
                component.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
                component.weapon_col.enabled = false;
            }, false);
        }
    }
}
