/*
 * Drives a frightened hero for the length of a fear effect by running it along the x axis away
 * from its current target, then hands control back to the hero's state machine. OnStart must run
 * first: it caches the HeroManager, sets the countdown from the buff's duration and, when there is
 * a target, writes the flee point into the shared Destination. OnUpdate then steers toward that
 * point each tick until the countdown ends or the hero dies.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

public class BTFear : Action
{
    public SharedVector3 Destination;
    /// <summary>
    /// Seconds of fear left; OnStart sets it and OnUpdate counts it down by frame time.
    /// </summary>
    private float fearTimer;
    private Vector3 fleeDirection;
    private HeroManager heroManager;

    public override TaskStatus OnUpdate()
    {
        if (heroManager.heroUnit.isDead)
        {
            return TaskStatus.Failure;
        }

        // Once the timer reaches zero the hero goes to fight if it still has a target, otherwise
        // to patrol, and the task succeeds.
        fearTimer -= Time.deltaTime;
        if (fearTimer <= 0)
        {
            if (heroManager.target != null)
                heroManager.fsm.ChangeState(NpcBehavior.fight);
            else
                heroManager.fsm.ChangeState(NpcBehavior.patrol);
            return TaskStatus.Success;
        }

        // When Destination.x equals the hero's own x, the else branch runs and the hero faces
        // left.
        if (Destination.Value.x > transform.position.x)
        {
            facing = 1;
            transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(1, 1, 1);
        }
        else
        {
            facing = -1;
            transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(-1, 1, 1);
        }

        // The velocity is written only while there is no knockback, so a knockback in progress is
        // not overwritten; y is kept and z is zeroed.
        if (GetComponent<HeroManager>().knockbackVelocity.magnitude == 0)
        {
            GetComponent<Rigidbody>().velocity = new Vector3(facing * heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450, GetComponent<Rigidbody>().velocity.y, 0);
        }

        heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
        return TaskStatus.Running;
    }

    /// <summary>
    /// Starts at -1, so the hero faces left until OnUpdate first sets it.
    /// </summary>
    private int facing = -1;

    public override void OnStart()
    {
        heroManager = GetComponent<HeroManager>();
        var buff = heroManager.heroUnit.GetBuffOrNull(Strings.StringTable.GetString201());
        if (buff != null)
        {
            fearTimer = buff.duration;
        }
        else
        {
            Debug.LogWarning(Strings.StringTable.bzm() + heroManager.heroUnit.heroName + Strings.StringTable.bzn());
            // Falls back to three seconds when the buff is not found.
            fearTimer = 3;
        }

        if (heroManager.target != null)
        {
            // Only the x component survives, so after normalizing the direction is (1,0,0) or
            // (-1,0,0).
            fleeDirection = transform.position - heroManager.target.transform.position;
            fleeDirection.y = 0;
            fleeDirection.z = 0;
            fleeDirection.Normalize();
            // Example: self at x=200 and target at x=100 gives x=700; with Wall_R at 600 this
            // becomes 600 minus an integer from 50 to 399.
            Vector3 pPos = transform.position + fleeDirection * 500;
            if (pPos.x < MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x)
            {
                pPos.x = MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400);
            }

            if (pPos.x > MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x)
            {
                pPos.x = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400);
            }

            Destination.Value = pPos;
            heroManager.AnimatorHelp.Play(Strings.StringTable.bzd());
        }
    }
}
