/// <summary>
/// String error codes; as consts, their values compile into each caller.
/// </summary>
public static class ErrorID
{
    public const string ER001 = "10001";
    public const string ER002 = "10002";
    public const string ER003 = "10003";
    public const string ER004 = "10004";
}
