/*
 * Walks a hero to its assigned building for construction. OnStart removes the hero from any team,
 * caches the building, derives a speed, rolls a random stopping offset and widens the collider's
 * excluded layers. OnUpdate fails when the building is gone or the hero is waiting to register;
 * the latter also switches to patrol. It succeeds after returning the hero to patrol once the
 * building's isBuild flag is false. Otherwise it moves along x until within reach and idles there,
 * returning Running.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Strings;
using UnityEngine;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Class: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: Unity - Compatibility : The class or base class contains some serializeable fields and the 'Serialize Fields' settings is deactivated.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")] 
public class BTMoveToBuild : Action
{

    /// <summary>
    /// Cached once in OnStart. If that object is destroyed later, the null check in OnUpdate turns
    /// the task into Failure.
    /// </summary>
    GameObject buildingObject;

	//移动速度
	public SharedFloat BuildSpeed;

    /// <summary>
    /// Rolled per run so that heroes stop at slightly different distances from the same building.
    /// </summary>
    float rangeOffset;



    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override void OnStart()
    {
        if (GetComponent<HeroManager>().heroUnit.teamId != -1)
        {
            MainController.Instance.teamManager.LeaveTeam(gameObject, GetComponent<HeroManager>().heroUnit.teamId, true);
        }
        buildingObject = GetComponent<HeroManager>().AssignedBuilding.gameObject;
        // The speed is 80% of the hero's stat, and OnUpdate scales it again by 5.5 per second.
        BuildSpeed = GetComponent<HeroManager>().heroUnit.GetFinalValue(StringTable.GetString293()) * 0.8f;

		//高度随机范围
		rangeOffset = UnityEngine.Random.Range(-20, 20f);

        // The same two-layer mask as BTHeal uses. In this task it is reset to 256 only in the
        // branch for a building that is no longer built.
        GetComponent<Collider>().excludeLayers = 768;
    }


    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Method is in group that has external definition (is in some assembly that gets not obfuscated).")]
    [OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Some other Method in the Method group getting skipped.")]
    public override TaskStatus OnUpdate()
    {
        if (buildingObject == null)
        {
            Debug.Log("无房屋走了");
            return TaskStatus.Failure;
        }


        if (GetComponent<HeroManager>().heroUnit.isWaitToRegister)
        {
            GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.patrol);
            return TaskStatus.Failure;
        }


        //如果建筑正在被拆除，则取消此行为
        if (buildingObject.GetComponent<BuildingController>().buildingUnit.isBuild == false)
        {
            Debug.Log("目标建筑正在拆除");
            if (GetComponent<HeroManager>().heroUnit.isInHouse)
            {
                GetComponent<HeroManager>().LeaveHouse(false, false);
            }

            GetComponent<HeroManager>().fsm.ChangeState(NpcBehavior.patrol);
            GetComponent<Collider>().excludeLayers = 256;
            return TaskStatus.Success;
        }

        // A hero found inside a house is taken out and waits one frame before moving.
        if (GetComponent<HeroManager>().heroUnit.isInHouse)
        {
            GetComponent<HeroManager>().LeaveHouse(false, false);
            Debug.Log("意外状态");
            return TaskStatus.Running;
        }


        // The hero's own z is kept, so depth does not inflate the distance.
        Vector3 buildingPosition = new Vector3(buildingObject.transform.position.x,buildingObject.transform.position.y, transform.position.z);


        // The arrival test compares x only. For example, a hero at x 100 and a building at x 120
        // with interactRange 30 and offset -5 gives 20 < 25, so the hero idles.
        if (Vector3.Distance(new Vector3(transform.position.x,0,0), new Vector3(buildingPosition.x, 0, 0)) < GetComponent<HeroManager>().heroUnit.interactRange + rangeOffset)
		{			
			GetComponent<HeroManager>().EnsureIdleAnim();
			return TaskStatus.Running;
		}

        //判断方向并翻转
        if (buildingObject.transform.position.x > transform.position.x)
		{
			transform.Find(StringTable.bxy()).localScale = new Vector3(1, 1, 1);
		}
		else
		{
			transform.Find(StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
		}

		if (Vector3.Distance(transform.position, buildingPosition) >= GetComponent<HeroManager>().heroUnit.interactRange + rangeOffset)
		{
			
			// Moves along x only, by BuildSpeed × 5.5 × deltaTime. For example, a stat of 10
			// becomes a BuildSpeed of 8, which moves the hero 44 units per second.
			transform.position = Vector3.MoveTowards(transform.position, new Vector3(buildingPosition.x, transform.position.y, transform.position.z), BuildSpeed.Value * 5.5f * Time.deltaTime);
			GetComponent<HeroManager>().AnimatorHelp.ChangeState(StringTable.bzd());
		}

		return TaskStatus.Running;

	}






}
