/*
 * Disables a camera on this object or its children during Awake.
 */
using UnityEngine;

public class IntroChunkDisableCameraOnStartup : MonoBehaviour
{
	void Awake(){
		Camera c = gameObject.GetComponentInChildren<Camera>();
		if(c!=null) c.enabled = false;
	}
}
