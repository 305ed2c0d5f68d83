using Dalmevia;
using UnityEngine.Purchasing;

/// <summary>
/// The game's entry: registers the game's modules in place of the framework's, creates the game
/// machine and the store, and once launch loading completes enters the gaming scene.
/// </summary>
public class MEntry : VEntry
{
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
                V.UIModule().OpenPanel<MHomePanel>();
            }
        });
    }
}
