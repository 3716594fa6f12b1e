public interface IStageController
{
    void Begin();
    void End();
}
