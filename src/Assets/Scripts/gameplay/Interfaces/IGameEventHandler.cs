public interface IGameEventHandler
{
    void OnStageEnter();
    void OnStageExit();
}
