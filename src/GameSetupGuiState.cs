/*
 * Runs a game setup screen where the player picks a city, then a mission, then a powerup, and then
 * starts a match. The integer value of SelectionState moves forward or back one step at a time
 * through ChangeSelectorState. Each step tears down the UICarousel component and rebuilds it from
 * that step's selector list. It also animates the stack element whose index is that same state
 * value, which shows the chosen title. Update drives two tweens that run off timestamps: one moves
 * the stack and one swaps the chooser group for the play button. Buy buttons spend diamonds or
 * stamps, and the focused item's nextItemPurchasable and nextItemSelectable flags decide whether
 * buying or choosing is allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameSetupGuiState : GuiState{

	/// <summary>
	/// Selector lists for each step. They are reloaded with offset 0 on every activation, and
	/// reloaded again with the step's offset when RebuildAndPlayCarousel builds that step.
	/// </summary>
	private List<GameSetupSelectorItem> itemsCities = null;
	private List<GameSetupSelectorItem> itemsMissions = null;
	private List<GameSetupSelectorItem> itemsPowerups = null;

	/// <summary>
	/// The list the current carousel was built from. GetSelectorItemByKey searches only this list,
	/// so it must be swapped together with the carousel.
	/// </summary>
	private List<GameSetupSelectorItem>		activeSelectorItems = new List<GameSetupSelectorItem>();

	private GigyaCommunicator				gigyaManager;

	private UICarousel 						carousel;
	private RectTransform					carouselRect;

	private List<StackItem> 				stackItems 		= new List<StackItem>();
	/// <summary>
	/// Its integer value also serves as the index into stackItems for the element being animated.
	/// </summary>
	private SelectionState					state			= SelectionState.city;
	private int								stackAnimIdx;
	/// <summary>
	/// Start time of the running stack tween in realtime seconds. The value -1 means no tween is
	/// running, and both CheckAnimBusy and StackMenuChoices wait on that sentinel.
	/// </summary>
	private float							stackAnimTimestamp	= -1;
	private	float							stackAnimDuration	= 1f;
	/// <summary>
	/// Scales stackAnimDuration. StackMenuChoices sets it to 0.5 while replaying saved choices, so
	/// each element finishes in half a second, and then restores it to 1.
	/// </summary>
	private float							stackAnimDurationMultiplier = 1f;

	private GameObject						chainBG_4			= null;
	private GameObject						chainBG_3			= null;
	private GameObject						friendsGo			= null;
	/// <summary>
	/// Added to the stack container in single-player layout. Because InitSinglePlayerMode uses +=,
	/// the container would drift another 56 units on every activation if ResetGUIVisualState did
	/// not restore selectionContainerIdentity.
	/// </summary>
	private Vector2							singlePlayerStackOffset = new Vector2(0f, 56f);
	private RectTransform					selectionContainer = null;
	private Vector3							selectionContainerIdentity;

	private bool							hideableGroupTargetState = false;
	private CanvasGroup						hideableGroup = null;

	private RectTransform					playButton = null;
	private RectTransform					purchaseRect = null;

	private UserMenuChoices					menuChoices;

	private Text							titleCarouselType;
	private Text							descriptionCarousel;
	private Text							screenHeader;
	private Text							wingsHolder;
	private Text							stampsHolder;
	private Text							pinsPrice;
	private Text							stampsPrice;
	private Text							amountOfPowerups;
	private GameObject						stockHolder;
	private Text							stockText;
	private GameObject						trophee;
	private string							imageLoadLocation = "Textures/Interface/GameSetupGuiState";
	private Image							missionIconHolder;
	private UserDataManager					userdataManager;
	/// <summary>
	/// Flags for the focused carousel item, set by HandleMissionSelection and HandlePowerup.
	/// Purchasable gates the buy buttons and the scroll fades; selectable gates choosing the item.
	/// </summary>
	private bool							nextItemPurchasable = false;
	private bool							nextItemSelectable = false;
	private GameObject						pinsBtnSingle = null;
	private GameObject						pinsBtn = null;
	private GameObject						stampsBtn = null;
	private Text							pinsSinglePrice = null;

	private UIExperienceBar					experienceBar;

	/// <summary>
	/// When set, back navigation from any step returns to the main menu, and replayed stack
	/// elements show lock buttons instead of edit buttons.
	/// </summary>
	private bool							lockCityAndChallenge = false;
	/// <summary>
	/// Mission passed in through GameSetupChoices as newly unlocked, or undefined when there is
	/// none. It changes the mission carousel offset, triggers the unlock icon animation and opens
	/// the rate popup.
	/// </summary>
	private MissionType						userUnlockedNewMission = MissionType.undefined;

	/// <summary>
	/// Set while the group animates toward hiding the play button, so taps on play are ignored. It
	/// is cleared when the group animates toward showing play.
	/// </summary>
	private bool							blockPlayButton	= false;
	/// <summary>
	/// Start time of the hideable group tween; -1 while idle.
	/// </summary>
	private float							hideableGroupTimestamp	= -1;
	private float							hideableGroupAnimDuration = 1f;

	/// <summary>
	/// Looks up every UI element once by its child name; most later uses check for a missing
	/// element first. It wires the buttons, builds the stack items from elements 1 to 4, and
	/// fetches the user data manager last.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		PostponeDeactivateFrames = 3;

		GameObject guiState = base.gameObject;
		gigyaManager = stateManager.ManagerSystem.Get<GigyaCommunicator>();

		hideableGroup		= UGuiHelper.GetComponentInChild<CanvasGroup>(guiState, "r_HideableGroup");
		carouselRect		= UGuiHelper.GetComponentInChild<RectTransform>(guiState, "r_CarouselContainer");
		chainBG_3 			= GameObjectHelper.FindChildByName(guiState, "r_SelectionChainBG_3");
		chainBG_4 			= GameObjectHelper.FindChildByName(guiState, "r_SelectionChainBG_4");
		friendsGo 			= GameObjectHelper.FindChildByName(guiState, "r_TxtFriend");
		selectionContainer	= UGuiHelper.GetComponentInChild<RectTransform>(		guiState, "r_SelectionStackContainer");

		if (selectionContainer != null)
		{
			// Recorded so ResetGUIVisualState can undo the single-player offset.
			selectionContainerIdentity = selectionContainer.anchoredPosition;
		}

		playButton			= UGuiHelper.GetComponentInChild<RectTransform>(	guiState, "r_BtnPlay");
		titleCarouselType	= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtTitleChoice");
		purchaseRect 		= UGuiHelper.GetComponentInChild<RectTransform>(	guiState, "r_PurchaseButtons"); 
		wingsHolder			= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtDiamonds");
		stampsHolder 		= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtStamps");
		pinsPrice 			= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtPinsBuy");
		pinsSinglePrice 	= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtPinsSingleBuy");
		stampsPrice 		= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtStampsBuy");
		amountOfPowerups   	= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtAmount");
		stockText		   	= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtInStock");
		screenHeader		= UGuiHelper.GetComponentInChild<Text>(				guiState, "r_header");
		missionIconHolder 	= UGuiHelper.GetComponentInChild<Image>(			guiState,"r_ImgMissionIcon");
		experienceBar		= UGuiHelper.GetComponentInChild<UIExperienceBar>(	guiState, "r_ExperienceBar");
		if (experienceBar != null)
		{
			experienceBar.Initialize();
			experienceBar.isStatic = true;
		}

		descriptionCarousel = UGuiHelper.GetComponentInChild<Text>(				guiState, "r_TxtDescription");
		stockHolder			= GameObjectHelper.FindChildByName(					guiState, "r_StockHolder");
		trophee				= GameObjectHelper.FindChildByName(					guiState, "r_ImgTrophe");

		// HIDE PURCHASE ELEMENTS
		if (purchaseRect != null)
		{
			// Scale zero plus inactive is the closed state. AnimatePurchaseGroup(true) tests for
			// it before growing the group.
			purchaseRect.localScale = Vector3.zero;
			purchaseRect.gameObject.SetActive(false);
		}

		// STORE BUTTONS
		pinsBtnSingle		= GameObjectHelper.FindChildByName(				guiState, "r_BtnBuyPinsSingle");
		pinsBtn				= GameObjectHelper.FindChildByName(				guiState, "r_BtnBuyPins");
		stampsBtn			= GameObjectHelper.FindChildByName(				guiState, "r_BtnBuyStamps");

		UGuiHelper.AddOnClickListener(pinsBtn, OnBtnBuyPins, "ButtonBlue", true);
		UGuiHelper.AddOnClickListener(stampsBtn, OnBtnBuyStamps, "ButtonBlue", true);
		UGuiHelper.AddOnClickListener(pinsBtnSingle, OnBtnBuyPinsSingle, "ButtonBlue", true);

		// OTHER BUTTONS
		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(guiState, "r_BtnPlay"), OnBtnPlay, "PlayButton", true);
		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(guiState, "r_BtnPrev"), OnpBtnPrev, "ButtonBlue", true);
		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(guiState, "r_BtnNext"), OnBtnNext, "ButtonBlue", true);
		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(guiState, "r_BtnBack"), OnBtnBack, "ButtonBack", true);
		UGuiHelper.AddOnClickListener(GameObjectHelper.FindChildByName(guiState, "r_BtnShop"), OnBtnShop, "ButtonBlue", true);

		stackItems = new List<StackItem>();
		for(int i=1; i<5; i++)
		{
			AddStackItems("r_SelectionStackElement_" + i, "r_VerticalChain_Toggle_" + i);
		}
		userdataManager	= stateManager.ManagerSystem.Get<UserDataManager>();
	}

	/// <summary>
	/// The order of steps matters. StateData is read before the flags are used, and state is set to
	/// city before any carousel is built, because UpdatePurchaseItem branches on state.
	/// InitSinglePlayerMode may start the friend stack animation, and StackMenuChoices waits for it
	/// to end before replaying the saved city and mission.
	/// </summary>
	protected override void OnActivate()
	{
		base.OnActivate ();

		InitUnlockedNextMission();

		FillCurrency(userdataManager.inventoryController.diamonds, userdataManager.inventoryController.stamps);

		itemsPowerups 	= SelectorItemHelper.GetPowerupSelectorItems(0);
		itemsMissions 	= SelectorItemHelper.GetMissionSelectorItems(0);
		itemsCities 	= SelectorItemHelper.GetCitySelectorItems(0);

		if (ApplicationGlobals.BetaInfo.betaEnabled)
		{
			// Show feedback popup at startup
			FeedbackPopup.Open();
		}

		GameSetupChoices choices = null;
		// When activated with GameSetupChoices, its menu choices replace the stored ones, so
		// menuChoices below and the user data refer to the same object.
		if (StateData != null && StateData is GameSetupChoices)
		{
			choices = (GameSetupChoices)StateData;
			userdataManager.menuChoices = choices.menuChoices;
			lockCityAndChallenge = choices.lockChanges;
		}

		menuChoices = userdataManager.menuChoices;

		state = SelectionState.city;
		// Matched by the removal in OnDeactivate, so reactivation does not register the handler
		// twice.
		userdataManager.inventoryController.OnCurrencyUpdate += OnCurrencyChange;

		stockHolder.SetActive(false);

		if (experienceBar != null)
		{
			experienceBar.gameObject.SetActive(false);
		}

		if (descriptionCarousel != null)
		{
			descriptionCarousel.text = string.Empty;
		}

		InitSinglePlayerMode();

		// With saved choices, the stack is replayed and the carousel opens on the first step not
		// yet chosen. Without them, the city carousel starts fresh.
		if (choices != null)
		{
			StartCoroutine(StackMenuChoices(menuChoices, choices.lockChanges));
			userdataManager.highScoreController.RetreiveHighscoreOfCity();
		} else {
			RebuildCarousel(itemsCities);
			if (carousel != null)
			{
				carousel.PlayIntro();
			}
		}

		// A newly unlocked mission also opens the rate popup, if that state exists in the scene.
		if (userUnlockedNewMission != MissionType.undefined) {
			RateThisAppGuiState r = GameObject.FindObjectOfType<RateThisAppGuiState>();
			if (r != null) {
				r.DirectOpen();
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		userdataManager.inventoryController.OnCurrencyUpdate -= OnCurrencyChange;

		if (ApplicationGlobals.BetaInfo.betaEnabled)
		{
			// Close feedback popup when back is clicked
			BasePopup.CloseCurrent();
		}
	}

	public override void AfterEnterTransition()
	{
		base.AfterEnterTransition ();
		if (carousel != null)
		{
			carousel.NotifyTransitionFinish();
		}
	}

	public override void AfterLeaveTransition()
	{
		base.AfterLeaveTransition();
		ResetGUIVisualState();
	}

	/// <summary>
	/// The direct path goes straight to the main menu. Otherwise the singlePlayer and city steps,
	/// and any locked setup, also leave to the main menu. A later step goes back one step through
	/// OnBtnStackEdit, which does nothing while an animation is busy.
	/// </summary>
	public void GotoPreviousState(bool direct)
	{
		if (direct)
		{
			LorlavanGuiStateTransition.TransiteGuiState<MainMenuState>(this, true, this.name);
		} else if (state == SelectionState.singlePlayer || state == SelectionState.city
		           || lockCityAndChallenge) {
			LorlavanGuiStateTransition.TransiteGuiState<MainMenuState>(this, true, this.name);
		} else {
			OnBtnStackEdit();
		}
	}

	private void InitSinglePlayerMode()
	{
		screenHeader.text = DictionaryManager.Instance.GetText("GameSetupMenuHeader");

		// An empty opponent id means single player: the three-link chain shows, the friend label
		// is hidden and the stack shifts by singlePlayerStackOffset. A null menuChoices takes the
		// other branch, where SetFriendsElement shows "N/A".
		if (menuChoices != null && string.IsNullOrEmpty(menuChoices.opponentGigyaID))
		{
			chainBG_3.SetActive(true);
			chainBG_4.SetActive(false);
			friendsGo.SetActive(false);
			selectionContainer.anchoredPosition += singlePlayerStackOffset;
			screenHeader.text = DictionaryManager.Instance.GetText("GameSetupMenuHeaderSingle");
		} else {
			chainBG_3.SetActive(false);
			chainBG_4.SetActive(true);
			friendsGo.SetActive(true);
			SetFriendsElement();
		}
	}

	private void InitUnlockedNextMission() {
		Jets.Log("InitUnlockedNextMission: " + this.StateData);
		// Reset first, so a value from an earlier activation does not carry over when StateData
		// holds none.
		userUnlockedNewMission = MissionType.undefined;
		if (StateData != null && StateData is GameSetupChoices)
		{
			userUnlockedNewMission = (StateData as GameSetupChoices).userUnlockedNewMission;
		}
	}

	private void OnCurrencyChange(int newDiamonds, int newStamps)
	{
		FillCurrency(newDiamonds, newStamps);

		// Re-runs the focused item's update so its stock and purchase elements match the inventory
		// after the change.
		if (carousel != null)
		{
			UICarousel.Data current = carousel.GetFocused();
			UpdatePurchaseItem(current);
		}
	}

	private void FillCurrency(int pins, int stamps)
	{
		if (wingsHolder != null)
		{
			wingsHolder.text = pins.ToString();
		}
		
		if (stampsHolder != null)
		{
			stampsHolder.text = stamps.ToString();
		}
	}

	private void AddStackItems(string movingContainerName, string toggleContainerName)
	{
		GameObject container = GameObjectHelper.FindChildByName(base.gameObject, movingContainerName);
		GameObject toggle = GameObjectHelper.FindChildByName(base.gameObject, toggleContainerName);
		// Elements are added only when both objects are found. State values are used as indices
		// into this list, so all four pairs must exist for those indices to line up.
		if (container != null && toggle != null)
		{
			stackItems.Add(new StackItem(container.GetComponent<RectTransform>(), toggle.GetComponent<RectTransform>(), this.OnBtnStackEdit));
		}
	}

	/// <summary>
	/// Coroutine that restores saved choices. It hides the carousel and replays each stack element
	/// at half duration, waiting for each to finish before starting the next. StartNextStackAnim
	/// keeps a single index and timestamp, so a second call would take over the first element's
	/// tween partway through.
	/// </summary>
	private System.Collections.IEnumerator StackMenuChoices(UserMenuChoices userMenuChoices, bool lockChoice = false)
	{
		if (userMenuChoices == null)
		{
			yield break;
		}

		if (carouselRect != null)
		{
			carouselRect.gameObject.SetActive(false);
		}

		stackAnimDurationMultiplier = 0.5f;

		while(stackAnimTimestamp != -1)
		{
			yield return null;
		}

		// An undefined city leaves state at city, so the city carousel opens.
		if (userMenuChoices.cityType != CityType.Undefined )
		{
			menuChoices.cityType = userMenuChoices.cityType;
			StartNextStackAnim(1, itemsCities.Find(item => item.key == userMenuChoices.cityType.ToString()).title, lockChoice);

			state = SelectionState.mission;
			while(stackAnimTimestamp != -1)
			{
				yield return null;
			}
		}

		int offset = 0;
		// When a mission was just unlocked, the saved mission is not replayed, and the state stays
		// on mission. The offset becomes the unlocked mission's list index minus one: index 4
		// gives offset 3, and a key missing from the list gives -2.
		if (userUnlockedNewMission == MissionType.undefined) {
			if (userMenuChoices.missionType != MissionType.undefined )
			{
				menuChoices.missionType = userMenuChoices.missionType;
				StartNextStackAnim(2, itemsMissions.Find(item => item.key == userMenuChoices.missionType.ToString()).title, lockChoice);

				state = SelectionState.powerup;
				while(stackAnimTimestamp != -1)
				{
					yield return null;
				}
			}
		} else {
			offset = (itemsMissions.FindIndex(item => item.key == userUnlockedNewMission.ToString()) - 1);
		}

		// Restored before the carousel opens, so stack steps taken later by the user run at full
		// duration.
		stackAnimDurationMultiplier = 1f;

		RebuildAndPlayCarousel(state, offset);

		if (carouselRect != null)
		{
			carouselRect.gameObject.SetActive(true);
		}

		if (carousel != null)
		{
			carousel.PlayIntro();
		}
	}

	/// <summary>
	/// Runs after the leave transition and returns the screen to its initial look. Edit buttons are
	/// hidden and every stack element is reset from index 0. The group is fully visible, the play
	/// button is at scale zero and inactive, and there is no carousel. The purchase group is closed
	/// and the stack container is back at its recorded position. StateData is cleared, so a later
	/// activation without data starts at the city step.
	/// </summary>
	private void ResetGUIVisualState()
	{
		SetStackEditButtons(0, 1, false);
		SetStackToIdenty(0);
		SetHidableGroupState(1, 0);

		DestroyCarousel();

		FadeGo(stockHolder, 1f);
		lockCityAndChallenge = false;

		StateData = null;
		stampsBtn.SetActive(true);
		pinsBtn.SetActive(true);
		pinsBtnSingle.SetActive(true);

		if (purchaseRect != null)
		{
			purchaseRect.localScale = Vector3.zero;
			purchaseRect.gameObject.SetActive(false);
		}

		if (selectionContainer != null)
		{
			selectionContainer.anchoredPosition = selectionContainerIdentity;
		}
	}

	/// <summary>
	/// Both tweens are polled every frame; each does nothing while its timestamp is -1.
	/// </summary>
	void Update()
	{
		UpdateStackAnim();
		UpdateHideableGroupAnim();
	}

	/// <summary>
	/// Busy while the stack tween runs or the carousel is not idle. The hideable group tween is not
	/// counted, and having no carousel counts as idle.
	/// </summary>
	public bool CheckAnimBusy(){
		if (stackAnimTimestamp != -1) {
			return true;
		}
		if (carousel == null){
			return false;
		}
		return carousel.state != UICarousel.State.idle;
	}
	
	#region carousel

	#region items

	/// <summary>
	/// For each step, sets which widgets are visible and rebuilds the carousel from that step's
	/// list, loaded with the given offset. The play step builds no carousel: the one
	/// ChangeSelectorState destroyed stays gone, the chooser group fades out and the play button
	/// appears.
	/// </summary>
	private void RebuildAndPlayCarousel(SelectionState state, int offset)
	{
		switch (state)
		{
			case SelectionState.city:
				experienceBar.gameObject.SetActive(false);
				itemsCities = SelectorItemHelper.GetCitySelectorItems(offset);
				RebuildCarousel(itemsCities);
				StartCoroutine(AnimatePurchaseGroup(false));
				missionIconHolder.gameObject.SetActive(false);
				break;
			case SelectionState.mission:
				experienceBar.gameObject.SetActive(true);
				trophee.SetActive(true);
				stockText.text = DictionaryManager.Instance.GetText("GameOverSinglePlayerPersonalBestLabel");
				itemsMissions = SelectorItemHelper.GetMissionSelectorItems(offset);
				RebuildCarousel(itemsMissions);
				stampsBtn.SetActive(false);
				pinsBtn.SetActive(false);
				pinsBtnSingle.SetActive(true);
				StartCoroutine(AnimatePurchaseGroup(true));
				FadePurchaseElements(0f);
				missionIconHolder.gameObject.SetActive(true);
				break;
			case SelectionState.powerup:
				experienceBar.gameObject.SetActive(false);
				trophee.SetActive(false);
				stockText.text = DictionaryManager.Instance.GetText("BoosterStock");
				itemsPowerups = SelectorItemHelper.GetPowerupSelectorItems(offset);
				RebuildCarousel(itemsPowerups);
				stampsBtn.SetActive(true);
				pinsBtn.SetActive(true);
				pinsBtnSingle.SetActive(false);
				StartCoroutine(AnimatePurchaseGroup(true));
				missionIconHolder.gameObject.SetActive(false);
				FadePurchaseElements(0f);
				FadeGo(stockHolder, 0f);
				break;
			case SelectionState.play:
				AnimateHideableGroup(true);
				StartCoroutine(AnimatePurchaseGroup(false));
				break;
		}

		// Cleared after the per-item updates in RebuildCarousel, so the last item's flag does not
		// linger. The buy buttons return early until an update for a focused item sets it again.
		nextItemPurchasable = false;

		if (carousel != null)
		{
			carousel.PlayIntro();
		}
	}

	/// <summary>
	/// Adds a fresh UICarousel component, clones an image for each item, and runs a first update
	/// for each item with isFirstUpdate true. Those updates branch on state and read
	/// activeSelectorItems, so state must already hold the step being built, and the list is
	/// assigned first.
	/// </summary>
	private void RebuildCarousel(List<GameSetupSelectorItem> items)
	{
		DestroyCarousel();

		activeSelectorItems = items;
		// Reset to true. City items never change it, so in the city step every available item can
		// be chosen.
		nextItemSelectable = true;

		carousel = base.gameObject.AddComponent<UICarousel>();
		carousel.Initialize(this, "r_TxtModeDescription", null, "r_CarouselContainer", OnCarouselSelected);
		carousel.navigateOnFocusedItemTap = true;
		carousel.sortLeftToRight = false;

		for(int i=0; i<items.Count; i++)
		{
			GameSetupSelectorItem selectorItem = items[i];

			LoadAndPositionImage(i, selectorItem.key, selectorItem.imageKey, selectorItem.available, selectorItem.locked, selectorItem.index, selectorItem.title);

			UICarousel.Data addedItem = carousel.AddCarouselItem(selectorItem.key, selectorItem.key, selectorItem.title, null, selectorItem.locked);

			UpdatePurchaseItem(addedItem, true);
		}
	
		// The two scroll callbacks fade the purchase elements, and the single-argument overload
		// refreshes the item that comes into focus.
		carousel.AddAdditionalCallbacks(AnimateScrollOut, AnimateScrollIn, UpdatePurchaseItem);
		carousel.ActivateContent(false);
	}

	/// <summary>
	/// Removes the item objects and the component. The field is nulled either way, so later null
	/// checks skip it.
	/// </summary>
	private void DestroyCarousel()
	{
		if (carousel != null)
		{
			carousel.DestroyCarouselItems();
			Destroy(carousel);
		}
		carousel = null;
	}

	#endregion

	#region visuals

	private void UpdatePurchaseItem(UICarousel.Data target)
	{
		UpdatePurchaseItem(target, false);
	}
	/// <summary>
	/// Refreshes the title, description and purchase widgets for one carousel item, according to
	/// the current step. A null target is ignored.
	/// </summary>
	private void UpdatePurchaseItem(UICarousel.Data target, bool isFirstUpdate)
	{
		if (target == null)
		{
			return;
		}
		GameSetupSelectorItem current = GetSelectorItemByKey(target.key);

		if (titleCarouselType != null)
		{
			titleCarouselType.text = current.title;
		}

		if (state == SelectionState.powerup)
		{
			HandlePowerup(target, current);
		}

		if (state == SelectionState.mission)
		{
			HandleMissionSelection(target, current, isFirstUpdate);
		}

		if (state == SelectionState.city)
		{
			if (descriptionCarousel != null)
			{
				descriptionCarousel.text = current.description;
			}
			experienceBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the mission's best score in the amount label and fills the experience bar from the
	/// mission data. It then picks one of three descriptions: the mission's own text when
	/// selectable; an unlock offer naming the price and the previous mission's objective when
	/// purchasable; or the locked text otherwise.
	/// </summary>
	private void HandleMissionSelection(UICarousel.Data target, GameSetupSelectorItem current, bool isFirstUpdate)
	{
		FadeGo(stockHolder, 1f);
		Sprite missionIcon = null;
		GameSetupSelectorItem selectorItem = GetSelectorItemByKey(current.key);
		MissionType mission = (MissionType)System.Enum.Parse( typeof(MissionType) , selectorItem.key);
		if (amountOfPowerups != null)
		{
			MissionDescriptor desc = MissionLibrary.Instance.GetDescriptor(mission);
			missionIcon = desc.hudIcon;
			int amount = userdataManager.highScoreController.GetHighscoreOfChallenge(mission);
			amountOfPowerups.text = string.Empty + amount;
		}

		int xpPrice = 0;
		// Sets both focus flags and the diamond price used by the single unlock button.
		MissionData data = SelectorItemHelper.GetMissionData(current.key, out nextItemPurchasable, out nextItemSelectable, out xpPrice);
		experienceBar.SetData(data, null, false);
		MissionType prev = MissionLibrary.Instance.GetPreviousMission(mission);

		string prevMission = string.Empty;
		// undefined stands for "no previous mission", so prevMission stays empty for the first
		// mission.
		if (prev != MissionType.undefined ) // Check if there is a previous one
		{
			prevMission += DictionaryManager.Instance.GetText("MissionObjective_" + prev);
		}

		// The first update from RebuildCarousel only sets the bar's data; later updates, such as
		// those on focus change, also show it.
		if (!isFirstUpdate)
		{
			experienceBar.ShowData(null, null);
		}
		experienceBar.gameObject.SetActive(nextItemSelectable);

		if (pinsSinglePrice != null)
		{
			pinsSinglePrice.text = string.Empty + xpPrice;
		}

		if (missionIconHolder != null)
		{
			missionIconHolder.sprite = missionIcon;
		}

		if (descriptionCarousel != null)
		{
			if (nextItemSelectable)
			{
				descriptionCarousel.text = current.description;
			}
			else if (nextItemPurchasable)
			{
				// The array alternates placeholder names and values: the price goes under
				// wingAmount, and the previous mission's objective text goes under missionGoal
				// (empty for the first mission).
				descriptionCarousel.text = DictionaryManager.Instance.GetDynamicText("MissionDescription_CanBeUnlocked", 
				                                                                     new string[]{ "wingAmount", xpPrice.ToString(), "missionGoal", prevMission });
			}
			else
			{
				descriptionCarousel.text = DictionaryManager.Instance.GetText("MissionDescription_Locked");
			}
		}

		if (target.container != null && target.container.gameObject != null)
		{
			ChangeShader(target.container.gameObject, nextItemSelectable);
		}

		// Selectable missions hide the lock icon and others show it. The mission held in
		// userUnlockedNewMission plays the unlock animation instead.
		MissionLockedIconState iconState = nextItemSelectable ? MissionLockedIconState.hidden : MissionLockedIconState.visible;
		if (userUnlockedNewMission == mission) {
			iconState = MissionLockedIconState.animateUnlocked;
		}
		GameSetupUIHelper.SetLockIconToCarouselItem(target.container.gameObject, iconState);

		// The purchase buttons show only when the item is purchasable. The score holder shows only
		// for a mission that is selectable and not purchasable.
		FadePurchaseElements(nextItemPurchasable ? 1f : 0f);
		FadeGo(stockHolder, !nextItemPurchasable && nextItemSelectable ? 1f : 0f);
	}

	/// <summary>
	/// Handles three cases. A missing or unavailable item shows a count of 0. The None item can be
	/// chosen without buying, and its purchase elements are hidden. Any other powerup shows its
	/// prices and stock; it can be bought only while stock is 0 or below, and chosen only while
	/// stock is above 0. For example, stock 2 shows the stock holder with the buttons faded, while
	/// stock 0 shows the buy buttons and greys the item.
	/// </summary>
	private void HandlePowerup(UICarousel.Data target, GameSetupSelectorItem current)
	{
		if (descriptionCarousel != null)
		{
			descriptionCarousel.text = current.description;
		}

		FadeGo(stockHolder, 0f);

		if (current == null || !current.available)
		{
			nextItemPurchasable = false;
			Jets.LogWarning(target.key + " UpdatePurchaseItem null or unavailable! " + current);
			if (amountOfPowerups != null)
			{
				amountOfPowerups.text = string.Empty + 0;
			}
		}
		else if (current.key == PowerUpTypes.None.ToString())
		{
			nextItemPurchasable = false;
			nextItemSelectable = true;
			FadePurchaseElements(0f);
			if (amountOfPowerups != null)
			{
				amountOfPowerups.text = string.Empty + 0;
			}
			Jets.LogWarning(target.key + " UpdatePurchaseItem PowerUpTypes.None");
		}
		else
		{
			nextItemPurchasable = true;
			Jets.Log(target.key + " UpdatePurchaseItem succes!");
			string key = target.key;
			int diamonds = 0;
			int stamps = 0;
			bool diamondsAvailable = false;
			bool stampsAvailable = false;
			
			SelectorItemHelper.GetPricesForSelectorItem(key ,out diamonds, out stamps, out diamondsAvailable, out stampsAvailable);
			int amountInStock = SelectorItemHelper.GetAmountInInventory(key);
			if (amountInStock <= 0)
			{
				nextItemPurchasable = true;
			}
			else
			{
				FadeGo(stockHolder, 1f);
				nextItemPurchasable = false;
			}
			
			if (pinsPrice != null)
			{
				pinsPrice.text = diamonds.ToString();
            }
			
			if (stampsPrice != null)
			{
				stampsPrice.text = stamps.ToString();
            }
			
			if (amountOfPowerups != null)
			{
				amountOfPowerups.text = amountInStock.ToString();
			}

			nextItemSelectable = amountInStock > 0;
			FadePurchaseElements(nextItemPurchasable ? 1f : 0f);
		}

		if (target.container != null && target.container.gameObject != null)
		{
			ChangeShader(target.container.gameObject, nextItemSelectable);
		}
	}

	/// <summary>
	/// Sets _EffectAmount on the image material: 0 for selectable items and 1 for the rest. An
	/// object without an Image is left untouched.
	/// </summary>
	private void ChangeShader(GameObject go, bool isOn)
	{
		Image image = go.GetComponent<Image>();
		if (image != null)
		{
			if(isOn)
			{
				image.material.SetFloat("_EffectAmount", 0f);
			} else {
				image.material.SetFloat("_EffectAmount", 1f);
			}
		}
	}
	#endregion

	#region animations

	/// <summary>
	/// Carousel scroll callback. It fades purchase elements only for an item that can be bought, so
	/// scrolling never reveals buttons for other items.
	/// </summary>
	void AnimateScrollIn(float target)
	{
		if (!nextItemPurchasable)
		{
			return;
		}
		FadePurchaseElements(target);
	}

	void AnimateScrollOut(float target)
	{
		if (!nextItemPurchasable)
		{
			return;
		}
		FadePurchaseElements(target);
	}

	private void FadePurchaseElements(float target)
	{
		FadeGo(purchaseRect.gameObject, target);
	}

	/// <summary>
	/// Changes only the alpha of every Image and Text on the object and its children, keeping their
	/// colors. GetComponentsInChildren without arguments skips inactive children, so they keep
	/// their old alpha.
	/// </summary>
	private void FadeGo(GameObject parent, float alpha)
	{
		if (parent == null)
		{
			return;
		}

		Image[] itemImages 	= parent.GetComponentsInChildren<Image>(); 
		Text[] itemTexts 	= parent.GetComponentsInChildren<Text>();

		foreach(Image img in itemImages)
		{
			Color tempColor = img.color;
			tempColor.a = alpha;
			img.color = tempColor;
		}
		foreach(Text txt in itemTexts)
		{
			Color tempColor = txt.color;
			tempColor.a = alpha;
			txt.color = tempColor;
		}
	}

	#endregion

	#region additional
	/// <summary>
	/// Loads the sprite named by imageKey from Resources, then clones one of the container's first
	/// three children as a template; items from index 3 on reuse child 0. The clone is named after
	/// the item key and the template is deactivated. If loading fails, it logs and returns without
	/// a clone, although the caller still adds the carousel item.
	/// </summary>
	private void LoadAndPositionImage(int i, string itemKey, string imageKey, bool available, bool locked, int numIndex, string title = null)
	{
		string path = imageLoadLocation + "/" + imageKey;
		Object resourceObject = Resources.Load(path, typeof(Sprite));

		if (resourceObject == null)
		{
			Jets.LogError(path + " could not be loaded!");
			return;
		}

		if (! (resourceObject is Sprite))
		{
			Jets.LogError(imageKey + " is not a sprite but a " + resourceObject.GetType().Name);
			return;
		}

		GameObject container 		= GameObjectHelper.FindChildByName(base.gameObject, "r_CarouselContainer");
		Image itemImg		 		= null;
		Image itemImgTarget 		= null;

		GameObject targetGo 		= container.transform.GetChild(i < 3 ? i : 0).gameObject;
		GameObject imgGo 			= (GameObject)Instantiate(targetGo, targetGo.transform.position, targetGo.transform.rotation);
		imgGo.name = itemKey;
		itemImgTarget = targetGo.GetComponent<Image>();
		targetGo.SetActive(false);

		RectTransform containerRect	= imgGo.GetComponent<RectTransform>();
		itemImg 					= imgGo.GetComponent<Image>();

		containerRect.SetParent(container.transform, true);
		containerRect.localScale = new Vector3(1f, 1f, 1f);

		if (!string.IsNullOrEmpty(title))
		{
			Text titleText = UGuiHelper.GetComponentInChild<Text>(imgGo, "r_TxtTitle");
			
			if (titleText != null)
			{
				// A nonzero index is added as a prefix: index 3 with title "Title" gives
				// "3-Title", while index 0 shows the plain title.
				if (numIndex != 0 )
				{
					titleText.text = numIndex + "-" + title;
				}
				else
				{
					titleText.text = title;
				}
			}
		}

		GameObject tempComingSoon = GameObjectHelper.FindChildByName(imgGo, "r_ComingSoon");

		if (tempComingSoon != null)
		{
			tempComingSoon.SetActive(!available);
		}

		// Items from index 3 on start at an x position of twice the screen width instead of the
		// template's position.
		if(i > 2)
		{
			containerRect.position = new Vector3(Screen.width * 2, containerRect.position.y, containerRect.position.z);
		}

		if (itemImg != null)
		{
			itemImg.sprite = (Sprite)resourceObject;
			itemImg.preserveAspect = true;
			UGuiHelper.MigrateImageSettings(itemImgTarget, itemImg);

		} else {
			Jets.Log("Null! ", imgGo);
		}
	}

	#endregion

	#region data

	/// <summary>
	/// Returns the first item with the key, or null when nothing matches or there is no list.
	/// </summary>
	private GameSetupSelectorItem GetSelectorItemByKey(string key)
	{
		if (activeSelectorItems == null)
		{
			return null;
		}
		return activeSelectorItems.Find(item => item.key == key);
	}

	#endregion

	#endregion


	#region Button callbacks

	/// <summary>
	/// Ignored while the play step's group tween is running. It clears only this screen's
	/// menuChoices reference, then always goes straight to the main menu.
	/// </summary>
	void OnBtnBack()
	{
		if (state == SelectionState.play && hideableGroupTimestamp != -1)
		{
			return;
		}
		if (menuChoices != null)
		{
			menuChoices = null;
		}

		GotoPreviousState(true);
	}

	/// <summary>
	/// Next scrolls by -1 and previous by +1, in each case only when TestInputAllowed passes.
	/// </summary>
	void OnBtnNext()
	{
		if (TestInputAllowed())
		{
			carousel.Scroll(-1);
		}
	}

	void OnpBtnPrev()
	{
		if (TestInputAllowed())
		{
			carousel.Scroll(1);
		}
	}

	void OnBtnShop()
	{
		IapShopPopup.OpenPopup("GameSetup");
	}

	/// <summary>
	/// Requires an unblocked play button and non-null menuChoices. A chosen powerup is spent first,
	/// and the game starts only when OnPowerupValidated reports success; with None, the game starts
	/// at once.
	/// </summary>
	void OnBtnPlay()
	{
		if (blockPlayButton)
		{
			return;
		}

		if (menuChoices == null)
		{
			Jets.Log("Menuchoices is null please check!");
			return;
		}

		AudioManager.Instance.NotifyStopMainMenuAudio();

		if (menuChoices != null)
		{
			if (menuChoices.powerupType != PowerUpTypes.None)
			{
				userdataManager.inventoryController.UsePowerup((int)menuChoices.powerupType, OnPowerupValidated);
			}
			else 
			{
				StartCoroutine(GotoGameScene());
			}
		}
		else
		{
			Jets.LogWarning("The menuchoice is null and so we can't start the game sorry!");
		}
	}

	/// <summary>
	/// Buys the focused powerup with diamonds when it is purchasable and no animation is running.
	/// Debug-free mode skips payment. With too few diamonds, offline mode shows a message, while
	/// online mode opens the shop and, if something was bought, calls this method again, which
	/// repeats every check.
	/// </summary>
	public void OnBtnBuyPins()
	{
		if (!nextItemPurchasable)
		{
			return;
		}

		if (CheckAnimBusy()){
			return;		
		}

		UICarousel.Data target = carousel.GetFocused();

		if (target != null)
		{
			OfferItem offerItem = SelectorItemHelper.GetOfferItemFromKey(target.key);
			if (offerItem != null)
			{
				if (userdataManager.debugPowerupsFree)
				{
					this.OnValidationCompleted(true, string.Empty, offerItem);
				} else {
					if (userdataManager.inventoryController.diamonds >= offerItem.diamondPrice)
					{
						userdataManager.inventoryController.PurchasePowerup(offerItem.id, true, (bool succesfull, string errorMessage)=>{ this.OnValidationCompleted(succesfull, errorMessage, offerItem);});
					} else if (UserDataManager.OfflineModusEnabled) {
						ChoicePopup.OpenOkPopup("PurchaseNotEnoughHeader", "PurchaseNotEnoughMessage");
					} else {
						IapShopPopup popup = IapShopPopup.OpenPopup("GameSetup");
						popup.SetStoreListener((boughtSomething) => {
							if (boughtSomething)
							{
								OnBtnBuyPins();
							}
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// The stamps counterpart of OnBtnBuyPins. With too few stamps it only shows a message; there
	/// is no shop fallback. The only difference in the purchase call is the false passed to
	/// PurchasePowerup.
	/// </summary>
	private void OnBtnBuyStamps()
	{
		if (CheckAnimBusy()){
			return;		
		}
		if (!nextItemPurchasable)
		{
			return;
		}

		UICarousel.Data target = carousel.GetFocused();
		
		if (target != null)
		{
			OfferItem offerItem = SelectorItemHelper.GetOfferItemFromKey(target.key);
			if (offerItem != null)
			{
				if (userdataManager.debugPowerupsFree)
				{
					this.OnValidationCompleted(true, string.Empty, offerItem);
				} else {
					if (userdataManager.inventoryController.stamps >= offerItem.stampsPrice)
					{
						userdataManager.inventoryController.PurchasePowerup(offerItem.id, false, (bool succesfull, string errorMessage)=>{ this.OnValidationCompleted(succesfull, errorMessage, offerItem);});
					}
					else
					{
						ChoicePopup.OpenOkPopup("PurchaseNotEnoughHeader", "PurchaseNotEnoughMessage");
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the focused mission for diamonds in the chosen city. When the balance is below
	/// missionData.price, it opens the shop and retries if something was bought.
	/// </summary>
	private void OnBtnBuyPinsSingle()
	{
		if (!nextItemPurchasable)
		{
			return;
		}

		if (CheckAnimBusy()){
			return;		
		}

		UICarousel.Data target = carousel.GetFocused();
		if (target == null)
		{
			return;
		}

		int price = 0;
		MissionData missionData = SelectorItemHelper.GetMissionData(target.key);
		price = missionData.price;
		MissionType mission = missionData.mission;
		if (userdataManager.inventoryController.diamonds >= price)
		{
			userdataManager.xpController.BuyMission(userdataManager.menuChoices.cityType, mission, (bool succesfull, string errorMessage)=>{ this.OnValidationCompleted(succesfull, errorMessage, missionData);});
		}
		else
		{
			IapShopPopup popup = IapShopPopup.OpenPopup("GameSetup");
			popup.SetStoreListener((boughtSomething) => {
				if (boughtSomething)
				{
					OnBtnBuyPinsSingle();
				}
			});
		}
	}

	/// <summary>
	/// On success, marks both the carousel data and the matching mission selector item as unlocked,
	/// plays the unlock sound, and refreshes the item so its description, icon and buttons update.
	/// On failure it returns without a message.
	/// </summary>
	private void OnValidationCompleted(bool succesfull, string errorMessage, MissionData missionData) {
		if (!succesfull) {
			return;
		}
		UICarousel.Data current = carousel.GetFocused();
		current.locked = false;

		GameSetupSelectorItem item = itemsMissions.Find(i => i.key == current.key);
		if (item != null) {
			item.locked = false;
		}
		AudioManager.Instance.PlayUnlockSound(0);
		UpdatePurchaseItem(current);
	}

	/// <summary>
	/// Steps back one stage, showing lock buttons instead of edit buttons when the setup is locked.
	/// </summary>
	void OnBtnStackEdit()
	{
		if (CheckAnimBusy()){
			return;		
		}
		StartCoroutine(ChangeSelectorState(-1, null, lockCityAndChallenge));
	}

	private void OnCarouselSelected(UICarousel.Data current)
	{
		StartCoroutine(OnCarouselSelectedDelayed(current));
	}

	/// <summary>
	/// Waits until no animation is busy. It then accepts the tapped item only if it is available
	/// and nextItemSelectable holds, stores its key as the current step's enum value and advances.
	/// Otherwise it plays the locked sound.
	/// </summary>
	System.Collections.IEnumerator OnCarouselSelectedDelayed(UICarousel.Data current)
	{
		while(CheckAnimBusy())
		{
			yield return null;
		}
		
		GameSetupSelectorItem active = GetSelectorItemByKey(current.key);

		if (active == null)
		{
			yield break;
		}

		if (active.available
		    &&nextItemSelectable)
		{
			if (menuChoices != null)
			{
				switch(state)
				{
				case SelectionState.city:
					menuChoices.cityType = ((CityType)System.Enum.Parse( typeof(CityType) , active.key));
					// For a city, the step advances only inside the callback given to
					// RetreiveHighscoreOfCity. The mission carousel, which shows
					// GetHighscoreOfChallenge values, is therefore built only after that call.
					userdataManager.highScoreController.RetreiveHighscoreOfCity(()=>{
						StartCoroutine(ChangeSelectorState(1, active.title));
					});
					break;
				case SelectionState.mission:
					menuChoices.missionType = ((MissionType)System.Enum.Parse( typeof(MissionType) , active.key));
					StartCoroutine(ChangeSelectorState(1, active.title));
					break;
				case SelectionState.powerup:
					menuChoices.powerupType = ((PowerUpTypes)System.Enum.Parse( typeof(PowerUpTypes) , active.key));
					StartCoroutine(ChangeSelectorState(1, active.title));
					break;
				}
			}
			AudioManager.Instance.PlayAcceptButtonSound();
		}
		else
		{
			AudioManager.Instance.PlayLockedSound();
		}
	}

	/// <summary>
	/// Moves one step in the direction of dir. Going forward animates the stack element at the
	/// current state's index with the chosen title. Going back resets the elements from the
	/// previous one onward and reverses the group tween when leaving play. It then waits for the
	/// carousel outro, destroys the carousel across two frames, changes state and rebuilds. For
	/// example, going back from state value 2 sets edit buttons for index 0, which the loop
	/// starting at 1 never reaches, so all edit buttons are hidden. Elements 1 onward are reset and
	/// the new state is 1.
	/// </summary>
	System.Collections.IEnumerator ChangeSelectorState(int dir, string choice, bool locked = false)
	{
		if (carousel != null)
		{
			carousel.PlayOutro();
		}

		if (dir > 0)
		{	
			StartNextStackAnim((int)state ,choice);
		}
		else
		{
			SetStackEditButtons(((int)state) - 2, 1, locked);
			SetStackToIdenty(((int)state) -1);
			if (state == SelectionState.play)
			{
				AnimateHideableGroup(false);
			}
		}

		if(carousel != null)
		{
			while(carousel.state != UICarousel.State.idle)
			{
				yield return null;
			}
		}

		yield return null;

		DestroyCarousel();

		yield return null;

		
		// State changes only after the old carousel is gone, because the rebuild and its item
		// updates branch on state.
		state = (SelectionState)((int)state + dir);

		RebuildAndPlayCarousel(state, 0);
	}

	void OnPowerupValidated(bool succesfull, string errorMessage)
	{
		if (succesfull)
		{
			StartCoroutine(GotoGameScene());
		}
	}

	/// <summary>
	/// Waits for the end of the frame so ReadPixels copies the fully rendered screen into a
	/// full-screen RGB24 texture. Apply uploads it without mipmaps and marks it no longer readable.
	/// The texture is then handed to the game state as transition data.
	/// </summary>
	System.Collections.IEnumerator GotoGameScene()
	{
		yield return new WaitForEndOfFrame();
		Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		screenshot.Apply(false,true);
		
		TransitionPlayersData data = new TransitionPlayersData();
		data.screenshot = screenshot;
		this.stateManager.SetStateWithData<AmsterdamGameState>(data);
	}

	/// <summary>
	/// Result of a powerup purchase: an error popup on failure, a purchase sound on success.
	/// </summary>
	void OnValidationCompleted(bool succesfull, string errorMessage, OfferItem itemId)
	{
		if (!succesfull)
		{
			ChoicePopup.OpenOkPopup("PurchaseNotValidatedHeader", "PurchaseNotValidatedMessage");
		}
		else {
			AudioManager.Instance.Play(AudioChannelIDX.InterfaceFX, "PowerupPurchase");
		}
	}

	/// <summary>
	/// Writes the opponent's user name onto the first stack element with the usual animation. It
	/// shows "N/A" when there are no choices or no Gigya manager.
	/// </summary>
	void SetFriendsElement()
	{
		string friendlyName = "N/A";
		if (menuChoices != null && gigyaManager != null)
		{
			friendlyName = gigyaManager.GetUserNameById(menuChoices.opponentGigyaID);
		}
		StartNextStackAnim((int)SelectionState.singlePlayer, friendlyName);
	}
	#endregion

	#region Stack visuals
	/// <summary>
	/// Starts the single stack tween for element idx and writes the choice text. Only one index and
	/// timestamp exist, so calling this again while a tween runs moves the tween to the new
	/// element.
	/// </summary>
	void StartNextStackAnim(int idx, string choice, bool isLocked = false)
	{
		stackAnimIdx = idx;
		stackAnimTimestamp = Time.realtimeSinceStartup;

		SetStackEditButtons(stackAnimIdx, 1,isLocked);

		StackItem anim = stackItems[idx];
		if (anim != null)
		{
			if (!string.IsNullOrEmpty(choice) && anim.choiceText != null)
			{
				anim.choiceText.text = choice;
			}
		}
	}

	void UpdateStackAnim()
	{
		if(stackAnimTimestamp != -1)
		{
			// Progress runs from 0 to 1. With duration 1 and multiplier 0.5, 0.25 seconds gives a
			// progress of 0.5.
			float stackAnimTime = Mathf.Clamp01((Time.realtimeSinceStartup - stackAnimTimestamp) / (stackAnimDuration * stackAnimDurationMultiplier));

			StackItem anim = stackItems[stackAnimIdx];
			if(anim.movingContainer != null)
			{
				// Position uses twice the progress, so the move finishes at the halfway point.
				// Alpha uses four times the progress and is full at a quarter, while the toggle
				// scale uses the whole span.
				float t = MathHelper.LerpBounce(Mathf.Clamp01(stackAnimTime * 2), 2, false, true);
				anim.movingContainer.anchoredPosition = Vector3.Lerp(anim.animStartPos, anim.identityPos, t);
				if (anim.canvasGroup != null)
				{
					anim.canvasGroup.alpha = Mathf.Clamp01(stackAnimTime * 4); // Fade in quick so we do not see a visual jump from the prev position.
				}
			} 
			if(anim.toggleContainer != null)
			{
				float scale = MathHelper.LerpBounce(stackAnimTime, 2, false, false);
				anim.toggleContainer.localScale = new Vector3(scale, scale, scale);
			}

			// Clamp01 returns exactly 1 at the end, so this equality test ends the tween and
			// restores the -1 sentinel.
			if(stackAnimTime == 1f)
			{
				stackAnimTimestamp = -1;
			}
		}
	}

	/// <summary>
	/// From startAt upward, shows lock buttons for elements up to currentIdx when locked, or only
	/// the edit button of currentIdx otherwise. With currentIdx 2 and no lock, element 2 shows edit
	/// and elements 1 and 3 do not; when locked, elements 1 and 2 show locks and element 3 does
	/// not. An element without a lock button follows the edit rule instead.
	/// </summary>
	void SetStackEditButtons(int currentIdx, int startAt = 1, bool isLocked = false)
	{
		if (stackItems == null)
		{
			return;
		}

		for (int i = startAt; i < stackItems.Count; i++) {

			if (isLocked && stackItems[i].btnLock != null)
			{
				stackItems[i].btnLock.SetActive(i <= currentIdx);
			} else if (stackItems[i].btnEdit != null) {
				stackItems[i].btnEdit.SetActive(i == currentIdx);
			}
		}
	}

	/// <summary>
	/// Returns the elements from currentIdx on to their start state, ready for StartNextStackAnim:
	/// transparent, at animStartPos, toggle scaled to zero and lock hidden.
	/// </summary>
	void SetStackToIdenty(int currentIdx)
	{
		for(int i = currentIdx; i < stackItems.Count; i++)
		{
			StackItem anim = stackItems[i];
			if(anim.canvasGroup != null)
			{
				anim.canvasGroup.alpha = 0.0f;
			}

			if(anim.movingContainer != null)
			{
				anim.movingContainer.anchoredPosition = anim.animStartPos;
			}

			if(anim.toggleContainer != null)
			{
				anim.toggleContainer.localScale = Vector3.zero;
			}

			if (anim.btnLock)
			{
				anim.btnLock.SetActive(false);
			}
		}
	}
	#endregion

	#region Hiding group visuals

	/// <summary>
	/// Starts the group tween. Showing play unblocks the play button; hiding it blocks the button.
	/// </summary>
	void AnimateHideableGroup(bool targetState)
	{
		hideableGroupTimestamp = Time.realtimeSinceStartup;
		hideableGroupTargetState = targetState;
		blockPlayButton = !targetState;
	}

	/// <summary>
	/// Maps a one-second tween to a value p that runs from 1 to 0 when showing play and from 0 to 1
	/// when hiding it. Group alpha is (p-0.5)*2 and button scale is 1-2p, both clamped, so the two
	/// never show at once. When showing play, the group fades out in the first half and the button
	/// grows in the second; at p 0.25 the alpha is 0 and the scale is 0.5.
	/// </summary>
	void UpdateHideableGroupAnim()
	{
		if (hideableGroupTimestamp != -1)
		{
			float tween = Mathf.Clamp01((Time.realtimeSinceStartup - hideableGroupTimestamp) / hideableGroupAnimDuration); 
			
			float playBtnScale = tween;
			if (hideableGroupTargetState)
			{
				playBtnScale = 1f - playBtnScale;
			}

			if (hideableGroup != null)
			{			
				float groupAlpha = Mathf.Clamp01((playBtnScale - 0.5f) * 2f);
				float btnScale = 1f - Mathf.Clamp01(playBtnScale * 2f);
				SetHidableGroupState(groupAlpha, btnScale);
			}		

			if (tween == 1f)
			{
				hideableGroupTimestamp = -1;
			}
		}
	}

	/// <summary>
	/// The play button's scale is eased with EaseOutQuint, and the button is deactivated at scale 0
	/// so it cannot be tapped while invisible.
	/// </summary>
	void SetHidableGroupState(float groupAlpha, float playBtnScale)
	{
		if (hideableGroup != null)
		{
			hideableGroup.alpha = groupAlpha;
		}
		
		if (playButton != null)
		{
			float scaleT = MathHelper.EaseOutQuint(playBtnScale, 0f, 1f, 1f);
			playButton.localScale = new Vector3(scaleT, scaleT, scaleT);
			playButton.gameObject.SetActive(playBtnScale > 0f);
		}
	}



	/// <summary>
	/// Grows or shrinks the purchase group over about a quarter second, adding four times the
	/// smoothed frame time each frame. It does nothing when the group's active state already
	/// matches the target. The stock holder is switched on and off together with it.
	/// </summary>
	private System.Collections.IEnumerator AnimatePurchaseGroup(bool state)
	{
		if (purchaseRect == null)
			yield break;
		
		if (purchaseRect.gameObject.activeSelf == state )
			yield break;
		
		float lerpT = 0;

		while(lerpT<1)
		{
			lerpT = Mathf.Clamp01(lerpT + Time.smoothDeltaTime * 4);
			float scale = 1f;
			if(state)
			{
				scale = lerpT;
			}
			else
			{
				scale = (1f-lerpT);
			}
			scale = MathHelper.EaseInOutQ(scale, 0f, 1f, 1f);
			purchaseRect.localScale = new Vector3(scale, scale, scale);
			purchaseRect.gameObject.SetActive(scale != 0f);
			stockHolder.gameObject.SetActive(scale != 0f);
			yield return null;
		}
	}
	#endregion
}
