/*
 * Sends a hero to its assigned building to sleep. OnStart caches the building and a speed.
 * OnUpdate fails when either the cached target or the assigned building is missing, and keeps
 * Running while the hero is inside. It enters the house once the hero is within interactRange;
 * otherwise it walks along x showing a sleepy emoji. No path here returns Success.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class BTMoveToSleep : Action {
    public SharedFloat MoveSpeed;
    GameObject MyTarget;

  // This method is called once before the OnUpdate method.
    public override void OnStart() {
        // With no assigned building, MyTarget and MoveSpeed keep their earlier values, which are
        // null on a first run. OnUpdate then fails.
        HeroManager heroManager = GetComponent<HeroManager>();

        if (heroManager.AssignedBuilding == null) {
            Debug.LogWarning("Non-player hero " + gameObject.name + " couldn't find the home bed.");
        } else {
            MyTarget = heroManager.AssignedBuilding.gameObject;
            MoveSpeed = heroManager.heroUnit.GetUnitValue("speed") * 0.8f;
        }
    }

  // This method is called once per frame while the task runs.
  public override TaskStatus OnUpdate() {
    HeroManager heroManager = GetComponent<HeroManager>();

    if (MyTarget == null) {
            Debug.LogError("Non-player hero " + gameObject.name + " MyTarget == null.");
            return TaskStatus.Failure;
    }
    if (heroManager.AssignedBuilding == null) {
            Debug.LogWarning("Non-player hero " + gameObject.name + " HomeBed_obj ==null");
            return TaskStatus.Failure;
    }

    // 일상으로 돌리기
    if(heroManager.heroUnit.isInHouse) { 
        return TaskStatus.Running;
    }

    Vector3 destination = new Vector3(MyTarget.transform.position.x, MyTarget.transform.position.y, transform.position.z);

    // Uses the full distance including y, because destination shares the hero's z.
    if (Vector3.Distance(transform.position, destination) < heroManager.heroUnit.interactRange) {
            heroManager.EnterHouse();
            return TaskStatus.Running;
    }

    if (MyTarget.transform.position.x > transform.position.x) {
      transform.Find(HeroMoveNames.BodyNode).localScale = new Vector3(1,1,1);
    } else {
      transform.Find(HeroMoveNames.BodyNode).localScale = new Vector3(-1,1,1);
    }

    if (Vector3.Distance(transform.position, destination) >= heroManager.heroUnit.interactRange) {
            // The step is MoveSpeed × 5.5 × (1 + town speed rate) × deltaTime. For example,
            // MoveSpeed 8 with a rate of 0.25 gives 55 units per second.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(destination.x, transform.position.y, transform.position.z), MoveSpeed.Value * 5.5f * (1f + TownMng.Instance.GetParamRate(HeroMoveNames.MoveSpeed)) * Time.deltaTime);
            heroManager.AnimatorHelp.PlayAnimation(HeroMoveNames.Walk);
            // The emoji is set only when none is showing, so it is not recreated on every frame.
            if (heroManager.emoji == null) {
              heroManager.SetEmoji( FXController.Instance.fx_emoji_sleepy);
            }
    }

    return TaskStatus.Running;
  }
}
