/// <summary>
/// The keys MArchiveModule keeps coins and unlocked stages under, in PlayerPrefs and in Easy Save.
/// </summary>
public class BBPCoreDataAccess : ICoreDataAccess
{
    public string GetPFCoinString()
    {
        return MTag.PFBPES3CoinNumber.ToString();
    }

    public string GetPFUnlockStageCountString()
    {
        return MTag.PFBPES3UnlockStageCount.ToString();
    }

    public string GetES3CoinString()
    {
        return MTag.CoinsNumber.ToString();
    }

    public string GetES3UnlockStageCountString()
    {
        return MTag.UnlockStageCount.ToString();
    }
}
