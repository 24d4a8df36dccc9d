/*
 * Records the scale at Awake so that FlipX can mirror the object on x and Restore can undo it.
 */
using UnityEngine;

public class SpawnFlipCorrectable : MonoBehaviour 
{
    Vector3     identityScale = Vector3.one;

    void Awake()
    {
        identityScale = transform.localScale;
    }
	
    public void FlipX()
    {
        // Mirroring starts from the recorded scale, so repeated calls leave the object flipped
        // rather than toggling it.
        transform.localScale = new Vector3(-identityScale.x, identityScale.y, identityScale.z);
    }

    public void Restore()
    {
        transform.localScale = identityScale;
    }
}
