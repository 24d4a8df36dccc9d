/// <summary>
/// Values for a mission descriptor's exclussions setting: None, All or Rockets.
/// </summary>
public enum MissionExclussion
{
    None,
    All,
    Rockets
}
