/// <summary>
/// City identifiers with Undefined as zero; BackendManager sends them to the server as ints.
/// </summary>
public enum CityType
{
    Undefined,
    ams,
    nyc,
    mal
}
