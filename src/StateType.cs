/// <summary>
/// Two states, Idle and Move; default(StateType) is Idle.
/// </summary>
public enum StateType
{
    Idle,
    Move
}
