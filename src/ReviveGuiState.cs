using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer to fly on after the last life is lost, paid in wings: WingsNeededForRevive for the first
/// revive of a game, WingsIncreaseForRevive more for each next one. Declining, or letting the
/// countdown run out, answers no.
/// </summary>
public class ReviveGuiState : GuiState
{
	public float countDownTime = 5f;

	private Action<bool> listener;

	private Text priceTxt;

	private Text countdownTxt;

	private Button acceptBtn;

	private int revivesBought;

	private int price;

	private float timeOpen;

	private bool isOpen;

	public override void Initialize()
	{
		base.Initialize();

		GameObject myGo = gameObject;
		priceTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtPrice");
		countdownTxt = UGuiHelper.GetComponentInChild<Text>(myGo, "r_TxtCountdown");
		acceptBtn = UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnAccept", OnAcceptPressed, "ButtonBlue");
		UGuiHelper.FindButtonAndAddListener(myGo, "r_BtnDecline", OnDeclinePressed, "ButtonBlue");

		SetVisibleOnActivate = false;
		SetVisible(false);
	}

	public void SetListener(Action<bool> listener)
	{
		this.listener = listener;
	}

	public void Open()
	{
		price = GlobalGameplaySettings.Values.IAP.WingsNeededForRevive + revivesBought * GlobalGameplaySettings.Values.IAP.WingsIncreaseForRevive;
		timeOpen = 0f;
		isOpen = true;

		if (priceTxt != null)
		{
			priceTxt.text = DictionaryManager.Instance.GetDynamicText("Revive_Price", "amount", price.ToString());
		}
		if (acceptBtn != null)
		{
			// Too few wings: only declining is left.
			acceptBtn.interactable = GetWingsAvailable() >= price;
		}

		SetVisible(true);
		transform.SetAsLastSibling();
		StartCoroutine(CountDown());
	}

	private IEnumerator CountDown()
	{
		while (isOpen && timeOpen < countDownTime)
		{
			if (countdownTxt != null)
			{
				countdownTxt.text = Mathf.CeilToInt(countDownTime - timeOpen).ToString();
			}
			yield return null;
			timeOpen += Time.deltaTime;
		}

		if (isOpen)
		{
			Choose(false);
		}
	}

	/// <summary>
	/// The wings owned plus those collected in this game, which reach the inventory when the game
	/// is saved.
	/// </summary>
	private int GetWingsAvailable()
	{
		int wings = GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.wingsCollected;
		UserDataManager dataManager = stateManager.ManagerSystem.Get<UserDataManager>();
		if (dataManager != null && dataManager.inventoryController != null)
		{
			wings += dataManager.inventoryController.diamonds;
		}
		return wings;
	}

	private void OnAcceptPressed()
	{
		if (!isOpen || GetWingsAvailable() < price)
		{
			return;
		}

		// Paid from the wings this game hands in when it is saved, so the server takes them off.
		GameplayAccesPoint.Instance.gameSessionDataController.playerGameSession.wingsCollected -= price;
		revivesBought++;
		Choose(true);
	}

	private void OnDeclinePressed()
	{
		if (isOpen)
		{
			Choose(false);
		}
	}

	private void Choose(bool revived)
	{
		isOpen = false;
		AnalyticsHelper.HandleRevive(revived, timeOpen, countDownTime, revived ? price : 0);
		SetVisible(false);

		if (listener != null)
		{
			listener(revived);
		}
	}
}
