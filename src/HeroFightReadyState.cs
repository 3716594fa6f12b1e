/*
 * A short wind-up before combat: the hero faces its target, plays a ready animation, waits
 * readyDelay seconds and then switches to fight. The constructor binds OnEnter, Tick and OnExit;
 * OnStart, OnResume, OnWake and OnRestart repeat OnEnter's steps, and Update and Process repeat
 * Tick's. Tick runs in two phases keyed on isReady: the first call checks the target with
 * TryBeginReady and stamps readyStartTime, and later calls let IsReadyOver recheck the target each
 * frame until the delay has passed. A failed check sends the hero to patrol and clears its target
 * where one was set.
 */
using System;

[OPS.Obfuscator.Attribute.NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]

public class HeroFightReadyState : HeroStateBase
{

    #region 变量
    private Brain brain;
    private FSM hfsm;
    private HeroManager heroManager;
    private UnityEngine.GameObject target;
    /// <summary>
    /// Time.time when the ready phase began; read only while isReady is true.
    /// </summary>
    private float readyStartTime;
    /// <summary>
    /// Reset on entry and exit, so each entry validates the target again before waiting.
    /// </summary>
    private bool isReady;
    #endregion

    /// <summary>
    /// Seconds between the ready animation and the switch to fight.
    /// </summary>
    private float readyDelay = 1f;

    public void OnEnter()
    {
        this.brain.isWorking = true;
        // The cached target is only replaced here, never cleared, so it can still hold the target
        // from an earlier entry when the hero has none now.
        if (this.heroManager.target != null)
        {
            this.target = this.heroManager.target;
        }
        if (this.target == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.CachedString2896());
            // Called from inside OnEnter, the nested ChangeState runs this state's OnExit and then
            // patrol's OnEnter, which leaves patrol as the current state.
            this.hfsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            this.isReady = false;
        }
    }

    private bool IsReadyOver()
    {
        // Unlike TryBeginReady, this checks the hero's live target, so losing it during the wait
        // ends the state.
        bool flag = this.heroManager.target == null;
        bool result;
        if (flag)
        {
            this.hfsm.ChangeState(NpcBehavior.patrol);
            result = false;
        }
        else
        {
            if (this.target.TryGetComponent(out MonsterManager monsterManager2))
            {
                // A monster target that has been grabbed or has died ends the wait.
                if (monsterManager2.fsm.currentState == monsterManager2.fsm.states[MonsterState.grab])
                {
                    this.heroManager.target = null;
                    this.hfsm.ChangeState(NpcBehavior.patrol);
                    return false;
                }
                if (monsterManager2.monsterUnit.isDead)
                {
                    this.heroManager.target = null;
                    this.hfsm.ChangeState(NpcBehavior.patrol);
                    return false;
                }
            }
            if (this.target.TryGetComponent(out HeroManager heroManager))
            {
                // A hero target inside a house cannot be reached, so the wait ends.
                if (heroManager.heroUnit.isInHouse)
                {
                    this.heroManager.target = null;
                    this.hfsm.ChangeState(NpcBehavior.patrol);
                    return false;
                }
                // A healer gives up once the target's hp is at or above the scaled stat for this
                // key; a shielder gives up once the target is dead.
                if (this.heroManager.attackType == AbilityKind.heal && heroManager.heroUnit.hp >= heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt761()))
                {
                    this.heroManager.target = null;
                    this.hfsm.ChangeState(NpcBehavior.patrol);
                    return false;
                }
                if (this.heroManager.attackType == AbilityKind.shield && heroManager.heroUnit.isDead)
                {
                    this.heroManager.target = null;
                    this.hfsm.ChangeState(NpcBehavior.patrol);
                    return false;
                }
            }
            // True while the delay is still running. Example: started at 10.0 with a delay of 1,
            // the check still holds at exactly 11.0, and the first frame after that returns true.
            bool flag7 = this.readyStartTime + this.readyDelay >= UnityEngine.Time.time;
            bool result2;
            if (flag7)
            {
                result2 = false;
            }
            else
            {
                result2 = true;
            }
            result = result2;
        }
        return result;
    }

    public void OnExit()
    {
        this.brain.isWorking = false;
        this.isReady = false;
    }

    public void OnStart()
    {
        this.brain.isWorking = true;
        if (this.heroManager.target != null)
        {
            this.target = this.heroManager.target;
        }
        if (this.target == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.CachedString2897());
            this.hfsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            this.isReady = false;
        }
    }

    /// <summary>
    /// Runs the same target checks as IsReadyOver but on the cached target and only logs on
    /// failure, leaving the clearing and the switch to the caller. On success it turns the hero to
    /// face the target and starts the ready animation once.
    /// </summary>
    private bool TryBeginReady()
    {
        bool flag = this.target == null;
        bool result;
        if (flag)
        {
            UnityEngine.Debug.Log(Strings.StringTable.bzr());
            result = false;
        }
        else
        {
            if (this.target.TryGetComponent(out MonsterManager monsterManager2))
            {
                if (monsterManager2.fsm.currentState == monsterManager2.fsm.states[MonsterState.grab])
                {
                    UnityEngine.Debug.Log(Strings.StringTable.bzs() + this.target.name + Strings.StringTable.bzt());
                    return false;
                }
                if (monsterManager2.monsterUnit.isDead)
                {
                    UnityEngine.Debug.LogWarning(Strings.StringTable.bzs() + this.target.name + Strings.StringTable.ccq());
                    return false;
                }
            }
            if (this.target.TryGetComponent(out HeroManager heroManager))
            {
                if (heroManager.heroUnit.isInHouse)
                {
                    UnityEngine.Debug.Log(Strings.StringTable.bzs() + this.target.name + Strings.StringTable.bzu());
                    return false;
                }
                if (this.heroManager.attackType == AbilityKind.heal && heroManager.heroUnit.hp >= heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt761()))
                {
                    UnityEngine.Debug.Log(string.Format(Strings.StringTable.bzv(), this.target.name, heroManager.heroUnit.hp, heroManager.heroUnit.ComputeScaledStat(Strings.StringTable.StringAt761())));
                    return false;
                }
                if (this.heroManager.attackType == AbilityKind.shield && heroManager.heroUnit.isDead)
                {
                    UnityEngine.Debug.Log(Strings.StringTable.bzs() + this.target.name + Strings.StringTable.ccq());
                    return false;
                }
            }
            // Equal x positions fall to the else branch, so the hero faces left.
            if (this.target.transform.position.x > this.heroManager.transform.position.x)
            {
                this.heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new UnityEngine.Vector3(1f, 1f, 1f);
            }
            else
            {
                this.heroManager.transform.Find(Strings.StringTable.bxy()).localScale = new UnityEngine.Vector3(-1f, 1f, 1f);
            }
            this.heroManager.AnimatorHelp.Play(Strings.StringTable.cid());
            result = true;
        }
        return result;
    }

    public void OnAbort()
    {
        this.brain.isWorking = false;
        this.isReady = false;
    }

    public void Tick()
    {
        if (!this.isReady)
        {
            // On failure the target is cleared before patrol, so patrol does not start with the
            // same invalid target.
            if (this.TryBeginReady())
            {
                this.isReady = true;
                this.readyStartTime = UnityEngine.Time.time;
            }
            else
            {
                this.heroManager.target = null;
                this.hfsm.ChangeState(NpcBehavior.patrol);
            }
        }
        else
        {
            if (this.IsReadyOver())
            {
                // The switch to fight happens only after at least one frame in the ready phase.
                this.hfsm.ChangeState(NpcBehavior.fight);
            }
        }
    }

    /// <summary>
    /// Same steps as OnEnter, with its own log message.
    /// </summary>
    public void OnResume()
    {
        this.brain.isWorking = true;
        if (this.heroManager.target != null)
        {
            this.target = this.heroManager.target;
        }
        if (this.target == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.CachedString2898());
            this.hfsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            this.isReady = false;
        }
    }

    /// <summary>
    /// Same two-phase logic as Tick.
    /// </summary>
    public void Update()
    {
        if (!this.isReady)
        {
            if (this.TryBeginReady())
            {
                this.isReady = true;
                this.readyStartTime = UnityEngine.Time.time;
            }
            else
            {
                this.heroManager.target = null;
                this.hfsm.ChangeState(NpcBehavior.patrol);
            }
        }
        else
        {
            if (this.IsReadyOver())
            {
                this.hfsm.ChangeState(NpcBehavior.fight);
            }
        }
    }

    /// <summary>
    /// Copies heroManager and brain from the FSM, so FSM.Init must have set them before this state
    /// is built.
    /// </summary>
    public HeroFightReadyState(FSM fsm)
    {
        this.hfsm = fsm;
        this.heroManager = fsm.heroManager;
        this.brain = fsm.brain;
        Bind(OnEnter, Tick, OnExit);
    }


    /// <summary>
    /// Same two-phase logic as Tick.
    /// </summary>
    public void Process()
    {
        if (!this.isReady)
        {
            if (this.TryBeginReady())
            {
                this.isReady = true;
                this.readyStartTime = UnityEngine.Time.time;
            }
            else
            {
                this.heroManager.target = null;
                this.hfsm.ChangeState(NpcBehavior.patrol);
            }
        }
        else
        {
            if (this.IsReadyOver())
            {
                this.hfsm.ChangeState(NpcBehavior.fight);
            }
        }
    }

    /// <summary>
    /// Same steps as OnEnter, with its own log message.
    /// </summary>
    public void OnWake()
    {
        this.brain.isWorking = true;
        if (this.heroManager.target != null)
        {
            this.target = this.heroManager.target;
        }
        if (this.target == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.CachedString2899());
            this.hfsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            this.isReady = false;
        }
    }

    /// <summary>
    /// Same steps as OnEnter, with its own log message.
    /// </summary>
    public void OnRestart()
    {
        this.brain.isWorking = true;
        if (this.heroManager.target != null)
        {
            this.target = this.heroManager.target;
        }
        if (this.target == null)
        {
            UnityEngine.Debug.Log(Strings.StringTable.caa());
            this.hfsm.ChangeState(NpcBehavior.patrol);
        }
        else
        {
            this.isReady = false;
        }
    }
}
