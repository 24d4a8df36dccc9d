/*
 * Shows the details of one booked flight and its booking reward. Open needs non-null data; it
 * activates the screen, fills localized text from the FlightData, marks the flight as read through
 * the flight controller and, when there is a check-in reward, schedules two local notifications.
 * The claim button closes the panel and shows the unlock overlay with the diamond reward, and
 * OnRewardClaimed is raised once that overlay closes.
 */
using System;
using UnityEngine;

using DG.Tweening;

public partial class FlightInfoGuiState : GuiState
{
	private FlightData currentData;

	private LocalNotificationHelper notificationManager;
	private FlightDataController flightController;

	private UnityEngine.UI.Text informationTxt;
	private UnityEngine.UI.Text initialRewardAmount;
	private UnityEngine.UI.Text secondRewardAmount;

	private UnlockOverlayGuiState unlockGuiState;

	/// <summary>
	/// Raised after the reward overlay closes; it may have no listeners.
	/// </summary>
	public Action OnRewardClaimed;

	/// <summary>
	/// Resources path of the sprite shown in the reward overlay.
	/// </summary>
	private string travelRewarded = "Textures/Interface/TravelRewarded";

	public override void Initialize()
	{
		base.Initialize();

		notificationManager = stateManager.ManagerSystem.Get<LocalNotificationHelper>();

		var dataManager = this.stateManager.ManagerSystem.Get<UserDataManager>();
		flightController = dataManager.flightController;

		GameObject myGo = this.gameObject;

		informationTxt = UGuiHelper.GetComponentInChild<UnityEngine.UI.Text>(myGo, "r_TxtInformation");
		initialRewardAmount = UGuiHelper.GetComponentInChild<UnityEngine.UI.Text>(myGo, "r_TxtInitialReward");

		UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnRemind", OnClaimPressed, "ButtonBlue", true);

		unlockGuiState = CreateChildState(typeof(UnlockOverlayGuiState)) as UnlockOverlayGuiState;
		if (unlockGuiState != null)
		{
			unlockGuiState.Initialize();
		}
	}

	// This is needed to support when the user goes to the info screen, then receives a notification -> and clicks the notification
	// At this point, our GuiStateManager sends a message to activate FlightInfoGuiState, and bring it forward.
	// Then we call this to go the right screen, in this case previous state (FlightReservationsGuiState)
	public void GotoPreviousState()
	{
		Close();
	}

	protected override void OnActivate()
	{
		base.OnActivate();
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	public void Open(FlightData data)
	{
		if (data == null)
		{
			Jets.LogError("FlightInfoGuiState.Open ERROR: data null");
			return;
		}

		// Lets go!
		Activate();

		DoAnimations();

		// currentData has to be set before CreateTextFormat and SetNotificationAndUpdateBackend,
		// because both of them read it.
		currentData = data;
		CreateTextFormat();
		SetVisible(true);

		SetNotificationAndUpdateBackend();
	}

	public void ResetVisuals()
	{
	}

	/// <summary>
	/// Only hides the panel; it does not deactivate the state.
	/// </summary>
	public void Close()
	{
		SetVisible(false);
		ResetVisuals();
	}

	private void CreateTextFormat()
	{
		string date = FlightDataHelper.ParsedDate(currentData.travelDateTime);

		// The destination paragraph and the travel-date paragraph are separated by a blank line.
		string text = DictionaryManager.Instance.GetDynamicText("FlightInfo_Info", new string[] { "destination", currentData.destinationFull }); 
		text += "\n\n";
		text += DictionaryManager.Instance.GetDynamicText("FlightInfo_Initial_Info", new string[] { "date", date });

		informationTxt.text = text;

		// Set our reward amount on the side...
		initialRewardAmount.text = DictionaryManager.Instance.GetDynamicText("FlightReward_Reward_Amount", new string[] { "amount", currentData.bookingReward.diamonds.ToString() }); 
	}

	/// <summary>
	/// The read status is sent for every opened flight, even when no notifications follow.
	/// </summary>
	private void SetNotificationAndUpdateBackend()
	{
		// -- update flightdata backend
		flightController.SetFlightStatus(currentData.hash, "read", null);

		// If we don't have a checkin reward, we don't send any notifications
		if (currentData.checkinReward.reward_id == 0)
		{
			return;
		}

		// Send local notification
		DateTime initialDate = currentData.travelDateTime.AddHours(-24);
		// Worked example: a flight at 18:00 gives the first notification at 18:00 on the previous
		// day and the reminder at 17:00.
		DateTime reminderDate = currentData.travelDateTime.AddHours(-1);

		// Each ID joins its own prefix with the flight id, so the two notifications for one flight
		// get different IDs.
		string idForInitialNotification = LocalNotificationHelper.initialData + currentData.id;
		string idForReminderNotification = LocalNotificationHelper.reminderData + currentData.id;

		DictionaryManager dictionary = DictionaryManager.Instance;
		notificationManager.SendNotification(initialDate, dictionary.GetDynamicText("FlightNotification_Initial_Title", new string[] { "destination", currentData.destinationFull }),
			dictionary.GetText("FlightNotification_Initial_SubTitle"), dictionary.GetText("FlightNotification_Initial_Message"), idForInitialNotification);

		notificationManager.SendNotification(reminderDate, dictionary.GetText("FlightNotification_Reminder_Title"),
			dictionary.GetText("FlightNotification_Reminder_SubTitle"), dictionary.GetText("FlightNotification_Reminder_Message"), idForReminderNotification);
	}

	private void OnClaimPressed()
	{
		this.Close();
		Sprite sprite = Resources.Load<Sprite>(travelRewarded) as Sprite;
		// The overlay shows the booking reward's diamonds, the same amount that CreateTextFormat
		// shows beside the flight details.
		unlockGuiState.Show(string.Empty, "Rewarded", sprite, this.currentData.bookingReward.diamonds);
		// OnRewardShown runs when the overlay closes, not when the button is pressed.
		unlockGuiState.OnScreenClosed += OnRewardShown;
	}

	private void OnRewardShown()
	{
		if (this.OnRewardClaimed != null)
		{
			this.OnRewardClaimed();
		}
	}
}
