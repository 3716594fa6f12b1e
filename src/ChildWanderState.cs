/*
 * Wandering state for a child hero in the hero state machine. On entry it picks two patrol points
 * kept between the town walls and sets the brain working. Each update it keeps track of an
 * eligible adult hero as its target, preferring one with the same id, and then runs Patrol. Patrol
 * walks the hero back and forth between the two points with short idle pauses at each end. On exit
 * it spawns an effect at the hero, stops the brain and clears the target, so the next entry starts
 * from scratch.
 */
using UnityEngine;

#pragma warning disable

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public class ChildWanderState : HeroStateBase
{

    FSM fsm;
    HeroManager hm;
    Brain brain;
    BehaviorDesigner.Runtime.BehaviorTree bt;
    /// <summary>
    /// -1 marks the opening idle pause. Patrol folds any value of 1 or more back to 0, so after
    /// that pause it stays 0 until ExitWander sets it to -1 again.
    /// </summary>
    int wanderStep = -1;
    /// <summary>
    /// Idle countdown in seconds. It starts at 1.5 only on the first entry, because ExitWander does
    /// not reset it and each expiry reloads it with 1 to 2 seconds.
    /// </summary>
    float wanderTimer = 1.5f;
    float changeStepTimer = 10f;
    int moveDir = 1;
    Vector3[] pos;
    /// <summary>
    /// Point currently walked toward, with to as the next one. Patrol compares only x against the
    /// hero's x, so the y and z of from never affect arrival or direction.
    /// </summary>
    Vector3 from;
    Vector3 to;
    Vector3 changeTo;
    GameObject player;
    bool isFind;
    int wanderCount;
    int wanderDis = 3;
    bool isResting;
    float wanderTime;

    /// <summary>
    /// The FSM supplies the hero's manager and brain. Bind registers the enter, update and exit
    /// callbacks that the state machine invokes.
    /// </summary>
    public ChildWanderState(FSM _f)
    {
        fsm = _f;
        hm = _f.heroManager;
        brain = _f.brain;
        bt = hm.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>();
        Bind(EnterWander, UpdateWander, ExitWander);
    }


    public void ExitWander()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, hm.transform, 15f);
        brain.isWorking = false;
        player = null;
        isFind = false;
        // Resetting the step and dropping pos makes the next EnterWander rebuild both points and
        // begin with an idle pause.
        wanderStep = -1;
        pos = null;
    }


    public void UpdateWander()
    {
        if (hm.heroUnit.isWaitToRegister)
        {
            hm.ShowRegisterBubble();
        }
        // A hero inside a house logs and skips the patrol entirely for this frame.
        if (hm.heroUnit.isInHouse)
        {
            Debug.Log("出错了");
            return;
        }

        // A new search runs only when the current target is gone, far away (over 500 units) or
        // fails the same eligibility rules FindSameIdAdult applies. A valid non-matching adult is
        // therefore kept even if a same-id adult later appears.
        if (player == null || player.GetComponent<HeroManager>() == null || player.GetComponent<HeroManager>().heroUnit.isChild || player.GetComponent<HeroManager>().heroUnit.isInHouse || player.GetComponent<HeroManager>().heroUnit.isSleeping || player.GetComponent<HeroManager>().heroUnit.isInAltar || player.GetComponent<HeroManager>().heroUnit.isWaitToRegister || player.GetComponent<HeroManager>().heroUnit.isCrystal || Vector3.Distance(hm.transform.position, player.transform.position) > 500)
        {

            var p = FindSameIdAdult();
            // The log lines fire only when the chosen target actually changes, covering the lost,
            // found and switched cases.
            if (p != player)
            {
                if (player != null && p == null)
                {
                    Debug.Log(hm.gameObject.name + "现在找不到被掠夺的目标，不可以了");
                }
                else if (player == null && p != null)
                {
                    Debug.Log(hm.gameObject.name + "现在找到一个被掠夺的目标，是：" + p.name);
                }
                else if (player != null && p != null)
                {
                    Debug.Log(hm.gameObject.name + "的掠夺目标变更了，原来是" + player.name + ",变为" + p.name);
                }
            }
            player = p;
            isFind = (player != null);
            // With no target, the counters are cleared and wanderDis is rerolled. Integer
            // Random.Range excludes its upper bound, giving 3 to 6.
            if (!isFind)
            {
                isResting = false;
                wanderCount = 0;
                wanderTime = 0;
                wanderDis = Random.Range(3, 7);
            }
        }

        Patrol();

    }

    /// <summary>
    /// Scans the town's hero list, skipping null entries, itself, objects without HeroManager,
    /// heroes over 500 units away, children, and heroes that are housed, sleeping, waiting to
    /// register, crystal or in an altar. The first eligible hero with a matching id wins at once;
    /// otherwise the first eligible hero seen is kept. For example, with self id 5 and the list A
    /// (id 2), B (id 5), A is held as fallback until B matches and is returned. It returns null
    /// when none qualify.
    /// </summary>
    GameObject FindSameIdAdult()
    {
        GameObject player = null;
        var id = hm.heroUnit.id;
        foreach (var item in TownMng.Instance.heros)
        {
            if (item == null) continue;
            if (item == hm.gameObject) continue;
            var i = item.GetComponent<HeroManager>();
            if (i == null) continue;
            if (Vector3.Distance(hm.transform.position, item.transform.position) > 500) continue;
            if (i.heroUnit.isChild) continue;
            if (i.heroUnit.isInHouse) continue;
            if (i.heroUnit.isSleeping) continue;
            if (i.heroUnit.isWaitToRegister) continue;
            if (i.heroUnit.isCrystal) continue;
            if (i.heroUnit.isInAltar) continue;
            if (i.heroUnit.id == id)
            {
                player = item;
                break;
            }
            else if (player == null)
            {
                player = item;
            }
        }
        return player;
    }

    public void EnterWander()
    {
        brain.isWorking = true;
        wanderDis = Random.Range(3, 7);
        pos = new Vector3[2];
        // Needs children named FSM_Wander_Start and FSM_Wander_End on the hero. The start point is
        // shifted by -150 to 300 on x and the end point by -300 to 150.
        pos[0] = hm.transform.Find("FSM_Wander_Start").position + new Vector3(Random.Range(-150f, 300f), 0, 0);
        // A point outside a wall is re-placed 50 to 399 units inside it. For example, with Wall_L
        // at x 0 and a point at x -20, the point moves to between 50 and 399.
        if (pos[0].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            pos[0].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
        }
        if (pos[0].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            pos[0].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
        }
        pos[1] = hm.transform.Find("FSM_Wander_End").position + new Vector3(Random.Range(-300f, 150f), 0, 0);
        if (pos[1].x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
        {
            pos[1].x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
        }
        if (pos[1].x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
        {
            pos[1].x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
        }
        // A coin flip decides which end the first leg heads for.
        if (Random.Range(0f, 1f) < 0.5f)
        {
            from = pos[0];
            to = pos[1];
        }
        else
        {
            from = pos[1];
            to = pos[0];
        }
        hm.AnimatorHelp.Play(AnimEventListen.Anim_walk);
        hm.GetComponent<CapsuleCollider>().excludeLayers = 768;
    }

    void Patrol()
    {
        if (wanderStep == -1)
        {
            hm.AnimatorHelp.Play(AnimEventListen.Anim_idle);
            wanderTimer -= Time.deltaTime;
            if (wanderTimer <= 0)
            {
                wanderTimer = Random.Range(1f, 2f);
                wanderStep++;
            }
            return;
        }
        else if (Vector3.Distance(hm.transform.position, new Vector3(from.x, hm.transform.position.y, hm.transform.position.z)) < 5)
        {
            // Arrived when within 5 units on x. The hero idles out the timer, then swaps ends,
            // adding -50 to 50 of x jitter to the new destination.
            hm.AnimatorHelp.Play(AnimEventListen.Anim_idle);
            wanderTimer -= Time.deltaTime;
            if (wanderTimer <= 0)
            {
                wanderTimer = Random.Range(1f, 2f);
                wanderStep++;
                changeStepTimer = 10;
                changeTo = from;
                from = to + new Vector3(Random.Range(-50f, 50f), from.y, from.z);
                to = changeTo;
            }
        }
        else
        {
            if (from.x > hm.transform.position.x)
            {
                moveDir = 1;
            }
            else
            {
                moveDir = -1;
            }
            // Horizontal speed is move attribute × fixedDeltaTime × 450. For example, move 2 at
            // 0.02 s gives 18 units per second. Vertical velocity is kept and z is zeroed.
            hm.GetComponent<Rigidbody>().velocity = new Vector3(moveDir * hm.heroUnit.GetAttribute(Tag.move) * Time.fixedDeltaTime * 450, hm.GetComponent<Rigidbody>().velocity.y, 0);
            hm.AnimatorHelp.Play(AnimEventListen.Anim_walk);
            if (hm.transform.position.x < from.x)
            {
                // The body child's x scale is 1 when heading right and -1 when heading left,
                // mirroring the sprite.
                hm.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
            }
            else
            {
                hm.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
            }
        }
        changeStepTimer -= Time.deltaTime;
        if (changeStepTimer <= 0)
        {
            wanderStep++;
            changeStepTimer = 10;
        }
        // The 10-second changeStepTimer increment is folded straight back to 0 here, so it never
        // moves the patrol out of step 0.
        if (wanderStep >= 1)
        {
            wanderStep = 0;
        }
    }
}
