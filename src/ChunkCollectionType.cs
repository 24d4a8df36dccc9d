/// <summary>
/// Chunk collection type; undefined is the default, and street is the only other.
/// </summary>
public enum ChunkCollectionType
{
    undefined,
    street
}
