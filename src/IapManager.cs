/*
 * Wraps the Unibill biller so that one purchase runs at a time. Startup subscribes to the biller's
 * events and initialises it, and Purchase stores the caller's handler and context. Each biller
 * outcome then calls that handler and clears the stored state. A completed store purchase is not
 * reported straight away: its receipt goes to the backend together with a diamond amount looked up
 * from the item id, and the handler hears the validated result. Most item lists stay empty until
 * the biller reports success.
 */
using Unibill;
using UnityEngine;

public class IapManager : BaseManager
{
	/// <summary>
	/// Caller object passed back unchanged to the purchase handler and reset to null after each
	/// outcome.
	/// </summary>
	private object currentContext = null;
	private PurchaseHandler purchaseCallback;
	/// <summary>
	/// Holds the completed event between OnPurchased and the backend reply, so that
	/// OnPurchaseValidated can report the item.
	/// </summary>
	private PurchaseEvent succesfullEvent;
	private UserDataManager userManager;
	private BackendManager backendManager;

	public bool isReadyToUse { get; private set; }
	/// <summary>
	/// True from AddCallback until CleanForNextPurchase runs after a cancel, failure, deferral or
	/// backend reply.
	/// </summary>
	public bool purchaseInProgress = false;

	public override void Startup(ManagersSystem managerSystem)
	{
		base.Startup(managerSystem);

		isReadyToUse = false;

		userManager = ManagerSystem.Get<UserDataManager>();
		backendManager = ManagerSystem.Get<BackendManager>();

		// Without the inventory resource, the listeners are never added and the biller is not
		// initialised, so isReadyToUse stays false.
		if (Resources.Load("unibillInventory.json") == null)
		{
			Jets.LogError("You must define your purchasable inventory within the inventory editor!");
			return;
		}

		AddListeners();
		// Readiness arrives later through OnBillerReady, which sets isReadyToUse only on SUCCESS.
		Unibiller.Initialise(null);
	}

	public override void Pause()
	{
	}

	public override void Resume()
	{
	}

	public override void Shutdown()
	{
		RemoveListeners();
	}

	public void RestoreTransactions()
	{
		Unibiller.restoreTransactions();
	}

	public void ClearHistory()
	{
		Unibiller.clearTransactions();
	}

	public PurchasableItem[] Consumables
	{
		get
		{
			// Unlike the other lists, this one is returned without checking isReadyToUse.
			return Unibiller.AllConsumablePurchasableItems;
		}
	}

	public PurchasableItem[] NonCosumables
	{
		get
		{
			if (isReadyToUse)
			{
				return Unibiller.AllNonConsumablePurchasableItems;
			}

			return new PurchasableItem[0];
		}
	}

	public PurchasableItem[] Subscriptions
	{
		get
		{
			if (isReadyToUse)
			{
				return Unibiller.AllSubscriptions;
			}

			return new PurchasableItem[0];
		}
	}

	public PurchasableItem[] AllIaps
	{
		get
		{
			if (isReadyToUse)
			{
				return Unibiller.AllPurchasableItems;
			}
			return new PurchasableItem[0];
		}
	}

	public void Purchase(string identifier, PurchaseHandler callback, object context = null)
	{
		if (purchaseInProgress && isReadyToUse)
		{
			return;
		}
		// The handler is stored right after the purchase is started, and the outcome events read
		// it from there.
		Unibiller.initiatePurchase(identifier, string.Empty);
		AddCallback(callback, context);
	}

	public void Purchase(PurchasableItem item, PurchaseHandler callback, object context = null)
	{
		if (purchaseInProgress && isReadyToUse)
		{
			return;
		}
		Unibiller.initiatePurchase(item, string.Empty);
		AddCallback(callback, context);
	}

	void AddCallback(PurchaseHandler callback, object context)
	{
		purchaseCallback = callback;
		currentContext = context;
		purchaseInProgress = true;
	}

	private void AddListeners()
	{
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;
		Unibiller.onPurchaseCancelled += OnCancelled;
		Unibiller.onPurchaseFailed += OnFailed;
		Unibiller.onPurchaseCompleteEvent += OnPurchased;
		Unibiller.onPurchaseDeferred += OnDeferred;
	}

	private void RemoveListeners()
	{
		Unibiller.onBillerReady -= OnBillerReady;
		Unibiller.onTransactionsRestored -= OnTransactionsRestored;
		Unibiller.onPurchaseCancelled -= OnCancelled;
		Unibiller.onPurchaseFailed -= OnFailed;
		Unibiller.onPurchaseCompleteEvent -= OnPurchased;
		Unibiller.onPurchaseDeferred -= OnDeferred;
	}

	private void OnBillerReady(UnibillState state)
	{
		if (state == UnibillState.SUCCESS)
		{
			isReadyToUse = true;
		}
		Jets.Log("BillerReady called: " + state);
	}

	private void OnTransactionsRestored(bool success)
	{
		Jets.Log("OnTransactionsRestored called: " + success);
	}

	private void OnCancelled(PurchasableItem purchasedItem)
	{
		Jets.Log("OnCancelled called");
		if (purchaseCallback != null)
		{
			purchaseCallback.Invoke(purchasedItem, false, "Purchase canceled", currentContext);
		}
		else
		{
			Jets.Log("Iapmanager OnCancelled called but no listener added");
		}
		CleanForNextPurchase();
	}

	private void OnFailed(PurchasableItem purchasedItem)
	{
		// Each biller error is logged on its own line before the handler is told that the purchase
		// failed.
		UnibillError[] errors = Unibiller.Errors;
		string str = "Errors: \n";
		for (int i = 0; i < errors.Length; i++)
		{
			str += errors[i] + "\n";
		}
		Jets.Log(str);
		Jets.Log("OnFailed called");
		if (purchaseCallback != null)
		{
			purchaseCallback.Invoke(purchasedItem, false, "Failed purchase", currentContext);
		}
		else
		{
			Jets.Log("Iapmanager OnFailed called but no listener added");
		}
		CleanForNextPurchase();
	}

	private void OnDeferred(PurchasableItem purchasedItem)
	{
		Jets.Log("OnDeferred called");
		if (purchaseCallback != null)
		{
			// A deferred purchase reaches the handler as unsuccessful with its own message, and
			// the stored state is cleared as it is for a failure.
			purchaseCallback.Invoke(purchasedItem, false, "Permission asked", currentContext);
		}
		else
		{
			Jets.Log("Iapmanager OnDeferred called but no listener added");
		}
		CleanForNextPurchase();
	}

	private void OnPurchased(PurchaseEvent purchaseEvent)
	{
		Jets.Log("OnPurchased called");
		succesfullEvent = purchaseEvent;

		// An unrecognised item id gives 0, and that amount is still sent to the backend.
		int amount = GetAmountFromPurchaseItem(purchaseEvent.PurchasedItem);

		// The receipt goes to the backend for checking; the handler is called only later, from
		// OnPurchaseValidated.
		backendManager.GrantDiamonds(amount, purchaseEvent.Receipt, OnPurchaseValidated, true);

		AnalyticsHelper.HandlePurchaseSuccesfull(purchaseEvent.PurchasedItem, IapShopPopup.originPopup);
	}

	private void OnPurchaseValidated(BackendManager.ResponseType responseType, object responseData)
	{
		// The cast happens before the success check, so responseData must be a JObject or null
		// even when the call failed.
		Newtonsoft.Json.Linq.JObject data = (Newtonsoft.Json.Linq.JObject)responseData;
		bool everythingOk = responseType == BackendManager.ResponseType.Success;
		bool validated = false;
		string resultMessage = "Validation failed";
		if (purchaseCallback != null)
		{
			if (everythingOk)
			{
				// The inventory is updated only when the call succeeded and the response's
				// validated flag is true; the handler receives that flag as its success value.
				validated = (bool)data["validated"];
				if (validated)
				{
					userManager.inventoryController.ParseResponse(data);
				}
			}
			purchaseCallback.Invoke(succesfullEvent.PurchasedItem, validated, resultMessage, currentContext);
		}
		else
		{
			Jets.Log("Iapmanager OnPurchaseValidated called but no listener added");
		}
		CleanForNextPurchase();
	}

	private void CleanForNextPurchase()
	{
		purchaseCallback = null;
		currentContext = null;
		succesfullEvent = null;
		purchaseInProgress = false;
	}

	public static int GetAmountFromPurchaseItem(PurchasableItem item)
	{
		return GetAmountFromPurchaseId(item.Id);
	}

	public static int GetAmountFromPurchaseId(string itemId)
	{
		// Maps a store id to a pack size from the gameplay settings, so wings_package_medium gives
		// MediumWingsPackAmount; the match is exact and case-sensitive, and any other id is logged
		// and gives 0.
		switch (itemId)
		{
			case "wings_package_small":
				return GlobalGameplaySettings.Values.IAP.SmallWingsPackAmount;
			case "wings_package_medium":
				return GlobalGameplaySettings.Values.IAP.MediumWingsPackAmount;
			case "wings_package_huge":
				return GlobalGameplaySettings.Values.IAP.LargeWingsPackAmount;
		}
		Jets.Log("item id not reconized: " + itemId);
		return 0;
	}

	private PurchasableItem GetItemWithId(string id)
	{
		// Searches AllIaps in order, so it returns null both for unknown ids and before the biller
		// is ready, when that list is empty.
		foreach (PurchasableItem item in AllIaps)
		{
			if (id == item.Id)
			{
				return item;
			}
		}
		return null;
	}
}
