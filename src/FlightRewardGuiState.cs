/*
 * Shows a flight reward popup for one FlightData entry. When the claim button is pressed, it hides
 * itself, shows the diamond reward in an unlock overlay and cancels that flight's local
 * notification. Open must run before a claim, because OnClaimPressed reads the data that Open
 * stores.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlightRewardGuiState : GuiState
{
	/// <summary>
	/// Colour applied to the destination name before it is placed into the information text.
	/// </summary>
	public Color colorOfDynamicText;

	private Text dynamicText;

	private Text titleText;

	private Text rewardAmountText;

	private FlightData currentData;

	private UnlockOverlayGuiState unlockGuiState;

	/// <summary>
	/// Resources path of the sprite that the unlock overlay shows when the reward is claimed.
	/// </summary>
	private string travelRewarded = "Textures/Interface/TravelRewarded";

	public override void Initialize()
	{
		base.Initialize();
		GameObject go = base.gameObject;
		dynamicText = UGuiHelper.GetComponentInChild<Text>(go, "r_TextRewardInformation");
		titleText = UGuiHelper.GetComponentInChild<Text>(go, "r_TxtRewardTitle");
		rewardAmountText = UGuiHelper.GetComponentInChild<Text>(go, "r_TxtReward");
		UGuiHelper.FindButtonAndAddListener(go, "r_BtnClaim", OnClaimPressed, "ButtonBlue");
		// The overlay is created and initialized once here; OnClaimPressed calls it without a null
		// check.
		unlockGuiState = (UnlockOverlayGuiState)CreateChildState(typeof(UnlockOverlayGuiState));
		if (unlockGuiState != null)
		{
			unlockGuiState.Initialize();
		}
	}

	public void Open(FlightData data)
	{
		// Null data is only logged, so the popup stays closed and any earlier currentData is kept.
		if (data == null)
		{
			Jets.LogError("FlightRewardGuiState.Open ERROR: data null");
			return;
		}
		currentData = data;
		Activate();
		SetVisible(true);
		if (titleText != null)
		{
			titleText.text = DictionaryManager.Instance.GetText("FlightReward_Title");
		}
		if (rewardAmountText != null)
		{
			rewardAmountText.text = DictionaryManager.Instance.GetDynamicText("FlightReward_Reward_Amount", "amount", currentData.checkinReward.diamonds.ToString());
		}
		// The destination is coloured first and then inserted into the localized text under its
		// destination key.
		string arg = ColorHelper.ColoredText(currentData.destinationFull, colorOfDynamicText);
		string dynamicText = DictionaryManager.Instance.GetDynamicText("FlightReward_Reward_Information", "destination", arg);
		if (this.dynamicText != null)
		{
			this.dynamicText.text = dynamicText;
		}
	}

	public void Close()
	{
		SetVisible(false);
	}

	private void OnClosePressed()
	{
		Close();
	}

	private void OnClaimPressed()
	{
		Close();
		// The sprite is loaded at claim time, and the overlay gets the diamond count from the
		// stored check-in reward.
		Sprite icon = Resources.Load<Sprite>(travelRewarded);
		unlockGuiState.Show(string.Empty, "Rewarded", icon, currentData.checkinReward.diamonds);
		LocalNotificationHelper localNotificationHelper = stateManager.ManagerSystem.Get<LocalNotificationHelper>();
		localNotificationHelper.CancelNotificationForFlight(currentData.id);
	}
}
