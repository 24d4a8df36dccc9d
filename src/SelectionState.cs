/// <summary>
/// The value is the slot index of the setup screen's stack, and the steps follow each other by +1.
/// </summary>
public enum SelectionState
{
    singlePlayer,
    city,
    mission,
    powerup,
    play
}
