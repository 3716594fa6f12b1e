/*
 * A Behavior Designer action that walks a hero along the x axis to its formation slot. OnStart
 * caches the hero's speed stat and the slot position, and changes the collider's layer mask. Each
 * OnUpdate fails if the hero is dead and takes it out of a house if it is in one. It then sets
 * horizontal Rigidbody velocity toward the slot and returns Running until the hero is within 3
 * units. At that point it snaps to the slot, stops, faces the altar and returns Success. Velocity
 * is written only while the hero has no knockback velocity.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Strings;


[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")] 
public class BTMoveToFormationPos : Action
{
    //x方向上的速度
	public SharedFloat FormationSpeed;

	float relatedVar = 1f;

    //向左还是向右走
    private int moveDirection = 1;

    //目标位置
    private Vector3 targetPosition;



    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override void OnStart()
    {
        // Assigning the float result replaces whatever shared variable was bound, so the speed is
        // re-read from the hero's final stat on every start.
        FormationSpeed = GetComponent<HeroManager>().heroUnit.GetFinalValue(StringTable.GetString293());
        relatedVar = 1;
        // The slot is fetched once per run, so a slot that moves during the run is not followed
        // until the task restarts.
        targetPosition = HeroFormationManager.Instance.GetFormationSlot(gameObject);
        // Mask 256 has only bit 8 set, so this collider ignores contacts with layer 8.
        GetComponent<Collider>().excludeLayers = 256;
    }



    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        if (GetComponent<HeroManager>().heroUnit.isDead)
        {
            return TaskStatus.Failure;
        }

        if (GetComponent<HeroManager>().heroUnit.isInHouse)
        {
            GetComponent<HeroManager>().LeaveHouse(true, false);
        }


        // An equal x gives -1, but that case always lands in the arrival branch below.
        if (targetPosition.x > transform.position.x)
        {
            moveDirection = 1;
        }
        else
        {
            moveDirection = -1;
        }

        // Both points are flattened to x, so this is just the absolute x gap; height and depth
        // never delay arrival.
        if (Vector3.Distance(new Vector3(transform.position.x,0,0), new Vector3(targetPosition.x,0,0)) >= 3f)
        {

            if (Vector3.Distance(new Vector3(transform.position.x, 0, 0), new Vector3(targetPosition.x, 0, 0)) < 200)
            {
                //解决Bug，不被击退走回位置
                if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
                {
                    // Speed 2 with a 0.02 fixed step gives 2*0.02*800*1.5 = 48 units per second.
                    // Beyond 200 units the 2.5 factor gives 80.
                    GetComponent<Rigidbody>().velocity = new Vector3(moveDirection * FormationSpeed.Value * Time.fixedDeltaTime * 800 * 1.5f, GetComponent<Rigidbody>().velocity.y, 0);
                }
            }
            else
            {
                //解决Bug，不被击退走回位置
                if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
                {
                    GetComponent<Rigidbody>().velocity = new Vector3(moveDirection * FormationSpeed.Value * Time.fixedDeltaTime * 800 * 2.5f, GetComponent<Rigidbody>().velocity.y, 0);
                }
            }

            GetComponent<HeroManager>().AnimatorHelp.ChangeState(StringTable.cdt());

            //判断方向并翻转
            if (transform.position.x < targetPosition.x)
            {
                // Flipping the child's x scale mirrors the sprite toward the slot without turning
                // the physics body.
                transform.Find(StringTable.bxy()).localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.Find(StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
            }
        }
        else
        {
            // Within 3 units the hero is snapped exactly onto the slot's x, removing any leftover
            // gap.
            transform.position = new Vector3(targetPosition.x, transform.position.y, transform.position.z);

            //解决Bug，不被击退走回位置
            if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
            {
                // Vertical velocity is kept so gravity or falling still applies while horizontal
                // motion stops.
                GetComponent<Rigidbody>().velocity = new Vector3(0, GetComponent<Rigidbody>().velocity.y, 0);
            }          

            // The state is changed only when different, so an already playing animation is not
            // restarted.
            if (GetComponent<HeroManager>().AnimatorHelp.CurrentAnimationName() != StringTable.cid())
            {
                GetComponent<HeroManager>().AnimatorHelp.ChangeState(StringTable.cid());
            }
            // Once arrived, the hero faces the altar instead of its last walking direction.
            if (transform.position.x < TownMng.Instance.altar.transform.position.x)
            {
                transform.Find(StringTable.bxy()).localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.Find(StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
            }

            return TaskStatus.Success;
        }
        // Walking ticks always report Running. Success comes only from the arrival branch.
        return TaskStatus.Running;
    }
}
