using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wings shop: one button per pack that IapManager's biller offers. A purchase goes through the
/// store and its wings are credited only once the backend has validated the receipt. The store
/// listener hears, when the shop closes, whether anything was bought.
/// </summary>
public class IapShopPopup : BasePopup
{
	public enum ShopState
	{
		Packs,
		Purchasing
	}

	private const string popupIndentifier = "IapShopPopup";

	// Where the shop was last opened from, for the analytics of a purchase.
	public static string originPopup;

	// Raised when a purchase with real money starts, and when it ends without one.
	public static event Action OnRealPurchasePressed;
	public static event Action OnRealPurchaseCanceled;

	private IapManager iapManager;

	private UserDataManager userDataManager;

	private ShopState currentState;

	private Action<bool> storeListener;

	private bool boughtSomething;

	private Text wingsText;

	private GameObject packTemplate;

	public static IapShopPopup OpenPopup(string origin)
	{
		originPopup = origin;
		AnalyticsHelper.HandleOpenIapShop(origin);

		CreateNewPopup(popupIndentifier);

		IapShopPopup popup = (IapShopPopup)GetPopupById(popupIndentifier);
		if (popup != null)
		{
			popup.ShowShop();
		}
		return popup;
	}

	void Awake()
	{
		GameObject goSelf = gameObject;

		iapManager = FindObjectOfType<IapManager>();
		userDataManager = FindObjectOfType<UserDataManager>();

		wingsText = UGuiHelper.GetComponentInChild<Text>(goSelf, "r_TxtWings");
		packTemplate = goSelf.FindChildByName("r_PackTemplate");

		UGuiHelper.FindButtonAndAddListener(goSelf, "r_BtnClose", GotoPreviousState, "ButtonBack");
	}

	public void SetStoreListener(Action<bool> boughtSomething)
	{
		storeListener = boughtSomething;
	}

	/// <summary>
	/// Back closes the shop, and with it the main menu's shop panel when it sits in one. While the
	/// store handles a purchase it waits for the store's answer.
	/// </summary>
	public void GotoPreviousState()
	{
		if (currentState == ShopState.Purchasing)
		{
			return;
		}

		MainMenuState mainMenu = FindObjectOfType<MainMenuState>();
		if (originPopup == "MainMenu" && mainMenu != null)
		{
			mainMenu.CloseChildContainer(false);
		}
		else
		{
			CloseCurrent(popupIndentifier);
		}
	}

	protected void ShowShop()
	{
		packTemplate.SetActive(false);
		if (iapManager != null)
		{
			foreach (PurchasableItem item in iapManager.Consumables)
			{
				AddPack(item);
			}
		}

		if (userDataManager != null && userDataManager.inventoryController != null)
		{
			UpdateWings(userDataManager.inventoryController.diamonds, userDataManager.inventoryController.stamps);
			userDataManager.inventoryController.OnCurrencyUpdate += UpdateWings;
		}

		SwitchState(ShopState.Packs);
	}

	private void AddPack(PurchasableItem item)
	{
		GameObject pack = (GameObject)Instantiate(packTemplate);
		pack.name = "r_BtnBuy_" + item.Id;
		UGuiHelper.SetParent(packTemplate.transform.parent, pack.transform, false);
		pack.SetActive(true);

		Text amountText = UGuiHelper.GetComponentInChild<Text>(pack, "r_TxtAmount");
		if (amountText != null)
		{
			amountText.text = DictionaryManager.Instance.GetDynamicText("IapShop_PackAmount", "amount", IapManager.GetAmountFromPurchaseItem(item).ToString());
		}
		Text priceText = UGuiHelper.GetComponentInChild<Text>(pack, "r_TxtPrice");
		if (priceText != null)
		{
			priceText.text = (item.isoCurrencySymbol + " " + item.priceInLocalCurrency.ToString("0.00")).Trim();
		}

		UGuiHelper.AddOnClickListener<PurchasableItem>(pack, new UIEvent<PurchasableItem>(BuyClicked), item, "ButtonBlue");
	}

	private void UpdateWings(int diamonds, int stamps)
	{
		if (wingsText != null)
		{
			wingsText.text = diamonds.ToString();
		}
	}

	private void SwitchState(ShopState state)
	{
		currentState = state;
		AnalyticsHelper.HandleSwitchTabShop(state);
	}

	private void BuyClicked(PurchasableItem item)
	{
		if (currentState == ShopState.Purchasing || iapManager == null)
		{
			return;
		}

		AnalyticsHelper.HandlePurchaseChoosen(item, originPopup);
		SwitchState(ShopState.Purchasing);
		if (OnRealPurchasePressed != null)
		{
			OnRealPurchasePressed();
		}
		iapManager.Purchase(item, OnPurchaseFinished);
	}

	/// <summary>
	/// IapManager answers once the store has refused the purchase, or once the backend has answered
	/// on its receipt; succesfull means the wings were credited.
	/// </summary>
	private void OnPurchaseFinished(PurchasableItem item, bool succesfull, string message, object arg)
	{
		Jets.Log("IapShopPopup purchase of " + item.Id + " done: " + succesfull + " (" + message + ")");
		if (succesfull)
		{
			boughtSomething = true;
		}
		else if (OnRealPurchaseCanceled != null)
		{
			OnRealPurchaseCanceled();
		}

		if (this != null)
		{
			SwitchState(ShopState.Packs);
		}
	}

	protected override void CleanPopup()
	{
		if (userDataManager != null && userDataManager.inventoryController != null)
		{
			userDataManager.inventoryController.OnCurrencyUpdate -= UpdateWings;
		}

		// Told once, when the shop is gone.
		Action<bool> listener = storeListener;
		storeListener = null;
		if (listener != null)
		{
			listener(boughtSomething);
		}
	}
}
