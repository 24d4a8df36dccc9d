/*
 * Runs the main menu screen: it wires the settings, shop, messages and scores buttons, keeps the
 * currency bar and unread-message badge current, and drives a carousel of three game modes.
 * Settings, messages and shop are nested child states parented into one shared container. Opening
 * a child tweens the top and bottom main containers apart, and closing tweens them back, while the
 * AnimState field gates both so only one child can be shown at a time. OnActivate builds the child
 * states, flight flow handler, carousel and currency subscription. OnDeactivate undoes them and
 * flags the child objects for destruction once the leave transition ends. In offline mode the shop
 * and messages buttons are greyed and lead to a go-online popup instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Newtonsoft.Json.Linq;

/// <summary>
/// Main menu state
/// </summary>
public class MainMenuState : GuiState
{
    #region defines

    /// <summary>
    /// Phase of the child container animation. OpenChildContainer proceeds only from closed and
    /// CloseChildContainer only from open, so presses made mid-animation are ignored rather than
    /// queued.
    /// </summary>
    private enum AnimState {
        closed,
        animOpen,
        open,
        animClose
    }

    /// <summary>
    /// Member names double as carousel item keys through ToString, and OnCarouselSelected turns a
    /// key back into a value with Enum.Parse, so a rename stays consistent on both sides; unknown
    /// is never added as an item.
    /// </summary>
    public enum Modi {

        unknown=0,
        singlePlayer=1,
        versusFriend=2,
        receivedChallenges=3

    }

    #endregion


    /// <summary>
    /// Slide time in seconds for the main containers; the navigation bar and description fades run
    /// for half of it.
    /// </summary>
    float  animDuration = 0.5f;

    public FlightFlowHandler flightFlowHandler;

    GameObject myGo;

    UserDataManager userManager = null;
    BackendManager backendManager = null;
    GigyaCommunicator gigya = null;

    /// <summary>
    /// Written only by the two animation coroutines, so IsChildStateVisible is also true while
    /// either animation is still running.
    /// </summary>
    AnimState childContainerState = AnimState.closed;

    RectTransform childStateContainer;

    /// <summary>
    /// Set by OpenChildContainer and used by CloseChildContainer to hide the active child; it is
    /// not cleared on close.
    /// </summary>
    IMainMenuChild currentChildState = null;

    MainMenuMessagesChildState childMessageState;
    MainMenuSettingsChildState childSettingsState;
    MainMenuShopChildState childShopState;

    /// <summary>
    /// Set in OnDeactivate and consumed in AfterLeaveTransition, so the child state objects are
    /// destroyed only after the leave transition has run.
    /// </summary>
    bool clearChildStatesOnLeaveTransition = false;

    public bool IsChildStateVisible
    {
        get
        {
            return (childContainerState != AnimState.closed);
        }
    }

    Button shopBtn;

    RectTransform mainContainerTop;
    RectTransform mainContainerBottom;

    CanvasGroup childNavigationBar;
    Text childNavigationTitle;

    /// <summary>
    /// Resting anchored positions, captured at the start of every open animation; the close
    /// animation tweens back to them.
    /// </summary>
    Vector2 mainContainerTopIdent;
    Vector2 mainContainerBottomIdent;

    Button messagesButton;
    RectTransform messagesIconRect;
    Text messagesIconCountTxt;

    GameObject mainMenuBG = null;

    // Carousl Buttons
    GameObject carouselButton;
    /// <summary>
    /// Added once in InitCarousel and kept for the object's lifetime; its items are rebuilt on each
    /// call.
    /// </summary>
    UICarousel carousel;

    Text currencyBarStamps;
    Text currencyBarWings;

    Camera introCamera;

    Image descriptionBackground;

    #region life cycle
	// Use this for initialization
    public override void Initialize()
    {
        base.Initialize();

        myGo = gameObject;

        gigya = stateManager.ManagerSystem.Get<GigyaCommunicator>();
        backendManager = stateManager.ManagerSystem.Get<BackendManager>();
        userManager = stateManager.ManagerSystem.Get<UserDataManager>();

        // Gives menu choices a fresh instance before anything reads them; OnActivate resets it
        // again once activation is done.
        userManager.menuChoices = new UserMenuChoices();

        childStateContainer = myGo.GetComponentInChild<RectTransform>("r_ChildStateContainer");

        mainContainerTop = myGo.GetComponentInChild<RectTransform>("r_MainTopContainer");

        mainContainerBottom = myGo.GetComponentInChild<RectTransform>("r_MainBottomContainer");

        childNavigationBar = myGo.GetComponentInChild<CanvasGroup>("r_ChildStateNavigationBar");
        // The navigation bar starts inactive and fully transparent; AnimateShowChildState fades it
        // in only after the containers finish sliding.
        if (childNavigationBar != null)
        {
            var backBtn = GameObjectHelper.FindChildByName(childNavigationBar.gameObject, "r_BtnBack");
            // The back button closes with instant set to false, so it plays the full close
            // animation.
            UGuiHelper.AddOnClickListener(backBtn, CloseChildContainer, false, "ButtonBack");


            childNavigationTitle = childNavigationBar.gameObject.GetComponentInChild<Text>("r_TxtTitle");

            childNavigationBar.gameObject.SetActive(false);
            childNavigationBar.alpha = 0f;
        }

        UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnSettings", OnSettingsPressed, "ButtonBlue");

        shopBtn = UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnShop", OnShopPressed, "ButtonBlue");

        messagesButton = UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnMail", OnMessagesPressed, "ButtonBlue");

        if (messagesButton != null)
        {
            messagesIconCountTxt = messagesButton.gameObject.GetComponentInChild<Text>("r_TxtMessagesCount");
            messagesIconRect = messagesButton.gameObject.GetComponentInChild<RectTransform>("r_RectMessagesCount");
            // The badge stays hidden until OnMessagesCountReceived gets a nonzero count.
            messagesIconRect.gameObject.SetActive(false);
        }
        
        
        // The scores button opens the not-available state instead of a scores screen.
        UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnScores", BetaNotAvailableGuiState.Open, "ButtonBlue");

        carouselButton = myGo.FindChildByName("r_BtnCarousel");

        currencyBarStamps = myGo.GetComponentInChild<Text>("r_TxtStamps");
        currencyBarWings = myGo.GetComponentInChild<Text>("r_TxtDiamonds");

        descriptionBackground = myGo.GetComponentInChild<Image>("r_DescriptionBackground");

        GA.API.Design.NewEvent("Visit:Main menu");

        // Plain assignment, so this replaces any handler stored earlier instead of adding to it.
        InternetConnectivityChecker.OnReachabilityChanged = OnInternetConnectivityChanged;
    }

    /// <summary>
    /// Reacts only to two cases: a lost connection shows a popup offering retry or offline play,
    /// and a regained connection while offline mode is on offers going online. A regained
    /// connection while online does nothing.
    /// </summary>
    void OnInternetConnectivityChanged(bool hasInternet)
    {
        if (!hasInternet)
        {
            Jets.LogWarning("Internet lost");
            ChoicePopup.OpenActionPopup("InternetConnectionLost_Title", 
                                        "InternetConnectionLost_Message", 
                                        "InternetConnectionLost_Retry", 
                                        "OfflineModus_Play_Offline",
                                        OnRetryConnection,
                                        OnGoOnlinePressed);
        }
        else if (UserDataManager.OfflineModusEnabled)
        {
            Jets.LogWarning("Internt received");
            ChoicePopup.OpenActionPopup("InternetConnectionFound_Title", 
                                        "InternetConnectionFound_Message", 
                                        "OfflineModus_Go_Online", 
                                        "OfflineModus_Play_Offline",
                                        OnGoOnlinePressed);
        }
    }

    /// <summary>
    /// Order matters: child states must exist before any button handler opens them, and the
    /// currency subscription made here is removed in OnDeactivate, so repeated activations do not
    /// stack handlers.
    /// </summary>
    protected override void OnActivate()
    {
        base.OnActivate();

        GameplayAccesPoint.Instance.mainMenuState = this;

        SetVisible(true);
        InitChildStates();
        flightFlowHandler = gameObject.AddComponent<FlightFlowHandler>();
        flightFlowHandler.Initialize(this);
        // Invoke looks the method up by its name string, so renaming InitRateThisApp stops this
        // one-second delayed call without a compile error.
        Invoke("InitRateThisApp",1.0f);

        // Subscribe to the currency udpate delegate
        userManager.inventoryController.OnCurrencyUpdate += UpdateCurrencyBar;
        // We must now initialize the values
        UpdateCurrencyBar(userManager.inventoryController.diamonds, userManager.inventoryController.stamps);
        
        InitCarousel();
        SetLockedImages();
         
        if (ApplicationGlobals.BetaInfo.betaEnabled)
        {
            // The popup's flag is true only while the key is absent. The key is written just below
            // whether or not beta is on, and OnApplicationQuit deletes it, so the flag is true on
            // the first activation of a run.
            FeedbackPopup.Open(!PlayerPrefs.HasKey("FeedbackInfoBubbleShown"));
        }

        PlayerPrefs.SetInt("FeedbackInfoBubbleShown", 1);

        AudioManager.Instance.NotifyPlayMainMenuAudio();

        UpdateMessagesCount();
        UpdateButtonAvailability();

        // Restore default values for choices, we don't need the selection anymore
        userManager.menuChoices = new UserMenuChoices();
    }

    /// <summary>
    /// Closes any open child instantly, restores the main camera, disables the carousel and removes
    /// the flight flow handler added in OnActivate.
    /// </summary>
    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        // Has an effect only if a child is fully open; AfterLeaveTransition calls it again for the
        // case where a child was still animating here.
        CloseChildContainer(true);
        if (Camera.main != null) Camera.main.enabled = true;
        if (carousel != null) carousel.enabled = false;
        if (ApplicationGlobals.BetaInfo.betaEnabled)
        {
            BasePopup.CloseCurrent();
        }
        if (flightFlowHandler != null) Destroy(flightFlowHandler);

        clearChildStatesOnLeaveTransition = true;

        // Unsubscribe
        userManager.inventoryController.OnCurrencyUpdate -= UpdateCurrencyBar;

        GameplayAccesPoint.Instance.mainMenuState = null;
    }

    public override void AfterEnterTransition()
    {
        base.AfterEnterTransition();

        // Init the carousel focus to the selected mode in case the player went to SinglePlayerState first and then decided to comeback over the skip button.
        if(carousel != null) carousel.NotifyTransitionFinish();
    }

    public override void AfterLeaveTransition()
    {
        base.AfterLeaveTransition();

        // InitChildStates creates a new set of child states on every activation, so the old set is
        // destroyed here; without this, each visit would add another set under the container.
        if (clearChildStatesOnLeaveTransition)
        {
            if (childMessageState != null) Destroy(childMessageState.gameObject);
            if (childSettingsState != null) Destroy(childSettingsState.gameObject);
            if (childShopState != null) Destroy(childShopState.gameObject);

            CloseChildContainer(true);

            clearChildStatesOnLeaveTransition = false;
        }
    }
    #endregion

    #region eventmethods

    /// <summary>
    /// The first argument goes to the diamonds text and the second to stamps. For example, (5, 12)
    /// shows "12" stamps and "5" diamonds. The null checks let layouts without either text field
    /// still work.
    /// </summary>
    public void UpdateCurrencyBar(int wings, int stamps)
    {
        if(currencyBarStamps != null)
		currencyBarStamps.text = stamps.ToString();
        if(currencyBarWings != null)
		currencyBarWings.text = wings.ToString();
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.DeleteKey("FeedbackInfoBubbleShown");
    }
#endregion

    /// <summary>
    /// Purely visual: offline mode tints both buttons to grey (175, 175, 175) and online mode to
    /// white. Clicks still reach the handlers, which show the offline popup themselves.
    /// </summary>
    void UpdateButtonAvailability()
    {
        Color buttonColor = Color.white;
        if (UserDataManager.OfflineModusEnabled)
        {
            buttonColor = new Color32(175, 175, 175, 255);
        }
        shopBtn.gameObject.ChangeImageColors(buttonColor);
        messagesButton.gameObject.ChangeImageColors(buttonColor);
    }

    /// <summary>
    /// Sets the navigation title from the child's dictionary key, then starts the slide and shows
    /// the child at once, so the child is visible while the main containers are still moving.
    /// </summary>
    public void OpenChildContainer(IMainMenuChild childState)
    {
        if (childContainerState != AnimState.closed) return;

        if(childNavigationTitle != null)
            childNavigationTitle.text = DictionaryManager.Instance.GetText(childState.GetTitleDictKey());
      
        StartCoroutine(AnimateShowChildState());

        currentChildState = childState;
        childState.Show();
    }

    /// <summary>
    /// Hides the child immediately while the containers slide back, then requests a fresh message
    /// count so the badge reflects messages read in the child.
    /// </summary>
    public void CloseChildContainer(bool instant)
    {
        if (childContainerState != AnimState.open) return;

        StartCoroutine(AnimateCloseChildState(instant));        

        if (currentChildState != null) currentChildState.Hide();

        UpdateMessagesCount();
    }

    #region private methods

    void InitChildStates()
    {
        childSettingsState  = (MainMenuSettingsChildState) CreatedNestedChildState(typeof(MainMenuSettingsChildState));
        childMessageState   = (MainMenuMessagesChildState) CreatedNestedChildState(typeof(MainMenuMessagesChildState));
        childShopState      = (MainMenuShopChildState)CreatedNestedChildState(typeof(MainMenuShopChildState));
    }

    /// <summary>
    /// Children are parented under the shared container, stretched to fill it and hidden until
    /// opened. If either the created state or the container is null, the state is returned without
    /// this setup.
    /// </summary>
    GuiState CreatedNestedChildState(Type type)
    {
        GuiState childState = (GuiState)CreateChildState(type);

        if (childState != null && childStateContainer != null)
        {
            childState.SetVisibleOnActivate = false;
            childState.Initialize();
            childState.SetParent(childStateContainer);
            childState.SetVisible(false);

            RectTransform rt = childState.GetComponent<RectTransform>();
            if (rt != null)
            {
                UGuiHelper.CenterAndMaximize(rt);
            }

            // Gives the child a reference back to this menu.
            if (childState is IMainMenuChild)
            {
                (childState as IMainMenuChild).SetParent(this);
            }
        }

        return childState;
    }

    /// <summary>
    /// The bottom container drops by 0.8 of the r_BottomBG height, and the top container rises by
    /// its own height minus 0.85 of that height. For example, with a top height of 300 and a
    /// background height of 200, the bottom moves -160 and the top +130. If r_BottomBG is missing,
    /// the height stays 0, so only the top moves, by its full height.
    /// </summary>
    IEnumerator AnimateShowChildState()
    {
        childContainerState = AnimState.animOpen;

        // Captures the resting positions before any tween moves the containers, so the close
        // animation has correct targets.
        InitTweenTargets();

        float height = 0;

        if(mainContainerBottom!=null) { 

           var bgImage =  mainContainerBottom.gameObject.GetComponentInChild<RectTransform>("r_BottomBG");
           if(bgImage !=null)
           {
               var corners = new Vector3[4];
               bgImage.GetLocalCorners(corners); 
               height = corners[2].y - corners[0].y;
           }

            DebugHelper.DrawRectTransformCorners(mainContainerBottom, Color.red, 100f);

            mainContainerBottom.DOAnchorPos(mainContainerBottomIdent - new Vector2(0.0f, height * 0.8f), animDuration);
         }

        if (mainContainerTop != null)
        {

            var corners = new Vector3[4];
            mainContainerTop.GetLocalCorners(corners);            

            mainContainerTop.DOAnchorPos(mainContainerTopIdent + new Vector2(0, (corners[2].y - corners[0].y) - height * 0.85f), animDuration);


            DebugHelper.DrawRectTransformCorners(mainContainerTop, Color.green, 100f);
        }

        // The state stays animOpen for the whole slide, so a back press during it is ignored.
        yield return new WaitForSeconds(animDuration);

        // Both fades are started but not awaited; the state becomes open as soon as they begin.
        if (descriptionBackground != null) descriptionBackground.DOFade(0, animDuration/2);
        if (childNavigationBar != null)
        {
            childNavigationBar.DOFade(1, animDuration / 2);
            childNavigationBar.gameObject.SetActive(true);
        }

        childContainerState = AnimState.open;
    }

    IEnumerator AnimateCloseChildState(bool instant)
    {
        childContainerState = AnimState.animClose;

        // An instant close sets every duration and wait to zero. The default close fades the bar
        // for 0.25 s, then slides the containers for 0.5 s.
        var timeDelta = instant ? 0f : animDuration;

        if (childNavigationBar != null)
        {
            childNavigationBar.DOFade(0, timeDelta / 2);
        }
        if (descriptionBackground != null) descriptionBackground.DOFade(1, animDuration/2);

        yield return new WaitForSeconds(timeDelta/2);

        if (mainContainerTop != null) mainContainerTop.DOAnchorPos(mainContainerTopIdent, timeDelta);
        if (mainContainerBottom != null) mainContainerBottom.DOAnchorPos(mainContainerBottomIdent, timeDelta);

        yield return new WaitForSeconds(timeDelta);

        // The bar is deactivated only after its fade and the container slide, so it never vanishes
        // mid-fade.
        if (childNavigationBar != null)
        {
            childNavigationBar.gameObject.SetActive(false);
        }

        childContainerState = AnimState.closed;
    }

    void InitTweenTargets()
    {
        if (mainContainerTop != null)
        {
            mainContainerTopIdent = mainContainerTop.anchoredPosition;
        }

        if (mainContainerBottom != null)
        {
            mainContainerBottomIdent = mainContainerBottom.anchoredPosition;
        }
    }

    /// <summary>
    /// Messages and shop both need the backend, so in offline mode they offer to go online instead
    /// of opening.
    /// </summary>
    void OnMessagesPressed()
    {
        if (UserDataManager.OfflineModusEnabled)
        {
            ChoicePopup.OpenActionPopup("OfflineModus_Title", 
                                        "OfflineModus_Message", 
                                        "OfflineModus_Go_Online", 
                                        "OfflineModus_Play_Offline",
                                        OnGoOnlinePressed);
        }
        else
        {
            OpenChildContainer(childMessageState);
        }
    }

    void OnSettingsPressed()    
    {
        OpenChildContainer(childSettingsState);
    }

    void OnShopPressed()
    {
        if (UserDataManager.OfflineModusEnabled)
        {
            ChoicePopup.OpenActionPopup("OfflineModus_Title", 
                                        "OfflineModus_Message", 
                                        "OfflineModus_Go_Online", 
                                        "OfflineModus_Play_Offline",
                                        OnGoOnlinePressed);
        }
        else
        {
            OpenChildContainer(childShopState);
        }
    }

    /// <summary>
    /// Going online switches to the login state and turns offline mode off.
    /// </summary>
    void OnGoOnlinePressed(object callbackArg)
    {
        var warningState = FindObjectOfType<OfflineWarningGuiState>();

        stateManager.SetState<LoginState>();
        userManager.DisableOfflineMode();
    }

    /// <summary>
    /// Re-reads reachability; if there is still no connection, the lost-connection popup is shown
    /// again through the same handler.
    /// </summary>
    void OnRetryConnection(object callbackArg)
    {
        bool hasInternet = InternetConnectivityChecker.InternetReachable;
        if (!hasInternet)
        {
            OnInternetConnectivityChanged(hasInternet);
        }
    }

    /// <summary>
    /// Skipped in offline mode; the result arrives later through OnMessagesCountReceived.
    /// </summary>
    void UpdateMessagesCount()
    {
        if (backendManager != null && (!UserDataManager.OfflineModusEnabled))
        {
            backendManager.CheckMessages(OnMessagesCountReceived, false);
        }
    }

    /// <summary>
    /// Expects a JSON array whose first element is an object with message_count. Failed responses
    /// and non-array data are dropped silently, while an empty array is logged as an error.
    /// </summary>
    void OnMessagesCountReceived(BackendManager.ResponseType responseType, object responseData)
    {
        if (responseType != BackendManager.ResponseType.SUCCESS) return;
        if (!(responseData is JArray)) return;

        var responseDataArray = (JArray)responseData;

        if (responseDataArray.Count == 0)
        {
            Jets.LogError("OnMessagesCountReceived error: count zero!");
            return;
        }

        //  [{"message_count":0}]

        JObject dataObject = (JObject)responseDataArray[0];

        if (dataObject != null && messagesIconCountTxt != null && messagesIconRect != null)
        {
            int messagescount = int.Parse(dataObject["message_count"].ToString());

            Jets.Log("OnMessagesCountReceived: " + dataObject.ToString());

            // A count of 0 hides the badge. Any other count shows the number and shakes the
            // badge's scale for 1 s with strength 0.25, vibrato 10 and randomness 90.
            if (messagescount == 0)
            {
                messagesIconRect.gameObject.SetActive(false);
            }
            else
            {
                messagesIconRect.gameObject.SetActive(true);
                messagesIconCountTxt.text = messagescount.ToString();
                messagesIconRect.DOShakeScale(1f, 0.25f, 10, 90);
            }
        }
    }

    void SetLockedImages()
    {
        var root = gameObject;

        var left = root.GetComponentInChild<Image>("r_BtnCarouselLeftLock");
        var center = root.GetComponentInChild<Image>("r_BtnCarouselCenterLock");
        var right = root.GetComponentInChild<Image>("r_BtnCarouselRightLock");

        // When logged in, every lock is hidden and the carousel button is shown. When logged out,
        // only the practice (left) item is unlocked, and this code does not deactivate the
        // carousel button.
        if (gigya.IsLoggedIn)
        {
            left.enabled = false;
            center.enabled = false;
            right.enabled = false;

            carouselButton.SetActive(true);
        }
        else
        {                   
            left.enabled = false;
            center.enabled = true;
            right.enabled = true;
        }
    }

    #endregion

    #region Carousel and Backgound
    /// <summary>
    /// The component is created on the first call only. Later calls, such as the one after a login,
    /// clear the old items and add the three modes again so the texts match the current login
    /// state.
    /// </summary>
    void InitCarousel()
    {
        if(carousel == null)
        {
            carousel = gameObject.AddComponent<UICarousel>();
            carousel.Initialize(this, "r_TxtModeDescription","r_TxtDescription", "r_CarouselContainer", OnCarouselSelected);
            carousel.navigateOnFocusedItemTap = true;
        }

       bool btnIsActive = false;

        // Set for the versus and challenges items only when offline or logged out; practice always
        // passes false.
        if (UserDataManager.OfflineModusEnabled || !gigya.IsLoggedIn) btnIsActive = true;

        carousel.enabled = true;
        carousel.RemoveCarouselReferences();
        carousel.AddCarouselItem(Modi.singlePlayer.ToString(), "r_BtnCarouselLeft", DictionaryManager.Instance.GetText("PracticeName"), DictionaryManager.Instance.GetText("PracticeInfo"), false);
        carousel.AddCarouselItem(Modi.versusFriend.ToString(), "r_BtnCarouselCenter", DictionaryManager.Instance.GetText("VersusLockedAction"), DictionaryManager.Instance.GetText(gigya.IsLoggedIn ? "VersusInfoUnlocked" : "VersusInfoLocked"), btnIsActive);
        carousel.AddCarouselItem(Modi.receivedChallenges.ToString(), "r_BtnCarouselRight", DictionaryManager.Instance.GetText("ChallengesLockedAction"), DictionaryManager.Instance.GetText(gigya.IsLoggedIn ? "ChallengesInfoUnlocked" : "ChallengesInfoLocked"), btnIsActive);
        carousel.ActivateContent(true); 

        // When logged out, focus is moved off a locked mode: scroll +1 from versus and -1 from
        // challenges.
        if (!gigya.IsLoggedIn)
        {

            if (carousel.GetFocused().key == Modi.versusFriend.ToString())
            {
                carousel.Scroll(1);
            }
            else if (carousel.GetFocused().key == Modi.receivedChallenges.ToString())
            {
                carousel.Scroll(-1);
            }
        }
    }

    /// <summary>
    /// Loads the background prefab from Resources and parents it under r_UIRoot as the first
    /// sibling, so it draws behind the other UI there.
    /// </summary>
    void SetBackgroundImage() {
        mainMenuBG = (GameObject)Instantiate(Resources.Load("GameFlow/States/MainMenuScene/MainMenuBackground"));
        if (mainMenuBG != null)
        {
            GameObject robot = GameObject.Find("r_UIRoot");
            if (robot != null)
            {
                UGuiHelper.SetParent(robot.transform, mainMenuBG.transform,false);
                RectTransform rt = mainMenuBG.GetComponent<RectTransform>();
                rt.SetAsFirstSibling();
            }
        }
    }

    public override void OnSceneStateChange(BaseState oldState, SceneState newState)
    {
        base.OnSceneStateChange(oldState, newState);
        // Any scene state change removes the instantiated background.
        if (mainMenuBG != null) Destroy(mainMenuBG);
    }
    #endregion

    #region Rate This App

    void InitRateThisApp()
    {
        // Does nothing if no rate state object exists in the scene.
        RateThisAppGuiState rt = FindObjectOfType<RateThisAppGuiState>();
        if (rt != null)
        {
            rt.InitRateThisApp();
        }
    }

    #endregion

    // Once the user select a carousel item
    void OnCarouselSelected(UICarousel.Data current)
    {
        // A local copy that shadows the field, filled by the same manager lookup.
        UserDataManager userManager = stateManager.ManagerSystem.Get<UserDataManager>();
        if (current != null)
        {
            // Keys come from InitCarousel as Modi names, so the parse succeeds for them; any other
            // key would make Enum.Parse throw.
            Modi modi = (Modi)Enum.Parse(typeof(Modi),current.key);

            switch (modi)
            {
                // VersusOnline
                case Modi.versusFriend:

                    // When logged out, selecting versus opens the login prompt instead. On success
                    // OnUserLogin only rebuilds the carousel, so the player must select the mode
                    // again.
                    if (gigya.IsLoggedIn)
                    {
                        LorlavanGuiStateTransition.TransiteGuiState<FriendSelectGuiState>(this, false, "ChallengeMode");
                    }
                    else
                    {                        
                        userManager.LoginUserToGigya(DictionaryManager.Instance.GetText("ChoosePlatformHeader"), OnUserLogin);
                    }

                    break;

                // VersusOnlineInbox
                case Modi.receivedChallenges:

                    if (gigya.IsLoggedIn)
                    {
                        LorlavanGuiStateTransition.TransiteGuiState<FriendSelectGuiState>(this, false, "ReceiveMode");
                    }
                    else
                    {                        
                        userManager.LoginUserToGigya(DictionaryManager.Instance.GetText("ChoosePlatformHeader"), OnUserLogin);
                    }

                    break;

                // Training
                case Modi.singlePlayer:
                    // Practice is the only mode that needs no login.
                    LorlavanGuiStateTransition.TransiteGuiState<GameSetupGuiState>(this, false, null);
                    break;
            }
        }
    }

    /// <summary>
    /// A failed login leaves the carousel and locks unchanged.
    /// </summary>
    void OnUserLogin(bool succesfull, string reason, GigyaUser user, GigyaLoginPlatform platform)
    {
        if (succesfull)
        {
            // init carousel
            InitCarousel();
            SetLockedImages();
        }
    }

    void OnLogout(bool succesfull, string reason)
    {
        LorlavanGuiStateTransition.TransiteGuiState<LoginState>(this, true, null);
    }

    void OnScoresPressed()
    {
    }

    void OnRequestSended(bool succesfull, string reason)
    {
        Jets.LogWarning(reason);
    }
}
