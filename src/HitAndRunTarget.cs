/*
 * Editor marker for a hit-and-run target. Outside play mode, DrawToolbarSceneVisuals draws a red
 * exclamation if the actor key is empty; otherwise it only reads the position and rotation.
 * Dispose removes the temporary visual and clears its cached pose.
 */
using UnityEngine;

public class HitAndRunTarget : MonoBehaviour, IJetsToolbarVisualizer
{
	//public variables
	public MissionType type = MissionType.hitAndRun_Pigeon;
	public bool isMidAir = false;
	public bool GizmoState { get; set; }
    [HideInInspector]
    public bool showZones;

	//private variables
	string key = "r_HitAndRun_PigeonActor";
	Transform tmpVisual;
	Vector3 tmpVisPos;
	Quaternion tmpVisRot;
	Vector3 clearZoneSize = new Vector3(2f, 2f, 0);
	Color visualColor;

    public void DrawToolbarSceneVisuals()
	{
        if (Application.isPlaying)
        {
            return;
        }

        if (string.IsNullOrEmpty(key))
		{
			DebugHelper.DrawExclamation(transform.position, Color.red, 2.0f, gameObject);
			return;
		}
		
		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;
		
		
	}

	public void Dispose()
	{
		this.RemoveTmpVisual();
	}

	private void UpdateSnapPoint()
	{
		Vector3 pos = this.transform.position;
		Vector3 snap = WorldSpawnHelper.SnapToAirplaneLane(pos, 1); ;

		if (snap != pos)
		{
			// Only x and y take the lane snap; z keeps the current depth.
			snap.z = pos.z;
			this.transform.position = snap;
		}
	}

	private void RemoveTmpVisual()
	{
		if (tmpVisual != null)
		{
			DestroyImmediate(tmpVisual.gameObject);
		}

		// The cached pose is cleared even when there was no visual to destroy.
		tmpVisual = null;
		tmpVisPos = Vector3.zero;
		tmpVisRot = Quaternion.identity;
	}
}
