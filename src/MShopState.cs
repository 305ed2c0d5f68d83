/// <summary>
/// isLocked is 0, so an unassigned MShopState reads as locked.
/// </summary>
public enum MShopState
{
    isLocked,
    unLocked,
}
