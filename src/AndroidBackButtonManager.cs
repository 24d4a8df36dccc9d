/*
 * Turns a released Escape key, which is the Android back button, into one navigation step. The
 * step is chosen from the last scene, game, visual and child states that the IStateAware callbacks
 * reported. Open popups are checked first. Menu screens are checked when no game state is set, and
 * inside a JetsGameState the key toggles pause. A 0.65 second lock and the TearTransition busy
 * check keep quick repeated presses from stacking transitions.
 */
using UnityEngine;

public class AndroidBackButtonManager : BaseManager, IStateAware
{
	private SceneState currentSceneState;
	private GameState currentGameState;
	private VisualState currentVisualState;
	private BaseState currentChildState;
	/// <summary>
	/// Set when a back press is handled and cleared by ReleaseLock through Invoke, so further
	/// presses within 0.65 seconds are ignored.
	/// </summary>
	private bool interactionLocked = false;
	/// <summary>
	/// Menu state handed to the login transition once the logout reply arrives; it is set only on
	/// the MainMenuState logout path.
	/// </summary>
	private GuiState currentGuiState;
	public AndroidBackButtonManager()
		: base()
	{
	}

	public void OnSceneStateChange(BaseState oldState, SceneState newState)
	{
		currentSceneState = newState;
	}

	public void OnGameStateChange(BaseState oldState, GameState newState, bool isNewScene)
	{
		currentGameState = newState;
	}

	public void OnVisualStateChange(BaseState oldState, VisualState newState, bool isNewScene)
	{
		currentVisualState = newState;
	}

	public void OnChildStateChange(BaseState state, bool activated)
	{
		currentChildState = state;
	}

	// Update is called once per frame
	void Update()
	{
		if (interactionLocked == false && Input.GetKeyUp(KeyCode.Escape))
		{
			// While a tear transition is playing, the press is dropped without taking the lock or
			// playing the back sound.
			if (TearTransition.IsBusy)
				return;
			interactionLocked = true;
			Invoke("ReleaseLock", 0.65f);
			HandleNavigation();
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "ButtonBack");
		}
	}

	private void ReleaseLock()
	{
		interactionLocked = false;
	}

	private void HandleNavigation()
	{
		Jets.Log("HandleNavigation:\noldState: " + currentSceneState 
			+ "\ncurrentSceneState: " + currentSceneState
			+ "\ncurrentGameState: " + currentGameState
			+ "\ncurrentVisualState: " + currentVisualState
			+ "\ncurrentChildState: " + currentChildState + "\n");

		//check is some popup is inspecting
		var choicePopup = FindObjectOfType<ChoicePopup>();
		// Any open choice popup swallows the key, so while an exit or logout confirmation is
		// shown, further back presses do nothing.
		if (choicePopup != null)
		{
			//ignore back for choice popup
			return;
		}
		// Popups are checked before the state branches, so a popup closes before the screen
		// beneath it reacts.
		var iapPopup = FindObjectOfType<IapShopPopup>();
		if (iapPopup != null)
		{
			iapPopup.GotoPreviousState();
			return;
		}
		var rateState = FindObjectOfType<RateThisAppGuiState>();
		if (rateState != null && rateState.IsVisible)
		{
			rateState.GotoPreviousState();
			return;
		}

		//gameplay is disactive
		if (currentGameState == null)
		{
			if (currentVisualState is LoginState) // exit app
			{
				ChoicePopup.OpenAcceptDeclinePopup("AndroidBackBtn_AppExitTitle", "AndroidBackBtn_AppExitMessage", OnChoiceExitApp);
			}
			else if (currentVisualState is MainMenuState) // logout
			{
				Jets.LogError("TODO: Make sure we call MainMenuState.CloseCurrentChild()");
				var menuState = (MainMenuState)currentVisualState;
				// With a child panel open, the key only closes that panel; the logout question is
				// asked only from the bare main menu.
				if (menuState.IsChildStateVisible)
				{
					menuState.CloseChildContainer(false);
				}
				else
				{
					currentGuiState = menuState;
					ChoicePopup.OpenAcceptDeclinePopup("AndroidBackBtn_LogoutTitle", "AndroidBackBtn_LogoutMessage", OnChoiceLogout);
				}
			}
			else if (currentVisualState is GameSetupGuiState) // back to main menu
			{
				(currentVisualState as GameSetupGuiState).GotoPreviousState(false);
			}
			else if (currentVisualState is FriendSelectGuiState) // back to game setup
			{
				(currentVisualState as FriendSelectGuiState).GotoPreviousState();
			}
			else if (currentChildState is FlightInfoGuiState)
			{
				(currentChildState as FlightInfoGuiState).GotoPreviousState();
			}
			else if (currentChildState is PausePopupGuiState)
			{
				(currentChildState as PausePopupGuiState).GotoPreviousState();
			}
		}
		else if (currentGameState is JetsGameState)//in game
		{
			JetsGameState jetsState = (JetsGameState)currentGameState;
			// Pause is toggled only while the player is in normal flight; in any other airplane
			// state the press only plays the sound.
			if(jetsState != null && jetsState.playerController != null && jetsState.playerController.currentState == AirplaneState.flyingNormal)
			{
				if (jetsState.IsGameplayPaused == false)
				{
					jetsState.PauseGameplay(true);
				}
				else
				{
					jetsState.ResumeGameplay(true);
				}
			}
		}
	}

	private void OnChoiceExitApp(object callbackArg)
	{
		Jets.LogWarning("Application.Quit!");
		Application.Quit();
	}

	private void OnChoiceLogout(object callbackArg)
	{
		// If no logout service is registered, accepting the popup has no effect.
		var service = ManagerSystem.Get<GigyaCommunicator>();
		if (service != null)
		{
			service.Logout(OnLogout);
		}
	}

	private void OnLogout(bool succesfull, string reason)
	{
		// Runs whatever the success flag is, moving from the stored main menu state to the login
		// screen.
		LorlavanGuiStateTransition.TransiteGuiState<LoginState>(currentGuiState, true, null);
	}

	public override void Pause()
	{
	}

	public override void Resume()
	{
	}

	public override void Shutdown()
	{
	}
}
