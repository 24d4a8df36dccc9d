/*
 * Turns mouse drags that start inside a screen-space region into four-direction swipe callbacks.
 * SetSwipeContainer must set the region first; until then it is an empty Rect and no press starts
 * a drag. One drag can fire several swipes, because after each swipe the start point moves to the
 * current position and the threshold grows. Child buttons are made non-interactable from the first
 * swipe and restored on release.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwipeDetector : MonoBehaviour {
	private bool debugMode = false;
	private Vector2 mouseDownPos = Vector2.zero;
	/// <summary>
	/// While null, Update logs a warning every frame and ignores input.
	/// </summary>
	public SwipeDelegate OnSwipe;
	private float swipeDistancePixels;
	private Rect region;
	private bool isSecondSwipe = false;
	private bool isBusy = false;
	
	void Awake()
	{
		swipeDistancePixels = InputHelper.GetInterfaceSwipeDistByDPI();
	}
	
	public bool SetSwipeContainer(GameObject container)
	{
		return UGuiHelper.GetScreenSpaceRectByContent<Image>(container, out region, true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(OnSwipe == null) 
		{
			Jets.LogWarning("OnSwipe null!");
			return;
		}
		
		if(Input.GetMouseButtonDown(0) && CheckRegion(Input.mousePosition))
		{
			mouseDownPos = Input.mousePosition;
			isBusy = true;
		}
		else if(isBusy && Input.GetMouseButton(0))
		{
			Vector2 mousePos = Input.mousePosition;
			Vector2 dt = mousePos - mouseDownPos;
			// With a 100 px threshold, the first swipe needs more than 100 px of travel and each
			// later one in the same drag needs more than 150 px.
			float thresholdSqr = isSecondSwipe ? swipeDistancePixels * 1.5f : swipeDistancePixels;
			if(dt.sqrMagnitude > thresholdSqr * thresholdSqr)
			{
				SetBlockButtonsState(false);

				// The larger axis wins, and a tie goes to the vertical direction.
				if(Mathf.Abs(dt.x) > Mathf.Abs(dt.y))
					OnSwipe(dt.x > 0 ? Vector2.right : -Vector2.right);
				else
					OnSwipe(dt.y > 0 ? Vector2.up : -Vector2.up);
				
				isSecondSwipe = true;
				mouseDownPos = mousePos;
			}
		}
		else if(isBusy && Input.GetMouseButtonUp(0))
		{
			isSecondSwipe = false;
			mouseDownPos = Vector2.zero;
			SetBlockButtonsState(true);
			isBusy = false;
		}
	}

	private bool CheckRegion(Vector2 pos)
	{
		return region.Contains(pos);
	}

	private void SetBlockButtonsState(bool state)
	{
		Button[] buttons = gameObject.GetComponentsInChildren<Button>();
		foreach(Button button in buttons)
		{
			if(button != null)
				button.interactable = state;
		}
	}
	
	void OnGUI()
	{
		if(!debugMode) return;
		
		// Screen coordinates start at the bottom and GUI coordinates at the top, so the y position
		// is flipped.
		Rect guiRect = new Rect(region.x, Screen.height - region.y - region.height, region.width, region.height);
		GUI.Box(guiRect, "--- !SWIPE REGION! ---");
	}
}
