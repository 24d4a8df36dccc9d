/*
 * Attaches a GeomtryLODGroup reference to a chunk object; it has no logic.
 */
using UnityEngine;

public class ChunkLODGroup : MonoBehaviour
{
    public GeomtryLODGroup lod;
}
