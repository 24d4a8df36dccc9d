/*
 * Each frame copies the camera's rotation onto this object and places it one unit above the
 * followed transform, for whichever of the two is set.
 */
using UnityEngine;

public class LookAtCameraAndFollow : MonoBehaviour
{
	public Camera SourceCamera;
	public Transform Follow;

	// Update is called once per frame
	void Update ()
	{
		if (SourceCamera != null) 
		{
			transform.rotation = SourceCamera.transform.rotation;
		}
		if (Follow != null) 
		{
			Vector3 pos = Follow.transform.position;
			pos.y += 1;
			transform.position = pos;
		} 
	}
}
