/*
 * Settings tab of the main menu. Initialize wires the logout, credits and like buttons and binds
 * three toggles to stored preference keys. Show refreshes the toggles and the login text, then
 * fades the panel in; Hide fades it out and puts the credits popup back. The music and SFX
 * handlers save the preference and set a 0 or 1 volume multiplier on groups of audio channels.
 * SetParent must be called before credits or logout are used, since both rely on parent.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenuSettingsChildState : GuiState, IMainMenuChild
{
	private MainMenuState parent;

	private GigyaCommunicator gigya;

	/// <summary>
	/// Each key names both the stored preference read by SetToggle and the one written by
	/// SetTogglePref.
	/// </summary>
	public static readonly string MusicKey = "music";

	public static readonly string SFXKey = "sfx";

	public static readonly string NotificationKey = "notifications";

	private GameObject creditsWindow;

	/// <summary>
	/// Set only after the toggles are wired in Initialize. Until then, the music and SFX handlers
	/// return without saving or changing volume.
	/// </summary>
	private bool isInitialized;

	private GameObject likeOnFacebook;

	private GameObject loggedInWith;

	private Text loggedInText;
 
	public MainMenuSettingsChildState()
	{
	}

	private void HideCreditsOverlay()
	{
		// The this == null check uses Unity's overloaded equality, which treats destroyed objects
		// as null, so nothing happens once the panel is gone.
		if (this == null || base.transform == null || this.creditsWindow == null || this.creditsWindow.transform == null)
		{
			return;
		}
		this.creditsWindow.SetActive(false);
		// Moves the popup back under this panel, undoing the reparenting in ShowCreditsOverlay.
		this.creditsWindow.transform.SetParent(base.transform);
	}

	public override void Initialize()
	{
		base.Initialize();
		this.gigya = this.stateManager.ManagerSystem.Get<GigyaCommunicator>();
		GameObject gameObject = base.gameObject;
		UGuiHelper.FindButtonAndAddListener(gameObject, "r_BtnLogout", new UnityAction(this.OnLogoutPressed), "ButtonBlue", true);
		UGuiHelper.FindButtonAndAddListener(gameObject, "r_BtnCredits", new UnityAction(this.OnCreditButtonPressed), "ButtonBlue", true);
		UGuiHelper.FindButtonAndAddListener(gameObject, "r_BtnLike", new UnityAction(this.OnLikePressed), "ButtonBlue", true);
		// The popup itself is a button, so a click anywhere on it closes it.
		UGuiHelper.FindButtonAndAddListener(gameObject, "r_CreditsPopup", new UnityAction(this.OnCreditsPressed), "ButtonBlue", true);
		UGuiHelper.SetToggle(gameObject, "r_ToggleMusic", MainMenuSettingsChildState.MusicKey, new UnityAction<bool>(this.OnToggleMusic));
		UGuiHelper.SetToggle(gameObject, "r_ToggleSFX", MainMenuSettingsChildState.SFXKey, new UnityAction<bool>(this.OnToggleSFX));
		UGuiHelper.SetToggle(gameObject, "r_ToggleNotifications", MainMenuSettingsChildState.NotificationKey, new UnityAction<bool>(this.OnToggleNotifications));
		this.creditsWindow = GameObjectHelper.FindChildByName(gameObject, "r_CreditsPopup");
		this.isInitialized = true;
		this.likeOnFacebook = GameObjectHelper.FindChildByName(gameObject, "r_BtnLike");
		this.loggedInWith = GameObjectHelper.FindChildByName(gameObject, "r_loggedInWith");
		this.loggedInText = UGuiHelper.GetComponentInChild<Text>(gameObject, "r_TxtLoggedSocial");
	}

	public void Hide()
	{
		if (this.myCanvasGroup != null)
		{
			this.myCanvasGroup.alpha = 1f;
			// Fades from fully opaque to transparent over 0.5 s and hides the panel only when the
			// fade completes.
			this.myCanvasGroup.DOFade(0f, 0.5f).OnComplete(() => this.SetVisible(false));
		}
		// The credits popup closes at once, without waiting for the fade.
		this.HideCreditsOverlay();
	}

	private void OnCreditButtonPressed()
	{
		this.ShowCreditsOverlay();
	}

	private void OnCreditsPressed()
	{
		this.HideCreditsOverlay();
	}

	private void OnLikePressed()
	{
		FacebookUrlOpener urlOpener = UnityEngine.Object.FindObjectOfType<FacebookUrlOpener>();
		urlOpener.OpenUrl(GlobalGameplaySettings.Values.AppEnvironment.FacebookUrl);
	}

	private void OnLogout(bool succesfull, string reason)
	{
		AnalyticsHelper.HandleLogout();
		// The logout result is ignored; the menu always moves to LoginState.
		LorlavanGuiStateTransition.TransiteGuiState<LoginState>(this.parent, true, null);
	}

	private void OnLogoutPressed()
	{
		this.gigya.Logout(new GigyaCallback(this.OnLogout));
	}

	private void OnToggleMusic(bool state)
	{
		if (!this.isInitialized)
		{
			return;
		}
		UGuiHelper.SetTogglePref(MainMenuSettingsChildState.MusicKey, state);
		// On gives a multiplier of 1 and off gives 0, applied to both music channels.
		float num = (state ? 1f : 0f);
		AudioManager.Instance.SetAudioChannelVolumeMultiplier(num, new AudioChannelIDX[] { AudioChannelIDX.GameSceneMusic, AudioChannelIDX.MainMenu });
	}

	private void OnToggleNotifications(bool state)
	{
		UGuiHelper.SetTogglePref(MainMenuSettingsChildState.NotificationKey, state);
		LocalNotificationHelper.NotificationsEnabled = state;
	}

	private void OnToggleSFX(bool state)
	{
		if (!this.isInitialized)
		{
			return;
		}
		UGuiHelper.SetTogglePref(MainMenuSettingsChildState.SFXKey, state);
		float num = (state ? 1f : 0f);
		AudioManager.Instance.SetAudioChannelVolumeMultiplier(num, new AudioChannelIDX[] { AudioChannelIDX.Default, AudioChannelIDX.AccessPoint, AudioChannelIDX.GameHUD, AudioChannelIDX.GameSceneFX, AudioChannelIDX.InterfaceFX, AudioChannelIDX.MainMenuIntro });
	}

	public void SetParent(MainMenuState parent)
	{
		this.parent = parent;
	}

	private void ShowCreditsOverlay()
	{
		if (this == null || base.transform == null || this.creditsWindow == null || this.creditsWindow.transform == null)
		{
			return;
		}
		AnalyticsHelper.HandleOpenCredits();
		// Reparented under the parent menu and moved to the last sibling so it draws above the
		// other menu content.
		this.creditsWindow.transform.SetParent(this.parent.transform);
		this.creditsWindow.transform.SetAsLastSibling();
		this.creditsWindow.SetActive(true);
	}

	public void Show()
	{
		AnalyticsHelper.HandleOpenSettings();
		this.SetVisible(true);
		// Called after SetVisible so the toggles and texts are refreshed on the now-active
		// objects.
		this.UpdateContent();
		if (this.myCanvasGroup != null)
		{
			this.myCanvasGroup.alpha = 0f;
			this.myCanvasGroup.DOFade(1f, 0.5f);
		}
	}

	public string GetTitleDictKey()
	{
		return "MainMenuChild_Settings";
	}

	private void UpdateContent()
	{
		GameObject gameObject = base.gameObject;
		// A null listener re-reads the stored preferences without adding the handlers a second
		// time.
		UGuiHelper.SetToggle(gameObject, "r_ToggleMusic", MainMenuSettingsChildState.MusicKey, null);
		UGuiHelper.SetToggle(gameObject, "r_ToggleSFX", MainMenuSettingsChildState.SFXKey, null);
		UGuiHelper.SetToggle(gameObject, "r_ToggleNotifications", MainMenuSettingsChildState.NotificationKey, null);
		// Guests and offline mode show the localized guest text. Otherwise the name of the login
		// platform enum is shown, and only then is loggedInWith activated.
		if (this.gigya.LoginPlatform == GigyaLoginPlatform.None || UserDataManager.OfflineModusEnabled)
		{
			this.loggedInText.text = DictionaryManager.Instance.GetText("Settings_GuestAccount", true);
			this.likeOnFacebook.SetActive(true);
			return;
		}
		this.loggedInText.text = this.gigya.LoginPlatform.ToString();
		this.loggedInWith.SetActive(true);
		this.likeOnFacebook.SetActive(true);
	}
}
