/// <summary>
/// Display states of a mission's locked icon, from hidden through animateUnlocked.
/// </summary>
public enum MissionLockedIconState
{
    hidden,
    visible,
    locked,
    unlocked,
    animateUnlocked
}
