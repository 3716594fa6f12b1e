/*
 * Assigns heroes x positions on either side of the altar when they line up in a formation. The
 * dispatch methods set four shared slot counters back to zero. They then send the formation event
 * to every hero in TownMng.Instance.heros that is not dead, waiting to register, in the altar or a
 * child. The slot methods place a hero at a base distance from the altar's x, on the side where
 * the hero already stands, and step further out for each hero already placed in that ring and on
 * that side. The counters only grow between resets, so every slot request in Boss or Defense mode
 * uses up a slot, and a dispatch has to come before a fresh round of requests.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Every method reads TownMng.Instance, its game_mode, its altar or its heros list, so that
/// singleton must exist before any method here is called.
/// </summary>
public class HeroFormationManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to run Awake sets this. A later instance's Awake leaves it alone, so it
    /// keeps pointing at the first one.
    /// </summary>
    public static HeroFormationManager Instance { get; private set; }

    // 달성 위치 오프셋 값 조절
    float safe_distance = 80.0f;
    /// <summary>
    /// safe_distance is the base of the inner ring and strong_distance the base of the outer ring.
    /// Which attack type goes to which ring depends on game_mode.
    /// </summary>
    float strong_distance = 200.0f;
    /// <summary>
    /// Gap added for each hero already placed in the same ring and on the same side: slot n,
    /// counting from 0, sits n * 18 further from the altar than the base.
    /// </summary>
    float distance_increase = 18.0f;

    /// <summary>
    /// Inner-ring counters. The _strong counter counts heroes placed right of the altar; the _safe
    /// counter counts heroes placed left of it or level with it.
    /// </summary>
    int formation_index_safe = 0;
    int formation_index_strong = 0;

    /// <summary>
    /// The same pair of counters for the outer ring. All four keep their values between calls, are
    /// shared by every slot method, and go back to zero only in the dispatch methods.
    /// </summary>
    int go_formation_index_safe = 0;
    int go_formation_index_strong = 0;

    /// <summary>
    /// Static accessor that returns the same reference as Instance. It is null until some instance
    /// has run Awake.
    /// </summary>
    public static HeroFormationManager GetInstance()
    {
        return Instance;
    }

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// Starts a new formation round. The counters are zeroed first, so slots handed out afterwards
    /// begin again at the base distance instead of continuing outward from the previous round.
    /// </summary>
    public void DispatchHeroesA()
    {
        formation_index_safe = 0;
        formation_index_strong = 0;
        go_formation_index_safe = 0;
        go_formation_index_strong = 0;

        // Walks the town's whole hero list. Heroes filtered out below get no event and are left in
        // whatever state they are in.
        foreach(var hero in TownMng.Instance.heros)
        {
            // A hero is included only when all four flags are false. Each hero object must carry a
            // HeroManager component, because heroUnit is read from it directly.
            if(!hero.GetComponent<HeroManager>().heroUnit.isDead &&!hero.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !hero.GetComponent<HeroManager>().heroUnit.isInAltar && !hero.GetComponent<HeroManager>().heroUnit.isChild )
            {
                // This loop only sends the event and computes no position. Slots are given out
                // when one of the slot methods is called later against the freshly zeroed
                // counters.
                hero.GetComponent<HeroManager>().fsm.SendEvent(NpcBehavior.formation);                
            }

        }

    }

    /// <summary>
    /// Does exactly what DispatchHeroesA does: zero all four counters, then send the formation
    /// event to each eligible hero.
    /// </summary>
    public void FormHeroes()
    {
        formation_index_safe = 0;
        formation_index_strong = 0;
        go_formation_index_safe = 0;
        go_formation_index_strong = 0;

        foreach (var hero in TownMng.Instance.heros)
        {
            if (!hero.GetComponent<HeroManager>().heroUnit.isDead && !hero.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !hero.GetComponent<HeroManager>().heroUnit.isInAltar && !hero.GetComponent<HeroManager>().heroUnit.isChild)
            {
                hero.GetComponent<HeroManager>().fsm.SendEvent(NpcBehavior.formation);
            }

        }
    }

    /// <summary>
    /// Another copy of the same reset-and-dispatch steps as DispatchHeroesA, with the same filter
    /// and the same event.
    /// </summary>
    public void DispatchHeroesB()
    {
        formation_index_safe = 0;
        formation_index_strong = 0;
        go_formation_index_safe = 0;
        go_formation_index_strong = 0;

        foreach (var hero in TownMng.Instance.heros)
        {
            if (!hero.GetComponent<HeroManager>().heroUnit.isDead && !hero.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !hero.GetComponent<HeroManager>().heroUnit.isInAltar && !hero.GetComponent<HeroManager>().heroUnit.isChild)
            {
                hero.GetComponent<HeroManager>().fsm.SendEvent(NpcBehavior.formation);
            }
        }
    }

    /// <summary>
    /// Same steps again: zero the counters, then send the formation event to every hero that passes
    /// the four-flag filter.
    /// </summary>
    public void DispatchHeroesC()
    {
        formation_index_safe = 0;
        formation_index_strong = 0;
        go_formation_index_safe = 0;
        go_formation_index_strong = 0;

        foreach (var hero in TownMng.Instance.heros)
        {
            if (!hero.GetComponent<HeroManager>().heroUnit.isDead && !hero.GetComponent<HeroManager>().heroUnit.isWaitToRegister && !hero.GetComponent<HeroManager>().heroUnit.isInAltar && !hero.GetComponent<HeroManager>().heroUnit.isChild)
            {
                hero.GetComponent<HeroManager>().fsm.SendEvent(NpcBehavior.formation);
            }
        }
    }

    /// <summary>
    /// Returns the next free slot for hero and advances the matching counter, so two calls for the
    /// same hero give two different slots. Only x is computed; y and z are copied from the hero's
    /// current position. In any mode other than Boss or Defense it returns a fixed vector and
    /// leaves the counters untouched.
    /// </summary>
    public Vector3 GetFormationPoint(GameObject hero)
    {
        // Boss mode: Safe heroes go to the inner ring at safe_distance, and every other attack
        // type goes to the outer ring at strong_distance.
        if(TownMng.Instance.game_mode == WaveType.Boss)
        {
            if (hero.GetComponent<HeroManager>().attackType == Heroes.AttackType.Safe)
            {
                // The side is picked by comparing the hero's current x with the altar's. A hero at
                // exactly the altar's x counts as left.
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    // Example with the altar at x = 100: the first right-hand inner slot is 100 +
                    // 80 + 0 * 18 = 180, the next is 198, then 216.
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    // The counter moves only after the position is built, so the first hero on
                    // this side gets step 0 and sits exactly at the base distance.
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    // Mirror image on the left. With the altar at x = 100, the slots run 20, 2,
                    // -16 and continue outward.
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                // Outer ring for non-Safe heroes in Boss mode, using the go_ counters so the two
                // rings fill independently.
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    // With the altar at x = 100, the right-hand outer slots run 300, 318, 336.
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    // With the altar at x = 100, the left-hand outer slots run -100, -118, -136.
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        } else if (TownMng.Instance.game_mode == WaveType.Defense){
            // Defense mode flips the test. Non-Safe heroes take the inner ring at safe_distance
            // and Safe heroes take the outer ring at strong_distance. The side and counter rules
            // are the same as in Boss mode.
            if (hero.GetComponent<HeroManager>().attackType != Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    // Same arithmetic as the Boss inner ring, and the same counters are shared
                    // with it.
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                // Safe heroes in Defense mode take the outer ring and advance the go_ counters.
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        } else
        {
            // Any other mode: returns a fixed vector specific to this method and changes no
            // counter.
            return new Vector3(-3785f, -3463f, -2873f);
        }
    }

    /// <summary>
    /// Same branches, arithmetic and shared counters as GetFormationPoint; only the vector returned
    /// outside Boss and Defense mode is different. Because the counters are shared, calling this
    /// after GetFormationPoint for the same hero puts that hero one step further out.
    /// </summary>
    public Vector3 GetFormationPosition(GameObject hero)
    {
        // Boss mode: inner ring for Safe heroes, outer ring for the rest.
        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            if (hero.GetComponent<HeroManager>().attackType == Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            // Defense mode: the inner ring goes to heroes whose attack type is not Safe.
            if (hero.GetComponent<HeroManager>().attackType != Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else
        {
            // Fallback for other modes; the counters stay unchanged.
            return new Vector3(9004f, -6532f, -6063f);
        }
    }

    /// <summary>
    /// Returns an absolute position, not an offset: the altar's x plus or minus the ring base and
    /// step, together with the hero's own y and z. It advances the same four counters as the other
    /// slot methods.
    /// </summary>
    public Vector3 GetFormationOffset(GameObject hero)
    {
        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            // Boss mode: Safe heroes take the inner ring, others the outer.
            if (hero.GetComponent<HeroManager>().attackType == Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            // Defense mode with the same inverted attack-type test as the other slot methods.
            if (hero.GetComponent<HeroManager>().attackType != Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else
        {
            // Fixed fallback vector for other modes, returned without touching any counter.
            return new Vector3(7484f, -7358f, -4520f);
        }
    }

    /// <summary>
    /// One more copy of the slot computation, drawing on the same shared counters. Mixing it with
    /// the other slot methods in one round spreads heroes further from the altar.
    /// </summary>
    public Vector3 GetFormationTarget(GameObject hero)
    {
        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            // Boss mode: Safe heroes go to the inner ring.
            if (hero.GetComponent<HeroManager>().attackType == Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            // Defense mode: non-Safe heroes go to the inner ring and Safe heroes to the outer
            // ring.
            if (hero.GetComponent<HeroManager>().attackType != Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else
        {
            // Fallback for modes other than Boss and Defense; no counter moves.
            return new Vector3(-1777f, -2996f, 6736f);
        }
    }

    /// <summary>
    /// Same slot logic as the other four methods, including the shared counters and the side test
    /// at the altar's x.
    /// </summary>
    public Vector3 GetFormationSlot(GameObject hero)
    {
        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            // Boss mode: Safe heroes inner, others outer.
            if (hero.GetComponent<HeroManager>().attackType == Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            // Defense mode: the attack-type test is inverted as in the other methods.
            if (hero.GetComponent<HeroManager>().attackType != Heroes.AttackType.Safe)
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + safe_distance + formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - safe_distance - formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    formation_index_safe++;
                    return i;
                }
            }
            else
            {
                if (hero.transform.position.x > TownMng.Instance.altar.transform.position.x)
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x + strong_distance + go_formation_index_strong * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_strong++;
                    return i;
                }
                else
                {
                    Vector3 i = new Vector3(TownMng.Instance.altar.transform.position.x - strong_distance - go_formation_index_safe * distance_increase, hero.transform.position.y, hero.transform.position.z);
                    go_formation_index_safe++;
                    return i;
                }
            }
        }
        else
        {
            // In this method the fallback for other modes is the zero vector, and no counter is
            // advanced.
            return new Vector3(0, 0, 0);
        }
    }
}
