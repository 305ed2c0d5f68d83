/// <summary>
/// Product sheet keys of the one-time purchases, the same as MPurchaseKey's.
/// </summary>
public enum MBuyBirdState
{
    productRemovedAD = 20001,
    productSuperaim = 20002,
}
