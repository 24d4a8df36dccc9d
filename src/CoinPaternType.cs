/// <summary>
/// Coin pattern layouts: none by default, a grid, or clockwise or counterclockwise spirals.
/// </summary>
public enum CoinPaternType
{
    none,
    grid,
    spiralCW,
    spiralCCW
}
