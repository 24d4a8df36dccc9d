/// <summary>
/// Phase of a mission handler; MissionController reports intro while no handler exists.
/// </summary>
public enum MissionFlowState
{
    intro,
    gameplay
}
