/// <summary>
/// Flight data status: Unknown by default, then New or Read.
/// </summary>
public enum FlightDataStatus
{
    Unknown,
    New,
    Read
}
