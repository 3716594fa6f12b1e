/// <summary>
/// Contract of one parameterless method, OnLateUpdate, taking and returning nothing.
/// </summary>
public interface ILateUpdatable
{
    void OnLateUpdate();
}
