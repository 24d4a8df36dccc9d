/// <summary>
/// Receives the global time, the scaled delta and the speed-independent time on each unpaused
/// frame.
/// </summary>
public interface IGameTimeListener
{
    void UpdateGameTime(float globalGameTime, float deltaGameTime, float speedIndipendantGameTime);
}
