/// <summary>
/// Explicit values keep Coin at 0 and Ball at 1 regardless of order.
/// </summary>
public enum EGiftType
{
    Coin = 0,
    Ball = 1,
}
