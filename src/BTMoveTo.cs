/*
 * Walks a hero along x toward the target cached from HeroManager in OnStart, mirroring the sprite
 * to face it, and reports Success once the target is within attack range; with no target it
 * reports Failure.
 */
#pragma warning disable CS0642 //Possible mistaken empty statement

using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
#pragma warning disable //

///不具备攻击功能 走向目标
public class BTMoveTo : Action
{
    public SharedFloat Speed;//速度
    GameObject target;//目标
    public override void OnStart()
    {
        if (GetComponent<HeroManager>().target != null)
        {
            target = GetComponent<HeroManager>().target;

        }

        if (GetComponent<HeroManager>().target == null)
        {
            // A missing target is only logged here; OnUpdate then fails on its first tick.
            target = null;
            Debug.Log(Strings.StringTable.MoveNoTargetLog());
        }
        Speed = (SharedFloat)GetComponent<HeroManager>().heroUnit.ComputeScaledStat(Strings.StringTable.GetString293());
    }

    public override TaskStatus OnUpdate()
    {
        if (target == null)
        {
            Debug.Log(Strings.StringTable.MoveTargetLostLog());
            return TaskStatus.Failure;
        }
        // Keeping the hero's own y and z makes MoveTowards travel along x only.
        Vector3 tartget = new Vector3(target.transform.position.x, transform.position.y, transform.position.z);//水平移动

        // Range is measured to the target's capsule edge: centres 3 apart with radius 0.5 and
        // attackRange 2 give 2.5, so the hero keeps walking.
        if (Vector3.Distance(transform.position, tartget) - target.GetComponent<CapsuleCollider>().radius < transform.GetComponent<HeroManager>().heroUnit.attackRange)
        {

            return TaskStatus.Success;
        }
        else
        {

            //判断方向
            if (target.transform.position.x > transform.position.x)
            {
                // The sprite is mirrored whenever the target is at or left of the hero's x;
                // MoveTowards below steps Speed × 5.5 units per second and never past the goal.
                GetComponent<SpriteRenderer>().flipX = false;
            }
            else
            {
                GetComponent<SpriteRenderer>().flipX = true;
            }

            //角色动画
            GetComponent<HeroManager>().AnimatorHelp.Play(Strings.StringTable.HeroWalkAnim());
            //位移
            transform.position = Vector3.MoveTowards(transform.position, tartget, Speed.Value * 5.5f * Time.deltaTime);
            return TaskStatus.Running;

        }

    }
}
