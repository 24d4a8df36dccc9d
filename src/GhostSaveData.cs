using System;

/// <summary>
/// The ghost replay slot that SavegameManager keeps on disk as XML: a recorded ghost in the same
/// text form as GameSessionData.ghostData.
/// </summary>
[Serializable]
public class GhostSaveData
{
    public string ghostData;
}
