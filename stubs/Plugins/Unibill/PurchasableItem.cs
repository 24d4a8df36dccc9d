// Stands in for Unibill's PurchasableItem (Outlinegames): an item of the billing inventory.
public enum PurchaseType { Consumable, NonConsumable, Subscription }

public class PurchasableItem
{
    public readonly string Id;
    public readonly string name;
    public readonly PurchaseType PurchaseType;
    // The store would report the price; this one has no store, so they stay empty.
    public string isoCurrencySymbol = string.Empty;
    public decimal priceInLocalCurrency;

    public PurchasableItem(string id, string name, PurchaseType purchaseType)
    {
        Id = id;
        this.name = name;
        PurchaseType = purchaseType;
    }
}
