using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player that the server does not serve this version of the app (Outdated, with a
/// button to the store page) or is down for maintenance. Either way the game can go on offline.
/// </summary>
public class ServerStatusPopup : BasePopup
{
	private const string popupIndentifier = "ServerStatusPopup";

	protected Text headerText = null;
	protected Text messageText = null;

	protected GameObject updateButton = null;
	protected GameObject offlineButton = null;

	public static void Open(BackendManager.VersionsState state)
	{
		CreateNewPopup(popupIndentifier);

		ServerStatusPopup popup = (ServerStatusPopup)GetPopupById(popupIndentifier);
		if (popup != null)
		{
			popup.ShowServerStatus(state);
		}
	}

	void Awake()
	{
		GameObject goSelf = gameObject;

		headerText = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_Txt_Header");
		messageText = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_Txt_Message");

		updateButton = goSelf.FindChildByName("r_Btn_Update");
		offlineButton = goSelf.FindChildByName("r_Btn_Offline");

		UGuiHelper.AddOnClickListener(updateButton, UpdateClicked, "ButtonBlue");
		UGuiHelper.AddOnClickListener(offlineButton, OfflineClicked, "ButtonBlue");
	}

	protected void ShowServerStatus(BackendManager.VersionsState state)
	{
		headerText.text = DictionaryManager.Instance.GetText("ServerStatus_" + state + "_Title");
		messageText.text = DictionaryManager.Instance.GetText("ServerStatus_" + state + "_Message");

		// Only a newer app version helps an outdated one.
		updateButton.SetActive(state == BackendManager.VersionsState.Outdated);
	}

	void UpdateClicked()
	{
		Application.OpenURL("market://details?id=" + GlobalGameplaySettings.Values.AppEnvironment.PlaystoreBundleID);
	}

	/// <summary>
	/// Going offline closes every popup, this one too.
	/// </summary>
	void OfflineClicked()
	{
		NetworkActivityManager networkActivityManager = FindObjectOfType<NetworkActivityManager>();
		if (networkActivityManager != null)
		{
			networkActivityManager.GoOffline();
		}
		else
		{
			CloseCurrent(popupIndentifier);
		}
	}
}
