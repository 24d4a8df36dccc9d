using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupManager : BaseManager 
{
	const int maxPopups = 10;
		
	GameObject cameraCollider;
	Transform popupSpawnParent;
	StringDataDictionary dictionary;
	PopupObject fullPopupPrefab;
	PopupObject smallPopupPrefab;
	List<PopupObject> showingPopups = new List<PopupObject>();	//not all PopupObjects, some might be still loading.

	#region public funcs

	/// <summary>
	/// Assigns the popup to be a child of a canvas on a '2D' layer, without this the popup will not be 
	/// clickable by player
	/// </summary>
	public static bool SetPopupAnchor(GameObject popupGameObject)
	{
		if (popupGameObject == null)
		{
			return false;
		}
		
		UnityEngine.Canvas uiRoot = null;
        UnityEngine.Canvas[] uiRoots = GameObject.FindObjectsOfType<UnityEngine.Canvas>();

        foreach(UnityEngine.Canvas c in uiRoots)
        {
            if (UnityEngine.LayerMask.LayerToName(c.gameObject.layer).Contains("2D"))
            {
                uiRoot = c;
                break;
            }
        }
		if (uiRoot == null)
		{
            if(uiRoots.Length == 0)
            {
                Jets.LogError("2D UIROOT could not be found, make sure there is a UIRoot with '2D' in the gameobject's name");
                return false;
            }

			uiRoot = uiRoots[0];
		}

        popupGameObject.transform.parent = uiRoot.transform;

		return true;
	}

	/// <summary>
	/// Shows generic popup.
	/// The type is needed if you want to call functions in it. 
	/// Before using this function a popup prefab is needed, in Resources/Prefabs/Popups/Dynamic/...
	/// </summary>
	public T ShowPopup<T>(string prefabName) where T : PopupObject
	{
		CloseCurrentPopup();
				
		PopupObject popupPrefab = Resources.Load<PopupObject>("Prefabs/Popups/Dynamic/" + prefabName);

		if (!popupPrefab)
		{
			Jets.LogError("The Popup PrefabName '" + prefabName + "' was not found in the folder 'Prefabs/Popups/Dynamic/'");
			return null;
		}

		PopupObject popup = InstantiatePopup(popupPrefab);
		if (SetPopupAnchor(popup.gameObject) == false)
		{
			return null;
		}
		
		// Cancels a pending re-enable started by a popup closed just above, so the world stays
		// blocked. It must stay string-based to match the string StartCoroutine call.
		StopCoroutine("SetWorldClicksEnabledAfterOneFrame");
		popup.Initialize();
		popup.Show();

		//safe this popup, remove when closed
		showingPopups.Add(popup);
		//Whenever a popup is shown, we hide the clickable world
		SetWorldClicksEnabled(false);
		popup.OnPopupCloseAndDestroy = OnPopupCloseAndDestroy;
		popup.OnPopupDestroyed = OnPopupDestroyed;
		return (T)popup;
	}

	//use this for internal calls, for example the percentage popups etc.
	/// <summary>
	/// Shows the static popup, Built into the dictionary,
	/// this popup will change the text, buttons, button style, etc depending on the dictionary.
	/// After instantiating it, some helpers will be applied to handle the button events
	/// </summary>
	/// <returns></returns>
	public PopupObject ShowStaticPopup(PopupData popupData, string templateName)
	{	
		CloseCurrentPopup();
				
		PopupObject popupTemplate = Resources.Load<PopupObject>("Prefabs/Popups/Templates/" + templateName);
		
		if (popupTemplate == null)
		{
			Jets.LogError("Could not find templateName '" + templateName + "' in Prefabs/Popups/Templates/");
			return null;
		}
		
		PopupObject popup = InstantiatePopup(popupTemplate);
		// Data is applied before anchoring and Initialize, so Initialize sees it.
		popup.SetData(popupData);

		if (SetPopupAnchor(popup.gameObject) == false)
		{
			return null;
		}
		
		StopCoroutine("SetWorldClicksEnabledAfterOneFrame");
		popup.Initialize();
		popup.Show();

		//safe this popup, remove when closed
		showingPopups.Add(popup);
		//Whenever a popup is shown, we hide the clickable world
		SetWorldClicksEnabled(false);
		popup.OnPopupCloseAndDestroy = OnPopupCloseAndDestroy;
		popup.OnPopupDestroyed = OnPopupDestroyed;
		return popup;
	}


    /// <summary>
    /// Shows pop with spacific id.
    /// Doesn't check datatype
    /// </summary>
	public PopupObject ShowStaticPopup(string popupId, string templateName)
	{
		CloseCurrentPopup();
	
		// The dictionary is captured in Startup. It is null there if DictionaryManager was
		// missing, in which case this call throws.
		PopupData popupData = dictionary.GetPopupData(popupId);
		if (popupData == null)
		{
			Jets.LogError("Could not find popupdata for popupId: " + popupId);
			return null;
		}
		
		PopupObject popupTemplate = Resources.Load<PopupObject>("Prefabs/Popups/Templates/" + templateName);
		
		if (popupTemplate == null)
		{
			Jets.LogError("Could not find templateName '" + templateName + "' in Prefabs/Popups/Templates/");
			return null;
		}
		
		PopupObject popup = InstantiatePopup(popupTemplate);
		popup.SetData(popupData);

		if (SetPopupAnchor(popup.gameObject) == false)
		{
			return null;
		}
		
		StopCoroutine("SetWorldClicksEnabledAfterOneFrame");
		popup.Initialize();
		popup.Show();

		//safe this popup, remove when closed
		showingPopups.Add(popup);
		//Whenever a popup is shown, we hide the clickable world
		SetWorldClicksEnabled(false);
		popup.OnPopupCloseAndDestroy = OnPopupCloseAndDestroy;
		popup.OnPopupDestroyed = OnPopupDestroyed;
		return popup;
	}
	
	/// <summary>
	/// The helper is added after the popup is shown and registered. Returns null when showing
	/// failed.
	/// </summary>
	public T ShowStaticPopupWithHelper<T>(string popupId, string templateName) where T : AbstractPopupHelper
	{	
		PopupObject popup = ShowStaticPopup(popupId, templateName);
		if (popup == null)
		{
			return null;
		}

		T helper = popup.gameObject.AddComponent<T>();
		helper.Initialize();
		return helper;
	}

	public T ShowStaticPopupWithHelper<T>(PopupData popupData, string templateName) where T : AbstractPopupHelper
	{	
		PopupObject popup = ShowStaticPopup(popupData, templateName);
		if (popup == null)
		{
			return null;
		}
		
		T helper = popup.gameObject.AddComponent<T>();
		helper.Initialize();
		return helper;
	}
	
	/// <summary>
	/// Closes all currently showing popups
	/// </summary>
	public bool CloseCurrentPopup()
	{
		if (showingPopups.Count == 0)
		{
			return false;
		}
		// Iterates backwards so the loop stays valid if Close removes the entry through
		// OnPopupCloseAndDestroy.
		for (int i = showingPopups.Count - 1; i >= 0; --i)
		{
			showingPopups[i].Close(true);
		}
		return true;
	}
	#endregion

	#region private funcs
	
	void OnPopupCloseAndDestroy(PopupObject popupObject)
	{
		// A count of 1 means the last popup is closing. Re-enabling waits one frame so a popup
		// opened meanwhile can cancel it.
		if (showingPopups.Count == 1)
		{
			StartCoroutine("SetWorldClicksEnabledAfterOneFrame", true);
		}
		showingPopups.Remove(popupObject);
	}

    void OnPopupDestroyed(PopupObject popupObject)
    {
        // A popup that destroyed itself without Close, after a bad setup, is let go as Close would.
        if (showingPopups.Contains(popupObject))
        {
            OnPopupCloseAndDestroy(popupObject);
        }
    }

	#endregion

    #region implemented user internal funcs

	public override void Startup(ManagersSystem managerSystem)
	{
		base.Startup(managerSystem);
		// DictionaryManager's lower Order sorts it before this manager, so its dictionary should
		// already be loaded here.
		DictionaryManager dm = managerSystem.Get<DictionaryManager>();
		
		if (dm == null)
		{
			Jets.LogError("Could not find the dictionary manager, getting popup data from the dictionary will not be posible");
			return;
		}
		
		dictionary = dm.StringDictionary;
	}
	
	/// <summary>
	/// After a scene load, clears references to popups from the old scene, resumes the managers,
	/// then finds the new scene's collider and deactivates it.
	/// </summary>
	void OnLevelWasLoaded()
	{
		SetWorldClicksEnabled(true);
		showingPopups = new List<PopupObject>();
		cameraCollider = GameObject.Find("r_CameraClickCollider");
		if (cameraCollider != null)
		{
			cameraCollider.SetActive(false);
		}

	}

	IEnumerator SetWorldClicksEnabledAfterOneFrame(bool enableClicks)
	{
		//Wait for the new popup to be instantiated.
		yield return new WaitForEndOfFrame();

		// A false request disables clicks only when nothing is showing; true always enables them.
		if (enableClicks == false && showingPopups.Count == 0)
		{
			SetWorldClicksEnabled(false);
		}
		else
		{
			//enable clicks after a popup is closed
			SetWorldClicksEnabled(true);
		}	
	}

	/// <summary>
	/// Whenever a popup is shown, the camera collider needs to be enabled and the managers paused.
	/// </summary>
	/// <param name="enableClicks">If set to <c>false</c> the camera collider blocks world clicks and the managers are paused, otherwise they are resumed.</param>
	void SetWorldClicksEnabled(bool enableClicks)
	{
		// An active collider blocks world clicks. ManagerSystem must already be set by Startup.
		if (cameraCollider != null)
		{
			cameraCollider.SetActive(!enableClicks);
		}
		if (enableClicks == false)
		{
			ManagerSystem.Pause();
		}
		else
		{
			ManagerSystem.Resume();
		}
	}

	PopupObject InstantiatePopup (PopupObject popupPrefab)
	{
		// Requires an object named "r_UICamera" in the scene, otherwise this throws. Scale and
		// position are reset because parenting keeps the world transform.
		PopupObject popup = Instantiate (popupPrefab) as PopupObject;
		popup.transform.parent = GameObject.Find("r_UICamera").transform;
		popup.transform.localScale = Vector3.one;
		popup.transform.localPosition = Vector3.zero;

		return popup;
	}
    
	/// <summary>
	/// These are empty so calls don't reach the base versions, which throw.
	/// </summary>
	public override void Pause()
	{
	}

	public override void Resume()
	{
	}

	public override void Shutdown()
	{
	}
    #endregion
}
