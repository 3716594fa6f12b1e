/*
 * Keeps a map from NpcBehavior to a state object built with this FSM and forwards Unity's
 * per-frame Update to the current state's OnUpdate. Init must run before any state change: it
 * fetches HeroManager and Brain from the same object before building the states, whose shown
 * constructors copy both, and it rebuilds the map and drops the current state without calling its
 * exit. ChangeState exits the old state, swaps, then enters the new one, and every alias method
 * routes to it.
 */
using System.Collections.Generic;
using UnityEngine;

// The hero state machine (on the hero prefab beside HeroManager and Brain): builds one state per NpcBehavior,
// runs the current state's update each frame, and on a change exits the old state, sets the new one, then enters it.
public class FSM : MonoBehaviour
{
    public HeroManager heroManager;
    public Brain brain;
    public HeroStateBase currentState;
    public Dictionary<NpcBehavior, HeroStateBase> states = new Dictionary<NpcBehavior, HeroStateBase>();

    public void Init()
    {
        heroManager = GetComponent<HeroManager>();
        brain = GetComponent<Brain>();
        currentState = null;
        // Each behavior gets its own instance, and the keys pair with the classes exactly as
        // listed; for example sleep runs WalkToTargetState and heal runs KnockedOutState.
        states = new Dictionary<NpcBehavior, HeroStateBase>
        {
            { NpcBehavior.sleep, new WalkToTargetState(this) },
            { NpcBehavior.heal, new KnockedOutState(this) },
            { NpcBehavior.fight, new HeroCombatState(this) },
            { NpcBehavior.patrol, new HeroPatrolState(this) },
            { NpcBehavior.levelup, new LevelUpState(this) },
            { NpcBehavior.build, new BuildingWorkState(this) },
            { NpcBehavior.grab, new HeroGrabbedState(this) },
            { NpcBehavior.follow, new HeroFollowState(this) },
            { NpcBehavior.child, new ChildWanderState(this) },
            { NpcBehavior.ritual, new RitualState(this) },
            { NpcBehavior.WaitToRegister, new WaitToRegisterState(this) },
            { NpcBehavior.fight_ready, new HeroFightReadyState(this) },
            { NpcBehavior.formation, new HeroFormationState(this) },
            { NpcBehavior.fear, new HeroFearState(this) },
        };
    }

    void Update()
    {
        // Nothing runs each frame until the first ChangeState after Init.
        if (currentState != null)
        {
            currentState.OnUpdate();
        }
    }

    public void ChangeState(NpcBehavior next)
    {
        if (currentState != null)
        {
            currentState.OnExit();
        }
        // Changing to the current behavior exits and re-enters the same instance. A behavior
        // missing from the map throws KeyNotFoundException here, after the old state's OnExit has
        // already run.
        currentState = states[next];
        currentState.OnEnter();
    }

    public void changeState(NpcBehavior next) => ChangeState(next);
    public void SetCurrentState(NpcBehavior next) => ChangeState(next);
    public void transitionState(NpcBehavior next) => ChangeState(next);
    public void Enter(NpcBehavior next) => ChangeState(next);
    public void SetState(NpcBehavior next) => ChangeState(next);
    public void Send(NpcBehavior next) => ChangeState(next);
    public void SendEvent(NpcBehavior next) => ChangeState(next);
    public void startActiveState(NpcBehavior next) => ChangeState(next);
}
