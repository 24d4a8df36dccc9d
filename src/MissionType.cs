/// <summary>
/// Backend mission ids are the values. undefined is the one "no mission" value.
/// </summary>
public enum MissionType
{
    undefined,
    hitAndRun_Pigeon,
    hitBreakables,
    survival,
    aerobatics,
    collectStamps,
    allInOne,
    ILAP
}
