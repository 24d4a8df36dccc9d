/// <summary>
/// Seven spawn chances in order, from never (0) to always (6).
/// </summary>
public enum SpawnProbability
{
    never,
    rare,
    belowAverage,
    average,
    aboveAverage,
    often,
    always
}
