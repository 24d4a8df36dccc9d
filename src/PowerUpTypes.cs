/// <summary>
/// Offer and inventory ids are the positions of the values, so they run 0, 1, 2… without gaps;
/// None, the empty choice, is 0.
/// </summary>
public enum PowerUpTypes
{
    None,
    Multiplier,
    Shield,
    CoinMagnet
}
