/// <summary>
/// Contract of one parameterless method, OnUpdate, taking and returning nothing.
/// </summary>
public interface IUpdatable
{
    void OnUpdate();
}
