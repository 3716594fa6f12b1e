/*
 * Controls a hero waiting to be registered at a building. OnStart jitters the two patrol bounds by
 * up to ±50 in x and randomly picks one as the first patrol target. For the first 3 seconds of a
 * run OnUpdate only wanders. After that, with a building chosen, it walks there and assigns the
 * hero once within searchRange in x, switching to patrol and succeeding. Without a building, it
 * scans the town every 3 seconds for the first one with a free slot the hero may enter. A nearby
 * one is taken at once; a distant one is stored as the destination.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

public class BTWaitToRegister : Action
{
    public SharedVector3 leftBound;
    public SharedVector3 rightBound;
    public SharedVector3 patrolTarget;
    public SharedVector3 patrolOrigin;
    public SharedVector3 swapBuffer;
    public SharedInt registerIndex;
    /// <summary>
    /// Starts at -1, which means the initial idle pause; 0 means patrolling between the targets.
    /// </summary>
    int patrolStep = -1;
    [SerializeField] private Vector3 targetPosition;
    private GameObject building;
    private bool isSearching;
    private float nextTargetCheckTime;
    float _stopTimer = 5f;
    float searchDelay = 3f;
    private float searchRange = 20f;
    int dir = 1;

    public override void OnStart()
    {
        // The jitter is written back into the shared variables, so every OnStart shifts the bounds
        // again from their previous values.
        leftBound.Value = new Vector3(UnityEngine.Random.Range(leftBound.Value.x - 50, leftBound.Value.x + 50), leftBound.Value.y,
            leftBound.Value.z);
        rightBound.Value = new Vector3(UnityEngine.Random.Range(rightBound.Value.x - 50, rightBound.Value.x + 50), rightBound.Value.y,
            rightBound.Value.z);
        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            patrolTarget.Value = leftBound.Value;
            patrolOrigin.Value = rightBound.Value;
        }
        else
        {
            patrolTarget.Value = rightBound.Value;
            patrolOrigin.Value = leftBound.Value;
        }

        // 播放动画
        GetComponent<HeroManager>()
            .ShowRegisterBubble();
        GetComponent<HeroManager>().AnimatorHelp
            .PlaySAnimation(RegisterAnimNames.move);
        isSearching = false;
    }


    /// <summary>
    /// Sets rigidbody x velocity to dir × moveSpeed × fixedDeltaTime × 450 and keeps vertical
    /// velocity. For example, speed 10 at a fixedDeltaTime of 0.02 gives 90 units per second.
    /// </summary>
    private void Move(Vector3 targetPosition)
    {
        // This local shadows the dir field, so the wandering direction is left untouched.
        var dir = targetPosition.x > transform.position.x ? 1 : -1;
        GetComponent<Rigidbody>().velocity = new UnityEngine.Vector3(dir *
                                                                     GetComponent<HeroManager>().heroUnit.GetPropertyValue(HeroStatKey.moveSpeed) *
                                                                     Time.fixedDeltaTime * 450f, GetComponent<Rigidbody>().velocity.y, 0);


        GetComponent<HeroManager>().AnimatorHelp.PlaySAnimation(RegisterAnimNames.move);

        transform.Find("visual").localScale = new Vector3(dir , 1, 1);
    }

    public override TaskStatus OnUpdate()
    {
        // searchDelay counts down only while not searching. When it reaches zero it is reset to 3
        // for the next run, and OnStart clears isSearching.
        if (isSearching == false)
        {
            searchDelay -= Time.deltaTime;
            if (searchDelay <= 0f)
            {
                isSearching = true;
                searchDelay = 3f;
            }
            else
            {
                Wander();
                return TaskStatus.Running;
            }
        }

        // 检查目标建筑是否还存在
        if (building != null)
        {
            // Arrival is judged on x alone against searchRange, which is 20 units.
            if (Vector3.Distance(
                    new Vector3(this.transform.position.x, 0, 0),
                    new Vector3(building.transform.position.x, 0, 0)) <
                this.searchRange)
            {
                // 到达建筑物，执行相应操作
                building.GetComponent<BuildingController>().TryAssignHero(gameObject);

                GetComponent<HeroManager>().fsm
                    .ChangeState(NpcBehavior.patrol);
                return TaskStatus.Success;
            }

            Move(building.transform.position);
            return TaskStatus.Running;
        }


        // 建筑物不存在了，可以选择继续等待或执行其他逻辑
        nextTargetCheckTime += Time.deltaTime;
        if (nextTargetCheckTime >= this.nextCheckinterval)
        {
            nextTargetCheckTime = 0f;
            foreach (var b in TownMng.Instance.buildings)
            {
                // Null entries, including destroyed building objects, are skipped.
                if (b == null)
                {
                    continue;
                }

                var buildingController = b.GetComponent<BuildingController>();
                // The first building that passes, in list order, is taken, not the nearest one.
                if (buildingController != null && buildingController.HasFreeSlot() &&
                    buildingController.CanHeroEnter(gameObject))
                {
                    var distance = Vector3.Distance(
                        new Vector3(this.transform.position.x, 0, 0),
                        new Vector3(b.transform.position.x, 0, 0)) < this.searchRange;
                    if (distance)
                    {
                        buildingController.TryAssignHero(gameObject);
                        GetComponent<HeroManager>().fsm
                            .ChangeState(NpcBehavior.patrol);

                        return TaskStatus.Success;
                    }
                    else
                    {
                        // Once stored, this building sends later updates into the walk-to-building
                        // branch above.
                        this.building = b;
                        return TaskStatus.Running;
                    }
                }
            }
        }

        Wander();
        return TaskStatus.Running;
    }

    private void Wander()
    {
        var things = Physics.OverlapSphere(transform.position, GetComponent<HeroManager>().heroUnit.patrolView);
        // During the initial pause the hero idles until _stopTimer, which starts at 5, runs out.
        // The next pause length is then rolled at 5 to 7 seconds and patrolling begins.
        if (patrolStep == -1)
        {
            GetComponent<HeroManager>().AnimatorHelp.PlaySAnimation(RegisterAnimNames.idle);
            _stopTimer -= Time.deltaTime;
            if (_stopTimer <= 0f)
            {
                _stopTimer = UnityEngine.Random.Range(5f, 7f);
                this.patrolStep++;
            }

            return;
        }
        else if (Vector3.Distance(transform.position,
                     new Vector3(patrolTarget.Value.x, transform.position.y, transform.position.z)) <
                 5f)
        {
            // Within 5 units of the target's x the hero pauses, then swaps ends. The new target's
            // x is the old origin's x plus a random -50 to 50, and the origin becomes the old
            // target. For example, target 100 and origin -100 become target -80 and origin 100
            // after a roll of 20.
            GetComponent<HeroManager>().AnimatorHelp.PlaySAnimation(RegisterAnimNames.idle);
            _stopTimer -= Time.deltaTime;
            if (_stopTimer <= 0f)
            {
                _stopTimer = UnityEngine.Random.Range(5f, 7f);
                this.patrolStep++;
                switchTimer = 10f;
                this.swapBuffer.Value = this.patrolTarget.Value;
                this.patrolTarget.Value = this.patrolOrigin.Value +
                                          new Vector3(
                                              UnityEngine.Random.Range(-50f,
                                                  50f), this.patrolTarget.Value.y,
                                              this.patrolTarget.Value.z);
                this.patrolOrigin.Value = this.swapBuffer.Value;
            }
        }
        else
        {
            if (patrolTarget.Value.x > transform.position.x)
            {
                dir = 1;
            }
            else
            {
                dir = -1;
            }

            GetComponent<Rigidbody>().velocity = new UnityEngine.Vector3(dir *
                                                                         GetComponent<HeroManager>().heroUnit
                                                                             .GetPropertyValue(HeroStatKey.moveSpeed) *
                                                                         Time.fixedDeltaTime * 450f,
                GetComponent<Rigidbody>().velocity.y, 0);

            // 播放动画
            GetComponent<HeroManager>().AnimatorHelp.PlaySAnimation(RegisterAnimNames.move);

            if (transform.position.x < patrolTarget.Value.x)
            {
                transform.Find("visual").localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.Find("visual").localScale = new Vector3(-1, 1, 1);
            }
        }

        // This runs on every patrolling call but not during the initial pause, which returns
        // early.
        switchTimer -= Time.deltaTime;
        if (switchTimer <= 0f)
        {
            this.patrolStep++;
            switchTimer = 10f;
        }

        // patrolStep never stays at 1: any increment is folded back to 0 here. After the first
        // pause it only separates the initial idle from patrolling.
        if (patrolStep >= 1)
        {
            patrolStep = 0;
        }
    }


    /// <summary>
    /// The interval in seconds between building scans in OnUpdate.
    /// </summary>
    private float nextCheckinterval = 3f;

    private float switchTimer = 10f;
}
