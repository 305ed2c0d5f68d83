/*
 * Drives the game's progress features end to end: tasks, daily gift, video rewards, skins,
 * profile, settings and save repair. Each test starts a game through TestGame, clicks through
 * panels by path, and checks both the screen text and the values the archive module holds. Tests
 * that restart use a folder from TestGame.NewDataFolder, so the second Start reads the save the
 * first one wrote. Archive is looked up again on every access, so after a restart it refers to the
 * new game's module. Screen text has its carriage returns stripped so expected strings can use
 * "\n" alone.
 */
using System;
using System.IO;
using System.Linq;
using BouncePlayer;
using Dalmevia;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Tasks, daily gift, free-gem videos, ball skins, profile and settings, and the save checks (jobs 11-15, 20).</summary>
public class ProgressTests
{
    static MArchiveModule Archive { get { return V.ArchiveModule<MArchiveModule>(); } }

    /// <summary>Taps the button under the row-th visible cell of a list (cells share one path, so the player can't pick one).</summary>
    static void Tap(string content, int row, string button)
    {
        // content is a path below the entry object. Only active cells that hold the named button
        // count, so row indexes the visible list, and a row past the end throws.
        Transform list = VEntry.instance.transform.Find(content);
        Transform[] cells = Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(c => c.gameObject.activeSelf && c.Find(button) != null).ToArray();
        // Pointer.Click reports whether the click landed, and the test fails at once if it did
        // not.
        Assert.True(Pointer.Click(cells[row].Find(button).gameObject));
    }

    static string Click(GamePlayer player, string path)
    {
        TestGame.Click(player, path);
        // Stripping "\r" lets the expected strings match the screen on any line-ending convention.
        return player.Screen().Replace("\r", "");
    }

    static void OpenSkinShop(GamePlayer player)
    {
        Click(player, "home_panel(Clone)/shop_button");
        Click(player, "shop_panel(Clone)/skinshop_button");
    }

    /// <summary>Opens the home panel again, as coming back to it from a level does, so it reads the save anew.</summary>
    static void ReopenHome(GamePlayer player)
    {
        // Idling between the close and the open lets the close complete before the panel is built
        // again.
        V.UIModule().ClosePanel<MHomePanel>();
        player.Idle();
        V.UIModule().OpenPanel<MHomePanel>();
        player.Idle();
    }

    /// <summary>Level 1 from home to its end: every block broken and the three-star score, ended as the game ends it.</summary>
    static void PassTheFirstLevelWithThreeStars(GamePlayer player)
    {
        GamingScene scene = TestGame.StartLevel(player);
        var level = (BaseStageBlockMgr)scene.blockMgr;
        // Every block is broken first, and the two frames let the breaks be processed before the
        // score is set.
        level.HitAllBlocks(0, true);
        player.Frames(2);
        // Credits 10 points per block, so a level with 20 blocks would get 200 points, the amount
        // this helper treats as the three-star score.
        level.CalculateCrashedScore(level.stageRowdata.blockCount * 10, Vector3.zero);
        scene.Deal2FinishedGame();
        player.Idle();
    }

    /// <summary>
    /// Paths below the entry object, passed to Tap to pick a task row or a skin cell.
    /// </summary>
    const string TaskRows = "task_panel_canvas/task_panel(Clone)/scroll_scrollrect/Viewport/Content";
    const string SkinCells = "shop_panel_canvas/shop_panel(Clone)/skin_scrollrect/Viewport/Content";

    [Fact]
    public void PassingALevelWithThreeStarsCountsInTheTasksAndAClaimPaysAndMovesToTheNextSubtask()
    {
        GamePlayer player = TestGame.Start();
        PassTheFirstLevelWithThreeStars(player);
        ReopenHome(player);

        string tasks = Click(player, "home_panel(Clone)/task_button");
        // Three stars from level 1 show as 3 of the 5-star task, and the pass-level task is
        // complete at 1/1.
        Assert.Contains("Collect 5 stars\n  text   3/5", tasks);
        Assert.Contains("Pass level 1\n  text   1/1", tasks);
        Assert.Matches("Break 50 blocks\n  text   [1-9][0-9]*/50", tasks);
        int coins = Archive.GameCoin;
        // Row 1 is the pass-level task, and claiming it pays 20 coins and moves the task on to
        // subtask 20002.
        Tap(TaskRows, 1, "act_button");
        player.Idle();
        Assert.Equal(coins + 20, Archive.GameCoin);
        Assert.Contains("+20", player.Screen());
        Assert.Equal(20002, MM.MTaskModule().GetPassLevelTask().preTaskData.key);
    }

    [Fact]
    public void DailyGiftPaysTodaysCoinsOnceItsAdBonusGoesThroughTheRewardedVideoAndTheNextDayPaysTheNextReward()
    {
        GamePlayer player = TestGame.Start();
        Click(player, "home_panel(Clone)/daily_button");
        // Collecting starts from 0 coins and pays 20, and the video bonus pays another 20, which
        // makes 40.
        string gift = Click(player, "dailyGift_panel(Clone)/collect_button");
        Assert.Equal(20, Archive.GameCoin);
        Assert.Contains("dailyGift_panel(Clone)/collect_button (disabled)\n  text   Collected", gift);
        gift = Click(player, "dailyGift_panel(Clone)/video_button");
        Assert.Equal(40, Archive.GameCoin);
        Assert.Contains("+20", gift);
        Assert.Contains("dailyGift_panel(Clone)/video_button (disabled)", gift);

        // Moving the last login back a day makes the next collect count as day two, which pays 30
        // (40 + 30 = 70).
        Archive.DailyLoginDate = DateTime.Now.AddDays(-1);
        V.UIModule().ClosePanel<MDailyGiftPanel>();
        ReopenHome(player);
        Click(player, "home_panel(Clone)/daily_button");
        Click(player, "dailyGift_panel(Clone)/collect_button");
        Assert.Equal(2, Archive.DailyLoginTrack);
        Assert.Equal(40 + 30, Archive.GameCoin);
    }

    [Fact]
    public void FreeGemVideoOpensAPrizeBoxThatPaysTheSavedRewardAndCountsTheVideo()
    {
        GamePlayer player = TestGame.Start();
        Click(player, "home_panel(Clone)/video_button");
        Click(player, "freegems_panel(Clone)/watch_button");
        // The middle box pays the first saved top-four reward, so the coin total equals that
        // value.
        Click(player, "adprize_panel(Clone)/middle_button");
        Assert.Equal(Archive.GetMADVideoTop4Reawrd()[0], Archive.GameCoin);
        Assert.Equal(1, Archive.MADVideoCount);
        // After the reward effect, the opened box shows disabled with the amount paid.
        string boxes = Click(player, "adprize_panel(Clone)/goteffect_button");
        Assert.Contains("middle_button (disabled)\n  text   x" + Archive.GameCoin, boxes);
    }

    [Fact]
    public void ABallSkinUnlocksWithEnoughCoinsIsSelectedAndTheBallsChange()
    {
        GamePlayer player = TestGame.Start();
        // A coin reward first (the market's "+500"), which the ball reward below must not show.
        Click(player, "home_panel(Clone)/rate_market_button");
        Click(player, "gotoMarket_panel(Clone)/rate_button");
        Click(player, "giftTips_panel(Clone)/close_button");
        OpenSkinShop(player);
        // With 250 coins, the second skin costs 200 and leaves 50 as the test expects.
        Archive.GameCoin = 250;
        Tap(SkinCells, 1, "select_button");
        player.Idle();
        string unlocked = player.Screen().Replace("\r", "");
        Assert.Contains("You got a reward", unlocked);
        Assert.DoesNotContain("+500", unlocked);
        Assert.DoesNotContain("text   200\n", unlocked); // the unlocked skin shows no price
        Assert.Equal(50, Archive.GameCoin);
        Assert.True(Archive.IsUnlockedBall(10002));
        Assert.Equal(10002, Archive.PrecentBallKey);
        // Switching between skins already owned changes the selection and costs no coins.
        Tap(SkinCells, 0, "select_button");
        Assert.Equal(10001, Archive.PrecentBallKey);
        Tap(SkinCells, 1, "select_button");
        Assert.Equal(10002, Archive.PrecentBallKey);
        Assert.Equal(50, Archive.GameCoin);
        V.UIModule().ClosePanel<MShopPanel>();
        player.Idle();
        Click(player, "home_panel(Clone)/play_button");
        Click(player, "gamestart_panel(Clone)/play_button");
        // Once the level starts, the balls built for it use the selected skin's object names.
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("ball_orange"));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("ball_white"));
    }

    [Fact]
    public void ProfileShowsTheProgressAndSoundAndMusicStayOffAfterARestart()
    {
        // The second Start below uses the same folder, so it must find both the progress and the
        // audio settings that were saved.
        string data = TestGame.NewDataFolder();
        GamePlayer player = TestGame.Start(data);
        PassTheFirstLevelWithThreeStars(player);
        Click(player, "over_panel(Clone)/back_button");
        Archive.GameCoin = 123;
        string profile = Click(player, "home_panel(Clone)/player_button");
        Assert.Contains("Levels unlocked\n  text   2/", profile);
        Assert.Contains("Stars\n  text   3/90", profile);
        Assert.Contains("Coins\n  text   123", profile);
        Click(player, "player_panel(Clone)/back_button");
        Click(player, "home_panel(Clone)/setting_button");
        // Music is turned off first, and the sound click's screen is then expected to show Sound
        // as Off.
        Click(player, "setting_panel(Clone)/music_button");
        Assert.Contains("Sound\n  button entry(Clone)/setting_panel_canvas/setting_panel(Clone)/sound_button\n  text   Off",
            Click(player, "setting_panel(Clone)/sound_button"));

        player = TestGame.Start(data);
        // After the restart, both volumes and the playing music source must load as 0.
        Assert.Equal(0f, V.AudioModule().music_volume);
        Assert.Equal(0f, V.AudioModule().effect_volume);
        Assert.Equal(0f, V.AudioModule().currentMusic.sources.volume);
        Assert.Contains("Stars\n  text   3/90", Click(player, "home_panel(Clone)/player_button"));
        Click(player, "player_panel(Clone)/back_button");
        Assert.Contains("text   Off\n  text   Sound", Click(player, "home_panel(Clone)/setting_button"));
    }

    [Fact]
    public void ABrokenSaveOpensTheDataErrorPanelAtStart()
    {
        string data = TestGame.NewDataFolder();
        TestGame.Start(data);
        Archive.GameCoin = 50;
        // Writing plain text over the save file makes the next Start unable to read it.
        File.WriteAllText(Path.Combine(data, "SaveFile.es3"), "not a save");
        string screen = TestGame.Start(data).Screen().Replace("\r", "");
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MDataErrorPanel>()));
        Assert.Contains("The save could not be read", screen);
        // The home panel is still built under the error panel.
        Assert.Contains("[home_panel_canvas]", screen);
    }

    [Fact]
    public void AClaimedTaskMovesToItsNextSubtaskKeepingItsProgressAndItsGoButtonLeadsToWhereItIsDone()
    {
        GamePlayer player = TestGame.Start();
        // Exactly the 200-coin skin price, so buying it leaves 0 and the claimed task's 20 coins
        // are the whole balance.
        Archive.GameCoin = 200;
        OpenSkinShop(player);
        Tap(SkinCells, 1, "select_button");
        V.UIModule().ClosePanel<MShopPanel>();
        player.Idle();
        Assert.Contains("Claim\n  text   + 20\n  text   Unlock 1 ball skins\n  text   1/1", Click(player, "home_panel(Clone)/task_button"));
        Tap(TaskRows, 3, "act_button");
        player.Idle();
        Assert.Equal(20, Archive.GameCoin);
        // The next subtask carries over the one skin already owned, so it reads 1/2 and cannot be
        // claimed yet.
        Assert.Contains("Go\n  text   + 50\n  text   Unlock 2 ball skins\n  text   1/2", player.Screen().Replace("\r", ""));
        Assert.False(MM.MTaskModule().GetUnlockSkinTask().IsCanGetReward());
        // Clicking the same row's button now acts as Go, opens the shop and spends nothing.
        Tap(TaskRows, 3, "act_button");
        player.Idle();
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MShopPanel>()));
        Assert.Equal(20, Archive.GameCoin);
    }

    [Fact]
    public void TheFifthVideoGivesTheDailyPropAndFifteenVideosCloseTheOffer()
    {
        GamePlayer player = TestGame.Start();
        int prop = Archive.MADDailyPropKey;
        uint props = Archive.GetPropBtnCount(prop);
        // Setting the count to 4 makes the next video the fifth, which pays the daily prop instead
        // of coins.
        Archive.MADVideoCount = 4;
        Click(player, "home_panel(Clone)/video_button");
        Click(player, "freegems_panel(Clone)/watch_button");
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MAdPropPrizePanel>()));
        Assert.Equal(props + 1, Archive.GetPropBtnCount(prop));
        Assert.Equal(5, Archive.MADVideoCount);
        Assert.Equal(0, Archive.GameCoin);

        // Fifteen videos are expected to hide the home video button once home reads the save
        // again.
        Archive.MADVideoCount = 15;
        V.UIModule().ClosePanel<MAdPropPrizePanel>();
        ReopenHome(player);
        Assert.DoesNotContain("home_panel(Clone)/video_button", player.Screen());
    }

    [Fact]
    public void TooFewCoinsForASkinShowTheTipAndUnlockNothing()
    {
        GamePlayer player = TestGame.Start();
        // One coin below the 200 price, so nothing may change.
        Archive.GameCoin = 199;
        OpenSkinShop(player);
        Tap(SkinCells, 1, "select_button");
        player.Idle();
        Assert.Contains("Not enough coins", player.Screen());
        Assert.Equal(199, Archive.GameCoin);
        Assert.False(Archive.IsUnlockedBall(10002));
        Assert.Equal(10001, Archive.PrecentBallKey);
    }

    [Fact]
    public void AfterAGameTheSaveIsBackedUpAndAtStartLostProgressIsRepairedFromTheBackup()
    {
        string data = TestGame.NewDataFolder();
        GamePlayer player = TestGame.Start(data);
        Archive.UnlockedStageCount = 5;
        Archive.GameCoin = 300;
        Click(player, "home_panel(Clone)/play_button");
        Click(player, "gamestart_panel(Clone)/play_button");
        ((GamingScene)V.SceneMudule().currentScene).Deal2OverGame();
        player.Idle();
        Assert.Equal(5, ES3.Load("UnlockStageCount", "SaveFile.es3.bac", 0));

        // Lowers the values in the main save below the backup, and the next Start must report the
        // unreadable save and restore 5 and 300 from the backup.
        ES3.Save("UnlockStageCount", 1);
        ES3.Save("CoinsNumber", 0);
        string screen = TestGame.Start(data).Screen();
        Assert.Contains("The save could not be read", screen);
        Assert.Equal(5, ES3.Load<int>("UnlockStageCount"));
        Assert.Equal(300, ES3.Load<int>("CoinsNumber"));
    }
}
