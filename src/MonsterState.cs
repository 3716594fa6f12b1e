/// <summary>
/// 怪物状态机的状态
/// </summary>
public enum MonsterState
{
    patrol,
    fight,
    escape,
    grab,
    fear,
    idle,
    work
}
