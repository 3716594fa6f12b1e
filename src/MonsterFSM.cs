/*
 * Runs a monster through state objects kept in a table keyed by MonsterState. Start fills the
 * table with one object per state, each given this component, then enters patrol. Update passes
 * each frame to the current state's OnUpdate, and transitions go through SetState, which exits the
 * old state before entering the new one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 怪物有限状态机：建立各状态，进入巡逻，每帧运行当前状态
/// </summary>
public class MonsterFSM : MonoBehaviour
{
    public MonsterManager monsterManager;
    public MonsterBrain brain;
    public HeroStateBase currentState;
    /// <summary>
    /// SetState reads this table with the indexer, so asking for a state with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<MonsterState, HeroStateBase> states = new Dictionary<MonsterState, HeroStateBase>();

    // Start: the spawner has run InitializeMonster by then, so the states can read monsterUnit
    private void Start()
    {
        monsterManager = GetComponent<MonsterManager>();
        brain = GetComponent<MonsterBrain>();
        states[MonsterState.patrol] = new MonsterPatrolState(this);
        states[MonsterState.fight] = new MonsterCombatAi(this);
        states[MonsterState.escape] = new MonsterEscapeState(this);
        states[MonsterState.grab] = new MonsterGrabState(this);
        states[MonsterState.fear] = new MonsterFleeState(this);
        states[MonsterState.idle] = new MonsterIdleState(this);
        states[MonsterState.work] = new WorkingState(this);
        SetState(MonsterState.patrol);
    }

    private void Update()
    {
        if (currentState != null)
            currentState.OnUpdate();
    }

    public void SetState(MonsterState state)
    {
        HeroStateBase next = states[state];
        // Choosing the state already running does nothing, so its OnExit and OnEnter are not run
        // again.
        if (next == currentState)
            return;
        if (currentState != null)
            currentState.OnExit();
        currentState = next;
        currentState.OnEnter();
    }

    /// <summary>
    /// These four methods only forward to SetState.
    /// </summary>
    public void ChangeState(MonsterState state) => SetState(state);
    public void Send(MonsterState state) => SetState(state);
    public void TransitionTo(MonsterState state) => SetState(state);
    public void TransitionToState(MonsterState state) => SetState(state);
}
