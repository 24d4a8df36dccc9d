/*
 * Fills a scrollable list with either the player's friends, to start a challenge or send an
 * invite, or with challenges received from the backend. The mode is chosen by whether StateData
 * equals ChallengeMode or ReceiveMode. Activation opens a waiting popup and starts an asynchronous
 * fetch. The friends callback then fills the friend list or, in receive mode, chains a challenge
 * fetch whose callback fills the challenge list. Each list element gets a FriendHelperObject in
 * helperObjects, which Update uses every frame for the decline slide-and-collapse animation and
 * for hiding off-screen elements and loading their pictures late; taps route to OnFriendClicked,
 * which writes userDataManager.menuChoices and moves to game setup or sends an invite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// Gui menu state for creating games with friends and selecting challanges.
/// </summary>
public class FriendSelectGuiState : GuiState {

    //**********
	// public const 
	//**********
	public const string ChallengeMode = "ChallengeMode";
	/// <summary>
	/// StateData is cast to string and compared with these two values. OnActivate treats any value
	/// other than ChallengeMode as the challenge list, while OnFriendsReceived and OnFriendClicked
	/// test for ReceiveMode explicitly.
	/// </summary>
	public const string ReceiveMode = "ReceiveMode";

    //**********
	// private variables
	//**********
    // Fake friends
    private bool useFakeFriendsList = false;

    /// <summary>
    /// idle accepts taps; decline slides the declined challenge off to the left; moveup shifts the
    /// elements below it up into the gap. AnimateStates steps decline to moveup to idle.
    /// </summary>
    enum State { idle, decline, moveup };
    private State state = State.idle;
    /// <summary>
    /// Progress of the current animation phase from 0 to 1, reset to 0 at each phase change.
    /// </summary>
    private float stateLerpT = 0f;
    /// <summary>
    /// Multiplies frame time for stateLerpT, so each phase lasts about a fifth of a second. At 60
    /// fps each frame adds roughly 0.0167 × 5 ≈ 0.083, reaching 1 after about 12 frames.
    /// </summary>
    private float animSpeed = 5f;

    /// <summary>
    /// One entry per list element, in display order. The moveup animation relies on this order to
    /// find the elements that sit below a declined one.
    /// </summary>
    private List<FriendHelperObject> helperObjects = new List<FriendHelperObject>();

    /// <summary>
	/// Initialize this instance.
	/// </summary>
	public override void Initialize() {
		base.Initialize();
        // The prefabs are loaded once here and instantiated per element by the fill methods:
        // playing friends, friends not yet playing, and challenges.
        playingFriendSourceObject = (GameObject)Resources.Load("GameFlow/States/Shared/FriendsSelector/PlayingFriendElement", typeof(GameObject));
        newFriendSourceObject = (GameObject)Resources.Load("GameFlow/States/Shared/FriendsSelector/NewFriendElement", typeof(GameObject));
        challengeSourceObject = (GameObject)Resources.Load("GameFlow/States/Shared/FriendsSelector/ChallengeFriendElement", typeof(GameObject));

        GameObject rootObject = gameObject;

        // Find children
        headerLabel = GameObjectHelper.FindChildComponentByName<Text>(rootObject, "r_Select a friend");
        GameObject contentHolderObj = GameObjectHelper.FindChildByName(rootObject, "r_ContentHolder");
        if (contentHolderObj != null) {
            contentHolder = contentHolderObj.transform;
        }
        facebookInviteButton = GameObjectHelper.FindChildByName(rootObject, "r_BtnFacebookInvite");
        // The invite button is only wired here; OnActivate decides on each activation whether it
        // is shown.
        UGuiHelper.AddOnClickListener(facebookInviteButton, OnFacebookInviteClicked, "ButtonBlue");

        UGuiHelper.FindButtonAndAddListener(rootObject, "r_BtnClose", OnCloseClicked, "ButtonBack");

        // scrollRect and scrollMaskRect feed UpdateClippingState, which does nothing while either
        // is null.
        scrollRect = gameObject.GetComponentInChildren<ScrollRect>();
        scrollMaskRect = UGuiHelper.GetComponentInChild<RectTransform>(rootObject, "r_ContentMask");

        // Get Managers
		userDataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		// OnActivate uses all three managers without null checks, so Initialize must run before
		// the first activation.
		communicator = stateManager.ManagerSystem.Get<GigyaCommunicator>();
		backendManager = stateManager.ManagerSystem.Get<BackendManager>();
	}

    /// <summary>
	/// Callback that gets called when the stateManager activates this state.
	/// </summary>
	protected override void OnActivate() {
		base.OnActivate();

        // When logged in, both modes show a waiting popup and fetch friends first. In receive mode
        // OnFriendsReceived then requests the challenges, so challenges are fetched only after the
        // friends call succeeds.
        if(communicator.IsLoggedIn) {
            // Create a message popup to view a message that we are fetching the friends.
            if (((string)StateData) == ChallengeMode) {
                ChoicePopup.OpenMessagePopup("PopupFriendsTitle", "PopupFriendsWaitFriends", showLoadIndicator: true);
                userDataManager.GetFriendsFromGigya(OnFriendsReceived);

                
                headerLabel.text = DictionaryManager.Instance.GetText("SelectFriendMenuHeader");
            }
            else {
                ChoicePopup.OpenMessagePopup("PopupFriendsTitle", "PopupFriendsWaitChallenges", showLoadIndicator: true);
                userDataManager.GetFriendsFromGigya(OnFriendsReceived);

                headerLabel.text = DictionaryManager.Instance.GetText("SelectChallengeMenuHeader");
            }
        }
        else {
            // Not connected.
            if(((string)StateData) == ChallengeMode) {
                // Give a warning for the user to either try and fix his connection 
                // or continue without
                ChoicePopup.OpenAcceptDeclinePopup("PopupFriendsErrorTitle", "PopupFriendsErrorMessage", OnErrorAccepted, OnErrorDeclined);
                // The list stays empty here. Accepting the popup starts a login and returns to the
                // main menu; declining also returns, unless useFakeFriendsList is set.
                headerLabel.text = DictionaryManager.Instance.GetText("SelectFriendMenuHeader");
            }
            else {
                // Get anonymous challenges
                backendManager.RetreiveChallenges(OnChallengesReceived, false);
                // When logged out, challenges are fetched directly, without the friends step and
                // without a waiting popup.
                headerLabel.text = DictionaryManager.Instance.GetText("SelectChallengeMenuHeader");
            }
        }
        // Only in challengemode
        if (facebookInviteButton != null) {
            // Shown only in ChallengeMode with a Facebook login platform, and hidden in every
            // other case.
            if (((string)StateData) == ChallengeMode && communicator.LoginPlatform == GigyaLoginPlatform.Facebook) {
                facebookInviteButton.SetActive(true);
            }
            else {
                facebookInviteButton.SetActive(false);
            }
        }

        // Subscribe to picture loaded event
        communicator.pictureLoader.onPictureLoaded += OnPictureLoaded;
    }

    protected override void OnDeactivate() {
        base.OnDeactivate();

        // Removed before Cleanup to match the subscription in OnActivate. A picture that arrives
        // after the menu closes is then not matched against the cleared list, and repeated
        // activations do not stack handlers.
        communicator.pictureLoader.onPictureLoaded -= OnPictureLoaded;

        // Cleanup destroys every element, so the next activation rebuilds the list from a fresh
        // fetch.
        Cleanup();
    }

    public void GotoPreviousState() {
        LorlavanGuiStateTransition.TransiteGuiState<MainMenuState>(this, true);
    }

    #region Cleanup
    /// <summary>
    /// Removes and destroys existing objects in the friendListTransform
    /// </summary>
    private void Cleanup() {
        // destroy all friend helpers;
        selectedHelperObject = null;
        // selectedHelperObject is reset before this loop so ExpandElement and OnRequestSended
        // cannot act on a destroyed element. Each element's GameObject is destroyed and its
        // references cleared before the list is emptied.
        for (int i = 0; i < helperObjects.Count; i++) {
            FriendHelperObject obj = helperObjects[i];
            if (obj.container != null) {
                Destroy(obj.container.gameObject);
            }
            obj.friend = null;
            obj.container = null;
        }
        helperObjects.Clear();
    }
    #endregion

    #region Life Cycle
    private void Update() {
        // Runs every frame while the component is enabled. The animation runs first, then the
        // visibility pass, which only does work every fifth frame.
        AnimateStates();
        UpdateClippingState(false);
    }
    #endregion

    #region Friends Callback
    /// <summary>
    /// Eventhandler for when the friends are received.
    /// </summary>
    /// <param name="succesfull"></param>
    /// <param name="reason"></param>
    /// <param name="friends"></param>
    private void OnFriendsReceived(bool succesfull, string reason, List<GigyaUser> friends) {
        if (succesfull) {
            // In receive mode the waiting popup stays open here; OnChallengesReceived closes it.
            if (((string)StateData) == ReceiveMode) {
                backendManager.RetreiveChallenges(OnChallengesReceived, false);
            }
            else {
                // Close the popup.
                BasePopup.CloseCurrent("");
                FillContentWithFriends(friends);
            }
        }
        else {
            // A failed fetch shows an error whose OK returns to the main menu, in either mode.
            ChoicePopup.OpenOkPopup("PopupFriendsErrorTitle", "PopupFriendsRetreiveErrorMessage", "DefaultOk", OnErrorOkClicked);
        }
    }

    /// <summary>
    /// Fills the content with friends.
    /// </summary>
    /// <param name="friends">Friends.</param>
    private void FillContentWithFriends(List<GigyaUser> friends) {
        // Sort friends first instead of prefabs
		friends.Sort((GigyaUser x, GigyaUser y) => SortOnIsPlayingAndName(x, y));
        
        // friends has been sorted in place, so i follows the sorted order and the pictures loaded
        // right away belong to the top entries.
        for (int i = 0; i < friends.Count; i++) {
            GigyaUser friend = friends[i];

            // Create the prefab object for this friend
            GameObject obj;
            // IsSiteUID marks a friend who already plays. Such friends get the playing prefab;
            // everyone else gets the invite prefab.
            if (friend.IsSiteUID) {
                // Add prefab.
                obj = (GameObject)Instantiate(playingFriendSourceObject);
            }
            else {
                // Gigya has limited social network support, so skip non-playing friends there
                if(communicator.LoginPlatform == GigyaLoginPlatform.GooglePlus ||
                    communicator.LoginPlatform == GigyaLoginPlatform.Twitter) {
                    // A skipped friend gets no element or helper. i still counts it, so fewer than
                    // ten elements may load their pictures right away.
                    continue;
                }
                obj = (GameObject)Instantiate(newFriendSourceObject);
                // A friend with an invite already recorded is shown greyed, with pending text,
                // from the start.
                if(userDataManager.friendInviteController.HasPendingInvite(friend.providerUID)) {
                    ChangeElementToPending(obj);
                }
            }

            // Set name
            Text txtName = UGuiHelper.GetComponentInChild<Text>(obj, "r_TxtName");
            txtName.text = friend.FirstName;

            // careate helper
            FriendHelperObject helperObject = new FriendHelperObject(OnFriendClicked, null);
            // Both flags start false. LoadPictureForHelper uses them so that one helper requests
            // its picture at most once and stops once the texture is set.
            helperObject.pictureIsSet = false;
            helperObject.pictureIsLoading = false;
            helperObject.friend = friend;
            helperObject.listObject = obj;
            helperObject.pictureHolder = UGuiHelper.GetComponentInChild<RawImage>(obj, "r_AvatarPicture");

            // Load only the first 10 pictures right away
            if (i < 10) {
                // Friends past the first ten load only when UpdateClippingState first marks them
                // visible during scrolling.
                LoadPictureForHelper(helperObject);
            }

            // get button
            Button btn = UGuiHelper.GetComponentInChild<Button>(obj, "r_TapElement");
            btn.onClick.AddListener(helperObject.HandleClick);

            // container is the RectTransform that the animation, clipping and Cleanup all work on.
            helperObject.container = obj.GetComponent<RectTransform>();
            helperObjects.Add(helperObject);
        }

        // The whole helperObjects list is passed, so any elements already in it are re-parented as
        // well.
        AddChildrenToContentHolder(helperObjects);
    }

    /// <summary>
    /// Marks a friend element as invited by setting its info text and greying its label background,
    /// skipping either child if it is missing. Called when the list is built and after a successful
    /// request.
    /// </summary>
    private void ChangeElementToPending(GameObject friendElement) {
        Text pendingText = UGuiHelper.GetComponentInChild<Text>(friendElement, "r_TxtInfo");
        if (pendingText != null) {
            pendingText.text = DictionaryManager.Instance.GetText("FriendSelectInvitePending");
        }
        Image backgroundImage = UGuiHelper.GetComponentInChild<Image>(friendElement, "r_Label");
        if (backgroundImage != null) {
            backgroundImage.color = ColorHelper.HexToColor("0xEAEAEA");
        }
    }

    /// <summary>
    /// Builds a weighted sum so that the playing difference outweighs the pending difference, which
    /// outweighs the name comparison. Example: x plays and y does not, so false.CompareTo(true) =
    /// -1 and the playing term is -1000. x then sorts first whatever the ±100 pending term and the
    /// name term, as long as the name term stays between -100 and 100.
    /// </summary>
    private int SortOnIsPlayingAndName(GigyaUser x, GigyaUser y) {
        // Put playing at the top
        int isPlayingComp = (y.IsSiteUID).CompareTo(x.IsSiteUID);
        isPlayingComp *= 1000;

        // Put invited at the bottom
        bool yHasPending = userDataManager.friendInviteController.HasPendingInvite(y.providerUID);
        bool xHasPending = userDataManager.friendInviteController.HasPendingInvite(x.providerUID);
        // Within the same playing group, friends with and without a recorded invite differ by
        // ±100. Equal pending status gives 0 and leaves the name to decide.
        int isPendingComp = (yHasPending).CompareTo(xHasPending);
        isPendingComp *= 100;

        // Compare names - not considering locale?
        int nameComp = (x.FirstName).CompareTo(y.FirstName);

        // When both flags match, only nameComp remains, so the order follows string.CompareTo on
        // the first names.
        return isPlayingComp + nameComp + isPendingComp;
    }
    #endregion

    //**********
    // Challenges
    //**********
    private void OnChallengesReceived(BackendManager.ResponseType responseType, object responseData) {
        // Remove the popup.
        if (responseType != BackendManager.ResponseType.Succes) {
            // On failure the popup only closes and the list stays empty; no error is shown.
            BasePopup.CloseCurrent("");
            return;
        }
        BasePopup.CloseCurrent("");
        // responseData must convert to a JSON array of challenge objects.
        JArray arr = JArray.FromObject(responseData);
        FillContentWithChallenges(arr);
    }

    private void FillContentWithChallenges(JArray challenges) {

        for (int i = 0; i < challenges.Count; i++) {
			// ChallengeInfo reads its own fields from the entry, while gigya_id and
			// challenge_message are read here directly.
			ChallengeInfo info = new ChallengeInfo(challenges[i]);
			string gigyaFriendId = (string)challenges[i]["gigya_id"];
            // A missing challenge_message keeps this text; a present but empty one clears the
            // message field below.
            string message = "default message";
            if (challenges[i]["challenge_message"] != null) {
                message = (string)challenges[i]["challenge_message"];
            }
            // A tap on the element goes to ExpandElement, while its separate decline and accept
            // buttons go to OnDeclineClicked and OnFriendClicked.
            FriendHelperObject helperObject = new FriendHelperObject(ExpandElement, OnDeclineClicked);
            helperObject.onAccept = OnFriendClicked;
            helperObject.challenge = info;

            GigyaUser friend = null;
            // When communicator.Friends is null, friend stays null and the element shows the
            // unknown-user name with no picture. When the list exists but lacks the sender, a new
            // GigyaUser with a default name and the default avatar texture is built.
            if (communicator.Friends != null) {
                friend = communicator.Friends.Find(item => item.UID == gigyaFriendId);
                // For some reason it is not possible in Gigya to request an invidual user and get this to contain
                // information like first name etc. :(
                if (friend == null) {
                    // Create new fake gigyaUser
                    friend = new GigyaUser();
                    friend.FirstName = DictionaryManager.Instance.GetDynamicText("ReceiveMessage_DefaultFriendName");
                    friend.UID = gigyaFriendId;

                    string resourcePath = "Textures/Interface/MessageIcons/DefaultAvatar";
                    friend.ProfilePicture = (Texture2D)Resources.Load(resourcePath, typeof(Texture2D));
                }

            }

            GameObject challengeElement = (GameObject)Instantiate(challengeSourceObject);
			helperObject.listObject = challengeElement;
			helperObject.container = challengeElement.GetComponent<RectTransform>();

            // Update name
            Text txtName = UGuiHelper.GetComponentInChild<Text>(challengeElement, "r_TxtName");
            string challengeFriendName = friend != null ? friend.FirstName : DictionaryManager.Instance.GetText("FriendSelect_UnkownUser");
            // The resolved name fills the FriendFirstName slot of the FriendSelectBeat text.
            txtName.text = DictionaryManager.Instance.GetDynamicText("FriendSelectBeat", "FriendFirstName", challengeFriendName);

			Text txtMessage = UGuiHelper.GetComponentInChild<Text>(challengeElement, "r_TxtMessage");
            if (txtMessage != null) {
                if (String.IsNullOrEmpty(message)) {
                    // remove displayed text if there was a prefab text field, but the challenge is anonymous.
                    txtMessage.text = String.Empty;
                }
                else {
                    txtMessage.text = DictionaryManager.Instance.GetDynamicText("ChallengeFriendSays", "message", message);
                }
            }
			Text txtScore = UGuiHelper.GetComponentInChild<Text>(challengeElement, "r_TxtScore");
			txtScore.text = info.score.ToString();

            Text txtMission = UGuiHelper.GetComponentInChild<Text>(challengeElement, "r_TxtMission");
			// missionId is cast straight to MissionType to look up the mission title.
			MissionType type = (MissionType) info.missionId;
            txtMission.text = SelectorItemHelper.GetMissionTitle(type);

            Button btn = UGuiHelper.GetComponentInChild<Button>(challengeElement, "r_TapElement");
            btn.onClick.AddListener(helperObject.HandleClick);

            Button buttonDecline = UGuiHelper.GetComponentInChild<Button>(challengeElement, "r_Btn_Decline");
            buttonDecline.onClick.AddListener(helperObject.HandleDecline);

            Button buttonAccept = UGuiHelper.GetComponentInChild<Button>(challengeElement, "r_Btn_Accept");
            buttonAccept.onClick.AddListener(helperObject.HandleAccept);

            // Load profile picture
            if (friend != null) {
                helperObject.friend = friend;
                helperObject.pictureHolder = UGuiHelper.GetComponentInChild<RawImage>(challengeElement, "r_AvatarPicture");
                
                // A user built above already carries the default avatar and shows it at once. Any
                // other user requests its picture URL, which OnPictureLoaded matches back to this
                // helper.
                if (friend.ProfilePicture == null) {
                    communicator.pictureLoader.LoadPicture(friend.ProfilePictureUrl);
				} 
                else {
                    PutPictureInHolder(helperObject.pictureHolder, friend.ProfilePicture);
				}
			}

            // Challenges are added in the order received, with no sorting.
            helperObjects.Add(helperObject);
		}
        AddChildrenToContentHolder(helperObjects);
    }

    /// <summary>
    /// At most one challenge is expanded at a time, tracked in selectedHelperObject. Tapping the
    /// expanded one collapses it and clears the selection; tapping another collapses the old one
    /// and expands the new. Elements are matched by challengeId, not by reference.
    /// </summary>
    private void ExpandElement(FriendHelperObject element) {
        if (selectedHelperObject != null) {
            if (element.challenge.challengeId == selectedHelperObject.challenge.challengeId) {
                selectedHelperObject.container.GetComponent<ResizeLayoutElement>().Toggle(true, true, false);
                selectedHelperObject = null;
                return;
            }
            else {
                // Shrink away current object
                selectedHelperObject.container.GetComponent<ResizeLayoutElement>().Toggle(true, true, false);
            }
        }

        // Expand the new element
        selectedHelperObject = element;
        selectedHelperObject.container.GetComponent<ResizeLayoutElement>().Toggle(true, false, true);
    }

    /// <summary>
    /// Starts a login with the platform-choice text and returns to the main menu at once; this
    /// handler does not reopen the list.
    /// </summary>
    private void OnErrorAccepted(object callbackArgs) {
        userDataManager.LoginUserToGigya(DictionaryManager.Instance.GetText("ChoosePlatform"));
        GotoPreviousState();
    }

	private void OnCloseClicked() {
        GotoPreviousState();
	}

    private void OnErrorOkClicked(object callbackArgs){
        GotoPreviousState();
    }

    private void OnRetryClicked(object callbackArgs) {
        if (state != State.idle) {
            return;
        }
        userDataManager.GetFriendsFromGigya(OnFriendsReceived);
    }

    /// <summary>
    /// With useFakeFriendsList false this only returns to the main menu. Otherwise it fills the
    /// list with 200 generated users, of which users 0 to 3 are not playing.
    /// </summary>
    private void OnErrorDeclined(object callbackArgs) {
        if (!useFakeFriendsList) {
            GotoPreviousState();
        }
        else {
            // Lets use some fake friends for now.
            List<GigyaUser> friends = new List<GigyaUser>();
            for (int i = 0; i < 200; i++) {
                GigyaUser friend = new GigyaUser();
                friend.BirthDay = default(DateTime);
                friend.IsSiteUID = (i > 3);
                friend.NickName = "user_" + i;
                friend.ProfilePictureUrl = "http://goo.gl/TbW29Y";
                friend.UID = "RandomUID";
                friend.UserType = GigyaUserType.friend;
                friend.providerUID = "user_" + i;
                friends.Add(friend);
            }
            FillContentWithFriends(friends);
        }
    }

    /// <summary>
    /// The result goes to OnRequestSended. If no friend request is in flight, selectedHelperObject
    /// is null there, so only the sound and the confirmation popup follow.
    /// </summary>
    private void OnFacebookInviteClicked() {
        string title = DictionaryManager.Instance.GetText("FriendSelect_FacebookInvite");
        string message = DictionaryManager.Instance.GetText("FriendSelect_FacebookInviteMessage");

        // FB game invite
        communicator.FacebookGameInvite(message, title, "YOUR_FACEBOOK_APP_ID", OnRequestSended);
    }

    /// <summary>
	/// Event handler for when a user is selected.
	/// </summary>
	/// <param name="helper">Helper of the selected element.</param>
	private void OnFriendClicked(FriendHelperObject helper) {
        // Taps are ignored until the decline animation has returned to idle.
        if (state != State.idle)
            return;

        // Store menu choices
        UserMenuChoices choices = userDataManager.menuChoices;
        if (((string)StateData) == ChallengeMode) {
            // Select proper gameMode and go to game
            GigyaUser friend = helper.friend;
            // A playing friend is stored as the opponent, with the player as challenger, before
            // moving to game setup.
            if (friend.IsSiteUID) {
                // Take them to game mode selection.
                choices.isChallenger = true;
                choices.opponentGigyaID = helper.friend.UID;
                LorlavanGuiStateTransition.TransiteGuiState<GameSetupGuiState>(this, false);
            }
            else {
                // Invite to lorvino.
                // For now send out wallpost!
                
                // Environment that only changes text instead of running the mailsystem wallpost
                if (ApplicationGlobals.BetaInfo.betaEnabled) {
                    Jets.Log("Beta Environment, don't make wallpost, just show popup");
                    ChoicePopup.OpenOkPopup("FeatureDisabledHeader", "FeatureDisabledInviting");
                }
                else {
                    // Check for pending invite on this friend!?
                    if (!userDataManager.friendInviteController.HasPendingInvite(friend.providerUID)) {
                        // Stored so that OnRequestSended can record the invite and grey this
                        // element once the request succeeds.
                        selectedHelperObject = helper;

                        if (communicator.LoginPlatform == GigyaLoginPlatform.Facebook) {
                            communicator.FacebookGameRequest(DictionaryManager.Instance.GetText("FacebookInviteTitle"), friend.providerUID, "", OnRequestSended);
                        }
                        else {
                            GigyaWallPoster.MakeWallPost(DictionaryManager.Instance.GetText("WallpostInviteTitle"), "", DictionaryManager.Instance.GetText("WallpostInviteMessage"), "", "", OnRequestSended);
                        }
                        string message = DictionaryManager.Instance.GetDynamicText("PopupFriendsSendRequestMessage", "FriendFirstName", friend.FirstName);
                        ChoicePopup.OpenMessagePopup("PopupFriendsSendRequestTitle", message, true, null, true, false);
                    }
                    else {
                        // An already invited friend only gets a warning, and no second request is
                        // sent.
                        string message = DictionaryManager.Instance.GetDynamicText("PopupFriendsRequestWarningMessage", "FriendFirstName", friend.FirstName);
                        ChoicePopup.OpenOkPopup("PopupFriendsRequestWarningTitle", message);
                    }
                }
            }
        }
        else if (((string)StateData) == ReceiveMode) {
            // Download challenge info and put in menuchoices
            ChallengeInfo info = helper.challenge;
            // Without a challenge there is nothing to download, so the tap is ignored.
            if (info == null) {
                return;
            }
            // opponentGigyaID keeps its previous value when no friend was resolved for the
            // challenge.
            if (helper.friend != null) {
                choices.opponentGigyaID = helper.friend.UID;
            }
            choices.isChallenger = false;
            choices.missionType = (MissionType)info.missionId;
            choices.cityType = (CityType)info.cityId;
            // A fresh session holds the opponent's challenge result; OnGhostLoaded later adds the
            // ghost data to this same object.
            choices.opponentGameSession = new GameSessionData();
            choices.opponentGameSession.challengeID = info.challengeId;
            choices.opponentGameSession.challengeMessage = info.challengeMessage;
            choices.opponentGameSession.missionCurrentScore = info.score;
            choices.opponentGameSession.missionType = (MissionType)info.missionId;

            // Open popup downloading that ghost!!
            string message = DictionaryManager.Instance.GetText("PopupFriendsReceiveGhostMessage");
            ChoicePopup.OpenMessagePopup("PopupFriendsReceiveGhostTitle", message, true, null, true, false);
            // The waiting popup opened above stays open until OnGhostLoaded closes it.
            backendManager.RetrieveGhostById(info.ghostId.ToString(), OnGhostLoaded);
        }
    }

    private void OnRequestSended(bool succesfull, string reason) {
        if (succesfull) {
            // Play sound confirm
            AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "SharingConfirm");
            ChoicePopup.OpenOkPopup("PopupFriendsSendRequestTitle", "PopupFriendsSendCompleteMessage");

            if (selectedHelperObject != null) {
                if (selectedHelperObject.friend != null) {
                    // Recording the invite makes HasPendingInvite block a repeat request and puts
                    // this friend in the pending group the next time the list is sorted.
                    userDataManager.friendInviteController.AddFriendToList(selectedHelperObject.friend.providerUID);
                }
                if (selectedHelperObject.listObject != null) {
                    ChangeElementToPending(selectedHelperObject.listObject);
                }
            }
            // Cleared only on success. After a failure the same helper stays selected until the
            // next request or Cleanup.
            selectedHelperObject = null;
        }
        else {
            ChoicePopup.OpenOkPopup("PopupFriendsRequestFailTitle", "PopupFriendsSendFailMessage");
        }
    }

    private void OnGhostLoaded(BackendManager.ResponseType responseType, object responseData) {
        // Close popup
        BasePopup.CloseCurrent("");
        // On failure the popup just closes and the player stays on the list, with the challenge
        // fields already written to menuChoices.
        if (responseType != BackendManager.ResponseType.Succes) {
            // error
            return;
        }
        UserMenuChoices choices = userDataManager.menuChoices;
        JObject ghost = (JObject)responseData;
        // Relies on OnFriendClicked having created opponentGameSession before the download
        // started.
        choices.opponentGameSession.ghostData = (string)ghost["filedata"];

        // Go to gameSetup
        GameSetupChoices setupChoices = new GameSetupChoices();
        setupChoices.menuChoices = choices;
        setupChoices.lockChanges = true;
        LorlavanGuiStateTransition.TransiteGuiState<GameSetupGuiState>(this, true, setupChoices);
    }

    private void OnDeclineClicked(FriendHelperObject helperObj) {
        if (state != State.idle)
            return;

        // StartDeclineState switches state away from idle, which blocks further taps and declines
        // until the animation finishes.
        StartDeclineState(helperObj);
    }

    #region Animation
    /// <summary>
    /// Re-parents each container while keeping its local values, so elements take their place from
    /// contentHolder's layout. A clipping pass is then forced.
    /// </summary>
    private void AddChildrenToContentHolder(List<FriendHelperObject> objects) {
		for (int i = 0; i < objects.Count; i++) {
            RectTransform rect = objects[i].container;
            rect.SetParent(contentHolder, false);
        }
        // Force update clipping
        UpdateClippingState(true);
    }

    /// <summary>
    /// Stores the texture on the first not-yet-set helper whose friend's URL matches, then stops,
    /// so other helpers sharing that URL are not updated by this call. Setting
    /// friend.ProfilePicture lets later LoadPictureForHelper calls show the texture without a new
    /// request.
    /// </summary>
    private void OnPictureLoaded(Texture2D loadedPicture, string url) {
        if(helperObjects != null) {
            foreach(var helper in helperObjects) {
                if(helper.pictureIsSet) {
                    continue;
                }

                if(helper != null && helper.friend != null && helper.friend.ProfilePictureUrl == url) {
                    // Found helper
                    helper.friend.ProfilePicture = loadedPicture;
                    PutPictureInHolder(helper.pictureHolder, loadedPicture);
                    break;
                }
            }
        }
    }

    private void PutPictureInHolder(RawImage image, Texture2D loadedPicture) {
        if(image == null) {
            return;
        }

        image.texture = loadedPicture;
    }

    /// <summary>
    /// Returns early when the helper, its friend or its picture holder is missing. With a cached
    /// texture it shows it and sets pictureIsSet. Otherwise it requests the URL once, guarded by
    /// pictureIsLoading, and leaves the display to OnPictureLoaded.
    /// </summary>
    private void LoadPictureForHelper(FriendHelperObject obj) {
        if(obj == null) {
            return;
        }
        if(obj.friend == null) {
            return;
        }
        if(obj.pictureHolder == null) {
            return;
        }

        if(!obj.pictureIsSet) {
            // Load the picture
            if (obj.friend.ProfilePicture == null) {
                // Get new Picture?
                if (!obj.pictureIsLoading) {
                    obj.pictureIsLoading = true;
                    communicator.pictureLoader.LoadPicture(obj.friend.ProfilePictureUrl);
                }
            }
            else {
                obj.pictureIsSet = true;
                PutPictureInHolder(obj.pictureHolder, obj.friend.ProfilePicture);
            }
        }
    }

    /// <summary>
    /// Positions are snapshotted before anything moves, because both animation phases offset from
    /// identityPosition. The decline is sent to the backend at once, without waiting for the
    /// animation or for a response.
    /// </summary>
    private void StartDeclineState(FriendHelperObject helperObj) {
        currentDeclined = helperObj;
        state = State.decline;
        UpdateIdentityPositions();

        // The declined element may be the expanded one. Clearing the selection keeps ExpandElement
        // from toggling it after it is removed.
        selectedHelperObject = null;

        // Send decline to the backend
        backendManager.DeclineChallenge(helperObj.challenge.challengeId, false);
    }

    private void AnimateStates() {
        if (state == State.decline) {
            if (stateLerpT < 1f) {
                stateLerpT = Mathf.Clamp01(stateLerpT + Time.smoothDeltaTime * animSpeed);
                // Slides the element left by up to 1.5 screen widths, which puts it fully
                // off-screen at stateLerpT 1. On a 1080-pixel-wide screen it has moved 540 pixels
                // at t = 0.33 and 1620 at t = 1.
                currentDeclined.container.localPosition = currentDeclined.identityPosition + new Vector3(-Screen.width * 1.5f * stateLerpT, 0f, 0f);
            }
            else {
                // Go to next state.
                state = State.moveup;
                stateLerpT = 0f;
            }
        }
        else if (state == State.moveup) {
            if (stateLerpT < 1f) {
                stateLerpT = Mathf.Clamp01(stateLerpT + Time.smoothDeltaTime * animSpeed);
                int declinedIndex = helperObjects.IndexOf(currentDeclined);
                if (declinedIndex > -1 && declinedIndex < helperObjects.Count) {
                    for (int i = (declinedIndex + 1); i < helperObjects.Count; i++) {
                        FriendHelperObject hp = helperObjects[i];
                        // Elements after the declined one move up by its height. With a
                        // 120-unit-tall element, each is 60 units above its snapshot at stateLerpT
                        // 0.5.
                        hp.container.localPosition = Vector3.Lerp(hp.identityPosition, hp.identityPosition + new Vector3(0f, currentDeclined.container.sizeDelta.y, 0f), stateLerpT);
                    }
                }
            }
            else {
                // Finish up and idle
                RemoveFriendHelper(currentDeclined);
                // After the removal, the remaining elements are re-snapshotted at their shifted
                // positions, ready for the next decline.
                UpdateIdentityPositions();
                state = State.idle;
                stateLerpT = 0f;
            }
        }
    }

    /// <summary>
    /// Removing the helper from helperObjects also drops it from the clipping pass and from the
    /// indices used by later animations.
    /// </summary>
    private void RemoveFriendHelper(FriendHelperObject helper) {
        if (helper == null) {
            return;
        }
        if (helper.container != null) {
            Destroy(helper.container.gameObject);
        }
        helperObjects.Remove(helper);
    }

    /// <summary>
    /// Records each container's current localPosition as the base that AnimateStates offsets from.
    /// </summary>
    private void UpdateIdentityPositions() {
        if (helperObjects == null || helperObjects.Count == 0) {
            return;
        }
        foreach (var helper in helperObjects) {
            helper.identityPosition = helper.container.localPosition;
        }
    }

    #endregion

    /// <summary>
    /// When false, the visibility pass below never hides or shows any element.
    /// </summary>
    private bool DoClipping = true;

    private void UpdateClippingState(bool forceUpdate) {
        if (scrollRect == null) {
            return;
        }
        if (helperObjects == null) {
            return;
        }
        if (scrollMaskRect == null) {
            return;
        }
        // Runs on a forced call or every fifth frame, and even then only while the scroll view is
        // moving, so a forced call on a still list changes nothing.
        if (forceUpdate || Time.frameCount % 5 == 0) {
            if (DoClipping) {
                if (scrollRect.velocity.sqrMagnitude > 0f) {
                    Rect scrollRectSize = UGuiHelper.GetScreenSpaceRect(scrollMaskRect);
                    // Widens the checked band by 500 screen units on each side, so elements are
                    // activated a little before they scroll into view.
                    float topCheckPosition = scrollRectSize.yMin - 500;
                    float botCheckPosition = scrollRectSize.yMax + 500;

                    // Hint the movement direction by starting at the safe side first.
                    int index = helperObjects.Count;
                    // Walks from the last element to the first. Only the first child is toggled,
                    // so the container stays active and remains in the list.
                    while (--index > -1) {
                        FriendHelperObject helper = helperObjects[index];
                        if (helper.container.position.y >= topCheckPosition && helper.container.position.y <= botCheckPosition) {
                            if (!helper.isVisible) {
                                helper.container.GetChild(0).gameObject.SetActive(true);
                                helper.isVisible = true;
                                // Becoming visible triggers the deferred picture load for elements
                                // past the first ten.
                                LoadPictureForHelper(helper);
                            }
                        }
                        else {
                            if (helper.isVisible) {
                                helper.container.GetChild(0).gameObject.SetActive(false);
                                helper.isVisible = false;
                            }
                        }
                    }
                }
            }
        }
    }

    #region member variables
    /// <summary>
    /// OnActivate writes to this label without a null check, so the r_Select a friend child must
    /// exist.
    /// </summary>
    [NonSerialized]
    private Text headerLabel;
    private Transform contentHolder;
    private ScrollRect scrollRect;
    private RectTransform scrollMaskRect;

    // Prefabs
    GameObject playingFriendSourceObject;
    GameObject newFriendSourceObject;
    GameObject challengeSourceObject;

    private GameObject facebookInviteButton;

    /// <summary>
    /// Shared by two flows: the expanded challenge in receive mode, and the friend whose invite
    /// request is in flight in challenge mode.
    /// </summary>
    FriendHelperObject selectedHelperObject;
    /// <summary>
    /// The challenge being animated out, used while state is decline or moveup.
    /// </summary>
    FriendHelperObject currentDeclined;

    // Managers
    UserDataManager userDataManager;
    GigyaCommunicator communicator;
    BackendManager backendManager;
    #endregion
}
