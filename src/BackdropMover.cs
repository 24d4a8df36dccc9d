/*
 * Each frame places a backdrop at the main camera's position, moved along world z to just inside
 * the far clip plane and tilted only by the camera's x rotation. It also hides the first child
 * MeshRenderer during the mission intro.
 */
using UnityEngine;

public class BackdropMover : MonoBehaviour 
{
	// first set by start
	private Camera mainCam;
	private Transform myTrans;
	private Transform cameraTrans;
	private MissionController missionController;	
	// interface
	private float zOffset = 10f;

	void Start () 
	{
		mainCam = Camera.main;
		cameraTrans = mainCam.transform;
		myTrans = transform;
		missionController = GameplayAccesPoint.Instance.missionController;
	}

	void Update()
	{
		if (missionController != null)
		{
			if (missionController.GetCurrentMissionState() == MissionFlowState.intro)
			{
				transform.GetComponentInChildren<MeshRenderer>().enabled = false;
			}
			else
			{
				transform.GetComponentInChildren<MeshRenderer>().enabled = true;
			}
		}
		else
		{
			missionController = GameplayAccesPoint.Instance.missionController;
		}


		Vector3 myPos = cameraTrans.position;
		// With a far plane of 1000 and a zOffset of 10, the backdrop sits 990 units ahead in z.
		myPos.z += mainCam.farClipPlane - zOffset;
		myTrans.position = myPos;
		myTrans.localEulerAngles = new Vector3(cameraTrans.localEulerAngles.x,0,0);
	}
		

}
