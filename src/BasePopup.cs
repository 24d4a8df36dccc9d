/*
 * Keeps at most one live popup per identifier in a static registry shared by all subclasses. Each
 * popup prefab is loaded from Resources by its identifier and placed under the UI root.
 * CreateNewPopup first closes and replaces any popup already registered under that identifier.
 * Closing fades the canvas out, runs the CleanPopup hook and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class BasePopup : UnityEngine.MonoBehaviour
{
	protected CanvasGroup myCanvas;

	/// <summary>
	/// Static and shared by every subclass; a stored value can be an already destroyed popup, hence
	/// the null checks before use.
	/// </summary>
	private static Dictionary<string, BasePopup> instanceHolder = new Dictionary<string, BasePopup> ();

	/// <summary>
	/// The indexer throws KeyNotFoundException when nothing is registered under the identifier.
	/// </summary>
	protected static BasePopup GetPopupById (string popupIndentifier)
	{
		return instanceHolder [popupIndentifier];
	}

	protected static void CreateNewPopup (string popupIndentifier)
	{
		BasePopup popup = null;

		if (instanceHolder.ContainsKey (popupIndentifier)) {
			popup = instanceHolder [popupIndentifier];
			if (popup != null) {
				popup.ForceClose ();
			}
			instanceHolder.Remove (popupIndentifier);
		}

		GameObject popupObject = (GameObject)GameObject.Instantiate (Resources.Load ("GameFlow/Popups/" + popupIndentifier));
		if (popupObject != null) {
			AddToUIRoot (popupObject);

			popup = popupObject.GetComponent<BasePopup> ();
			popup.Open ();

			instanceHolder.Add (popupIndentifier, popup);
		}
	}

	protected static void AddToUIRoot (GameObject popupGO)
	{
		if (popupGO == null)
			return;

		GameObject canvasContainer = GameObject.Find ("r_UIRoot");

		if (canvasContainer != null) {
			UGuiHelper.SetParent (canvasContainer.transform, popupGO.transform, false);
		}
	}

	/// <summary>
	/// An empty or omitted identifier closes every registered popup and starts a fresh registry;
	/// otherwise only the matching popup is closed and unregistered.
	/// </summary>
	public static void CloseCurrent (string popupIndentifier = "")
	{
		if (string.IsNullOrEmpty(popupIndentifier))
		{
			foreach (var kvp in instanceHolder)
			{
				var popup = kvp.Value;
				if (popup != null)
				{
					popup.Close ();
				}
			}
			instanceHolder = new Dictionary<string, BasePopup> ();
		}
		else
		{
			BasePopup popup = null;
			if (instanceHolder.ContainsKey (popupIndentifier)) {
				popup = instanceHolder [popupIndentifier];
			}
			if (popup != null) {
				popup.Close ();
				instanceHolder.Remove (popupIndentifier);
			}
		}
	}

	/// <summary>
	/// Keeps the popup non-interactive while alpha goes from 0 to 1 over 0.3 seconds, so clicks
	/// during the fade-in are ignored.
	/// </summary>
	protected virtual void Open ()
	{
		myCanvas = GetComponent<CanvasGroup> ();
		if (myCanvas != null) {
			myCanvas.interactable = false;
			myCanvas.alpha = 0;
			myCanvas.DOFade (1, 0.3f).OnComplete (() =>
			{
				myCanvas.interactable = true;
			});
		}
	}

	protected virtual void Close ()
	{
        StartCoroutine(CloseDelayed());
	}

    /// <summary>
    /// Blocks interaction and waits one frame before the 0.3 second fade-out, then runs CleanPopup
    /// before the object is destroyed.
    /// </summary>
    private IEnumerator CloseDelayed()
    {
        if (myCanvas != null)
        {
            myCanvas.interactable = false;
            yield return null;
        }

        if (myCanvas != null) {
            myCanvas.DOFade (0, 0.3f);
            yield return new WaitForSeconds(0.3f);
        }
        CleanPopup();
        Destroy(gameObject);
    }

	protected void RemoveInstance (string name)
	{
		if (instanceHolder.ContainsKey (name)) {
			instanceHolder.Remove (name);
		}
	}

	protected virtual void ForceClose ()
	{
		Close ();
	}

	/// <summary>
	/// Empty hook for subclasses, called right before the GameObject is destroyed.
	/// </summary>
	protected virtual void CleanPopup()
	{

	}
}
