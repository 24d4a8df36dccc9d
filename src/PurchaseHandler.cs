/// <summary>
/// Purchase callback with the PurchasableItem, a success flag, message text and untyped arg.
/// </summary>
public delegate void PurchaseHandler(PurchasableItem item, bool succesfull, string message, object arg);
