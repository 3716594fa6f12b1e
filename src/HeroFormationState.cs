/*
 * Moves a hero along x to its assigned formation slot, then holds there and watches for enemies.
 * The constructor caches the FSM, its HeroManager and its Brain, and passes EnterFormation,
 * UpdateFormationPhase and ReleaseBrain to Bind. EnterFormation resets the phase, reads the hero's
 * Agi attribute as speed and fetches the slot from HeroFormationManager. Each update then runs
 * MoveToPosition until the hero is within 3 units of the slot on x, and Inspect after that, which
 * hands the hero to the fight state once it finds a live enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public class HeroFormationState : HeroStateBase
{
    private Brain brain;
    private FSM Fsm;
    private HeroManager heroManager;
    /// <summary>
    /// Current phase: EnterFormation sets MoveToPosition, and MoveToPosition switches to
    /// HoldFormation once the slot is reached; nothing here moves it back.
    /// </summary>
    private FormationMode state;
    /// <summary>
    /// Slot fetched once on entry; only its x is followed, so the hero keeps its own height and
    /// depth while walking.
    /// </summary>
    private Vector3 destinationPos;
    private float speed;
    /// <summary>
    /// +1 when the slot lies to the right of the hero, -1 otherwise; gives the x velocity its sign.
    /// </summary>
    private int sign = 1;

    public HeroFormationState(FSM fsm)
    {
        this.Fsm = fsm;
        this.heroManager = fsm.heroManager;
        this.brain = fsm.brain;
        Bind(EnterFormation, UpdateFormationPhase, ReleaseBrain);
    }

    public void EnterFormation()
    {
        this.brain.isWorking = true;
        this.state = FormationMode.MoveToPosition;
        this.speed = this.heroManager.heroUnit.GetAttributeValue(AttributeTypeKey.Agi);
        this.destinationPos = HeroFormationManager.Instance.GetFormationSlot(this.heroManager.gameObject);
        // Mask 1 << 8 (256) makes the collider ignore layer 8, the same value HeroManager writes
        // in several places, e.g. ExitWaitRegister.
        this.heroManager.GetComponent<Collider>().excludeLayers = 1 << 8;
    }
    
    /// <summary>
    /// Runs one phase per call, so a freshly entered state walks first and only starts looking for
    /// enemies once it is in place.
    /// </summary>
    public void UpdateFormationPhase()
    {
        switch (state)
        {
            case FormationMode.MoveToPosition:
                MoveToPosition();
                break;

            case FormationMode.HoldFormation:
                Inspect();
                break;
        }
    }

    public void ReleaseBrain()
    {
        this.brain.isWorking = false;
    }

    /// <summary>
    /// Same dispatch over the same phase field as UpdateFormationPhase, as are the three variants
    /// below.
    /// </summary>
    public void UpdateFormationRank()
    {
        switch (state)
        {
            case FormationMode.MoveToPosition:
                MoveToPosition();
                break;

            case FormationMode.HoldFormation:
                Inspect();
                break;
        }
    }

    public void UpdateFormationSquad()
    {
        switch (state)
        {
            case FormationMode.MoveToPosition:
                MoveToPosition();
                break;

            case FormationMode.HoldFormation:
                Inspect();
                break;
        }
    }

    public void UpdateFormationLine()
    {
        switch (state)
        {
            case FormationMode.MoveToPosition:
                MoveToPosition();
                break;

            case FormationMode.HoldFormation:
                Inspect();
                break;
        }
    }

    public void UpdateFormationFile()
    {
        switch (state)
        {
            case FormationMode.MoveToPosition:
                MoveToPosition();
                break;

            case FormationMode.HoldFormation:
                Inspect();
                break;
        }
    }

    public void StopWorking()
    {
        this.brain.isWorking = false;
    }

    private void MoveToPosition()
    {
        // A dead hero leaves formation for patrol and does nothing else this call.
        if (this.heroManager.heroUnit.isDead)
        {
            this.Fsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            if (this.heroManager.heroUnit.isInHouse)
            {
                // force = true makes LeaveHouse skip both the tax wait and its own switch to
                // patrol, so this state stays current while the hero walks out.
                this.heroManager.LeaveHouse(true, false);
            }
            if (this.destinationPos.x > this.heroManager.transform.position.x)
            {
                this.sign = 1;
            }
            else
            {
                this.sign = -1;
            }

            // Only x is compared, since both points are flattened to (x, 0, 0). At 3 units or more
            // the hero keeps walking; any closer and it snaps onto the slot.
            if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0, 0),
                    new Vector3(this.destinationPos.x, 0, 0)) >= 3)
            {
                float speedUp;

                // Far slots get a bigger boost: under 150 units speedUp is 1.5, from 150 on it is
                // 3.
                if (Vector3.Distance(new Vector3(this.heroManager.transform.position.x, 0, 0),
                        new Vector3(this.destinationPos.x, 0, 0)) < 150)
                {
                    speedUp = 1.5f;
                }
                else
                {
                    speedUp = 3f;
                }

                // x velocity = sign * Agi * fixedDeltaTime * 800 * speedUp; e.g. Agi 5, step 0.02
                // and boost 1.5 give 5 * 0.02 * 800 * 1.5 = 120. The current y velocity is kept,
                // and the write is skipped while knockbackVelocity is non-zero so the push
                // HeroManager adds each physics step is not overwritten.
                if (heroManager.knockbackVelocity.magnitude == 0)
                    heroManager.GetComponent<Rigidbody>().velocity = new Vector3(this.sign * this.speed * Time.fixedDeltaTime * 800 * speedUp,
                        heroManager.GetComponent<Rigidbody>().velocity.y, 0);
                heroManager.AnimatorHelp.PlayAnimator("Walk");

                // Face the slot: body child scale x is 1 when walking right and -1 when walking
                // left.
                if (this.heroManager.transform.position.x < this.destinationPos.x)
                    this.heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
                else
                    this.heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                // Snapping removes the last fraction of distance so the hold phase starts exactly
                // on the slot x.
                this.heroManager.transform.position = new Vector3(this.destinationPos.x, this.heroManager.transform.position.y,
                    this.heroManager.transform.position.z);
                if (heroManager.knockbackVelocity.magnitude == 0)
                    heroManager.GetComponent<Rigidbody>().velocity = new Vector3(0, heroManager.GetComponent<Rigidbody>().velocity.y, 0);

                if (heroManager.AnimatorHelp.GetNowState() != "Battle")
                {
                    heroManager.AnimatorHelp.PlayAnimator("Battle");
                }

                // In place, the hero faces the altar: right when standing left of it, mirrored
                // otherwise.
                if (this.heroManager.transform.position.x < TownMng.Instance.altar.transform.position.x)
                    this.heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
                else
                    this.heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
                this.state = FormationMode.HoldFormation;
            }
        }
    }

    private void Inspect()
    {
        Collider[] nearColliders;
        // Search radius is 300 units in Defense mode and 1000 in any other mode.
        if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            nearColliders = Physics.OverlapSphere(heroManager.transform.position, 300);
        }
        else
        {
            nearColliders = Physics.OverlapSphere(heroManager.transform.position, 1000);
        }

        // Keeps colliders whose position is at most 50 below the hero, with no upper limit.
        float yRange = heroManager.transform.position.y - 50;
        List<Collider> enemyList = new List<Collider>();

        foreach (var col in nearColliders)
        {
            if (col.transform.position.y >= yRange)
            {
                enemyList.Add(col);
            }
        }

        foreach (var col in enemyList)
        {
            // The first collider tagged AString.EnemyTag whose monster is alive and not a slave
            // becomes heroManager.target and the FSM switches to fight, ending the call. Tagged
            // objects must carry a MonsterManager, and the state check stops a second switch when
            // fight is already current.
            if (col.gameObject.CompareTag(AString.EnemyTag))
            {
                var target = col.gameObject.GetComponent<MonsterManager>();
                if (this.Fsm.currentState != this.Fsm.states[NpcBehavior.fight] && !target.monsterUnit.isDead &&
                    !target.monsterUnit.isSlave)
                {
                    heroManager.target = col.gameObject;
                    Fsm.ChangeState(NpcBehavior.fight);
                    return;
                }
            }
        }

        // With no target found, Boss mode faces the altar and Defense mode faces away from it;
        // other modes keep the facing set while moving in.
        if (TownMng.Instance.game_mode == WaveType.Boss)
        {
            if (heroManager.transform.position.x < TownMng.Instance.altar.transform.position.x)
                heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
            else
                heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
        }
        else if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            if (heroManager.transform.position.x < TownMng.Instance.altar.transform.position.x)
                heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(-1, 1, 1);
            else
                heroManager.transform.Find(Strings.StringTable.BodyChildName()).localScale = new Vector3(1, 1, 1);
        }

        // A substring test, so any current state whose name contains Battle counts as already
        // playing.
        if (!heroManager.AnimatorHelp.GetNowState().Contains("Battle"))
        {
            heroManager.AnimatorHelp.PlayAnimator("Battle");
        }
    }

    private enum FormationMode
    {
        MoveToPosition = 0,
        HoldFormation = 1,
    }
}
