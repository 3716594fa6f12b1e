/// <summary>
/// Contract pairing two parameterless callbacks, OnGrab and OnThrow, for implementers to handle.
/// </summary>
public interface IGrabbable
{
    void OnGrab();
    void OnThrow();
}
