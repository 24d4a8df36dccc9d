using System;
using System.Collections.Generic;
using BackendCommunication;
using Newtonsoft.Json.Linq;

/// <summary>
/// The user's stamps, diamonds and owned items as the server last reported them, and the power-up
/// offers it sells. Balances change only from a server reply; a purchase is the server's BuyOffer.
/// </summary>
public class InventoryController
{
    BackendManager backend;

    public int stamps;
    public int diamonds;
    public List<InventoryItem> ownedInventoryItems = new List<InventoryItem>();
    public List<OfferItem> buyablePowerups = new List<OfferItem>();

    /// <summary>
    /// Raised with (diamonds, stamps) after each parsed reply.
    /// </summary>
    public event Action<int, int> OnCurrencyUpdate;

    public InventoryController(BackendManager backend)
    {
        this.backend = backend;
    }

    /// <summary>
    /// Reads an inventory reply {stamps, diamonds, items}; the user data reply also carries the
    /// offers.
    /// </summary>
    public void ParseResponse(JObject response)
    {
        InventoryData inventory = response.ToObject<InventoryData>();
        stamps = inventory.stamps;
        diamonds = inventory.diamonds;
        if (inventory.items != null)
        {
            ownedInventoryItems = inventory.items;
        }
        if (response["offers"] != null)
        {
            buyablePowerups = response["offers"].ToObject<List<OfferItem>>();
        }

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate(diamonds, stamps);
        }
    }

    /// <summary>
    /// Takes one owned power-up for the next game. The server takes it off when the game is saved.
    /// </summary>
    public void UsePowerup(int powerupId, ValidationDelegate callback)
    {
        InventoryItem item = ownedInventoryItems.Find(delegate (InventoryItem owned) { return owned.id == powerupId; });
        if (item == null || item.amount <= 0)
        {
            callback(false, "Powerup " + powerupId + " not in inventory");
            return;
        }
        item.amount--;
        callback(true, string.Empty);
    }

    public void PurchasePowerup(int offerId, bool withDiamonds, ValidationDelegate callback)
    {
        backend.BuyOffer(offerId, withDiamonds, delegate (BackendManager.ResponseType responseType, object responseData)
        {
            OnPurchaseComplete(responseType, responseData, callback);
        }, true);
    }

    void OnPurchaseComplete(BackendManager.ResponseType responseType, object responseData, ValidationDelegate callback)
    {
        JObject reply = responseData as JObject;
        if (responseType != BackendManager.ResponseType.Success || reply == null)
        {
            string error = reply != null && reply["error"] != null ? (string)reply["error"] : responseType.ToString();
            Jets.LogWarning("PurchasePowerup refused: " + error);
            callback(false, error);
            return;
        }
        ParseResponse(reply);
        callback(true, string.Empty);
    }
}
