/*
 * Behavior-tree action that keeps a hero trailing its team leader along the x axis and picks
 * combat or support targets on the way. OnStart caches the leader in followTarget, and OnUpdate
 * refreshes that cache when it is missing or no longer the leader. Each update runs guard checks
 * that send the state machine to patrol or build, or return Failure, then scans colliders around
 * the leader for a target chosen by attackType. A found target is stored on HeroManager, yet the
 * update still goes on to move the hero; following returns Running.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using OPS.Obfuscator.Attribute;


// 英雄跟随
[NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class BTFollow : Action
{
    /// <summary>
    /// Cached leader object, shared between OnStart and OnUpdate and re-resolved from the team
    /// whenever it is null or stops being the leader.
    /// </summary>
    public GameObject followTarget;
    /// <summary>
    /// Set to +1 when the leader is to the right and -1 otherwise, then used as the sign of the x
    /// velocity.
    /// </summary>
    public int facingDirection;
    /// <summary>
    /// Gap per team slot along x: the hero stops moving once within followDistance times its index
    /// in the team.
    /// </summary>
    public float followDistance = 20.0f;

    [NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override void OnStart()
    {
        // Looks up the team by this hero's teamId; the leader found here is only a first guess,
        // since OnUpdate checks it again every tick.
        Team t = MainController.Instance.teamManager.GetTeam(this.GetComponent<HeroManager>().heroUnit.teamId);
        if (t != null)
        {
            followTarget = t.FindLeaderObject();//获取队长
        }
        else
        {
            Debug.LogError("OnStart--队伍为空");
            return;
        }
    }

    [NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        // A teamId of -1 is handled as having no team, so the hero leaves follow mode and patrols.
        if (this.GetComponent<HeroManager>().heroUnit.teamId == -1)
        {
            this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.patrol);
            Debug.Log("队伍为空==巡逻");
            return TaskStatus.Failure;
        }
        // The leader can be missing if OnStart found no team, so it is fetched again here before
        // giving up with Failure.
        if (followTarget == null)
        {
            Team t = MainController.Instance.teamManager.GetTeam(this.GetComponent<HeroManager>().heroUnit.teamId);
            if (t != null)
            {
                followTarget = t.FindLeaderObject();//获取队长
            }
            if (followTarget == null)
            {
                Debug.LogError("队伍为空");
                return TaskStatus.Failure;
            }
        }

        HeroManager heroM = followTarget.GetComponent<HeroManager>();
        if (heroM == null)
        {
            Debug.LogError("脚本为空");
            return TaskStatus.Failure;
        }
        // If the cached object is no longer the leader, the team is asked again; if the answer is
        // this hero itself, there is no one left to follow and it patrols.
        if (!heroM.heroUnit.isTeamLeader)//队友
        {
            Team t = MainController.Instance.teamManager.GetTeam(this.GetComponent<HeroManager>().heroUnit.teamId);
            if (t != null)
            {
                followTarget = t.FindLeaderObject();//获取队长
            }
            if (followTarget == this.gameObject)//队长被杀
            {
                this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.patrol);
                Debug.Log("队伍为空==巡逻");
                return TaskStatus.Failure;
            }
        }

        // up if build
        if (this.GetComponent<HeroManager>().AssignedBuilding != null && this.GetComponent<HeroManager>().AssignedBuilding.buildingUnit.isBuild == true)
        {
            // Following needs an assigned building; once that building's isBuild flag is true the
            // hero is handed to the build state instead.
            this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.build);
            return TaskStatus.Failure;
        }

        //无相关目标建筑物，返回
        if (this.GetComponent<HeroManager>().AssignedBuilding == null)
        {
            // Without an assigned building the task fails without changing state.
            return TaskStatus.Failure;
        }

        // is in house, return
        if (this.GetComponent<HeroManager>().heroUnit.isInHouse == true)
        {
            // A hero inside a house is not moved or given targets.
            Debug.Log("OnUpdate>-----英雄被抓走了");
            return TaskStatus.Failure;
        }

        if (followTarget == null)
        {
            Debug.LogError("OnUpdatehuidong-----");
            return TaskStatus.Failure;
        }

        // The sphere is centred on the leader with the leader's patrolView radius, but every
        // distance below is measured from this hero, so the nearest candidate is the one closest
        // to this hero inside the leader's view.
        Collider[] monsterColliders = Physics.OverlapSphere(followTarget.transform.position, followTarget.GetComponent<HeroManager>().heroUnit.patrolView);//怪物列表

        // Attack types melee, range, point_range and point_magic share one rule: the nearest
        // monster that is not grabbed, dead or a slave.
        if (this.GetComponent<HeroManager>().attackType == AbilityKind.melee
            || this.GetComponent<HeroManager>().attackType == AbilityKind.range
            || this.GetComponent<HeroManager>().attackType == AbilityKind.point_range
            || this.GetComponent<HeroManager>().attackType == AbilityKind.point_magic
            )
        {
            // Starts at float.MaxValue so the first valid monster always becomes the current best.
            float maxMonsterDis = float.MaxValue;///遍历找怪物
            GameObject monsterObj = null;
            foreach (Collider c in monsterColliders)
            {
                if (c.gameObject.CompareTag(StringCollection.MonsterTag))//怪物
                {
                    if (c.gameObject.GetComponent<MonsterManager>().isGrab)
                        continue;
                    if (c.gameObject.GetComponent<MonsterManager>().monsterUnit.isDead)
                        continue;
                    if (c.gameObject.GetComponent<MonsterManager>().monsterUnit.isSlave)
                        continue;

                    float dis = Vector3.Distance(this.transform.position, c.transform.position);//距离判定伤害范围
                    if (dis < maxMonsterDis)
                    {
                        maxMonsterDis = dis;
                        monsterObj = c.gameObject;
                    }
                }
            }

            // The fight state is entered only if not already current, so an ongoing fight is not
            // restarted each tick.
            if (monsterObj != null)//---------------------找到攻击目标
            {
                this.GetComponent<HeroManager>().target = monsterObj;

                //更改状态
                if (this.GetComponent<HeroManager>().fsm.currentState != this.GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
                {
                    this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.fight);
                }
            }
        }
        else if (this.GetComponent<HeroManager>().attackType == AbilityKind.heal)
        {
            // Healers look for the nearest hero that is outside a house and below its HP
            // attribute.
            float minHeroDis = float.MaxValue;
            GameObject heroObj = null;
            foreach (Collider c in monsterColliders)
            {
                if (c.gameObject.CompareTag(StringCollection.HeroTag))//英雄
                {
                    if (c.gameObject.GetComponent<HeroManager>().heroUnit.isInHouse)
                        continue;
                    // A hero whose hp is at or above its HP attribute counts as full and is
                    // skipped; with HP 100, hp 100 is skipped and hp 99 qualifies.
                    if (c.gameObject.GetComponent<HeroManager>().heroUnit.hp >= c.gameObject.GetComponent<HeroManager>().heroUnit.GetAttributeValue(StringCollection.HP))
                        continue;

                    float dis = Vector3.Distance(this.transform.position, c.transform.position);//距离判定伤害范围
                    if (dis < minHeroDis)
                    {
                        minHeroDis = dis;
                        heroObj = c.gameObject;
                        Debug.Log("治疗目标：" + heroObj.name);
                    }
                }
            }

            if (heroObj != null)//---------------------找到攻击目标
            {
                this.GetComponent<HeroManager>().target = heroObj;
                //更改状态
                if (this.GetComponent<HeroManager>().fsm.currentState != this.GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
                {
                    this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.fight);
                }
            }

        }
        else if (this.GetComponent<HeroManager>().attackType == AbilityKind.shield)
        {

            // Shield casters track three nearest candidates in one pass: nearest ally without an
            // active shield, nearest melee ally, and nearest ally of any kind.
            float minCommonHeroDis = float.MaxValue;///遍历找英雄
            float minSheildHeroDis = float.MaxValue;
            float minSheildCommonHeroDis = float.MaxValue;
            GameObject heroObj = null;
            GameObject heroSheildObj = null;
            GameObject heroSheildCommonObj = null;
            foreach (Collider c in monsterColliders)
            {
                if (c.gameObject.CompareTag(StringCollection.HeroTag))//队伍友军
                {
                    HeroManager otherHeroM = c.gameObject.GetComponent<HeroManager>();
                    if (otherHeroM.heroUnit.isInHouse)
                        continue;
                    if (otherHeroM.heroUnit.isDead)
                        continue;

                    float dis = Vector3.Distance(this.transform.position, c.transform.position);//距离判定伤害范围
                    // The three checks are independent, so one hero can be the best in more than
                    // one category.
                    if (ShieldBuffExtensions.HasActiveShield(otherHeroM.heroUnit) == false && dis < minSheildHeroDis)//------I：跟随目标----找到护盾者
                    {
                        minSheildHeroDis = dis;
                        heroSheildObj = c.gameObject;
                    }
                    if (otherHeroM.attackType == AbilityKind.melee && dis < minSheildCommonHeroDis)//------II
                    {
                        minSheildCommonHeroDis = dis;
                        heroSheildCommonObj = c.gameObject;
                    }

                    if (dis < minCommonHeroDis)//------III
                    {
                        minCommonHeroDis = dis;
                        heroObj = c.gameObject;
                    }
                }
            }

            GameObject curObj = null;//最终选择的目标
            // Priority is unshielded ally first, then melee ally, then any ally; a melee hero 3
            // units away loses to an unshielded hero 10 units away.
            if (heroSheildObj != null)
            {
                curObj = heroSheildObj;
            }
            else if (heroSheildCommonObj != null)
            {
                curObj = heroSheildCommonObj;
            }
            else
            {
                curObj = heroObj;
            }
            if (curObj != null)//找到攻击目标
            {
                this.GetComponent<HeroManager>().target = curObj;
                //更改状态
                if (this.GetComponent<HeroManager>().fsm.currentState != this.GetComponent<HeroManager>().fsm.states[NpcBehavior.fight])
                {
                    // For shielders the state machine is sent to fight_ready rather than fight,
                    // still only when fight is not the current state.
                    this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.fight_ready);
                }
            }
        }

        // followTarget may have been reassigned from the team lookup above, so it is checked again
        // before movement.
        if (followTarget == null)
        {
            this.GetComponent<HeroManager>().fsm.transitionState(NpcBehavior.patrol);
            Debug.Log("队伍为空==巡逻");
            return TaskStatus.Failure;
        }

        heroM = followTarget.GetComponent<HeroManager>();
        if (heroM == null)
        {
            Debug.LogError("脚本为空22");
            return TaskStatus.Failure;
        }
        // While the leader is dead the hero stays put but the task keeps running.
        if (heroM.heroUnit.isDead)
        {
            return TaskStatus.Running;
        }

        //--------移动
        int justNumber = MainController.Instance.teamManager.GetTeam(this.GetComponent<HeroManager>().heroUnit.teamId).IndexOfHero(this.GetComponent<HeroManager>().heroUnit.guid);
        // Only the x gap counts. With followDistance 20 and team index 2 the hero stands still,
        // playing the walk animation, while within 40 units of the leader.
        if (Mathf.Abs(this.transform.position.x - followTarget.transform.position.x) <= followDistance * justNumber)
        {
            this.GetComponent<HeroManager>().AnimatorHelp.PlayAnimator(StringCollection.walkAni);
            return TaskStatus.Running;
        }
        if (followTarget.transform.position.x > this.transform.position.x)
        {
            facingDirection = 1;
        }
        else
        {
            facingDirection = -1;
        }
        // Velocity is written only when knockbackVelocity is zero, so a knockback is not
        // overridden. Speed uses the leader's MOVESPEED: with MOVESPEED 2 and fixedDeltaTime 0.02,
        // x velocity is 2 × 0.02 × 450 × 1.5 = 27, and y velocity is kept for gravity.
        if (this.GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)//被击飞不能动
            this.GetComponent<Rigidbody>().velocity = new Vector3(facingDirection * followTarget.GetComponent<HeroManager>().heroUnit.GetAttributeValue(StringCollection.MOVESPEED) * Time.fixedDeltaTime * 450 * 1.5f, this.GetComponent<Rigidbody>().velocity.y, 0);
        if (this.transform.position.x < followTarget.transform.position.x)
        {
            // Flips the child named pic horizontally so the sprite faces the leader; a scale of -1
            // mirrors it to face left.
            this.transform.Find("pic").localScale = new Vector3(1, 1, 1);
        }
        else
        {
            this.transform.Find("pic").localScale = new Vector3(-1, 1, 1);
        }

        // The walk animation is played on every moving tick, as in the standing-still branch
        // above.
        this.GetComponent<HeroManager>().AnimatorHelp.PlayAnimator(StringCollection.walkAni);
        return TaskStatus.Running;
    }
}
