/*
 * After normal updates each frame, sets the main camera's field of view and far clip plane, shifts
 * it by camOffset and sets the fog end distance. It also disables the graphics under five named
 * HUD objects so they do not show.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCaptureHelper : MonoBehaviour
{
    public float fov = 60f;
    public Vector3 camOffset = new Vector3(0f, 0f, -5f);

    public float faceClipPlane = 50f;
    public float fogDistance = 45f;

    void LateUpdate()
    {
        Camera cam = Camera.main;

        if (cam != null)
        {
            cam.fieldOfView = fov;
            // The offset is added on every frame, so it stacks up unless another script sets the
            // camera position again each frame.
            cam.transform.position += camOffset;
            cam.farClipPlane = faceClipPlane;
        }

        RenderSettings.fogEndDistance = fogDistance;

		DisableUIItems ("r_MissionMessage");
		DisableUIItems ("r_GamePauzeContainer");
		DisableUIItems ("r_TimerContainer");
		DisableUIItems ("r_PauseButton");
		DisableUIItems ("r_WingsAnimContainer");
    }

	void DisableUIItems(string name)
	{
		GameObject go = GameObject.Find (name);
		if(go != null)
		{
			// Passing true also collects inactive children, so elements that are hidden now stay
			// disabled if they are turned on later.
			MaskableGraphic[] imgs = go.GetComponentsInChildren<MaskableGraphic>(true);
			foreach(MaskableGraphic img in imgs){
				img.enabled = false;
			}
		}
	}
}
