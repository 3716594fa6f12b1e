/*
 * Behavior tree action that moves a hero along the x axis until it is in range of the target held
 * by its HeroManager. OnStart caches that target, resets the timers and sets the collision layers;
 * OnUpdate runs each frame and returns Success when the hero may attack, Failure with no target or
 * after the time limit, and Running while it moves. Ranged, point and Summon kinds first step back
 * from targets that are closer than 50 units, while other kinds stop as soon as they are in range.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OPS.Obfuscator.Attribute;

[NotObfuscated]
public class BTFightMoveTo : Action
{
    public SharedFloat MoveSpeed;

    GameObject target;

    /// <summary>
    /// Counts how long the current back-off has lasted; startTimer marks that it is running so the
    /// count begins at zero.
    /// </summary>
    float timer;
    bool startTimer;

    //计时器
    float timeout = 5;
    //是正负
    int direction = 1;

    [OPS.Obfuscator.Attribute.NotObfuscated]
    public override void OnStart()
    {

        // The target is read once here, so a target that HeroManager changes later is not seen
        // until the task starts again; a null target makes OnUpdate fail at once.
        if (GetComponent<HeroManager>().target!=null)
        {
            target = GetComponent<HeroManager>().target;
        }
        if (GetComponent<HeroManager>().target == null)
        {
            target = null;
        }
        MoveSpeed = GetComponent<HeroManager>().heroUnit.GetValue(Strings.StringTable.GetString293());

        // The limit is set again on every start, so each run of this task gets 3 seconds of
        // movement.
        timeout = 3;

        timer = 0;
        startTimer = false;

        if (GetComponent<HeroManager>().attackType == AbilityKind.heal || GetComponent<HeroManager>().attackType == AbilityKind.shield)
        {
            // Heal and shield heroes stop their capsule from colliding with layer 8.
            GetComponent<CapsuleCollider>().excludeLayers = (1 << 8);
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscated]
    public override TaskStatus OnUpdate()
    {

        if (target == null)
        {
            return TaskStatus.Failure;
        }
        // Counts down by frame time; once it reaches zero the task logs and fails, even if the
        // hero is still moving.
        timeout -= Time.deltaTime;
        if (timeout <=0)
        {
            Debug.Log(Strings.StringTable.MoveTimeoutLog());
            return TaskStatus.Failure;
        }

        // The target's z is replaced with the hero's own, and every distance below compares x
        // alone: d = |hero x − target x| − target capsule radius + 4. Example: hero at x 0, target
        // at x 30, radius 2 gives d = 32.
        Vector3 targetPosition = new Vector3(target.transform.position.x, target.transform.position.y, transform.position.z);
        //测体距离
        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius+4
            < GetComponent<HeroManager>().heroUnit.attackRange)
        {
            //如果不是远程型攻击，或者不在实体中，则成功转攻击行为
            if (!(GetComponent<HeroManager>().attackType == AbilityKind.range ||
            GetComponent<HeroManager>().attackType == AbilityKind.point_magic ||
            GetComponent<HeroManager>().attackType == AbilityKind.point_range ||
            GetComponent<HeroManager>().attackType == AbilityKind.Summon) ||
                !(Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4
               < 50))
            {

                //让敌人面对怪物
                if (transform.position.x < targetPosition.x)
                {
                    transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(1, 1, 1);
                }
                else
                {
                    transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(-1, 1, 1);
                }



                // Success is reached by non-ranged kinds once d < attackRange, and by ranged kinds
                // only when 50 ≤ d < attackRange.
                return TaskStatus.Success;
            
            }

        }
        //敌人目标方向
        if (target.transform.position.x > transform.position.x)
        {
            //目标在敌人右侧
            direction = 1;
        }
        else
        {
            //目标在敌人左侧
            direction = -1;
        }


        if (GetComponent<HeroManager>().attackType == AbilityKind.range ||
            GetComponent<HeroManager>().attackType == AbilityKind.point_magic ||
            GetComponent<HeroManager>().attackType == AbilityKind.point_range ||
            GetComponent<HeroManager>().attackType == AbilityKind.Summon)
        {

            // A ranged kind closer than 50 backs away. With d = 32 it moves away even if
            // attackRange is 100.
            if(Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4 < 50)
            {

                if (!startTimer)
                {
                    startTimer = true;
                    timer = 0;
                }
                timer += Time.deltaTime;
                if (GetComponent<HeroManager>().attackType == AbilityKind.point_magic || GetComponent<HeroManager>().attackType == AbilityKind.range)
                {
                    // Only point_magic and range may stop the back-off after one second, and only
                    // while still in range. point_range and Summon keep backing off until d is 50
                    // or more.
                    if (timer >= 1 && Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4 < GetComponent<HeroManager>().heroUnit.attackRange)
                    {
                        //让敌人面对怪物
                        if (transform.position.x < targetPosition.x)
                        {
                            transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(1, 1, 1);
                        }
                        else
                        {
                            transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(-1, 1, 1);
                        }

                        return TaskStatus.Success;
                    }
                }
                // Velocity is left untouched while knockback is active, so the knockback movement
                // is not overwritten.
                if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
                {
                    // Speed × fixedDeltaTime × 800 moves the hero opposite to the target. At a
                    // fixed step of 0.02 s this is speed × 16. Vertical velocity is kept.
                    GetComponent<Rigidbody>().velocity = new Vector3(-direction * GetComponent<HeroManager>().heroUnit.GetValue(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 800, GetComponent<Rigidbody>().velocity.y, 0);
                }
                GetComponent<HeroManager>().AnimatorHelp.PlayAnimName(Strings.StringTable.MoveAnimName());

                //让敌人背对目标
                if (transform.position.x < targetPosition.x)
                {
                    transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(-1, 1, 1);
                }
                else
                {
                    transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(1, 1, 1);
                }
                return TaskStatus.Running;
            }

        }

        //测体距离
        if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) - target.GetComponent<CapsuleCollider>().radius + 4 >=
            GetComponent<HeroManager>().heroUnit.attackRange)
        {
            // Leaving the back-off zone resets the timer, so a later back-off again needs a full
            // second.
            startTimer = false;
            timer = 0;

            if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
            {
                GetComponent<Rigidbody>().velocity = new Vector3(direction * GetComponent<HeroManager>().heroUnit.GetValue(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 800, GetComponent<Rigidbody>().velocity.y, 0);
            }
            GetComponent<HeroManager>().AnimatorHelp.PlayAnimName(Strings.StringTable.MoveAnimName());


            //让敌人面对怪物
            if (transform.position.x < targetPosition.x)
            {
                transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.Find(Strings.StringTable.VisualRootName()).localScale = new Vector3(-1, 1, 1);
            }

        }



        // Reached only after the approach branch, so the hero goes on moving toward the target.
        return TaskStatus.Running;
    }

}
