/// <summary>
/// Holds one event-token string constant, inlined into callers at compile time.
/// </summary>
public static class MAdjustToken
{
    public const string DailyFirstPurchase_token = "YOUR_ADJUST_EVENT_TOKEN";

}
