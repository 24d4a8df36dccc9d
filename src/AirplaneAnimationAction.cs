/// <summary>
/// Airplane animation actions: spawning, crashing, and changing between normal and slow or fast.
/// </summary>
public enum AirplaneAnimationAction
{
    spawn,
    crash,
    normalToFast,
    fastToNormal,
    normalToSlow,
    slowToNormal
}
