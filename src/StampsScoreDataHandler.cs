/// <summary>
/// Multiplier of the stamps score: a streak multiplier, reset when a stamp is missed or the plane
/// is hit, and the multiplier power-up's factor.
/// </summary>
public class StampsScoreDataHandler
{
    public int multiplier = 1;
    public int powerUpMultiplier = 1;

    public void ResetMultiplier()
    {
        multiplier = 1;
    }
}
