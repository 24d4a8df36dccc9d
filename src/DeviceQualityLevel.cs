/// <summary>
/// Device quality level: LowMemory, which is zero and so the default, or Good.
/// </summary>
public enum DeviceQualityLevel
{
    LowMemory,
    Good
}
