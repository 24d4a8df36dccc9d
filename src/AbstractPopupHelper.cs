/*
 * Base for helpers added to a popup, where Initialize caches the PopupObject found on the same
 * GameObject.
 */
using UnityEngine;

public abstract class AbstractPopupHelper : MonoBehaviour 
{
	protected PopupObject popupObject;

	public PopupObject PopupObject
	{
		get{ return popupObject; }
	}

	public virtual void Initialize()
	{
		popupObject = GetComponent<PopupObject>();
	}
}
