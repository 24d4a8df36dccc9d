/// <summary>
/// Levels of geometry detail; the only level is for high-end devices.
/// </summary>
public enum GeomtryLODGroup
{
    highEndSpecs
}
