/*
 * Shows an offline indicator whenever the user data manager reports offline mode, except while the
 * login screen is visible. Clicking it pauses gameplay and asks whether to go online, which
 * switches to the login state. Staying offline resumes gameplay.
 */
using UnityEngine;

public class OfflineWarningGuiState : GuiState, IGuiStateAware
{
	private bool LoginStateActive;

	public override void Initialize()
	{
		UGuiHelper.FindButtonAndAddListener(gameObject, "r_OfflineIndication", () => OnButtonClicked(), "ButtonBlue", true);

		UserDataManager userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		if (userDataManager != null){
			userDataManager.OfflineModeListener += OnOfflineModeSwitch;
		}
		// Matches visibility to the mode already in effect at initialization, without waiting for
		// a switch event.
		OnOfflineModeSwitch(UserDataManager.OfflineModusEnabled);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UserDataManager userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		if (userDataManager != null)
		{
			userDataManager.OfflineModeListener -= OnOfflineModeSwitch;
		}
	}

	private void OnOfflineModeSwitch (bool enabled)
	{
		SetVisible(enabled);
	}

	private void OnButtonClicked()
	{
		if (GameplayAccesPoint.Instance.jetsGameState != null) 
		{
			GameplayAccesPoint.Instance.jetsGameState.PauseGameplay (false);		
		}
		ChoicePopup.OpenActionPopup(
			"OfflineModus_Title",
			"OfflineModus_Message",
			"OfflineModus_Go_Online",
			"OfflineModus_Play_Offline",
			OnGoOnlinePressed,
			OnStayOffline);
	}

	private void OnStayOffline (object callbackArg)
	{
		if (GameplayAccesPoint.Instance.jetsGameState != null) 
		{
			GameplayAccesPoint.Instance.jetsGameState.ResumeGameplay (false);
		}
 	}

	private void OnGoOnlinePressed (object callbackArg)
	{
		stateManager.SetState<LoginState>();
	}

	protected override void OnActivate ()
	{
		base.OnActivate ();
	}

	/// <summary>
	/// Any state becoming visible pushes this indicator back to the front.
	/// </summary>
	public void OnGuiStateVisibilityChange (GuiState state, bool visible)
	{
		if (visible) 
		{
			transform.SetAsLastSibling();
		}
		if (state.GetType() == typeof(LoginState)) 
		{
			LoginStateActive = visible;
		}
	}

	public override void BeforeLeaveTransition ()
	{
		base.BeforeLeaveTransition ();
	}

	/// <summary>
	/// The login check runs after the offline check, so a visible login screen hides the indicator
	/// even in offline mode.
	/// </summary>
	public override void AfterEnterTransition ()
	{
		base.AfterEnterTransition ();
		if (UserDataManager.OfflineModusEnabled) 
		{
			SetVisible(true);
		}
		if (LoginStateActive) 
		{
			SetVisible(false);
		}
	}
}
