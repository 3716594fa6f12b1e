/// <summary>
/// Two parameterless hooks, OnSpawn and OnDespawn, for implementers to run on each change.
/// </summary>
public interface IPoolable
{
    void OnSpawn();
    void OnDespawn();
}
