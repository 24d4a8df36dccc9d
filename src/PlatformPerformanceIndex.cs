/// <summary>
/// Platform performance verdicts; optimal is first, so it is this type's default value.
/// </summary>
public enum PlatformPerformanceIndex
{
    optimal,
    fallbackRequired,
    insufficientHardware,
    insufficientScreenRes
}
