/*
 * Inspector data for a chunk collection: its type and how many chunks to spawn, 3 to 10 by
 * default.
 */
using UnityEngine;

public class ResourceChunkCollectionInfo : MonoBehaviour 
{
	public	ChunkCollectionType		type;
	public	int						minChunkSpawnCount	= 3;
	public	int						maxChunkSpawnCount	= 10;
}
