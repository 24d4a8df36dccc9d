using System;

/// <summary>
/// XP of one mission: the level, the XP and the bounds of the current level.
/// </summary>
[Serializable]
public struct ExperienceData
{
    public int Level;
    public int XP;
    public int min;
    public int max;
}
