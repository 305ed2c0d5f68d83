/// <summary>
/// Payment contract taking either a product id or a redemption code as strings.
/// </summary>
public interface IPaySDK
{
    void Pay(string productId);
    void UseRedemptionCode(string redemptionCode);

}
