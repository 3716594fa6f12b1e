/*
 * A behavior-tree action for a boss monster. Each update it checks the target stored on its
 * MonsterManager, turns to face it and, once the target is close enough on the x axis, starts
 * either a normal weapon swing (attack1) or a heavy attack (attack2). Which attack it picks
 * depends on how long ago the last heavy attack was and on a randomly weighted count of nearby
 * melee versus ranged heroes. Whenever the target is no longer valid, the task clears
 * MonsterManager.target and returns Failure. Animation-end callbacks switch the weapon collider
 * off again.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public partial class BTBossDragonAttack : Action
{


    public SharedFloat SharedAttackDelay;
    GameObject target;
    public float detectRadius = 500;
    int count;

    /// <summary>
    /// Caches the manager's current target, if there is one, and sets SharedAttackDelay from the
    /// monster's scaled attack-speed stat.
    /// </summary>
    public override void OnStart()
    {
        if (GetComponent<MonsterManager>().target != null)
        {
            target = GetComponent<MonsterManager>().target;
        }
        SharedAttackDelay = (SharedFloat)GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(MonsterStatKey.AttackSpeed);
    }

    /// <summary>
    /// Clears any weapon triggers left over, then plays the attack3 state through playIgnore.
    /// </summary>
    public void ResetWeaponState()
    {
        MonsterManager mgr = GetComponent<MonsterManager>();

        mgr.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        mgr.AnimatorHelp.playIgnore(UnitAniStateName.attack3, -1, 0);

    }
    float lastHeavyAttackTime = 0f; // 记录上次使用重击的时间
    public float AttackCooldown = 3f; // 攻击间隔，3秒

    /// <summary>
    /// Counts living Player-tagged heroes within detectRadius that are grounded and not in a house,
    /// an altar or waiting to register. Melee heroes count as close. Range, point_magic and
    /// point_range heroes count as far. Other kinds are ignored. A tie returns false, so 2 melee
    /// against 2 ranged gives false.
    /// </summary>
    bool HasMoreMeleeHeroes()
    {
        int closeEnemies = 0;
        int farEnemies = 0;
        Collider[] colliders = Physics.OverlapSphere(transform.position, detectRadius);

        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.CompareTag("Player"))
            {
                HeroManager hero = collider.gameObject.GetComponent<HeroManager>();
                if (hero != null && !hero.heroUnit.isDead && !hero.heroUnit.isInHouse && hero.isGround && !hero.heroUnit.isInAltar && !hero.heroUnit.isWaitToRegister)
                {
                    if (hero.attackType == AbilityKind.melee)
                    {
                        closeEnemies++; // 近战英雄
                    }
                    else if (hero.attackType == AbilityKind.range ||
                             hero.attackType == AbilityKind.point_magic ||
                             hero.attackType == AbilityKind.point_range)
                    {
                        farEnemies++; // 远程英雄
                    }
                }
            }
        }


        // 近战英雄数量大于远程英雄时返回 true
        return closeEnemies > farEnemies;
    }

    /// <summary>
    /// Does nothing when weapon_col is missing or the monster is dead. Otherwise it enables the
    /// collider for the length of attack1, and tryHitOver switches it off again when the animation
    /// ends.
    /// </summary>
    public void StartWeaponAttack()
    {
        MonsterManager mgr = GetComponent<MonsterManager>();

        if (mgr.weapon_col == null)
        {
            Debug.LogError(gameObject.name + ": tryHit error: weapon_col is null");
            return;
        }

        if (mgr.monsterUnit.isDead)
        {
            return;
        }


        //---------------------------------------------------------
        // 之前的攻击指令可能引起如下残留效果：碰撞体没有关闭
        mgr.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();

        //---------------------------------------------------------

        mgr.weapon_col.enabled = true;

        mgr.AnimatorHelp.playOnce(UnitAniStateName.attack1, tryHitOver, false);
    }
    /// <summary>
    /// Plays attack2 with tryHitOver2 as its end callback. It does not enable weapon_col itself.
    /// </summary>
    public void StartHeavyAttack()
    {


        MonsterManager mgr = GetComponent<MonsterManager>();
        mgr.AnimatorHelp.playOnce(UnitAniStateName.attack2, tryHitOver2, false);
    }
    // 攻击动画结束：关闭武器碰撞体
    void tryHitOver()
    {
        MonsterManager mgr = GetComponent<MonsterManager>();
        mgr.weapon_col.enabled = false;
        mgr.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
    }
    void tryHitOver2() => tryHitOver();
    public override TaskStatus OnUpdate()
    {
        // A dead monster keeps the task Running instead of ending it.
        if (GetComponent<MonsterManager>().monsterUnit.isDead) { return TaskStatus.Running; }
        float currentTime = Time.time;
        // 计算距离上次使用重击的时间
        float timeSinceLastHeavyAttack = currentTime - lastHeavyAttackTime;
        // 如果当前时间小于攻击间隔，则使用重击 false 为平A
        bool useHeavyAttack = timeSinceLastHeavyAttack < AttackCooldown;

        Debug.Log("距离重击冷却时间: " + (AttackCooldown - timeSinceLastHeavyAttack));
        if (target == null)
        {
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
        }
        else
        {
            // 目标发生改变
            if (target != GetComponent<MonsterManager>().target)
            {
                target = GetComponent<MonsterManager>().target;
                return TaskStatus.Running;
            }
        }

        //-------------------------------------------------------
        //目标死亡
        if (target.GetComponent<HeroManager>() != null)
        {
            HeroManager m = target.GetComponent<HeroManager>();
            // A non-crystal hero is dropped if it has no assigned building, is building, dead,
            // grabbed, in a house or altar, waiting to register, or a child. A crystal is dropped
            // only when its hp reaches 0.
            if (!m.heroUnit.isCrystal)
            {
                if (target == null ||
                m.AssignedBuilding == null ||
                m.heroUnit.isInHouse ||
                 m.fsm.currentState == m.fsm.states[NpcBehavior.build] ||
                m.heroUnit.isDead ||
                m.isGrab ||
                m.heroUnit.isInAltar ||
                m.heroUnit.isWaitToRegister || m.heroUnit.isChild)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
            }
            else
            {
                if (target == null || m.heroUnit.hp <= 0)
                {
                    GetComponent<MonsterManager>().target = null;
                    return TaskStatus.Failure;
                }
            }
        }
        else if (target.GetComponent<MonsterManager>() != null)
        {
            MonsterManager m = target.GetComponent<MonsterManager>();
            if (m.fsm.currentState == m.fsm.states[MonsterState.grab] ||
                m.monsterUnit.isDead
                )
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Failure;
            }

            // Another monster stays a valid target only while this monster or that one is charmed.
            if (!GetComponent<MonsterManager>().monsterUnit.isCharm && !m.monsterUnit.isCharm)
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Failure;
            }
        }
        else if (target.GetComponent<MinionManager>() != null)
        {
            MinionManager m = target.GetComponent<MinionManager>();
            if (m.currentState == UnitState.Dead ||
                m.currentState == UnitState.Born ||
                m.minionUnit.hp <= 0
                )
            {
                GetComponent<MonsterManager>().target = null;
                return TaskStatus.Failure;
            }
        }
        //-------------------------------------------------------

        Vector3 newVec = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);

        // Flips the sprite on x so the monster faces the target.
        if (target.transform.position.x > transform.position.x)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            transform.localScale = new Vector3(-1f, 1f, 1f);
        }

        // Only horizontal distance counts. For example, an x gap of 10 minus a capsule radius of 2
        // plus 4 gives 12, which attacks when attackRange is 15.
        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(newVec.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4 < transform.GetComponent<MonsterManager>().monsterUnit.attackRange)
        {
            // 如果需要使用重击
            if (useHeavyAttack)
            {
                // Inside the cooldown window the attack is marked point_magic, but it runs the
                // normal attack1 swing, and lastHeavyAttackTime is not updated.
                GetComponent<MonsterManager>().attackType = AbilityKind.point_magic;
                StartWeaponAttack();
                return TaskStatus.Success;
            }
            else
            {
                bool canHit;
                // With probability 0.2, canHit is true when melee heroes outnumber ranged ones.
                // The other 80% of the time, canHit is true when they do not.
                if (UnityEngine.Random.value < 0.2f)
                {
                    canHit=HasMoreMeleeHeroes() ;
                }
                else
                {
                   canHit = !HasMoreMeleeHeroes();
                }

                if (canHit)
                {
                    StartWeaponAttack();
                    return TaskStatus.Success;
                }
                else
                {
                    StartHeavyAttack();
                    // Recording the time here opens the next AttackCooldown window.
                    lastHeavyAttackTime = Time.time; // 记录重击时间
                    return TaskStatus.Success;
                }




              
            }
        }

        // A target that is still out of range keeps the task Running so it is checked again on the
        // next tick.
        return TaskStatus.Running;




    }
}
