// Stands in for Unibill (Outlinegames in-app billing): reports the items of its inventory and answers every purchase unpaid.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Unibill;
using UnityEngine;

namespace Unibill
{
    public enum UnibillError { INVENTORY_MISSING }
}

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchaseEvent
{
    public readonly PurchasableItem PurchasedItem;
    public readonly string Receipt;

    public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
    {
        PurchasedItem = purchasedItem;
        Receipt = receipt;
    }
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    // No purchase here ever waits for someone's permission.
    public static event Action<PurchasableItem> onPurchaseDeferred { add { } remove { } }

    static List<PurchasableItem> items = new List<PurchasableItem>();
    static List<UnibillError> errors = new List<UnibillError>();
    static string approvedReceipt;

    public static PurchasableItem[] AllPurchasableItems
    {
        get { return items.ToArray(); }
    }

    public static PurchasableItem[] AllConsumablePurchasableItems
    {
        get { return items.FindAll(item => item.PurchaseType == PurchaseType.Consumable).ToArray(); }
    }

    public static PurchasableItem[] AllNonConsumablePurchasableItems
    {
        get { return items.FindAll(item => item.PurchaseType == PurchaseType.NonConsumable).ToArray(); }
    }

    public static PurchasableItem[] AllSubscriptions
    {
        get { return items.FindAll(item => item.PurchaseType == PurchaseType.Subscription).ToArray(); }
    }

    public static UnibillError[] Errors
    {
        get { return errors.ToArray(); }
    }

    // Reads the items of Resources "unibillInventory.json" ({"items": [{"id", "name", "purchaseType"}]}) and the
    // runtime items given; the biller is ready on a later frame.
    public static void Initialise(List<PurchasableItem> runtimeItems)
    {
        items = new List<PurchasableItem>();
        errors = new List<UnibillError>();
        TextAsset inventory = Resources.Load("unibillInventory.json") as TextAsset;
        if (inventory == null)
        {
            errors.Add(UnibillError.INVENTORY_MISSING);
        }
        else
        {
            foreach (JObject item in (JArray)JObject.Parse(inventory.text)["items"])
            {
                items.Add(new PurchasableItem((string)item["id"], (string)item["name"], item["purchaseType"].ToObject<PurchaseType>()));
            }
        }
        if (runtimeItems != null)
        {
            items.AddRange(runtimeItems);
        }
        UnibillState state = errors.Count == 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR;
        PluginRunner.NextFrame(() => Raise(onBillerReady, state));
    }

    // Nothing was ever bought, and there is no store to ask.
    public static void restoreTransactions()
    {
        PluginRunner.NextFrame(() => Raise(onTransactionsRestored, false));
    }

    public static void clearTransactions()
    {
    }

    public static void initiatePurchase(string productId, string developerPayload)
    {
        PurchasableItem item = items.Find(known => known.Id == productId);
        initiatePurchase(item ?? new PurchasableItem(productId, productId, PurchaseType.Consumable), developerPayload);
    }

    // Answered on a later frame: an item of the inventory is cancelled (nobody pays), any other fails. Only a purchase
    // that a test approved beforehand completes.
    public static void initiatePurchase(PurchasableItem item, string developerPayload)
    {
        bool known = items.Contains(item);
        string receipt = known ? approvedReceipt : null;
        if (receipt != null)
        {
            approvedReceipt = null;
        }
        PluginRunner.NextFrame(() =>
        {
            if (receipt != null)
            {
                Raise(onPurchaseCompleteEvent, new PurchaseEvent(item, receipt));
            }
            else
            {
                Raise(known ? onPurchaseCancelled : onPurchaseFailed, item);
            }
        });
    }

    // Test-only: the next purchase of an inventory item completes with this receipt. Nothing in the game or the player calls it.
    internal static void TestOnlyApproveNextPurchase(string receipt)
    {
        approvedReceipt = receipt;
    }

    static void Raise<T>(Action<T> handlers, T value)
    {
        if (handlers != null)
        {
            handlers(value);
        }
    }
}
