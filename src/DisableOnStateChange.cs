/*
 * Reacts to state changes by comparing the new state's class name with DisableType and EnableType
 * and, after the matching delay, hiding or showing something. If the object has a Camera, its
 * culling mask is zeroed or restored. Otherwise a Renderer is toggled, and with neither the whole
 * GameObject is deactivated or activated.
 */
using UnityEngine;
using System.Collections;

public class DisableOnStateChange : MonoBehaviour, IStateAware {

	public string DisableType;
	public string EnableType;
	public float DisableDelay;
	public float EnableDelay;

	/// <summary>
	/// Saved in Start so that enabling restores the camera's original mask instead of a fixed
	/// value.
	/// </summary>
	int backupCullingMask;
	
	void Start ()
	{
		if(camera != null)
			backupCullingMask = camera.cullingMask;
	}
	
	//IStateAware
	
	public void OnSceneStateChange(BaseState oldState, SceneState newState) 
	{
		if(newState != null) StartCoroutine(HandleStateChange(newState.GetType().Name));
	}
	
	public void OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene) 
	{
		if(newState != null) StartCoroutine(HandleStateChange(newState.GetType().Name));
	}

	public void OnVisualStateChange (BaseState oldState, VisualState newState, bool isNewScene)
	{ 
		if(newState != null) StartCoroutine(HandleStateChange(newState.GetType().Name));
	}

	public void OnChildStateChange (BaseState state, bool activated)
	{
		// Child states trigger on both activation and deactivation, since the activated flag is
		// ignored.
		if(state != null) StartCoroutine(HandleStateChange(state.GetType().Name));
	}

	//End IStateAware

	IEnumerator HandleStateChange(string name)
	{
		// A name matching both fields only disables, because the disable check runs first. Each
		// change starts its own coroutine, so overlapping delays can finish in any order.
		if(name == DisableType)
		{
			yield return new WaitForSeconds(DisableDelay);
			SetState(false);
		}
		else if(name == EnableType)
		{
			yield return new WaitForSeconds(EnableDelay);
			SetState(true);
		}
	}

	private void SetState(bool state)
	{
		if(camera != null)
		{
			if(state) camera.cullingMask = backupCullingMask;
			else camera.cullingMask = 0;
			Jets.Log("DisableOnStateChange cam: " + state);
		}
		else if(renderer != null)
		{
			renderer.enabled = state;	
			Jets.Log("DisableOnStateChange renderer: " + state);
		}
		else
		{
			gameObject.SetActive(state);
			Jets.Log("DisableOnStateChange gameObject: " + state);
		}
	}
}
