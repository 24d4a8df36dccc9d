/*
 * Runs the login screen: it wires the guest, login and continue buttons, starts an automatic login
 * and slides one of three UI groups into view to show the login progress. SetButtonState owns the
 * animation, placing the loader, continue button or connect buttons at their recorded start
 * positions and pushing the others off-screen. The auto-login result decides whether the intro
 * animation's completion moves to the main menu, and the button handlers either go there, wait for
 * user data and retry, or offer an offline mode popup. A failure reason passed in StateData is
 * checked each frame and turns into the same offline popup.
 */
using System;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class LoginState : GuiState
{

	BeginLogoAnimationTrigger introAnimationTrigger;
	bool goToMainMenuAfterIntro = false;

	/// <summary>
	/// The field below starts at Idle, the first member, so the first SetButtonState call with None
	/// is never skipped by its equality guard.
	/// </summary>
	enum ButtonState {Idle, None, Loading, Continue, Connect};

	ButtonState buttonState;

	GigyaCommunicator communicator;
	UserDataManager userDataManager;

	string choosePlatformHeader;
	string infoMessage;
	
    float animationDuration = 0.4f;

	RectTransform loaderImg;
	RectTransform continueBtn;
	RectTransform connectBtns;

    /// <summary>
    /// Start positions captured in Initialize mark where each group is shown; the hidden position
    /// mirrors the y value, so a group at y 150 hides at y -150.
    /// </summary>
    Vector3 loaderImgStartPos;
    Vector3 continueBtnStartPos;
    Vector3 connectBtnsStartPos;

	/// <summary>
	/// Order matters: start positions must be read before any SetButtonState call moves the groups,
	/// and the auto-login is started last so its callback finds the buttons ready.
	/// </summary>
	public override void Initialize() 
	{		
		base.Initialize();

        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

		GameObject uiRoot = gameObject;
		communicator = stateManager.ManagerSystem.Get<GigyaCommunicator>();
		userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();

		// Fix all the positions and elements so we can access them from an animation
		loaderImg = GameObjectHelper.FindChildComponentByName<RectTransform> (uiRoot, "r_Loader");
		connectBtns = GameObjectHelper.FindChildComponentByName<RectTransform>(uiRoot, "r_ConnectBtns");
		continueBtn = UGuiHelper.FindButtonAndAddListener(uiRoot, "r_ContinueBtn", PressedContinue, "ButtonBlue", true).GetComponent<RectTransform>();

        loaderImgStartPos = loaderImg.anchoredPosition;
        connectBtnsStartPos = connectBtns.anchoredPosition;
        continueBtnStartPos = continueBtn.anchoredPosition;

		UGuiHelper.FindButtonAndAddListener(uiRoot, "r_BtnGuest", PressedGuest, "ButtonBlue", true);
		Button loginButton = UGuiHelper.FindButtonAndAddListener(uiRoot, "r_BtnLogin", PressedLogin, "ButtonBlue", true);

		// retrieve and fill text
		choosePlatformHeader = DictionaryManager.Instance.GetText("ChoosePlatformHeader", true);
		infoMessage = DictionaryManager.Instance.GetText("SplashScreenLine1", true) + "\n";
		infoMessage = infoMessage + DictionaryManager.Instance.GetText("SplashScreenLine2", true) + "\n";
		infoMessage = infoMessage + DictionaryManager.Instance.GetText("SplashScreenLine3", true);
		
		Text infoText = UGuiHelper.GetComponentInChild<Text>(uiRoot, "r_txtInfo");
		infoText.text = infoMessage;
		
		AnalyticsHelper.HandleOpenLoginState();

		// None first snaps all three groups off-screen, then Loading slides the loader in.
		SetButtonState(ButtonState.None);
		SetButtonState(ButtonState.Loading);

		if (ApplicationGlobals.DevMode)
		{
			Jets.LogWarning("DevMode enabled: setting button state to Connect");
			SetButtonState(ButtonState.Connect);
		}

		userDataManager.AutoLoginUser(OnAutoLogin);
			
	}

    /// <summary>
    /// Repeating the current state does nothing; otherwise running tweens on all three groups are
    /// killed, so an earlier slide cannot finish after the snaps below.
    /// </summary>
    private void SetButtonState(ButtonState state)
    {
        if (state == buttonState) {
            return;
        }

        DG.Tweening.DOTween.Kill(loaderImg);
        DG.Tweening.DOTween.Kill(connectBtns);
        DG.Tweening.DOTween.Kill(continueBtn);

        float delayBetweenAnimations = animationDuration;
		buttonState = state;
		
		switch (buttonState) {
		case ButtonState.None:
            connectBtns.anchoredPosition = new Vector2(connectBtnsStartPos.x, -connectBtnsStartPos.y);
            continueBtn.anchoredPosition = new Vector2(continueBtnStartPos.x, -continueBtnStartPos.y);
            loaderImg.anchoredPosition = new Vector2(loaderImgStartPos.x, -loaderImgStartPos.y);
			break;
		case ButtonState.Loading:
            // The target group slides in over animationDuration (0.4 s) after an equal delay, so
            // it settles about 0.8 s after the call.
            loaderImg.DOAnchorPos(loaderImgStartPos, animationDuration).SetEase(Ease.InCubic).SetDelay(delayBetweenAnimations);
            connectBtns.anchoredPosition = new Vector2(connectBtnsStartPos.x, -connectBtnsStartPos.y);
            continueBtn.anchoredPosition = new Vector2(continueBtnStartPos.x, -continueBtnStartPos.y);
			break;
		case ButtonState.Continue:
            continueBtn.DOAnchorPos(continueBtnStartPos, animationDuration).SetEase(Ease.InCubic).SetDelay(delayBetweenAnimations);
            connectBtns.anchoredPosition = new Vector2(connectBtnsStartPos.x, -connectBtnsStartPos.y);
            loaderImg.anchoredPosition = new Vector2(loaderImgStartPos.x, -loaderImgStartPos.y);

			break;
		case ButtonState.Connect:
            connectBtns.DOAnchorPos(connectBtnsStartPos, animationDuration).SetEase(Ease.InCubic).SetDelay(delayBetweenAnimations);
            continueBtn.anchoredPosition = new Vector2(continueBtnStartPos.x, -continueBtnStartPos.y);
            loaderImg.anchoredPosition = new Vector2(loaderImgStartPos.x, -loaderImgStartPos.y);
            break;
        default:
            break;
		}
       
    }

    /// <summary>
    /// The intro trigger is looked up once and reused; a screen that already showed Continue
    /// switches to the connect buttons on reactivation.
    /// </summary>
    protected override void OnActivate()
    {
		if (introAnimationTrigger == null)
		{
			introAnimationTrigger = FindObjectOfType<BeginLogoAnimationTrigger>();
		}
        if (introAnimationTrigger != null)
        {
            introAnimationTrigger.OnAnimationFinished = IntroAnimationComplete;
            introAnimationTrigger.StartIntroAnimation();
        }

        if (buttonState == ButtonState.Continue)
        {
            SetButtonState(ButtonState.Connect);
        }
        AudioManager.Instance.NotifyStopMainMenuAudio();
        
        base.OnActivate();
    }

    protected override void OnDeactivate()
    {
        if (introAnimationTrigger != null)
        {
            introAnimationTrigger.StopIntroAnimation();
        }
        
        base.OnDeactivate();
    }

    /// <summary>
    /// Once the main menu is shown, the pending intro navigation is cleared so a later intro
    /// completion does not move away from it.
    /// </summary>
    public override void OnVisualStateChange(BaseState oldState, VisualState newState, bool newScene)
    {
        base.OnVisualStateChange(oldState, newState, newScene);
        if (newState is MainMenuState) {
            goToMainMenuAfterIntro = false;
        }
    }

    /// <summary>
    /// Ignored while this state is inactive; otherwise it goes to the main menu only if the
    /// auto-login succeeded.
    /// </summary>
    private void IntroAnimationComplete()
    {
		if (!Activated) {
			return;
		}
		Jets.LogWarning("Hey loginstate.cs, the intro is done, you can move alone now if you please");
		if (goToMainMenuAfterIntro) {
			GotoMainMenu();
		}

    }
	
	/// <summary>
	/// Keys R, 7, 8 and 9 log a random number with its BigNumbersHelper form or force a button
	/// state; CheckStateData then runs every frame.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.R)) {
            float x = UnityEngine.Random.Range(0, 10000000);
            Jets.Log(x + " - " + BigNumbersHelper.ChangeNumber(x));
        }
		if(Input.GetKeyDown(KeyCode.Alpha7))
		{
			SetButtonState(ButtonState.Connect);
		}

		if(Input.GetKeyDown(KeyCode.Alpha8))
		{
			SetButtonState(ButtonState.Continue);
		}

		if(Input.GetKeyDown(KeyCode.Alpha9))
		{
			SetButtonState(ButtonState.Loading);
		}
		
		CheckStateData();
	}
	
	/// <summary>
	/// A StateData integer equal to UNABLE_TO_RECEIVE_USERDATA drops any pending continue
	/// subscription and offers going online again or playing offline; clearing StateData keeps the
	/// popup from reopening on the next frame.
	/// </summary>
	void CheckStateData()
	{
		if(StateData != null)
		{
			if(StateData is int)
			{
				int reason = (int)StateData;
				if(reason == userDataManager.UNABLE_TO_RECEIVE_USERDATA)
				{
					userDataManager.OnUserDataReceived -= OnReceivedUserData;                 
					ChoicePopup.OpenActionPopup("OfflineModus_Title", "OfflineModus_Message", 
					                                         "OfflineModus_Go_Online", "OfflineModus_Play_Offline", 
					                                         PressedGuest, OnOfflineModus, null, null);
					StateData = null;
				}
			}
		}
	}

	/// <summary>
	/// Only when switching to offline mode succeeds does it open the main menu and log the
	/// communicator out.
	/// </summary>
	void OnOfflineModus(object callbackArg)
	{
		Debug.LogError("Offline modus??");
		
		if (userDataManager.GoToOfflineMode())
		{
			GotoMainMenu();
			EnableOfflineWarning();
			
			if (communicator != null)
			{
				communicator.Logout(Onlogout);
			}
		}
	}
	
	void EnableOfflineWarning()
	{
		OfflineWarningGuiState offlineWarningState = FindObjectOfType<OfflineWarningGuiState>();
	}
	
	void Onlogout(bool succesfull, string reason)
	{
		
	}
	
	void PressedContinue()
	{
        PressedGuest();
	}

    /// <summary>
    /// Adapter with the popup callback signature, used as the retry action in CheckStateData.
    /// </summary>
    void PressedGuest(object callbackArg)
    {
        PressedGuest();
    }

    /// <summary>
    /// Offline opens the offline popup, missing user data retries the login and waits for
    /// OnReceivedUserData, otherwise the main menu opens; analytics are recorded on every branch.
    /// </summary>
    void PressedGuest()
    {
        if (!InternetConnectivityChecker.InternetReachable)
        {
            ChoicePopup.OpenActionPopup("OfflineModus_Title", "OfflineModus_Message",
                                                     "OfflineModus_Go_Online", "OfflineModus_Play_Offline",
                                                     null, OnOfflineModus, null, null);
        } else  if (!userDataManager.receivedUserData)
        {
            ChoicePopup.OpenMessagePopup("LoginPendingHeader", "LoginPendingMessage", true, null, true, true);
            userDataManager.RetryUserLogin();
            userDataManager.OnUserDataReceived += OnReceivedUserData;
        } else 
        {
            GotoMainMenu();
        }
        AnalyticsHelper.HandleGuestLogin();
    }

    /// <summary>
    /// Same branches as the guest path, but with data present it starts the platform login with the
    /// header text and OnLogin; analytics are recorded only for that branch.
    /// </summary>
    void PressedLogin()
	{
        if (!InternetConnectivityChecker.InternetReachable)
        {
            ChoicePopup.OpenActionPopup("OfflineModus_Title", "OfflineModus_Message",
                                        "OfflineModus_Go_Online", "OfflineModus_Play_Offline",
                                        null, OnOfflineModus, null, null);
        } else if (!userDataManager.receivedUserData)
        {
            ChoicePopup.OpenMessagePopup("LoginPendingHeader", "LoginPendingMessage", true, null, true, true);
            userDataManager.RetryUserLogin();
            userDataManager.OnUserDataReceived += OnLoginReceivedUserData;
        } else
        {
            userDataManager.LoginUserToGigya(choosePlatformHeader, OnLogin);
            AudioManager.Instance.PlayGoOnButtonSound();
            AnalyticsHelper.HandleSocialLogin();
        }
        
	}

	void OnLogin(bool succesfull, string reason, GigyaUser user, GigyaLoginPlatform platform)
	{
		if(succesfull)
		{
			GotoMainMenu();
		} else
		{	
			// Only the first comma-separated field of the reason is compared.
			string[] split = reason.Split(new char[] { ',' });
			string errorCode = split[0];
			
			//User not found! Show no error
			if (errorCode != "200001") {		
				ChoicePopup.OpenOkPopup("LoginErrorHeader", "LoginErrorMessage", "DefaultOk", null, null, null, true, true);
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes before calling PressedLogin again, so with user data now received the retry
	/// takes the actual login branch instead of subscribing again.
	/// </summary>
	void OnLoginReceivedUserData()
	{
		//The user data was received, so pressing login will work now
		userDataManager.OnUserDataReceived -= OnLoginReceivedUserData;
		BasePopup.CloseCurrent();
		PressedLogin();
	}

	void OnReceivedUserData()
	{
		//The user data was received, so pressing continue will work now
		userDataManager.OnUserDataReceived -= OnReceivedUserData;
		BasePopup.CloseCurrent();
		GotoMainMenu();		
	}

	/// <summary>
	/// Success shows the continue button and lets the intro's end open the main menu; failure shows
	/// the connect buttons.
	/// </summary>
	void OnAutoLogin(bool succesfull, string reason, GigyaUser user, GigyaLoginPlatform platform)
	{
		if(succesfull)
		{
			goToMainMenuAfterIntro = true;			
			SetButtonState(ButtonState.Continue);
		} else
		{
			goToMainMenuAfterIntro = false;

			SetButtonState(ButtonState.Connect);
		}
	}

	/// <summary>
	/// Does nothing unless this state is visible.
	/// </summary>
	void GotoMainMenu()
	{
		Jets.Log("GotoMainMenu from login state " + IsVisible);
		
		if (!IsVisible)
			return;

        LorlavanGuiStateTransition.TransiteGuiState<MainMenuState>(this, false, name);
	}
}
