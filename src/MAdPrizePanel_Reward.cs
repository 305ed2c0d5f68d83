using Dalmevia;

public partial class MAdPrizePanel
{
    /// <summary>
    /// Pays the picked box and counts the video: the first four videos pay the saved top-four
    /// rewards in order, later ones draw from the After5 odds of the sheet row for the player's
    /// login day. The amount is added to the coins.
    /// </summary>
    private void Deal2ProvideReward()
    {
        MArchiveModule archive = V.ArchiveModule<MArchiveModule>();
        int count = archive.MADVideoCount;
        if (count < 4)
        {
            _switchGemRst = archive.GetMADVideoTop4Reawrd()[count];
        }
        else
        {
            int day = MagicSingleton<PlayerBaseData>.Instance.GetLoginDaysInDisk().Length;
            _switchGemRst = MVideoRewardUtil.GetAfter5Reward(MVideoRewardUtil.GetRowDataFromDay(V.SheetData<AdvideoSheetData>(), day));
        }
        archive.AddCoin(_switchGemRst);
        archive.MADVideoCount = count + 1;
    }
}
