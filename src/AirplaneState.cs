/// <summary>
/// Airplane states from startup through flying, hit and restore, to ending.
/// </summary>
public enum AirplaneState
{
    startup,
    flyingNormal,
    flyingInvulnerable,
    obstacleHit,
    restoreAfterHit,
    ending
}
