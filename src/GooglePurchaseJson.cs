/// <summary>
/// Struct of eight string fields; even time, state and renewal flag are text.
/// </summary>
public struct GooglePurchaseJson
{
    public string autoRenewing;
    public string orderId;
    public string packageName;
    public string productId;
    public string purchaseTime;
    public string purchaseState;
    public string developerPayload;
    public string purchaseToken;
}
