/// <summary>
/// Airplane animation clips: idles per speed, spawn, crash, bumps, and transitions to or from Wad.
/// </summary>
public enum AirplaneAnimations
{
    IdleNormal,
    IdleSlower,
    IdleFaster,
    Spawn,
    Crash,
    BumpLeft,
    BumpRight,
    WadToNormal,
    WadToSlower,
    WadToFaster,
    NormalToWad,
    SlowerToWad,
    FasterToWad
}
