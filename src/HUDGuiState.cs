/*
 * Drives the in-game HUD. Initialize looks up labels, containers, images and animations by their
 * "r_" scene names and wires the pause and power-up buttons. OnActivate fills in per-session data:
 * profile pictures loaded through callbacks, the power-up count and icon, the opponent's mission
 * score, and whether the second-player panel and the survival timer are shown. Update returns
 * until Initialize has finished. After that it refreshes the power-up cooldown and lets the two
 * mission handlers move their markers and effects. The pause button reaches the game state through
 * the parent set by SetParent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class HUDGuiState : GuiState {
	
	/// <summary>
	/// Both handlers are created in Initialize with this state as their parent. Update advances
	/// them each frame.
	/// </summary>
	public MissionRelatedUIHandler 	missionRelatedUIHandler;
	public MissionIncentivesHandler	missionIncentivesHandler;
	
	[HideInInspector] public Animation hudAnimations;
	[HideInInspector] public Image missionIcon;
	[HideInInspector] public Text  timerLabel;
	[HideInInspector] public Text  timeAddedLabel;
	[HideInInspector] public Text  p1MissionLabel;
	[HideInInspector] public Text  p2MissionLabel;
	[HideInInspector] public Text  p1ComboLabel;

	[HideInInspector] public bool comboIsActive = false;

	IngameGuiState parent;
	PlayerController playerController;
	GigyaCommunicator gigya;
	GameSessionDataController sessionController;

	GameObject p1Container;
	GameObject p2Container;
	GameObject timerContainer;
	GameObject powerupContainer;
	GameObject powerUpCounterContainer;

	Text livesLabel;
	Text scoreLabel;
	Text multiplierLabel;
	Text scoreGhostLabel;
	CanvasGroup powerUpCanvasGroup;
	Button powerUpButton;
	Text powerUpAmountLabel;
	Image powerUpCooldownImage;
	Image powerupIcon;
	Image liftMeter;
	Image liftMeterRoot;
	Image liftMeterContainer;
	Image vLiftMeterRoot;
	Image speedArrow;
	RawImage playerOneImage;
	RawImage playerTwoImage;
	Animation scoreAnim;
	Animation scoreGhostAnim;
	Animation wingPickupAnim = null;
	GameObject wingPickupAnimGO = null;
		
	/// <summary>
	/// Last cooldown fraction read from the active power-up. UpdatePowerUpUI overwrites it on every
	/// call.
	/// </summary>
	float fillAmount;
	/// <summary>
	/// Set only at the very end of Initialize, so Update does nothing before all lookups are done.
	/// </summary>
	bool isInititialized = false;

	RectTransform pauseCountdownContainer;
	Text pauseCountdownTextFront = null;
	Text pauseCountdownTextBack = null;

	#region life cycle
	// Use this for initialization
	public override void Initialize () {
		base.Initialize();
		// Visibility is driven by IngameGuiState, which hides the HUD during the mission intro and
		// shows it when gameplay starts.
		SetVisibleOnActivate = false;

		missionRelatedUIHandler = new MissionRelatedUIHandler();
		missionRelatedUIHandler.SetParent(this);

		missionIncentivesHandler = new MissionIncentivesHandler();
		missionIncentivesHandler.SetParent(this);

		gigya = stateManager.ManagerSystem.Get<GigyaCommunicator>();
		playerController = GameplayAccesPoint.Instance.playerController;
		sessionController = GameplayAccesPoint.Instance.gameSessionDataController;
		hudAnimations = gameObject.GetComponentInChildren<Animation>();
		// GameObject.Find searches the whole scene and finds only active objects. These names must
		// be unique and their objects active when Initialize runs.
		p1Container = GameObject.Find("r_P1Container");
		p2Container = GameObject.Find("r_P2Container");
		timerContainer = GameObjectHelper.FindChildByName(gameObject, "r_TimerContainer");
		playerOneImage = UGuiHelper.GetComponentInChild<RawImage>(p1Container, "r_UserImage");
		playerTwoImage = UGuiHelper.GetComponentInChild<RawImage>(p2Container, "r_UserImage");

		// Each object is checked with Find before being looked up again, so a missing one just
		// leaves its field null.
		if (GameObject.Find("r_InterfaceMissionIcon") != null) {
			missionIcon = GameObject.Find("r_InterfaceMissionIcon").GetComponent<Image>();
		}

		if (GameObject.Find("r_StampScoreLabel") != null) {
			scoreLabel = GameObject.Find("r_StampScoreLabel").GetComponent<Text>();
		}
		
		if (GameObject.Find("r_Stamp") != null ) {
			scoreAnim = GameObject.Find("r_Stamp").GetComponent<Animation>(); 
		}

		
		if (timerContainer!=null) {
			timeAddedLabel = GameObjectHelper.FindChildComponentByName<Text>(timerContainer, "r_TimeAddedLabel");
			timerLabel = GameObjectHelper.FindChildComponentByName<Text>(timerContainer, "r_TimerLabel");
		}

		// The mission and combo labels are looked up only when the matching player container was
		// found.
		if (p1Container != null && GameObject.Find("r_P1MissionScoreLabel") != null) {
			p1MissionLabel = GameObject.Find("r_P1MissionScoreLabel").GetComponent<Text>();
		}

		if (p1Container != null && GameObject.Find("r_ComboScoreLabel") != null) {
			p1ComboLabel = GameObject.Find("r_ComboScoreLabel").GetComponent<Text>();
		}

		if (p2Container != null && GameObject.Find("r_P2MissionScoreLabel") != null) {
			p2MissionLabel = GameObject.Find("r_P2MissionScoreLabel").GetComponent<Text>();
			
			
		}

		wingPickupAnimGO = GameObjectHelper.FindChildByName(gameObject, "r_WingsAnimContainer");
		if (wingPickupAnimGO != null) {
			wingPickupAnim = UGuiHelper.GetComponentInChild<Animation>(wingPickupAnimGO, "r_WingsAnimContainer");
			// The wing container starts hidden. PlayWingPickupAnimRoutine shows it only while its
			// clip plays.
			wingPickupAnimGO.SetActive(false);
		}

		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(gameObject, "r_PauseButton"), new UnityEngine.Events.UnityAction(OnPauseButtonClicked),"ButtonBlue");

		pauseCountdownContainer = UGuiHelper.GetComponentInChild<RectTransform>(gameObject, "r_GamePauzeContainer");
		if (pauseCountdownContainer != null) {
			pauseCountdownTextFront = UGuiHelper.GetComponentInChild<Text>(pauseCountdownContainer.gameObject, "r_CountdownTextFront");
			pauseCountdownTextBack = UGuiHelper.GetComponentInChild<Text>(pauseCountdownContainer.gameObject, "r_CountdownTextBack");
			// Hidden until SetPauseCountdown is called with visible set to true.
			pauseCountdownContainer.gameObject.SetActive(false);
		}
		
		powerupContainer = GameObject.Find("r_PowerupButtonContainer");
		
		if (powerupContainer != null) {
			// The power-up container itself carries the Button and CanvasGroup. Clicks go to
			// OnPowerUpButtonClicked.
			powerUpButton = GameObject.Find("r_PowerupButtonContainer").GetComponent<Button>();
			if (powerUpButton != null) {
				powerUpButton.onClick.AddListener(OnPowerUpButtonClicked);
			}
		}
	
		if (powerupContainer != null) {
			powerUpCanvasGroup = GameObject.Find("r_PowerupButtonContainer").GetComponent<CanvasGroup>();
		}

		if (GameObject.Find("r_PowerupIcon") != null) {
			powerupIcon = GameObject.Find("r_PowerupIcon").GetComponent<Image>();
		}

		if (GameObject.Find("r_PowerupCooldown") != null) {
			powerUpCooldownImage = GameObject.Find("r_PowerupCooldown").GetComponent<Image>();
		}

		if (GameObject.Find("r_PowerupAmount") != null) {
			powerUpAmountLabel = GameObject.Find("r_PowerupAmount").GetComponent<Text>();
		}

		powerUpCounterContainer = GameObject.Find("r_PowerupCounterContainer");

		// With no active power-up the whole button is hidden. playerController and its
		// powerUpHandler must be non-null at this point.
		if (powerupContainer != null && playerController.powerUpHandler.activePowerUp == null) {
			powerupContainer.SetActive(false);
		}

		isInititialized = true;
	}

	public void SetParent(IngameGuiState parent){
		this.parent = parent;
	}

	protected override void OnActivate(){
		base.OnActivate();
		activateChildren = false;
		// Shows the remaining charges of the active power-up, if there is one.
		if(GameplayAccesPoint.Instance.playerController != null && playerController.powerUpHandler.activePowerUp != null){
			SetPowerUpAmount(playerController.powerUpHandler.activePowerUp.powerUpAmount);
		}

		// Both pictures are requested by ID and arrive later through the callbacks. Each image is
		// replaced only when a non-null texture comes back.
		gigya.GetProfilePictureById(GameplayAccesPoint.Instance.gameSessionDataController.userGigyaID,OnUserProfilePictureLoaded);
		gigya.GetProfilePictureById(GameplayAccesPoint.Instance.gameSessionDataController.opponentGigyaID,OnOpponentProfilePictureLoaded);

		SetPowerUpIcon();

		UserDataManager userData = stateManager.ManagerSystem.Get<UserDataManager>();
		if (userData != null && userData.menuChoices != null ) {
			// The opponent's mission score is written only when this player is not the challenger.
			// Otherwise the label keeps its previous text.
			if ( p2MissionLabel != null && !userData.menuChoices.isChallenger ) {
				MissionType missionType = GameplayAccesPoint.Instance.gameSessionDataController.opponentGameSession.missionType;
				p2MissionLabel.text = GameplayAccesPoint.Instance.gameSessionDataController.missionScoreHandler.GetFormattedScore(missionType);
			}
		} else {
			Debug.LogError("HUDGuiState ERROR: userDataManger or menuChoices null!");
		}

		if(sessionController!=null && p2Container !=null){
			// The second-player panel is hidden in single-player sessions.
			bool tt = sessionController.CheckSinglePlayer();
			p2Container.SetActive(!tt);
		}

		// The timer shows only in survival missions. sessionController must be non-null here
		// whenever timerContainer exists.
		if (timerContainer != null && sessionController.playerGameSession.missionType == MissionType.survival) {
			timerContainer.SetActive(true);
		} else if (timerContainer != null) {
			timerContainer.SetActive(false);
		}
	}

	void OnUserProfilePictureLoaded(Texture2D loadedPicture){
		Jets.Log("Set user picture");
		if (playerOneImage != null && loadedPicture != null){
			playerOneImage.texture = loadedPicture;
		}
	}

	void OnOpponentProfilePictureLoaded(Texture2D loadedPicture){
		Jets.Log("Set friend picture");
		if (playerTwoImage != null && loadedPicture != null){
			playerTwoImage.texture = loadedPicture;
		}
	}

	


	public void Update () {
		if (!isInititialized) {return;}

		UpdatePowerUpUI();
		if (missionRelatedUIHandler != null) {
			missionRelatedUIHandler.UpdateMarkerPositions();
			missionRelatedUIHandler.UpdateUIScoreFXPositions();
		}
		
		if (missionIncentivesHandler != null) {
			missionIncentivesHandler.UpdateMissionPopupFx();
		}
	
		
	}
	#endregion

	/// <summary>
	/// Builds the Resources path from the enum name. For example, a type named Shield loads
	/// "Textures/Interface/PowerUpIcons/r_Button_PowerUp_Icon_Shield". None changes nothing, and a
	/// missing sprite only logs a warning.
	/// </summary>
	public void SetPowerUpIcon() {
		PowerUpTypes powerUpType = GameplayAccesPoint.Instance.playerController.powerUpHandler.PowerUpType;

		if (powerUpType == PowerUpTypes.None) {return;}

		string imagePath = "Textures/Interface/PowerUpIcons/r_Button_PowerUp_Icon_" + powerUpType.ToString();
		
		var powerUpSprite = Resources.Load(imagePath,typeof(Sprite));
		
		if (powerUpSprite != null) {
			if (powerupIcon != null) { powerupIcon.sprite = (Sprite)powerUpSprite; }
			
		} else {
			Jets.LogWarning("The sprite you where loading returned null!");
		}
	}
	
	
	
	public void SetPowerupButtonState(bool visible) {
		if (powerupContainer != null) {
			powerupContainer.SetActive(visible);
		}
	}

	/// <summary>
	/// Passive power-ups hide the counter and disable the button. Active ones show "current/base":
	/// an amount of 2 with baseAmount 3 displays "2/3". An active power-up must exist whenever the
	/// label does.
	/// </summary>
	public void SetPowerUpAmount(int amount) {
		if (powerUpAmountLabel != null && playerController != null) {
			if (playerController.powerUpHandler.activePowerUp.isPassivePowerUp) {
				SetPassiveState(true);
			} else {
				SetPassiveState(false);
				powerUpAmountLabel.text =  amount + "/" + playerController.powerUpHandler.activePowerUp.baseAmount;	
			}
			
		}
	}

	/// <summary>
	/// While charges remain or the power-up is busy, the image fill follows GetCooldownPercentage
	/// and the button is fully opaque. Once the power-up is idle with zero charges, the button is
	/// dimmed to half alpha. powerUpCanvasGroup must exist whenever the cooldown image does.
	/// </summary>
	void UpdatePowerUpUI () {
		if (powerUpCooldownImage == null) {return;}

		if (playerController == null || playerController.powerUpHandler == null || playerController.powerUpHandler.activePowerUp == null) {return;}
		
		if(playerController.powerUpHandler.activePowerUp.powerUpAmount > 0 || playerController.powerUpHandler.activePowerUp.isBusy) {
			
			fillAmount = playerController.powerUpHandler.activePowerUp.GetCooldownPercentage();
			powerUpCooldownImage.fillAmount = fillAmount;
			
			powerUpCanvasGroup.alpha = 1;
		} else {
			powerUpCanvasGroup.alpha = 0.5f;
			
		}
	}

	

	/// <summary>
	/// Needs both powerUpCounterContainer and powerUpButton to have been found in Initialize.
	/// </summary>
	void SetPassiveState (bool isPassive) {
		
		if (isPassive) {
			
			powerUpCounterContainer.SetActive(false);
			powerUpButton.interactable = false;
		} else {
			
			powerUpCounterContainer.SetActive(true);
			powerUpButton.interactable = true;
		}
	}

	void OnPowerUpButtonClicked() {
		if (playerController != null && playerController.powerUpHandler != null && playerController.powerUpHandler.activePowerUp != null) {
			
			// The press is sent to analytics even when the power-up cannot fire.
			AnalyticsHelper.HandlePowerUp(playerController.powerUpHandler.PowerUpType, AnalyticState.Press);

			// Fires only when the cooldown has fully run out (percentage at or below zero) and at
			// least one charge is left. The counter label is then refreshed with the new amount.
			if (playerController.powerUpHandler.activePowerUp.GetCooldownPercentage() <= 0 && playerController.powerUpHandler.activePowerUp.powerUpAmount > 0) {
				playerController.powerUpHandler.HandlePowerUp();
				SetPowerUpAmount(playerController.powerUpHandler.activePowerUp.powerUpAmount);
				
			}

		}
	}
	



	/// <summary>
	/// Rewrites the label and replays "ScoreReceive" on every call, even when the score has not
	/// changed.
	/// </summary>
	public void UpdateScore(int score) {
		if (scoreLabel!=null) {
			scoreLabel.text = score.ToString();
		}
		
		if (scoreAnim != null) {
			scoreAnim.Play("ScoreReceive");
		}
	}
	
	
	void OnPauseButtonClicked() {

		// Pause belongs to the game state two levels up, this HUD's parent's parent. If either
		// link is missing, the click is ignored.
		if(parent == null || parent.parent == null)
			return;

		if (!parent.parent.IsGameplayPaused) {	
			parent.parent.PauseGameplay();
		} else {
			// While paused, the button resumes play only when the pause popup is not showing.
			if (!parent.pausePopup.IsVisible) { 
				parent.parent.ResumeGameplay();
			}
		}
	}

	/// <summary>
	/// Set countdown in gameplay after unpausing
	/// </summary>
	public void SetPauseCountdown(string text, bool visible) {
		// Both text layers get the same string. Visibility is applied separately, so the text can
		// change while the container is hidden.
		if (pauseCountdownTextFront != null) {
			pauseCountdownTextFront.text = text;
		}

		if (pauseCountdownTextBack != null) {
			pauseCountdownTextBack.text = text;
		}

		if (pauseCountdownContainer != null) {
			pauseCountdownContainer.gameObject.SetActive(visible);
		}
	}

	public void PlayWingPickupAnim() {
		StartCoroutine(PlayWingPickupAnimRoutine());
	}

	/// <summary>
	/// Shows the container and plays its first clip once along with the pickup sound. It then waits
	/// frame by frame until the clip stops and hides the container again.
	/// </summary>
	IEnumerator PlayWingPickupAnimRoutine() {

		if (wingPickupAnim == null || wingPickupAnimGO == null) {yield break;}

		wingPickupAnimGO.SetActive(true);
		AnimationHelper.PlayFirstAvailableAnimation (wingPickupAnim, WrapMode.Once);

		AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "WingsPickupUIAnim", 2);
		
		while (wingPickupAnim.isPlaying ) {
			yield return null;
		}

		wingPickupAnimGO.SetActive(false);
	}

}
