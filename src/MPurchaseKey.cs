/// <summary>
/// Integer keys in two bands, 2000x and 4000x; the values are explicit, not positional.
/// </summary>
public static class MPurchaseKey
{
    public const int REMOVEADKEY = 20001;
    public const int SUPERAIMKEY = 20002;

    public const int WEEK_SUBSCRIPTIONKEY = 40001;
    public const int MONTH_SUBSCRIPTIONKEY = 40002;
    public const int YEAR_SUBSCRIPTIONKEY = 40003;
}
