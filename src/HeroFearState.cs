/*
 * On entry the state marks the Brain busy, takes its countdown from the hero's fear buff duration,
 * or 3 seconds without the buff, and picks a point 500 units from the target along x, kept inside
 * the walls by a random margin of 50 to 399. Each update counts down, turns and pushes the hero
 * toward that point unless a knockback is under way, and plays an animation; at zero it switches
 * to fight if a target remains, otherwise to patrol.
 */
using UnityEngine;

// fear: the hero runs away from its target for the fear buff's duration (the state form of BTFear), then fights or patrols.
public class HeroFearState : HeroStateBase
{
    Brain brain;
    FSM fsm;
    HeroManager hero;
    float fearTimer;
    Vector3 destination;

    public HeroFearState(FSM owner)
    {
        fsm = owner;
        hero = owner.heroManager;
        brain = owner.brain;
        Bind(EnterFear, UpdateFear, ExitFear);
    }

    public void EnterFear()
    {
        brain.isWorking = true;
        var buff = hero.heroUnit.GetBuffOrNull(Strings.StringTable.GetString201());
        fearTimer = buff != null ? buff.duration : 3f;
        destination = hero.transform.position;
        if (hero.target != null)
        {
            Vector3 dir = hero.transform.position - hero.target.transform.position;
            dir.y = 0;
            dir.z = 0;
            // Example: a hero at x 100 with its target at x 300 gives direction (-200, 0, 0), so
            // before clamping the destination x is 100 - 500 = -400.
            destination = hero.transform.position + dir.normalized * 500;
            destination.x = Mathf.Clamp(destination.x, MainController.Instance.wallAutoAdapter.Wall_L.transform.position.x + Random.Range(50, 400), MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x - Random.Range(50, 400));
        }
    }

    public void UpdateFear()
    {
        fearTimer -= Time.deltaTime;
        if (fearTimer <= 0)
        {
            fsm.ChangeState(hero.target != null ? NpcBehavior.fight : NpcBehavior.patrol);
            return;
        }
        // With no target the destination is the entry position, so facing flips back and forth
        // around that x.
        int facing = destination.x > hero.transform.position.x ? 1 : -1;
        hero.transform.Find(Strings.StringTable.bxy()).localScale = new Vector3(facing, 1, 1);
        if (hero.knockbackVelocity.magnitude == 0)
        {
            // Horizontal speed is the scaled stat times fixedDeltaTime times 450 in the facing
            // direction; the current y velocity is kept and z is zeroed.
            hero.GetComponent<Rigidbody>().velocity = new Vector3(facing * hero.heroUnit.ComputeScaledStat(Strings.StringTable.GetString293()) * Time.fixedDeltaTime * 450, hero.GetComponent<Rigidbody>().velocity.y, 0);
        }
        hero.AnimatorHelp.Play(Strings.StringTable.bzd());
    }

    public void ExitFear()
    {
        brain.isWorking = false;
    }
}
