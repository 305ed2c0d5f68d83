/// <summary>
/// Four string getters: coin and unlock-stage count, each in PF and ES3 forms.
/// </summary>
public interface ICoreDataAccess
{
    string GetPFCoinString();
    string GetPFUnlockStageCountString();
    string GetES3CoinString();
    string GetES3UnlockStageCountString();
}
