/*
 * Each frame copies the world position and rotation of the object named PaperPlane, found once in
 * Start, onto this object.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
	Transform myTransform;
	Transform paperPlaneMeshTransform;

	void Start () 
	{
		myTransform = transform;
		paperPlaneMeshTransform = GameObject.Find("PaperPlane").transform;
	}
	
	void Update () 
	{
		if (myTransform == null || paperPlaneMeshTransform == null)
			return;

		myTransform.position = paperPlaneMeshTransform.position;
		myTransform.rotation = paperPlaneMeshTransform.rotation;
	}
}
