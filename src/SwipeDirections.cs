/// <summary>
/// Left and Right plus 3 give the up diagonals, plus 6 the down diagonals.
/// </summary>
public enum SwipeDirections
{
    None,
    Left,
    Right,
    Up,
    LeftUp,
    RightUp,
    Down,
    LeftDown,
    RightDown
}
