/*
 * Inspector data tagging a chunk with a mission type, an enabled flag and a placement mode, repeat
 * by default.
 */
using UnityEngine;

public class ResourceChunkInfo : MonoBehaviour
{
	public	MissionType		missionType;
	public	bool			isEnabled			= true;
	public	ChunkPlacementType	placement		= ChunkPlacementType.repeat;
}
