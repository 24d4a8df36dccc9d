/// <summary>
/// Chunk placement: intro, enter, repeat or exit, with intro as default.
/// </summary>
public enum ChunkPlacementType
{
    intro,
    enter,
    repeat,
    exit
}
