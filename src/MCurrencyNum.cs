/// <summary>
/// Tuning constants: TwoStarsRate, 0.7, is the only float; every other value is an int.
/// </summary>
public static class MCurrencyNum
{
    public const int VIPDAILYREWARD = 300;
    public const int COINREWARD = 100;
    public const float TwoStarsRate = 0.7f;

    public const int UnLockStageCost = 100;
    public const int WATCH_AD_COIN = 20;
    public const int THREE_START_DIAMOND = 5;
}
