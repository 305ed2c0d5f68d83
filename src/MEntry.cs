using Dalmevia;
using UnityEngine.Purchasing;

/// <summary>
/// The game's entry: registers the game's modules in place of the framework's, creates the game
/// machine and the store, and once launch loading completes enters the gaming scene.
/// </summary>
public class MEntry : VEntry
{
    private int _saveCheckResult;

    /// <summary>
    /// The save is checked before any module reads it: with the restart check after a cloud
    /// archive was applied, else with the open check.
    /// </summary>
    protected override void Initialize()
    {
        IMES3DataCheck check = VArchiveModule.cloudArchiveApplied ? (IMES3DataCheck)new MES3RestartCheckStrategy(new BBPCoreDataAccess()) : new MES3OpenCheckStrategy(new BBPCoreDataAccess());
        VArchiveModule.cloudArchiveApplied = false;
        _saveCheckResult = check.CheckAndBackupES3Data();
        base.Initialize();
    }

    protected override void AddAllModules()
    {
        base.AddAllModules();
        AddModule(new MArchiveModule());
        AddModule(new MUIModule());
        AddModule(new MSceneLoaderModule());
        AddModule(new MSceneModule());
        AddModule(new VMsgHandleModule());
        AddModule(new MDataAssetModule());
        AddModule(new MTimeModule());
        AddModule(new MPromotionModule());
        AddModule(new MTaskModule());
        AddModule(new MObvevanModule());
        AddModule(new MChristmas2018Module());
    }

    protected override VGameMachine CreateGameMachine()
    {
        return new GameMachine();
    }

    protected override VUnityIAP CreateIAP(AppStore targetAppStore = AppStore.NotSpecified)
    {
        return new MGoogleUnityIAP();
    }

    protected override void LaunchComplete()
    {
        // The product sheet is loaded now, so the store can be started.
        iap.RequestInit();
        EnterGamingScene();
    }

    /// <summary>
    /// Loads the gaming scene of scene row 10001 and opens the home panel on it.
    /// </summary>
    public void EnterGamingScene()
    {
        SceneRowData row = V.SheetData<SceneSheetData>().GetRowData(10001);
        V.Launch2Scene(new GamingSceneLoader(), new GamingScene(), row.scenePath, complete =>
        {
            if (complete)
            {
                // The online parameters pace the interstitials.
                MObvevanADModule.InitOnlineParams();
                MADStartLevelModule.InitOnlineParams();
                MADGameOverModule.InitOnlineParams();
                MADGameOverNextModule.InitOnlineParams();
                MADInGameReplayModule.InitOnlineParams();
                MADInGameLeaveModule.InitOnlineParams();
                // The update prompt waits for the home panel, whose opening closes the other panels.
                V.UIModule().OpenPanel<MHomePanel>(false, home =>
                {
                    if (MM.MObvevanModule().CheckAPKVerson())
                    {
                        V.UIModule().OpenPanel<MObvevanVersonPanel>();
                    }
                });
                if (_saveCheckResult != 0)
                {
                    V.UIModule().OpenPanel<MDataErrorPanel>(true, null, new MDataErrorPanel.ErrorCode(_saveCheckResult));
                }
            }
        });
    }
}
