/*
 * Top-level in-game GUI state. Initialize creates and initializes its child states: mission intro,
 * HUD, pause popup, both game-over screens and the revive popup. Update forwards each frame to the
 * HUD. StartMissionIntro hides the HUD while the intro shows, and StartMissionGameplay reverses
 * that. ShowRevivePopup offers a revive. GameOver pauses game speed and opens the multiplayer or
 * single-player end screen. GameOver also starts watching internet reachability, prompting when
 * the connection drops or when it returns in offline mode.
 */
using UnityEngine;

public class IngameGuiState : GuiState {

	/// <summary>
	/// When true, GameOver opens the send-message screen even in single player.
	/// </summary>
	bool debugMode = false;

	public JetsGameState parent;
	public GameObject missionMessage;
	public MissionIntroGuiState missionIntro;
	public HUDGuiState hud;
	public PausePopupGuiState pausePopup;
	public GameOverSendMessageGuiState gameOverSendMessage;
	public SinglePlayerGameOverGuiState singlePlayerGameOver;
	public ReviveGuiState	revivePopup;
	
	GameObject hudContainer;
	GameObject p1Container;
	GameObject p2Container;
	Animation hudAnimations;

	GameSessionData playerSessionData;

	#region lifeCycle
	public override void Initialize () {
		base.Initialize();

		missionIntro = CreateChildState (typeof(MissionIntroGuiState)) as MissionIntroGuiState;
		if (missionIntro != null) {missionIntro.Initialize();}	

		hud = CreateChildState (typeof(HUDGuiState)) as HUDGuiState;
		if (hud != null) {
			hud.Initialize();
			// The HUD keeps this state as its parent so its pause button can reach the game state
			// through the parent field.
			hud.SetParent(this);
		}
		
		pausePopup = CreateChildState (typeof(PausePopupGuiState)) as PausePopupGuiState;
		if (pausePopup != null) {pausePopup.Initialize();}

		gameOverSendMessage = CreateChildState (typeof(GameOverSendMessageGuiState)) as GameOverSendMessageGuiState;
		if (gameOverSendMessage != null) {gameOverSendMessage.Initialize();}

		singlePlayerGameOver = CreateChildState (typeof(SinglePlayerGameOverGuiState)) as SinglePlayerGameOverGuiState;
		if(singlePlayerGameOver!=null){ singlePlayerGameOver.Initialize();}

		revivePopup = CreateChildState(typeof(ReviveGuiState)) as ReviveGuiState;
		if (revivePopup != null) {revivePopup.Initialize();}
	}

	public void SetParent(JetsGameState parent){
		this.parent = parent;
	}

	

	public void GameOver() {

		CheckInternetConnectivity();

		// Game speed is paused and the HUD deactivated before either end screen opens.
		GameplayAccesPoint.Instance.gameSpeedController.Pause();
		AudioManager.Instance.PlayGameOverAudio ();

		if (hud!=null) {
			hud.Deactivate();
		}

		if (debugMode || !GameplayAccesPoint.Instance.gameSessionDataController.CheckSinglePlayer()) {
			gameOverSendMessage.Open();
		} else {
			singlePlayerGameOver.Open();
		}

	}

	/// <summary>
	/// An already-lost connection is reported at once, then the handler is registered for later
	/// changes. It is assigned rather than added, so it replaces any previous handler.
	/// </summary>
	void CheckInternetConnectivity() {
		bool connected = InternetConnectivityChecker.InternetReachable;

		if (!connected) {
			OnInternetConnectivityChanged(connected);
		}

		InternetConnectivityChecker.OnReachabilityChanged = OnInternetConnectivityChanged;
	}

	void OnInternetConnectivityChanged(bool hasInternet) {
		if (!hasInternet) {
			// A lost connection offers retry or play offline. A regained connection prompts only
			// while offline mode is enabled.
			ChoicePopup.OpenActionPopup("InternetConnectionLost_Title","InternetConnectionLost_Message", "InternetConnectionLost_Retry", "OfflineModus_Play_Offline",OnRetryConnection, OnGoOnlinePressed);
		} else {
			if (UserDataManager.OfflineModusEnabled) {
				ChoicePopup.OpenActionPopup("InternetConnectionFound_Title","InternetConnectionFound_Message", "OfflineModus_Go_Online", "OfflineModus_Play_Offline",OnGoOnlinePressed);
			}
		}
	}

	void OnGoOnlinePressed(object callbackArg) {
		OfflineWarningGuiState offlineChecker = FindObjectOfType<OfflineWarningGuiState>();
		stateManager.SetState<LoginState>();
		UserDataManager userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		if (userDataManager != null) {
			userDataManager.DisableOfflineMode();
		}
	}

	/// <summary>
	/// Retry only re-checks reachability. If still offline, the same popup opens again; otherwise
	/// nothing happens here.
	/// </summary>
	void OnRetryConnection(object callbackArg) {
		bool connected = InternetConnectivityChecker.InternetReachable;
		if (!connected) {
			OnInternetConnectivityChanged(connected);
		}
	}
	
	public void Update () {
		if (hud != null) {
			hud.Update();
		}
	}
	#endregion


	public void ShowRevivePopup(){
		revivePopup.Open ();
		revivePopup.SetListener(OnReviveChoiceMade);

		AnalyticsHelper.HandleOpenRevive();
	}

	public void StartMissionIntro () {
		if (missionIntro != null) {
			string missionScoreText = string.Empty;
			MissionType missionType = MissionType.undefined;
			// Without a mission controller, the intro receives empty text and
			// MissionType.undefined.
			if (parent.missionController != null) {
				missionType = parent.missionController.GetCurrentMissionType();
				missionScoreText = SelectorItemHelper.GetMissionIntroText(missionType);
			}
			
			missionIntro.Show(missionScoreText, missionType);
		}

		if (hud != null) {
			hud.SetVisible(false);
		}
	}

	public void StartMissionGameplay() {
		Jets.Log("StartMissionGameplay: " + hud);

		if (hud != null) {
			hud.SetVisible(true);
		}

		if (missionIntro != null) {
			missionIntro.Hide();
		}

	}

	void OnReviveChoiceMade(bool acceptedRevive) {
		if(acceptedRevive){
			// Accepting sets lives to exactly 1, switches the player to restoreAfterHit with 0.5f,
			// and broadcasts playerRevived. Declining changes nothing here.
			GameplayAccesPoint.Instance.gameSessionDataController.playerLivesHandler.Lives = 1;
			PlayerController playerController = GameplayAccesPoint.Instance.playerController;
			playerController.SwitchToState(AirplaneState.restoreAfterHit, 0.5f);
			GameplayAccesPoint.Instance.worldEventController.NotifyWorldEvent(WorldEventType.playerRevived, this, null);
		}
	}
}
