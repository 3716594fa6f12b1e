public interface IPausable
{
    void Pause();
}

public interface IRefreshable
{
    void Refresh();
}

public interface IResettable
{
    void Reset();
}
