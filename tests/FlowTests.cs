/*
 * Walks a game through level select, the game start panel, the level, revive, pause, props and the
 * result panel, steering by button paths and checking the top panel, the archive and the screen
 * text. Click sends a "click" command, fails the test unless the answer is empty, then Settle runs
 * frames until the screen text stops changing, so the next step sees the panels opened.
 * StartFirstLevel reaches level 1 through the stage and level lists and presses play;
 * StartSecondLevel restarts that scene on level 2 and presses play again. BlockReachesFailLine
 * calls the scene's fail-line handler directly and settles rather than idling, so a revive
 * countdown is still running.
 */
using System.Linq;
using BouncePlayer;
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The panels around a level: level select, result, revive, pause and the prop buttons. A level is ended through the
/// calls the game itself makes when the last block breaks (Deal2FinishedGame) or a block reaches the fail line.
/// </summary>
public class FlowTests
{
    /// <summary>
    /// Full paths from the entry object; the later stage rows share the first row's path and a
    /// shortened play path picks the last level item, while these full paths land on the first.
    /// </summary>
    const string FirstStageRow = "entry(Clone)/stage_panel_canvas/stage_panel(Clone)/slider_recttransform/rect2_recttransform/stage_comp(Clone)/enter_button";
    const string FirstLevel = "entry(Clone)/challenge_panel_canvas/challenge_panel(Clone)/scroll_scrollrect/Viewport/Content/item_chall_comp(Clone)/play_button";
    /// <summary>
    /// The prop buttons share this path; a "#4" suffix picks the fourth of them.
    /// </summary>
    const string FirstProp = "entry(Clone)/game_panel_canvas/game_panel(Clone)/downarea_recttransform/idel_recttransform/btn_prop_comp(Clone)/use_button";

    /// <summary>
    /// Read anew on each use.
    /// </summary>
    static MArchiveModule Archive { get { return V.ArchiveModule<MArchiveModule>(); } }

    static void Click(GamePlayer player, string path)
    {
        // An empty answer means the command was carried out; any other text fails the test here.
        Assert.Equal("", player.Command("click " + path));
        Settle(player);
    }

    // Runs until the screen holds still for a few frames (panels loaded and opened); quicker than Idle.
    static void Settle(GamePlayer player)
    {
        string last = null;
        // still counts reads equal to the one before; the first read compares with null, so the
        // earliest exit is after three reads, 45 frames, with the text unchanged twice, and after
        // 60 rounds, 900 frames, it returns without failing.
        for (int still = 0, i = 0; still < 2 && i < 60; i++)
        {
            player.Frames(15);
            string now = player.Screen();
            still = now == last ? still + 1 : 0;
            last = now;
        }
    }

    static GamingScene StartFirstLevel(GamePlayer player)
    {
        Click(player, "home_panel(Clone)/stage_button");
        player.Idle(); // the pages slide to the current stage, touches held meanwhile
        Click(player, FirstStageRow);
        Click(player, FirstLevel);
        Click(player, "gamestart_panel(Clone)/play_button");
        // The scene behind the game start panel; play has been pressed, so the level is running.
        return (GamingScene)V.SceneMudule().currentScene;
    }

    // Level 2 has rows enough for two revives, each clearing the lowest three rows.
    static GamingScene StartSecondLevel(GamePlayer player)
    {
        GamingScene scene = StartFirstLevel(player);
        // Index 1 is level 2, key 1002 in the pass test; StartGame brings back the game start
        // panel, which needs settling and its own play press.
        scene.StartGame(BlockMgrType.stageBlockMgr, MM.MDataAssetModule().levelInfoDataList[1].key);
        Settle(player);
        Click(player, "gamestart_panel(Clone)/play_button");
        return scene;
    }

    // A block touches the fail line. Settle, not Idle: Idle would run the revive countdown out.
    static void BlockReachesFailLine(GamePlayer player, GamingScene scene)
    {
        // The first active Collider2D on layer 11 is passed in; First throws if there is none.
        scene.EntityContactFailLine(Object.FindObjectsOfType<Collider2D>().First(c => c.gameObject.layer == 11 && c.gameObject.activeInHierarchy));
        Settle(player);
    }

    static bool OnTop<T>() where T : VPanel, new() { return V.UIModule().IsPanelOnTop(V.Panel<T>()); }

    [Fact]
    public void LevelSelectStartsAnUnlockedLevelAndRefusesALockedOne()
    {
        GamePlayer player = TestGame.Start();
        Click(player, "home_panel(Clone)/stage_button");
        player.Idle();
        string stages = player.Screen();
        // The screen text shows the unlocked share, and a locked button carries a " (disabled)"
        // suffix.
        Assert.Contains("1/30", stages);
        Assert.Contains(FirstStageRow + " (disabled)", stages); // the later rows, locked, share the first row's path
        // A short quick drag turns no page; reopened after a page turn, the list is back on the current page.
        RectTransform pages = (RectTransform)VEntry.instance.transform.Find("stage_panel_canvas/stage_panel(Clone)/slider_recttransform");
        float current = pages.anchoredPosition.x;
        // A 20-unit drag from x 360 to 380; the commands' answers are not checked.
        foreach (string step in new[] { "down 360 100", "drag 380 100", "up 380 100" }) player.Command(step);
        player.Idle();
        Assert.Equal(current, pages.anchoredPosition.x);
        // The right button does turn a page, so the equality after reopening shows the list went
        // back.
        Click(player, "stage_panel(Clone)/right_button");
        Assert.NotEqual(current, pages.anchoredPosition.x);
        Click(player, "stage_panel(Clone)/back_button");
        Click(player, "home_panel(Clone)/stage_button");
        player.Idle();
        Assert.Equal(current, pages.anchoredPosition.x);
        Click(player, FirstStageRow);
        Assert.Contains("0 / 9", player.Screen());
        Click(player, "item_chall_comp(Clone)/play_button"); // the end of the path picks the last item, level 3
        Assert.True(OnTop<MChallengePanel>());
        Click(player, FirstLevel);
        Assert.True(OnTop<MGameStartPanel>());
        GamingScene scene = (GamingScene)V.SceneMudule().currentScene;
        // 1001 is level 1's stage key.
        Assert.Equal(1001, scene.blockMgr.stageKey);
        Assert.Contains("Level 1", player.Screen());
        // After a 3-star pass the reopened list shows the row's new share of stars.
        Click(player, "gamestart_panel(Clone)/play_button");
        // 400 points and a finish give three stars, 3 of the row's 9 (shown as 0 / 9 before),
        // which the reopened list shows as 33%.
        scene.blockMgr.CalculateCrashedScore(400, Vector3.zero);
        scene.Deal2FinishedGame();
        player.Idle();
        Click(player, "over_panel(Clone)/back_button");
        Click(player, "home_panel(Clone)/stage_button");
        player.Idle();
        Assert.Contains("33%", player.Screen());
    }

    [Fact]
    public void PassingALevelGivesStarsScoreAndUnlockAndNextStartsTheNextLevel()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartFirstLevel(player);
        // 400 is enough for three stars on level 1; the fresh game then holds 5 coins, the pass
        // reward, and two unlocked stages.
        scene.blockMgr.CalculateCrashedScore(400, Vector3.zero);
        scene.Deal2FinishedGame();
        player.Idle(); // the stars show one by one, then the reward
        Assert.True(OnTop<MOverPanel>());
        Assert.Equal(3, Archive.GetStageStarsByIndexFormJson(1));
        Assert.Equal(400, Archive.GetStageScoreByIndexFormJson(1));
        Assert.Equal(2, Archive.UnlockedStageCount);
        Assert.Equal(5, Archive.GameCoin);
        Assert.Contains("+5", player.Screen());
        Click(player, "over_panel(Clone)/right_button");
        // The scene's block manager now holds level 2's key.
        Assert.Equal(1002, scene.blockMgr.stageKey);
        Assert.Contains("Level 2", player.Screen());
    }

    [Fact]
    public void FailingOffersAVideoReviveThenLosingShowsTheResultPanelAndReplay()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartSecondLevel(player);
        // The count before the revive, so only videos added after it are checked, whatever the
        // list held already.
        int videos = AndroidDevice.Videos.Count;
        BlockReachesFailLine(player, scene);
        Assert.True(OnTop<MRevivePanel>());
        Click(player, "revive_panel(Clone)/video_button");
        Assert.Equal("relive", AndroidDevice.Videos.Skip(videos).Single());
        // ReviveState rises by one per revive: 2 after this video revive, 3 after the coin revive
        // in the later test, and back to 1 when the level is replayed.
        Assert.Equal(2, scene.blockMgr.ReviveState);
        Assert.False(scene.isFailing);
        Assert.True(OnTop<MGamePanel>());

        BlockReachesFailLine(player, scene);
        // The second fail is declined: the result offers replay but no next button, and level 2
        // gets no unlock and no stars.
        Click(player, "revive_panel(Clone)/close_button");
        Assert.True(OnTop<MOverPanel>());
        string result = player.Screen();
        Assert.Contains("over_panel(Clone)/left_button", result);
        Assert.DoesNotContain("over_panel(Clone)/right_button", result);
        Assert.Equal(1, Archive.UnlockedStageCount);
        Assert.Equal(0, Archive.GetStageStarsByIndexFormJson(2));
        Click(player, "over_panel(Clone)/left_button");
        Assert.True(OnTop<MGameStartPanel>());
        Assert.Equal(1, scene.blockMgr.ReviveState);
    }

    [Fact]
    public void PauseContinuesTogglesSoundRestartsAndGoesHome()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartFirstLevel(player);
        Click(player, "pause_button");
        Assert.True(OnTop<MPausePanel>());
        Assert.Equal(0f, Time.timeScale);
        Click(player, "pause_panel(Clone)/sound_button");
        Assert.Equal(0f, V.AudioModule().effect_volume);
        Click(player, "pause_panel(Clone)/sound_button");
        Assert.Equal(1f, V.AudioModule().effect_volume);
        Click(player, "pause_panel(Clone)/right_button");
        Assert.True(OnTop<MGamePanel>());
        Assert.Equal(1f, Time.timeScale);

        // A restart from pause counts as one more play.
        int plays = Archive.PlayChallengeTrack;
        Click(player, "pause_button");
        Click(player, "pause_panel(Clone)/left_button");
        Assert.True(OnTop<MGameStartPanel>());
        Assert.Equal(plays + 1, Archive.PlayChallengeTrack);

        Click(player, "gamestart_panel(Clone)/play_button");
        Click(player, "pause_button");
        Click(player, "pause_panel(Clone)/back_button");
        Assert.True(OnTop<MHomePanel>());
        Assert.Contains("Continue", player.Screen());
    }

    [Fact]
    public void APropIsTakenFromInventoryThenPaidWithCoinsElseTheShopOpens()
    {
        GamePlayer player = TestGame.Start();
        // One owned ChangeBlocks prop, whose button shows "X 1".
        Archive.AddPropBtnCount(1, MPropBtnUtil.KEYOnChangeBlocks);
        GamingScene scene = StartFirstLevel(player);
        Assert.Contains("X 1", player.Screen()); // the owned prop's button shows, with its count
        // The fourth prop lowers every block's number by its row's percentage (50).
        BaseBlock[] blocks = Object.FindObjectsOfType<Transform>().Where(t => t.parent != null && t.parent.name == "砖块们的爸爸")
            .Select(t => scene.blockMgr.GetEntityByTransform<BaseBlock>(t)).Where(b => b != null && !b.isDestroyed).ToArray();
        // Every block set to 9 and 40 coins in hand: the fourth prop brings each block to 4 and
        // takes all 40 coins.
        foreach (BaseBlock b in blocks) b.number = 9;
        Archive.GameCoin = 40;
        Click(player, FirstProp + "#4");
        Assert.All(blocks, b => Assert.Equal(4, b.number));
        Assert.Equal(0, Archive.GameCoin);

        // The plain path picks the first prop button, the owned one.
        Button prop = player.FindButton(FirstProp).GetComponent<Button>();
        Archive.GameCoin = 100;
        // The owned prop is used up first: its count goes from 1 to 0, the coins stay at 100 and
        // the button stops being interactable.
        Click(player, FirstProp);
        Assert.Equal(0u, Archive.GetPropBtnCount(MPropBtnUtil.KEYOnChangeBlocks));
        Assert.Equal(100, Archive.GameCoin);
        Assert.False(prop.interactable);

        prop.interactable = true; // as the next turn's idle buttons are
        // With none owned, the next use costs 30 coins: 100 becomes 70.
        Click(player, FirstProp);
        Assert.Equal(70, Archive.GameCoin);

        prop.interactable = true;
        // At 29 coins, one short of 30, the shop opens and nothing is taken.
        Archive.GameCoin = 29;
        Click(player, FirstProp);
        Assert.True(OnTop<MShopPanel>());
        Assert.Equal(29, Archive.GameCoin);
    }

    [Fact]
    public void ALaterReviveCostsCoinsByTheReviveCountAndOpensTheShopWhenShort()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartSecondLevel(player);
        BlockReachesFailLine(player, scene);
        Click(player, "revive_panel(Clone)/video_button");
        BlockReachesFailLine(player, scene);
        // The third fail offers only a coin revive, priced at 300.
        string revive = player.Screen();
        Assert.Contains("300", revive);
        Assert.DoesNotContain("revive_panel(Clone)/video_button", revive);

        Archive.GameCoin = 299;
        Click(player, "revive_panel(Clone)/currency_button");
        Assert.True(OnTop<MShopPanel>());
        Assert.Equal(299, Archive.GameCoin);
        // Back from the shop; 30 frames later the revive panel is on top again.
        Assert.Equal("", player.Command("back"));
        player.Frames(30);
        Assert.True(OnTop<MRevivePanel>());

        // Exactly 300 buys it: coins reach 0 and ReviveState becomes 3.
        Archive.GameCoin = 300;
        Click(player, "revive_panel(Clone)/currency_button");
        Assert.Equal(0, Archive.GameCoin);
        Assert.Equal(3, scene.blockMgr.ReviveState);
        Assert.True(OnTop<MGamePanel>());
    }

    [Fact]
    public void StarsFollowTheShareOfTheThreeStarScoreAndTheBestIsKept()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartFirstLevel(player);
        // Without a best score the three-star score is 11 a block; two stars from 70% of it.
        LevelInfoRowData level = MM.MDataAssetModule().levelInfoDataList[0];
        // For example, 20 blocks give 20 × 11 × 0.7 = 154, so a score of 154 gets two stars and
        // 153 gets one.
        int twoStars = Mathf.CeilToInt(level.blockCount * 11 * 0.7f);
        Assert.Equal(0, level.bestScore);
        // The same level twice, first at the two-star score and then one below; the archive keeps
        // the 2 stars and the better score, and neither run pays coins.
        foreach (int score in new[] { twoStars, twoStars - 1 })
        {
            scene.blockMgr.CalculateCrashedScore(score, Vector3.zero);
            scene.Deal2FinishedGame();
            Settle(player);
            string result = player.Screen();
            Assert.Contains("over_panel(Clone)/left_button", result);
            Assert.Contains("over_panel(Clone)/right_button", result);
            // The stars the run itself shows (each after the one before it, 0.4 s apart).
            player.Frames(30);
            MOverPanelView view = Object.FindObjectOfType<MOverPanelView>();
            Assert.Equal(score < twoStars ? 1 : 2, new[] { view.star1_image, view.star2_image, view.star3_image }.Count(i => i.gameObject.activeSelf));
            Assert.Equal(2, Archive.GetStageStarsByIndexFormJson(1));
            Click(player, "over_panel(Clone)/left_button");
            // A level played before offers play or an extra ball for a video.
            Click(player, "gamestart_panel(Clone)/play2_button");
        }
        Assert.Equal(twoStars, Archive.GetStageScoreByIndexFormJson(1));
        Assert.Equal(0, Archive.GameCoin);
    }

    [Fact]
    public void AfterTheLastLevelNextGoesHomeAndPlayStartsTheLastLevelAgain()
    {
        GamePlayer player = TestGame.Start();
        GamingScene scene = StartFirstLevel(player);
        // Unlock all 30 levels and restart the scene on the last one, index 29.
        Archive.UnlockedStageCount = 30;
        scene.StartGame(BlockMgrType.stageBlockMgr, MM.MDataAssetModule().levelInfoDataList[29].key);
        Settle(player);
        Click(player, "gamestart_panel(Clone)/play_button");
        // Finished with no score added; next then raises the unlocked count to 31 and goes home,
        // as there is no level 31.
        scene.Deal2FinishedGame();
        Settle(player);
        Click(player, "over_panel(Clone)/right_button");
        Assert.Equal(31, Archive.UnlockedStageCount);
        Assert.True(OnTop<MHomePanel>());
        Assert.Contains("Level 30", player.Screen());
        // Play from home starts index 29 again.
        Click(player, "home_panel(Clone)/play_button");
        Assert.Equal(MM.MDataAssetModule().levelInfoDataList[29].key, scene.blockMgr.stageKey);
        Assert.True(OnTop<MGameStartPanel>());
    }
}
