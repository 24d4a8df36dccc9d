/// <summary>
/// Four spawn phases in order; intro is 0 and the default value.
/// </summary>
public enum SpawnState
{
    intro,
    enter,
    repeat,
    exit
}
