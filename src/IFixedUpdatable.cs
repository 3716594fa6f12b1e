/// <summary>
/// Contract of one parameterless method, OnFixedUpdate, taking and returning nothing.
/// </summary>
public interface IFixedUpdatable
{
    void OnFixedUpdate();
}
