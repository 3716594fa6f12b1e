/*
 * Drives a boss monster's attack for a Behavior Designer tree: each tick it re-checks the target
 * held by the MonsterManager on the same object, turns to face it, and attacks once it is close
 * enough along x. A target that fails any check is cleared on the manager and the task fails. Once
 * in range, the melee or ranged attack is picked at random, weighted by whether grounded melee
 * heroes outnumber ranged and magic heroes within detectRadius. OnStart has to run first so
 * currentTarget and AttackDuration are set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using Strings;

public class BTBossFlowerAttack : Action
{
    public SharedFloat AttackDuration;
    GameObject currentTarget;
    public float detectRadius = 200;

    public override TaskStatus OnUpdate()
    {
        //action loop
        if(GetComponent<MonsterManager>().monsterUnit.isDead)
         return TaskStatus.Running;
        if(currentTarget == null)
        {
             GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
        }

        // When the manager's target has changed, the new one is adopted and checked on the next
        // tick; a null new target then fails there.
        if(currentTarget != GetComponent<MonsterManager>().target)
        {
            currentTarget = GetComponent<MonsterManager>().target;
            return TaskStatus.Running;
        }

        //Ignore Target
        if(currentTarget.GetComponent<HeroManager>() != null)
        {
            HeroManager hero = currentTarget.GetComponent<HeroManager>();

            // Non-crystal heroes are dropped for many states (no building, in house, building,
            // dead, grabbed, in altar, waiting, child), while crystal heroes are dropped only once
            // hp reaches 0.
            if(!hero.heroUnit.isCrystal)
            {
            if(currentTarget == null || hero.AssignedBuilding == null || hero.heroUnit.isInHouse || hero.fsm.currentState == hero.fsm.states[NpcBehavior.build])
            {
            
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
            }

            if (hero.heroUnit.isDead || hero.isGrab || hero.heroUnit.isInAltar || hero.heroUnit.isWaitToRegister || hero.heroUnit.isChild)
            {
            GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
            }
            }
            else{
                if(currentTarget == null || hero.heroUnit.hp <= 0){
                 GetComponent<MonsterManager>().target = null;
                 return TaskStatus.Failure;
                }
            }

        }
        else if(currentTarget.GetComponent<MonsterManager>() != null)
        {
            MonsterManager monster = currentTarget.GetComponent<MonsterManager>();

            if( monster.fsm.currentState == monster.fsm.states[MonsterState.grab] ||monster.monsterUnit.isDead  ){

                GetComponent<MonsterManager>().target = null;
            return TaskStatus.Failure;
            }
         
            // A non-charmed boss keeps monster targets only if they are charmed; a charmed boss
            // keeps any monster that is alive and not grabbed.
            if(!GetComponent<MonsterManager>().monsterUnit.isCharm)
            {
                if(!monster.monsterUnit.isCharm)
                { GetComponent<MonsterManager>().target = null;
                return TaskStatus.Failure;
                }
            }
        }
        else if(currentTarget.GetComponent<MinionManager>() != null)
        {
            MinionManager minion = currentTarget.GetComponent<MinionManager>();

            if(minion.currentState == UnitState.Dead || minion.currentState == 0 || minion.minionUnit.hp <= 0)
            {
              GetComponent<MonsterManager>().target = null;
              return TaskStatus.Failure;
            }
        }



        // The target's position with the owner's z; only its x is used below.
        Vector3 local_target = new Vector3(currentTarget.transform.position.x,currentTarget.transform.position.y,transform.position.z);

        // Facing is set by the sign of localScale.x, with positive meaning the target lies to the
        // right.
        if(currentTarget.transform.position.x > transform.position.x)
        {
            transform.localScale = new Vector3(1,1,1);
        }
        else
        {
            transform.localScale = new Vector3(-1,1,1);
        }


        // The range test uses x distance only, minus the target's capsule radius, plus 4. Example:
        // owner at x=0, target at x=30 with radius 5 gives 30-5+4=29, so the attack fires only if
        // attackRange is above 29.
        if(Vector3.Distance(new Vector3(transform.position.x, 0, 0),new Vector3(local_target.x,0,0)) - currentTarget.GetComponent<CapsuleCollider>().radius + 4 <  transform.GetComponent<MonsterManager>().monsterUnit.attackRange)
        {
       
            var look = HasMoreMeleeHeroesNearby();

            // Melee is chosen with probability 0.7 when melee heroes outnumber the others, and 0.3
            // otherwise.
            if(Random.value < 0.7f ? look : !look)
            {
            GetComponent<MonsterManager>().attackType = AbilityKind.melee;
            PlayMeleeAttack();
            return TaskStatus.Success;
            }
            else{
            GetComponent<MonsterManager>().attackType = AbilityKind.range;
            PlayRangeAttack();
            return TaskStatus.Success;
            }
        }

        return TaskStatus.Running;
    }

    public override void OnStart()
    {
        if(GetComponent<MonsterManager>().target != null)
        currentTarget = GetComponent<MonsterManager>().target;

        // OnStart overwrites the shared AttackDuration with a stat scaled by the monster unit.
        AttackDuration = GetComponent<MonsterManager>().monsterUnit.ComputeScaledStat(StringTable.GetString294());
    }

    public void PlayMeleeAttack()
    {
        MonsterManager Owner = GetComponent<MonsterManager>();

        // Without a weapon collider the melee attack logs an error and plays nothing.
        if (Owner.weapon_col == null)
        {
            Debug.LogError(gameObject.name + StringTable.bso());
            return;
        }
        if(Owner.monsterUnit.isDead)
        {
            return;
        }
        
        // Triggers are reset before the collider is enabled for the new swing.
        Owner.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        Owner.weapon_col.enabled = true;
        Owner.AnimatorHelp.Play(StringTable.btq(), delegate
        {


        },false);
    }
    public void PlayRangeAttack()
    {
        MonsterManager Owner = GetComponent<MonsterManager>();

        // Unlike melee, the ranged attack resets triggers but leaves weapon_col's enabled state
        // unchanged.
        Owner.weapon_col.GetComponent<MonsterWeaponCol>().ResetTriggers();
        Owner.AnimatorHelp.Play(StringTable.bsu(), -1, 0f);
    }
    bool HasMoreMeleeHeroesNearby()
    {
        int meleeCount = 0;
        int rangedAndMagicCount = 0;
        var allys = Physics.OverlapSphere(transform.position, detectRadius);
        foreach(var ally in allys)
        {
            if (ally.gameObject.CompareTag(StringTable.bsv()))
            {
                HeroManager hero = ally.gameObject.GetComponent<HeroManager>();
                // Only tagged, living, grounded heroes that are outside houses and altars and not
                // waiting to register are counted; other attack kinds count toward neither side.
                if (hero != null && !hero.heroUnit.isDead && !hero.heroUnit.isInHouse && hero.isGround && !hero.heroUnit.isInAltar && !hero.heroUnit.isWaitToRegister)
                {
                    if (hero.attackType == AbilityKind.melee)
                    {
                        meleeCount++;
                    }
                    else if (hero.attackType == AbilityKind.range || hero.attackType == AbilityKind.point_magic || hero.attackType == AbilityKind.point_range)
                    {
                        rangedAndMagicCount++;
                    }
                }
            }
        }
        // A tie, including no heroes at all, returns false.
        return meleeCount > rangedAndMagicCount;
    }
}
