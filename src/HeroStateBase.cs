using System;

// The base of every hero state (FSM) and monster state (MonsterFSM). Each state names its own enter/update/exit
// methods; its constructor binds them once with Bind(Enter, Update, Exit), and the machines call OnEnter/OnUpdate/OnExit.
public abstract class HeroStateBase
{
    Action enter, update, exit;

    protected void Bind(Action onEnter, Action onUpdate, Action onExit)
    {
        enter = onEnter;
        update = onUpdate;
        exit = onExit;
    }

    public void OnEnter() => enter?.Invoke();

    public void OnUpdate() => update?.Invoke();

    public void OnExit() => exit?.Invoke();
}
