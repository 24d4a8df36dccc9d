/// <summary>
/// Actor speed from slow to fast, with undefined as zero, apart from none.
/// </summary>
public enum ActorSpeed
{
    undefined,
    none,
    slow,
    normal,
    fast
}
