/*
 * Player statistics panel. DoStart caches the view and the two atlas sprites for the bound and
 * unbound account states, and hooks the back and restore buttons. Each Open recomputes progress
 * counters from the data asset module, the sheet data and the archive, and writes them as
 * "done/total" strings. UpdateLanguage fills the fixed labels separately. UpdateUserInfo picks the
 * name text and sprite from the archive's platform binding, so the sprites loaded in DoStart must
 * exist before Open runs.
 */
using UnityEngine;
using Dalmevia;
using UnityEngine.UI;

/// <summary>
/// 玩家界面
/// </summary>
public class MPlayerPanel : MPanel
{
    /// <summary>
    /// Shown when the archive holds both a bind platform name and an id; _loginOutSp is used
    /// otherwise.
    /// </summary>
    private Sprite _loginedSp;
    private Sprite _loginOutSp;

    private MPlayerPanelView MV;

    public MPlayerPanel() : base("player_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MPlayerPanelView>();
        _loginedSp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_id_a");
        _loginOutSp = V.Pool<VAtlasPool>().GetSprite(EAtlasType.Game_Atlas.ToString(), "btn_id_b");

        MV.back_button.onClick.AddListener(OnClose);
        MV.restore_button.onClick.AddListener(OnRestore);
    }

    public override void DoDestroy()
    {
        if (MV != null)
        {
            MV.back_button.onClick.RemoveListener(OnClose);
            MV.restore_button.onClick.RemoveListener(OnRestore);
        }
        base.DoDestroy();
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
        var totalLevelCount = MM.MDataAssetModule().levelInfoDataList.Count;
        var totalUnlockedLevel = V.ArchiveModule<MArchiveModule>().UnlockedStageCount;
        var totalStarCount = V.ArchiveModule<MArchiveModule>().GetAllStarsCount();
        var totalStage = MM.MDataAssetModule().StageSplitList.Count;
        var totalSuccessStage = 0;
        var totalBall = V.SheetData<BallSheetData>(string.Empty).key2RowDataDict.Count;
        var totalSuccessBall = V.ArchiveModule<MArchiveModule>().UnlockedBalls.Length;
        MV.msg11_text.text = totalUnlockedLevel + "/" + totalLevelCount;
        // Each level counts for at most three stars, so with 40 levels and 57 stars earned this
        // shows "57/120".
        MV.msg21_text.text = totalStarCount + "/" + (totalLevelCount * 3);
        MV.msg31_text.text = totalSuccessStage + "/" + totalStage;
        MV.msg41_text.text = totalSuccessBall + "/" + totalBall;
        MV.msg51_text.text = string.Empty + V.ArchiveModule<MArchiveModule>().GameCoin;

        UpdateUserInfo();
    }

    public override void UpdateLanguage()
    {
        MV.msg10_text.text = VTools.GetLanguageText(116001);
        MV.msg20_text.text = VTools.GetLanguageText(116002);
        MV.msg30_text.text = VTools.GetLanguageText(116003);
        MV.msg40_text.text = VTools.GetLanguageText(116004);
        MV.msg50_text.text = VTools.GetLanguageText(116008);

        MV.restore_text.text = VTools.GetLanguageText(116006);

        MV.title_text.text = VTools.GetLanguageText(116007);
    }

    /// <summary>
    /// A back press takes the same path as the back button: it plays the click sound and closes
    /// this panel.
    /// </summary>
    public override void OnPressBack()
    {
        base.OnPressBack();
        OnClose();
    }


    private void OnClose()
    {
        V.AudioModule().Play(10003);
        V.UIModule().ClosePanel<MPlayerPanel>();
    }

    private void OnRestore()
    {
        // When IAP is ready this path only logs. When it is not ready, an error tip opens with a
        // fixed sprite at 85x85.
        if (V.IAP().inited)
        {
            Debug.Log("开始恢复存档");
        }
        else
        {
            V.UIModule().OpenPanel<MErrorTipPanel>(false, null, new ErrorTipArgs(VTools.GetLanguageText(112005), V.Pool<VAtlasPool>().GetSprite(EAtlasType.OhterUI_Atlas.ToString(), "img_regret_expression"), new Vector2(85, 85)));
            return;
        }
    }


    private void OnLogin()
    {
    }

    private void UpdateUserInfo()
    {
        // The account counts as unbound if either field is empty. A bound account with an empty
        // GetFBName result still shows the default text, but with the bound sprite.
        if (string.IsNullOrEmpty(V.ArchiveModule().bind_platform_name) || string.IsNullOrEmpty(V.ArchiveModule().bind_platform_id))
        {
            MV.player_text.text = VTools.GetLanguageText(116021);
            MV.player_image.sprite = _loginOutSp;
        }
        else
        {
            var fbName = V.Module<MArchiveModule>().GetFBName();
            if (string.IsNullOrEmpty(fbName))
            {
                MV.player_text.text = VTools.GetLanguageText(116021);
            }
            else
            {
                MV.player_text.text = fbName;
            }
            MV.player_image.sprite = _loginedSp;
        }
    }
}
