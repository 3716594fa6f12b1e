using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class BTMoveToTarget : Action {
    public SharedFloat ChaseSpeed;
    GameObject MyTarget;
    int sign = 1;
    private float runningTimeout = 5;

  // This method is called once before the OnUpdate method.
  public override void OnStart() {
    if (GetComponent<HeroManager>().target != null) MyTarget = GetComponent<HeroManager>().target;
    if (GetComponent<HeroManager>().target == null) MyTarget = null;

    ChaseSpeed = GetComponent<HeroManager>().heroUnit.GetUnitValue("speed");

    runningTimeout = 5;

    if(GetComponent<HeroManager>().attackType == AbilityKind.heal || GetComponent<HeroManager>().attackType == AbilityKind.shield) {
      GetComponent<CapsuleCollider>().excludeLayers = (1 << 8); // 플레이어 콜라이더와 안 부딪힘, 별 기여도 없음
    }
  }

  // This method is called once per frame until the task is complete. Returns success to indicate the task
  // has already reached its destination.
  public override TaskStatus OnUpdate() {
    if (MyTarget == null) return TaskStatus.Failure;

    runningTimeout -= Time.deltaTime;
    if(runningTimeout <= 0f)
    {
      Debug.Log("Running timeout");
      return TaskStatus.Failure;
    }

    // Move towards the target until it is within attack range. Return running if we haven't reached the
    // target yet. Return success if we've reached the target.
    Vector3 destination = new Vector3(MyTarget.transform.position.x, MyTarget.transform.position.y, transform.position.z);

    if (Vector3.Distance(new Vector3(transform.position.x,0,0), new Vector3(destination.x, 0, 0)) - MyTarget.GetComponent<CapsuleCollider>().radius + 4f < GetComponent<HeroManager>().heroUnit.AttackRange) 
      {
        return TaskStatus.Success;
      }

    if (MyTarget.transform.position.x > transform.position.x) {
      sign = 1;
    } else {
      sign = -1;
    }

    if (Vector3.Distance(new Vector3(transform.position.x,0,0), new Vector3(destination.x, 0,0)) - MyTarget.GetComponent<CapsuleCollider>().radius + 4f >= GetComponent<HeroManager>().heroUnit.AttackRange) {
      if(GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
          GetComponent<Rigidbody>().velocity = new Vector3(sign * GetComponent<HeroManager>().heroUnit.GetUnitValue("speed") * Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0f);
        GetComponent<HeroManager>().AnimatorHelp.PlayAnimation(HeroMoveNames.Walk);
    }

    if (transform.position.x < destination.x) {
      transform.Find(HeroMoveNames.BodyNode).localScale = new Vector3(1,1,1);
    } else {
      transform.Find(HeroMoveNames.BodyNode).localScale = new Vector3(-1,1,1);
    }

    return TaskStatus.Running;
  }
}
