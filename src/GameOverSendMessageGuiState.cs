/*
 * Drives the end-of-match screen where the player sends a message to the opponent. Initialize
 * binds the UI references and picks one of two layouts: the challenge layout for a challenger, the
 * versus layout otherwise. Open then starts AnimateScreenFlow, which plays scores, crowns and
 * sounds, then the inherited currency, container and button animations in order, and finally fades
 * in the message area. Update mirrors the input text into userText, and OnSavegameComplete records
 * the challenge id that SendPressed later needs. SendPressed stores the message and then either
 * returns to the main menu or shares through Gigya, whose callback OnWallPostMade shows the result
 * popup.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameOverSendMessageGuiState : BaseGameOverGuiState
{
	/// <summary>
	/// False by default; when set, CheckIsChallenger returns debugIsChallenger instead of reading
	/// the session.
	/// </summary>
	private bool debugMode;

	private Text header;

	private RawImage playerTopPicture;

	private Text playerTopScoreTxt;

	private Text playerTopNameTxt;

	private RectTransform playerTopRect;

	private RawImage playerBottomPicture;

	private Text playerBottomScoreTxt;

	private Text playerBottomNameTxt;

	private RectTransform playerBottomRect;

	private Toggle shareToggle;

	private Text sendMessageInfo;

	private Text sendMessageField;

	private Text facebookSharingInfo;

	private GameObject vsLayout;

	private GameObject challengeLayout;

	private CanvasGroup layoutGroup;

	private GigyaCommunicator gigyaComm;

	private Animation topCrown;

	private Animation bottomCrown;

	/// <summary>
	/// Latest text of the message field, copied every frame by Update and read by SendPressed and
	/// CreateFacebookPost.
	/// </summary>
	private string userText;

	/// <summary>
	/// Challenge id from the last successful save; it stays 0 until OnSavegameComplete receives an
	/// id other than -1.
	/// </summary>
	private int lastChallengeId;

	private bool debugIsChallenger = true;

	/// <summary>
	/// Selects the success popup wording in OnWallPostMade: true for a wall post, false after a
	/// Facebook game request.
	/// </summary>
	private bool isWallPost = true;

	public override void Initialize()
	{
		base.Initialize();
		gigyaComm = stateManager.ManagerSystem.Get<GigyaCommunicator>();
		header = UGuiHelper.GetComponentInChild<Text>(myGo, "r_txtWin");
		topCrown = UGuiHelper.GetComponentInChild<Animation>(myGo, "r_ScoreBeaten_P1");
		bottomCrown = UGuiHelper.GetComponentInChild<Animation>(myGo, "r_ScoreBeaten_P2");
		playerTopPicture = UGuiHelper.GetComponentInChild<RawImage>(myGo, "r_AvatarPicture_P1");
		playerTopScoreTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtScoreP1");
		playerTopNameTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtNameP1");
		playerTopRect = UGuiHelper.GetComponentInChild<RectTransform>(myGo, "r_ScoreResult_P1");
		playerBottomPicture = UGuiHelper.GetComponentInChild<RawImage>(myGo, "r_AvatarPicture_P2");
		playerBottomScoreTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtScoreP2");
		playerBottomNameTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtNameP2");
		playerBottomRect = UGuiHelper.GetComponentInChild<RectTransform>(myGo, "r_ScoreResult_P2");
		vsLayout = GameObjectHelper.FindChildByName(myGo, "r_VsLayout");
		challengeLayout = GameObjectHelper.FindChildByName(myGo, "r_ChallengeLayout");
		GameObject parent;
		// The layout is chosen once here, and the message, Facebook and toggle references below
		// are looked up only under the chosen parent, so later Open calls keep using them. A
		// challenger has no opponent panel, so the bottom score block is hidden as well.
		if (CheckIsChallenger())
		{
			vsLayout.gameObject.SetActive(false);
			playerBottomRect.gameObject.SetActive(false);
			parent = challengeLayout;
		}
		else
		{
			challengeLayout.gameObject.SetActive(false);
			parent = vsLayout;
		}
		sendMessageInfo = UGuiHelper.GetComponentInChild<Text>(parent, "r_txtSendMessage");
		sendMessageField = UGuiHelper.GetComponentInChild<Text>(parent, "r_txtMessageInputField");
		facebookSharingInfo = UGuiHelper.GetComponentInChild<Text>(parent, "r_txtFacebookInfo");
		// The message area starts transparent and inactive; AnimateScreenFlow activates it and
		// fades it in at the end of the sequence.
		layoutGroup = parent.GetComponent<CanvasGroup>();
		if (layoutGroup != null)
		{
			layoutGroup.alpha = 0f;
			layoutGroup.gameObject.SetActive(false);
		}
		shareToggle = UGuiHelper.GetComponentInChild<Toggle>(parent, "r_Toggle_ShareFB");
		UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnSend", SendPressed, "ButtonBlue");
		InitSharedUI();
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		if (ApplicationGlobals.BetaInfo.betaEnabled)
		{
			BasePopup.CloseCurrent();
		}
		if (gigyaComm != null && playerTopNameTxt != null && gigyaComm.User != null)
		{
			playerTopNameTxt.text = gigyaComm.User.FirstName;
		}
		// The name stays empty when the communicator or session controller is missing, so the name
		// label and the message prompt then show no name.
		string text = string.Empty;
		if (gigyaComm != null && gameSessionDataController != null)
		{
			text = gigyaComm.GetFirstNameById(gameSessionDataController.opponentGigyaID);
		}
		if (playerBottomNameTxt != null)
		{
			playerBottomNameTxt.text = text;
		}
		if (sendMessageInfo != null)
		{
			sendMessageInfo.text = DictionaryManager.Instance.GetDynamicText("SendMessageToFriend", "FriendFirstName", text);
		}
		userText = sendMessageField.text;
	}

	public override void Open()
	{
		base.Open();
		if (ApplicationGlobals.BetaInfo.betaEnabled)
		{
			FeedbackPopup.Open();
		}
		// The share toggle is shown only for Facebook logins; SendPressed also checks that it is
		// active before sharing.
		if (gigyaComm.LoginPlatform != GigyaLoginPlatform.Facebook)
		{
			shareToggle.gameObject.SetActive(false);
		}
		else
		{
			shareToggle.gameObject.SetActive(true);
		}
		InitSharedUI();
		// Both crowns start at zero scale, so neither is visible until its animation plays for the
		// winning side.
		topCrown.GetComponent<RectTransform>().localScale = Vector3.zero;
		bottomCrown.GetComponent<RectTransform>().localScale = Vector3.zero;
		StartCoroutine(AnimateScreenFlow());
	}

	public void Update()
	{
		// Copying every frame keeps userText current, so SendPressed sends whatever is typed at
		// the moment the button is pressed.
		if (sendMessageField != null)
		{
			userText = sendMessageField.text;
		}
	}

	protected override void OnSavegameComplete(bool succesfull, int challengerId, int[] unlockedWings, string errorMessage)
	{
		// A failed save only ends the wait. A challengerId of -1 keeps the previous
		// lastChallengeId.
		base.OnSavegameComplete(succesfull, challengerId, unlockedWings, errorMessage);
		if (succesfull)
		{
			if (challengerId != -1)
			{
				lastChallengeId = challengerId;
			}
		}
	}

	private bool CheckIsChallenger()
	{
		if (debugMode)
		{
			return debugIsChallenger;
		}
		// Without a player session this returns false, which selects the versus layout.
		return playerGameSession != null && playerGameSession.isChallenger;
	}

	private IEnumerator AnimateScreenFlow()
	{
		// Pictures are requested only when a user is logged in; the callbacks arrive later and may
		// land while the animation below is running.
		if (gigyaComm.User != null)
		{
			gigyaComm.GetProfilePictureById(gameSessionDataController.userGigyaID, OnUserPictureLoaded);
			gigyaComm.GetProfilePictureById(gameSessionDataController.opponentGigyaID, OnOpponentPictureLoaded);
		}
		MissionType missionType = gameSessionDataController.playerGameSession.missionType;
		int currentPlayerScore = gameSessionDataController.playerGameSession.missionCurrentScore;
		int opponentScore = -1;
		HideUnnessaryScoreIcons(GameObjectHelper.FindChildByName(myGo, "r_ScoreResult_P1"), missionType);
		HideUnnessaryScoreIcons(GameObjectHelper.FindChildByName(myGo, "r_ScoreResult_P2"), missionType);
		string opponentFirstName = gigyaComm.GetFirstNameById(gameSessionDataController.opponentGigyaID);
		Jets.Log("OpponentName " + opponentFirstName);
		if (sendMessageInfo != null)
		{
			sendMessageInfo.text = DictionaryManager.Instance.GetDynamicText("SendMessageToFriend", "FriendFirstName", opponentFirstName);
		}
		// Challenger branch: only the player's own score is animated, and the default challenge
		// text is written into the message field after it.
		if (CheckIsChallenger())
		{
			header.text = DictionaryManager.Instance.GetText("GameOverMenuHeaderDone");
			yield return StartCoroutine(AnimatePlayerScore(playerTopScoreTxt, playerTopRect, currentPlayerScore));
			Jets.Log("sendMessageField " + sendMessageField);
			Jets.Log("facebookSharingInfo " + facebookSharingInfo);
			if (sendMessageField != null)
			{
				sendMessageField.text = DictionaryManager.Instance.GetText("SendMessageDefaultChallengeMessage");
			}
			if (facebookSharingInfo != null)
			{
				facebookSharingInfo.text = DictionaryManager.Instance.GetDynamicText("SendMessageFacebookNotify", "FriendFirstName", opponentFirstName);
			}
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "SpelerGewonnen");
		}
		else
		{
			challengeLayout.SetActive(false);
			// Without an opponent session the opponent score is -1, so any non-negative player
			// score counts as a win.
			opponentScore = ((opponentGameSession != null) ? opponentGameSession.missionCurrentScore : (-1));
			int playerScoreInAnim = currentPlayerScore;
			int opponentScoreInAnim = opponentScore;
			string sound = "SpelerGewonnen";
			string text = DictionaryManager.Instance.GetDynamicText("SendMessageDefaultWinMessage", "FriendFirstName", opponentFirstName);
			if (facebookSharingInfo != null)
			{
				facebookSharingInfo.text = DictionaryManager.Instance.GetText("SendMessageFacebookPost");
			}
			// A tie counts as a loss: for 120 against 120, sessionWon is false, so the bottom
			// crown plays and the lose message is used. CreateFacebookPost later reads this stored
			// flag.
			playerGameSession.sessionWon = (currentPlayerScore > opponentScore);
			if (playerGameSession.sessionWon)
			{
				AnimationHelper.PlayFirstAvailableAnimation(topCrown);
				ShowConfetti();
				AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "MissionSucceeded");
			}
			else
			{
				sound = "SpelerVerloren";
				AnimationHelper.PlayFirstAvailableAnimation(bottomCrown);
				text = DictionaryManager.Instance.GetDynamicText("SendMessageDefaultLoseMessage", "FriendFirstName", opponentFirstName);
			}
			// On a win "MissionSucceeded" was already started above, so two interface sounds start
			// in the same frame.
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, sound);
			if (sendMessageField != null)
			{
				sendMessageField.text = text;
			}
			// The two scores animate one after the other, and each call returns after its 0.5
			// second wait.
			yield return StartCoroutine(AnimatePlayerScore(playerTopScoreTxt, playerTopRect, playerScoreInAnim));
			yield return StartCoroutine(AnimatePlayerScore(playerBottomScoreTxt, playerBottomRect, opponentScoreInAnim));
		}
		// The currency, bottom container and button animations come from the base class, and each
		// step waits for the previous coroutine to finish.
		yield return StartCoroutine(AnimateCurrencyScores());
		yield return StartCoroutine(AnimateBottomContainer());
		// The message area fades in over one second while the XP bar fades out over the same
		// second.
		if (layoutGroup != null)
		{
			layoutGroup.alpha = 0f;
			layoutGroup.gameObject.SetActive(true);
			layoutGroup.DOFade(1f, 1f);
		}
		if (xpBar != null)
		{
			CanvasGroup component = xpBar.GetComponent<CanvasGroup>();
			if (component != null)
			{
				component.DOFade(0f, 1f);
			}
		}
		yield return new WaitForSeconds(0.5f);
		yield return StartCoroutine(AnimateBottomButtons());
	}

	private IEnumerator AnimatePlayerScore(Text targetTxt, RectTransform targetRect, int targetScore)
	{
		// If the text or the rect is missing, the animation is skipped and the coroutine ends at
		// once.
		if (!(targetTxt == null) && !(targetRect == null))
		{
			int currentPlayerScoreInAnim = 0;
			// Counts from 0 up to targetScore over 0.75 seconds, and SetAnimScore formats each
			// step for the mission type. The wait below is only 0.5 seconds, so the punch starts
			// with 0.25 seconds of counting left, and the caller continues at the same moment.
			DOTween.To(() => currentPlayerScoreInAnim, delegate(int x)
			{
				currentPlayerScoreInAnim = x;
				SetAnimScore(x, playerGameSession.missionType, targetTxt, ref currentPlayerScoreInAnim);
			}, targetScore, 0.75f);
			yield return new WaitForSeconds(0.5f);
			targetRect.DOPunchScale(new Vector3(0.25f, 0.25f, 0.25f), 0.35f);
		}
	}

	protected override void AfterAnimationXpbarAnimation()
	{
		// Clears the next-level message once the XP bar animation has finished.
		if (txtNextLevelMessage != null)
		{
			txtNextLevelMessage.text = string.Empty;
		}
	}

	private void OnUserPictureLoaded(Texture2D loadedPicture)
	{
		OnProfilePictureLoaded(loadedPicture, true);
	}

	private void OnOpponentPictureLoaded(Texture2D loadedPicture)
	{
		OnProfilePictureLoaded(loadedPicture, false);
	}

	private void OnProfilePictureLoaded(Texture2D loadedPicture, bool isUser)
	{
		if (isUser)
		{
			// The user's picture is also cached on the Gigya user object.
			gigyaComm.User.ProfilePicture = loadedPicture;
			playerTopPicture.texture = loadedPicture;
		}
		else if (!CheckIsChallenger())
		{
			playerBottomPicture.texture = loadedPicture;
		}
	}

	private void SendPressed()
	{
		// The message is stored on the session and sent under lastChallengeId before any sharing
		// is attempted.
		playerGameSession.challengeMessage = userText;
		dataManager.SetMessageToChallenge(lastChallengeId, userText);
		// Sharing needs all three conditions: the toggle is visible (a Facebook login), it is
		// switched on, and the user is logged in; otherwise the screen goes straight to the main
		// menu.
		if (shareToggle.gameObject.activeSelf && shareToggle.isOn && gigyaComm.IsLoggedIn)
		{
			CreateFacebookPost();
		}
		else
		{
			GoToMainMenu();
		}
	}

	private void OnWallPostMade(bool succesfull, string reason)
	{
		if (succesfull)
		{
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "SharingConfirm");
			if (isWallPost)
			{
				ChoicePopup.OpenOkPopup("PopupWallpostTitle", "PopupWallpostSuccesMessage", "DefaultContinue", GoToMainMenu);
			}
			else
			{
				ChoicePopup.OpenOkPopup("PopupFacebookChallengeTitle", "PopupFacebookInviteSuccesMessage", "DefaultContinue", GoToMainMenu);
			}
		}
		else
		{
			// On failure the accept button retries through CreateFacebookPost, whose optional
			// argument lets it be passed as the popup callback; decline returns to the main menu.
			ChoicePopup.OpenAcceptDeclinePopup("PopupWallpostTitle", "PopupWallpostFailMessage", CreateFacebookPost, GoToMainMenu);
		}
	}

	private void CreateFacebookPost(object callbackArgs = null)
	{
		// In the beta environment the request goes through CreateBetaEnvironmentPost instead, and
		// no wall post is made here.
		if (ApplicationGlobals.BetaInfo.betaEnabled)
		{
			Jets.Log("Beta Environment enabled: do not make wallposts");
			CreateBetaEnvironmentPost();
			return;
		}
		MissionType missionType = playerGameSession.missionType;
		string formattedScore = gameSessionDataController.missionScoreHandler.GetFormattedScore(missionType, true);
		string userProviderIdByGigyaId = gigyaComm.GetUserProviderIdByGigyaId(gameSessionDataController.opponentGigyaID);
		string userNameById = gigyaComm.GetUserNameById(gameSessionDataController.opponentGigyaID);
		if (CheckIsChallenger())
		{
			if (gigyaComm.LoginPlatform == GigyaLoginPlatform.Facebook)
			{
				string text = DictionaryManager.Instance.GetDynamicText("FacebookRequestIsChallenger", "PlayerScore", formattedScore);
				// The typed text replaces the default request text only if it is non-empty and
				// differs from the default challenge message, so an untouched field sends the
				// score request.
				if (userText != DictionaryManager.Instance.GetText("SendMessageDefaultChallengeMessage") && userText != string.Empty)
				{
					text = userText;
				}
				// Marks this as a game request so that a success shows the invite wording.
				isWallPost = false;
				gigyaComm.FacebookGameRequest(text, userProviderIdByGigyaId, "YOUR_FACEBOOK_APP_ID", OnWallPostMade);
			}
			else
			{
				string actionLinkDescription = DictionaryManager.Instance.GetDynamicText("WallpostIsChallengerDeeplink", "PlayerScore", formattedScore);
				GigyaWallPoster.MakeWallPost(DictionaryManager.Instance.GetText("WallpostIsChallengerTitle"), actionLinkDescription, userText, string.Empty, GlobalGameplaySettings.Values.SocialShareInfo.PictureSharingChallengeUrl, OnWallPostMade);
			}
		}
		else if (playerGameSession.sessionWon)
		{
			// For a non-challenger, the sessionWon flag set in AnimateScreenFlow picks the title,
			// text and picture of the wall post.
			string actionLinkDescription2 = DictionaryManager.Instance.GetDynamicText("WallpostChallengedWinMessage", "FriendFirstName", userNameById);
			GigyaWallPoster.MakeWallPost(DictionaryManager.Instance.GetText("WallpostChallengedWinTitle"), actionLinkDescription2, userText, string.Empty, GlobalGameplaySettings.Values.SocialShareInfo.PictureSharingWonUrl, OnWallPostMade);
		}
		else
		{
			string actionLinkDescription3 = DictionaryManager.Instance.GetDynamicText("WallpostChallengedLostMessage", "FriendFirstName", userNameById);
			GigyaWallPoster.MakeWallPost(DictionaryManager.Instance.GetText("WallpostChallengedLostTitle"), actionLinkDescription3, userText, string.Empty, GlobalGameplaySettings.Values.SocialShareInfo.PictureSharingLostUrl, OnWallPostMade);
		}
		// A waiting popup opens right after the request is issued; OnWallPostMade opens the result
		// popup later.
		ChoicePopup.OpenMessagePopup("PopupWallpostTitle", "PopupWallpostWaitMessage");
	}

	private void CreateBetaEnvironmentPost()
	{
		MissionType missionType = playerGameSession.missionType;
		string formattedScore = gameSessionDataController.missionScoreHandler.GetFormattedScore(missionType, true);
		string userProviderIdByGigyaId = gigyaComm.GetUserProviderIdByGigyaId(gameSessionDataController.opponentGigyaID);
		// Reads isChallenger straight from the session, so debugMode has no effect here. Only a
		// challenger logged in with Facebook can send the game request in beta; every other case
		// gets a feature-disabled popup that leads to the main menu.
		if (playerGameSession.isChallenger && gigyaComm.LoginPlatform == GigyaLoginPlatform.Facebook)
		{
			string text = DictionaryManager.Instance.GetDynamicText("FacebookRequestIsChallenger", "PlayerScore", formattedScore);
			gigyaComm.FacebookGameRequest(text, userProviderIdByGigyaId, "YOUR_FACEBOOK_APP_ID", OnWallPostMade);
			ChoicePopup.OpenMessagePopup("PopupWallpostTitle", "PopupWallpostWaitMessage");
		}
		else
		{
			ChoicePopup.OpenOkPopup("FeatureDisabledHeader", "FeatureDisabledWallposts", "DefaultContinue", GoToMainMenu);
		}
	}
}
