/// <summary>
/// Objects that can be paused and later resumed.
/// </summary>
public interface IPausable
{
    void Pause();
    void Resume();
}
