/*
 * Runs a team hero's follow behaviour inside a state machine. The constructor passes EnterFollow,
 * UpdateFollow and ExitFollow to the inherited Bind. EnterFollow marks the brain as working,
 * widens the collider's excluded layers and caches the team leader object. UpdateFollow runs a
 * chain of checks each tick: team membership, leader validity, building assignment, house, and
 * coins against salary. Any failed check can hand control to patrol, build, WaitToRegister or
 * sleep. Otherwise it scans around the leader for a target suited to this hero's attack kind, and
 * calls Follow only if no state change happened. ExitFollow restores the layers and clears
 * followingTarget and xDir, so the next entry looks the leader up again.
 */
using UnityEngine;
using OPS.Obfuscator.Attribute;
using BehaviorDesigner.Runtime;
using Strings;

/// <summary>
/// 英雄的行为
/// </summary>
[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class HeroFollowState : HeroStateBase
{
    // 构造函数
    /// <param name="heroManager">英雄行为设计器</param>
    public HeroFollowState(FSM heroManager)
    {
        // heroManager_ must be taken from the machine before GetComponent is called on it, so
        // these assignments must keep this order.
        FSM = heroManager;
        FSM heroFSM = heroManager; // 英雄行为状态机
        heroManager_ = heroFSM.heroManager;
        brain_ = heroFSM.brain;
        behaviorTree_ = heroManager_.GetComponent<BehaviorTree>();
        Bind(EnterFollow, UpdateFollow, ExitFollow);
    }

    /// <summary>
    /// 英雄的大脑
    /// </summary>
    private Brain brain_;

    /// <summary>
    /// 英雄行为管理器
    /// </summary>
    private FSM FSM;

    /// <summary>
    /// 英雄管理器
    /// </summary>
    private HeroManager heroManager_;

    /// <summary>
    /// AI设计逻辑行为树
    /// </summary>
    private BehaviorTree behaviorTree_;

    /// ===================== 跟随状态 ====================
    /// <summary>
    /// 跟随的目标（队长）
    /// </summary>
    private GameObject followingTarget;

    /// <summary>
    /// 与跟随目标的距离
    /// </summary>
    private float followDistance_ = 28;

    /// <summary>
    /// 士兵行为跟随
    /// </summary>
    public void EnterFollow()
    {
        brain_.isWorking = true; // 要开始工作了

        // 1. 设置碰撞忽略层
        CapsuleCollider charControl = heroManager_.GetComponent<CapsuleCollider>();
        if (charControl != null)
        {
            // The mask sets bits 8 and 9 (256 | 512 = 768), so the collider ignores contacts with
            // layers 8 and 9 while following; ExitFollow narrows it back to layer 8 alone.
            charControl.excludeLayers = (1 << 8) | (1 << 9);
        }

        // 2. 获取战队， 获取目标
        Team team = MainController.Instance.teamManager.GetTeamById(heroManager_.heroUnit.teamId);
        if (team == null)
        {
            // Returning here leaves followingTarget null, so the null branch in UpdateFollow
            // retries the lookup on the next tick.
            Debug.LogError("战队信息异常");
            return;
        }

        // This may still be null; UpdateFollow handles a missing leader by unregistering the hero
        // and switching it to patrol.
        followingTarget = team.FindLeaderObject();
    }

    /// <summary>
    /// 卒寻敌
    /// </summary>
    /// <param name="colliders"></param>
    private void JudgeEnemy_Monster(Collider[] colliders)
    {
        // Picks the closest monster to this hero, measured from this hero, though the colliders
        // come from a sphere centred on the leader. The strict < keeps the first of two equally
        // distant monsters.
        float shortDistance = Mathf.Infinity;
        GameObject nearestEnemy = null;
        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.CompareTag(StringTable.StringAt1201()) == true)
            {
                MonsterManager monsterManager = collider.gameObject.GetComponent<MonsterManager>();
                if (monsterManager.isGrab == true) continue; // 正在被抓，那就略过
                if (monsterManager.monsterUnit.isDead == true) continue; // 怪物已死亡，略过
                if (monsterManager.monsterUnit.isSlave == true) continue; // 怪物已是奴隶，略过
                float dis = Vector3.Distance(heroManager_.transform.position, collider.transform.position);
                if (dis < shortDistance)
                {
                    shortDistance = dis;
                    nearestEnemy = collider.gameObject;
                }
            }
        }

        // 如果找到怪物，则切换到战斗状态
        if (nearestEnemy != null)
        {
            heroManager_.target = nearestEnemy;
            // The target is set even when already fighting; the state changes only when the
            // current state is not fight.
            if (FSM.currentState != FSM.states[NpcBehavior.fight])
            {
                FSM.changeState(NpcBehavior.fight);
            }
        }
    }

    /// <summary>
    /// 跟随 进行中
    /// </summary>
    public void UpdateFollow()
    {
        // 没有战队 => 卒，进入 守卫 状态
        if (heroManager_.heroUnit.teamId == -1)
        {
            // A teamId of -1 marks a hero with no team; the branches below write -1 themselves
            // before sending the hero to patrol.
            FSM.changeState(NpcBehavior.patrol);
            Debug.Log("队伍解散，进入守卫状态");
            return;
        }

        // 重新获取队长
        if (followingTarget == null)
        {
            Team team = MainController.Instance.teamManager.GetTeamById(heroManager_.heroUnit.teamId);
            if (team != null)
            {
                followingTarget = team.FindLeaderObject();
            }

            if (followingTarget == null)
            {
                Debug.LogError(StringTable.CachedString2776() + heroManager_.heroUnit.custom_name +
                               StringTable.CachedString2777());
                // UnRegisterHero receives the current teamId, so it must run before teamId is
                // overwritten with -1.
                MainController.Instance.teamManager.UnRegisterHero(heroManager_.gameObject,
                    heroManager_.heroUnit.teamId, true);
                heroManager_.heroUnit.teamId = -1;
                FSM.changeState(NpcBehavior.patrol);
                return;
            }
        }

        // A leader object without a HeroManager is handled like a missing leader: the hero is
        // unregistered, teamId becomes -1, and the state becomes patrol.
        HeroManager leader = followingTarget.GetComponent<HeroManager>();
        if (leader == null)
        {
            Debug.LogError(StringTable.CachedString2778() + heroManager_.heroUnit.custom_name +
                           StringTable.CachedString2777());
            MainController.Instance.teamManager.UnRegisterHero(heroManager_.gameObject,
                heroManager_.heroUnit.teamId, true);
            heroManager_.heroUnit.teamId = -1;
            FSM.changeState(NpcBehavior.patrol);
            return;
        }

        // 跟随的不是队长，重新获取队长
        if (leader.heroUnit.isTeamLeader == false)
        {
            // The cached object has lost leadership, so the team is asked again. If the team is
            // gone, followingTarget keeps the old object and following continues toward it.
            Team team = MainController.Instance.teamManager.GetTeamById(heroManager_.heroUnit.teamId);
            if (team != null)
            {
                followingTarget = team.FindLeaderObject();
            }

            // When this hero has become the leader itself, it stops following and patrols.
            if (followingTarget == heroManager_.gameObject)
            {
                FSM.changeState(NpcBehavior.patrol);
                Debug.Log(StringTable.StringAt1610());
                return;
            }
        }

        // An assigned building whose isBuild flag is set takes priority and moves the hero into
        // build.
        if (heroManager_.AssignedBuilding != null && heroManager_.AssignedBuilding.buildingUnit.isBuild)
        {
            FSM.changeState(NpcBehavior.build);
            return;
        }

        // Without an assigned building, the hero leaves its team and waits to register. So every
        // later line can rely on AssignedBuilding being non-null and not flagged isBuild.
        if (heroManager_.AssignedBuilding == null)
        {
            MainController.Instance.teamManager.UnRegisterHero(heroManager_.gameObject,
                heroManager_.heroUnit.teamId, true);
            FSM.changeState(NpcBehavior.WaitToRegister);
            return;
        }

        // The hero stays in follow but does nothing this tick while in a house.
        if (heroManager_.heroUnit.isInHouse == true)
        {
            Debug.Log("当前士兵在房间");
            return;
        }

        // All four conditions must hold. For example, coin 50 with SalaryNumber 40, outside the
        // altar, not waiting to register and in build mode, sends the hero to sleep.
        if (heroManager_.heroUnit.coin >= heroManager_.heroUnit.SalaryNumber &&
            heroManager_.heroUnit.isInAltar == false && heroManager_.heroUnit.isWaitToRegister == false &&
            TownMng.Instance.game_mode == GameMode.build)
        {
            FSM.changeState(NpcBehavior.sleep);
            heroManager_.SetEmoji(FXController.Instance.fx_emoji_storage);
            Debug.Log("英雄财宝够");
            return;
        }

        // FindLeaderObject can reassign followingTarget to null in the re-lookup above, and this
        // catches it before any position is read.
        if (followingTarget == null)
        {
            Debug.LogError("全队人已睡，进入待机状态，准备下个战场");
            return;
        }

        // 1. 进行  战斗寻敌
        if (Mathf.Abs(heroManager_.transform.position.x - followingTarget.transform.position.x) <= 100)
        {
            // The scan runs only when the hero is within 100 units of the leader on x. For
            // example, a hero at x 30 and a leader at x 150 (gap 120) skip the scan and just
            // follow. The radius is the leader's patrolView, not this hero's.
            Collider[] colliders =
                Physics.OverlapSphere(followingTarget.transform.position,
                    followingTarget.GetComponent<HeroManager>().heroUnit.patrolView); // 当前范围
            switch (heroManager_.attackType)
            {
                case AbilityKind.melee:
                case AbilityKind.range:
                case AbilityKind.point_range:
                case AbilityKind.point_magic:
                    JudgeEnemy_Monster(colliders);
                    // Each judge may have switched state. Returning stops Follow from also moving
                    // the hero in the same tick. Attack kinds not listed skip scanning entirely.
                    if (FSM.currentState != FSM.states[NpcBehavior.follow]) return;
                    break;
                case AbilityKind.heal:
                    JudgeHealUnits_Hero(colliders);
                    if (FSM.currentState != FSM.states[NpcBehavior.follow]) return;
                    break;
                case AbilityKind.shield:
                    JudgeShieldUnits_Hero(colliders);
                    if (FSM.currentState != FSM.states[NpcBehavior.follow]) return;
                    break;
                case AbilityKind.Summon:
                    SummonJudge_Monster(colliders);
                    if (FSM.currentState != FSM.states[NpcBehavior.follow]) return;
                    break;
            }
        }

        // 2. 判断队长是否还存活
        leader = followingTarget.GetComponent<HeroManager>();
        if (leader == null)
        {
            Debug.LogError("获取队长信息异常");
            return;
        }

        if (leader.heroUnit.isDead == true)
        {
            // While the leader is dead, the hero does not move and only plays the animation that
            // Follow also uses.
            heroManager_.AnimatorHelp.PlayAnimation(StringTable.StringAt1329());
            return;
        }

        // 3. 开始跟随。。。
        Follow();
    }

    /// <summary>
    /// 士兵行为结束中
    /// </summary>
    public void ExitFollow()
    {
        // Clearing followingTarget forces UpdateFollow or EnterFollow to find the leader again on
        // the next entry.
        brain_.isWorking = false;
        CapsuleCollider charControl = heroManager_.GetComponent<CapsuleCollider>();
        if (charControl != null)
        {
            charControl.excludeLayers = 1 << 8;
        }

        followingTarget = null;
        xDir = 0;
    }

    /// <summary>
    /// 跟踪Follow
    /// </summary>
    private void Follow()
    {
        // 如果与自己队长距离在 一定范围内
        // 根据队长队列 依次排
        int index = MainController.Instance.teamManager.GetTeamById(heroManager_.heroUnit.teamId)
            .IndexOfHero(heroManager_.heroUnit.guid);

        // Followers stand in a line by their index in the team. The stopping gap is 28 times the
        // index: index 2 stops within 56 units of the leader on x, and index 0 stops only on an
        // exact x match.
        if (Mathf.Abs(heroManager_.transform.position.x - followingTarget.transform.position.x) <=
            followDistance_ * index)
        {
            heroManager_.AnimatorHelp.PlayAnimation(StringTable.StringAt1329());
            return;
        }

        if (followingTarget.transform.position.x > heroManager_.transform.position.x)
        {
            xDir = 1;
        }
        else
        {
            // When the x positions are equal, the direction falls to -1.
            xDir = -1;
        }

        // 击退了不行走
        if (heroManager_.knockbackVelocity.magnitude == 0)
        {
            // Velocity is written only when there is no knockback, so a knockback is not
            // overridden. The speed uses the leader's attribute, not the follower's: value 2 with
            // fixedDeltaTime 0.02 gives 2 × 0.02 × 450 × 1.5 = 27 on x. The current y velocity is
            // kept and z is zeroed.
            heroManager_.GetComponent<Rigidbody>().velocity = new Vector3(
                xDir * followingTarget.GetComponent<HeroManager>().heroUnit.GetAttribute(StringTable.GetString293()) *
                Time.fixedDeltaTime * 450f * 1.5f, heroManager_.GetComponent<Rigidbody>().velocity.y,
                0);
        }

        // Flips the body child by its x scale, facing right (1) when the leader is to the right,
        // otherwise left (-1).
        if (heroManager_.transform.position.x < followingTarget.transform.position.x)
        {
            // 改变朝向
            heroManager_.transform.Find(StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
        }
        else
        {
            // 朝向
            heroManager_.transform.Find(StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
        }

        // 播放动画
        heroManager_.AnimatorHelp.PlayAnimation(StringTable.StringAt1329());
    }

#region 行为可利用变量

    /// <summary>
    /// 行走方向x轴大小
    /// </summary>
    private int xDir;

#endregion

#region 召唤师行为

    /// <summary>
    /// 召唤师寻敌
    /// </summary>
    /// <param name="colliders"></param>
    private void SummonJudge_Monster(Collider[] colliders)
    {
        // Used by the Summon attack kind, this repeats the JudgeEnemy_Monster rules: same tag,
        // same grabbed, dead and slave skips, the nearest monster wins, and the state becomes
        // fight.
        float shortDistance = Mathf.Infinity;
        GameObject nearestEnemy = null;
        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.CompareTag(StringTable.StringAt1201()))
            {
                MonsterManager monsterManager = collider.gameObject.GetComponent<MonsterManager>();
                if (monsterManager.isGrab == true) continue; // 正在被抓，那就略过
                if (monsterManager.monsterUnit.isDead == true) continue; // 怪物已死亡，略过
                if (monsterManager.monsterUnit.isSlave == true) continue; // 怪物已是奴隶，略过
                float dis = Vector3.Distance(heroManager_.transform.position, collider.transform.position);
                if (dis < shortDistance)
                {
                    shortDistance = dis;
                    nearestEnemy = collider.gameObject;
                }
            }
        }

        // 如果找到怪物，则切换到战斗状态
        if (nearestEnemy != null)
        {
            heroManager_.target = nearestEnemy;
            if (FSM.currentState != FSM.states[NpcBehavior.fight])
            {
                FSM.changeState(NpcBehavior.fight);
            }
        }
    }

#endregion

#region 盾师

    /// <summary>
    /// 英雄寻找可被治疗的士兵
    /// </summary>
    private void JudgeHealUnits_Hero(Collider[] colliders)
    {
        // Picks the nearest tagged hero outside a house whose hp is below the attribute read with
        // StringAt761. Finding one switches to fight, not a healing state.
        float shortDistance = Mathf.Infinity;
        GameObject nearestEnemy = null;
        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.CompareTag(StringTable.StringAt1165()))
            {
                // 判断是否需要治疗
                HeroManager other_heroManager = collider.gameObject.GetComponent<HeroManager>();
                if (other_heroManager.heroUnit.isInHouse == true) continue;
                if (other_heroManager.heroUnit.hp >=
                    other_heroManager.heroUnit.GetAttribute(StringTable.StringAt761())) continue;
                float dis = Vector3.Distance(heroManager_.transform.position, collider.transform.position);

                if (dis < shortDistance)
                {
                    shortDistance = dis;
                    nearestEnemy = collider.gameObject;
                    Debug.Log("盾师治疗寻找到的目标" + nearestEnemy.name);
                }
            }
        }

        // 如果找到目标，则切换到战斗状态
        if (nearestEnemy != null)
        {
            heroManager_.target = nearestEnemy;
            if (FSM.currentState != FSM.states[NpcBehavior.fight])
            {
                FSM.changeState(NpcBehavior.fight);
            }
        }
    }

    /// <summary>
    /// Gathers four candidates in one pass: the nearest unshielded hero, the melee hero with the
    /// lowest hp ratio, the lowest ratio overall and the nearest overall. It then chooses by that
    /// priority and switches to fight_ready.
    /// </summary>
    private void JudgeShieldUnits_Hero(Collider[] colliders)
    {
        float shortDistance = Mathf.Infinity; // 距离
        GameObject nearestEnemy = null;

        float shortDistance_Unshielded = Mathf.Infinity; // 无盾
        GameObject nearestEnemy_Unshielded = null;

        float minTankHP = Mathf.Infinity; // 坦克
        GameObject nearestEnemy_tank = null;

        float shortDistance_HPNumber = Mathf.Infinity; // 数值 血量
        GameObject nearestEnemy_HPNumber = null;

        foreach (Collider collider in colliders)
        {
            if (collider.gameObject.CompareTag(StringTable.StringAt1165()))
            {
                HeroManager other_heroManager = collider.gameObject.GetComponent<HeroManager>();
                if (other_heroManager.heroUnit.isInHouse == true) continue;
                if (other_heroManager.heroUnit.isDead == true) continue; // 死亡
                float dis = Vector3.Distance(heroManager_.transform.position, collider.transform.position);
                bool hasShield = ShieldBuffExtensions.HasActiveShield(other_heroManager.heroUnit);
                // This ratio feeds both ratio rankings below. For example, melee heroes at 0.5 and
                // 0.2 make the 0.2 one the tank candidate.
                float ManHP = other_heroManager.heroUnit.hp / other_heroManager.heroUnit.MaxHp;

                // 最近的无盾单位
                if (!hasShield && dis < shortDistance_Unshielded)
                {
                    shortDistance_Unshielded = dis;
                    nearestEnemy_Unshielded = collider.gameObject;
                }

                // 血量比例最低的坦克
                if (other_heroManager.attackType == AbilityKind.melee && ManHP < minTankHP)
                {
                    minTankHP = ManHP;
                    nearestEnemy_tank = collider.gameObject;
                }

                // 血量比例最低的单位
                if (ManHP < shortDistance_HPNumber)
                {
                    shortDistance_HPNumber = ManHP;
                    nearestEnemy_HPNumber = collider.gameObject;
                }

                if (dis < shortDistance)
                {
                    shortDistance = dis;
                    nearestEnemy = collider.gameObject;
                }
            }
        }

        // 优先获取 无盾单位
        GameObject Judge_nearestEnemy = null;

        // An unshielded hero in range always wins, even over a tank with a lower ratio. The
        // nearest-unit fallback is reached only when no earlier candidate was found.
        if (nearestEnemy_Unshielded != null)
        {
            Judge_nearestEnemy = nearestEnemy_Unshielded;
        }
        else if (nearestEnemy_tank != null)
        {
            Judge_nearestEnemy = nearestEnemy_tank; // 坦克
        }
        else if (nearestEnemy_HPNumber != null)
        {
            Judge_nearestEnemy = nearestEnemy_HPNumber; // 数值较小
        }
        else
        {
            Judge_nearestEnemy = nearestEnemy; // 最近单位
        }

        // 如果找到目标，则切换到准备状态
        if (Judge_nearestEnemy != null)
        {
            heroManager_.target = Judge_nearestEnemy;
            if (FSM.currentState != FSM.states[NpcBehavior.fight])
            {
                // The guard compares with fight but switches to fight_ready, so fight_ready is
                // entered from any state other than fight.
                FSM.changeState(NpcBehavior.fight_ready);
            }
        }
    }

    #endregion
}
