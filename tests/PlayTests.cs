using System;
using System.Linq;
using System.Text.RegularExpressions;
using BouncePlayer;
using Dalmevia;
using UnityEngine;
using Xunit;

/// <summary>Playing a level from the player: the board from the level data, aim and shoot by touch, end of turn, save, continue.</summary>
public class PlayTests
{
    static GamingScene Scene { get { return V.SceneMudule().currentScene as GamingScene; } }

    /// <summary>Home, play, and the start panel's play: the level the home screen offers is on the board.</summary>
    static GamePlayer Level(string data = null, int unlocked = 0)
    {
        GamePlayer player = TestGame.Start(data);
        if (unlocked > 0) V.ArchiveModule<MArchiveModule>().UnlockedStageCount = unlocked;
        Assert.Equal("", player.Command("click home_panel(Clone)/play_button"));
        player.Idle();
        player.Command("click gamestart_panel(Clone)/play_button");
        player.Idle();
        return player;
    }

    /// <summary>A drag from (360, 400) in the given direction, in the drag-to-aim style (the default).</summary>
    static void Drag(GamePlayer player, float degrees, float length = 300, float fromY = 400)
    {
        float x = 360 + length * Mathf.Cos(degrees * Mathf.Deg2Rad), y = fromY + length * Mathf.Sin(degrees * Mathf.Deg2Rad);
        player.Command("down 360 " + fromY);
        player.Command(FormattableString.Invariant($"drag {x} {y}"));
        player.Command(FormattableString.Invariant($"up {x} {y}"));
        player.Frames(2); // the shot leaves on the frame after the release
    }

    /// <summary>Runs until the turn has ended: every ball home and the board moved down a row.</summary>
    static void EndOfTurn(GamePlayer player)
    {
        for (int i = 0; i < 300 && !(Scene.ballMgr.isReady && Scene.blockMgr.isReady); i++) player.Frames(10);
    }

    /// <summary>The numbers on the board: "x, y: n" for each block the screen shows.</summary>
    static string[] Board(GamePlayer player)
    {
        return Regex.Matches(player.Screen(), @"block_info_component\(Clone\) at \((.*)\): (-?\d+)").Cast<Match>()
            .Select(m => m.Groups[1].Value + ": " + m.Groups[2].Value).OrderBy(s => s).ToArray();
    }

    static Rigidbody2D[] FlyingBalls()
    {
        return UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.gameObject.layer == (int)GameLayer.ball).ToArray();
    }

    /// <summary>The angle above the horizontal of the first ball under way.</summary>
    static float ShotAngle(GamePlayer player)
    {
        for (int i = 0; i < 20 && !FlyingBalls().Any(b => b.velocity != Vector2.zero); i++) player.Frames(1);
        Vector2 v = FlyingBalls().First(b => b.velocity != Vector2.zero).velocity;
        return Mathf.Atan2(v.y, Mathf.Abs(v.x)) * Mathf.Rad2Deg;
    }

    static BaseBlock[] Blocks()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent != null && t.parent.name == "砖块们的爸爸")
            .Select(t => Scene.blockMgr.GetEntityByTransform<BaseBlock>(t)).Where(b => b != null && !b.isDestroyed).ToArray();
    }

    [Fact]
    public void AShotBreaksABlockAndTheTurnEndsWithTheNextRowDroppedAndTheBoardSaved()
    {
        GamePlayer player = Level();
        Assert.Contains("-1.56, 2.62: 1", Board(player));
        Assert.Contains("1 rows left", player.Screen());

        player.Command("down 360 400");
        player.Command("drag 290 692"); // 103.5 degrees: from the ball at (0, -3.9) to the block at (-1.56, 2.62)
        SpriteRenderer arrow = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Single(s => s.name == "arrow_sprite");
        Assert.InRange(arrow.size.y, 6, 7); // the aim line reaches the block
        player.Command("up 290 692");
        player.Frames(7);
        Assert.Single(FlyingBalls());
        player.Frames(8);
        Assert.Equal(3, FlyingBalls().Length);
        EndOfTurn(player);

        string[] board = Board(player);
        Assert.DoesNotContain("-1.56, 1.84: 1", board); // the block hit, one row lower now
        Assert.Contains("-3.12, 3.40: 1", board); // level row 0 came in at the top, the rest moved down a row
        Assert.Contains("3.12, 1.84: 1", board);
        Assert.Contains("0 rows left", player.Screen());
        Assert.True(Scene.ballMgr.isReady);
        StageBlocksMessage saved = V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility();
        Assert.Equal(1, saved._parentDownCount);
        Assert.True(saved._presentScore >= 10);
        Assert.Equal(Scene.blockMgr.presentScore, saved._presentScore);
    }

    [Fact]
    public void ASavedLevelContinuesAfterANewStart()
    {
        string data = TestGame.NewDataFolder();
        GamePlayer player = Level(data);
        Drag(player, 103.5f);
        EndOfTurn(player);
        string[] board = Board(player);
        int score = Scene.blockMgr.presentScore;

        player = TestGame.Start(data);
        Assert.Contains("Continue", player.Screen());
        Assert.Equal("", player.Command("click home_panel(Clone)/play_button"));
        player.Idle();
        Assert.Equal(board, Board(player));
        Assert.Contains("0 rows left", player.Screen());
        Assert.Equal(score, Scene.blockMgr.presentScore);

        Drag(player, 90);
        EndOfTurn(player);
        Assert.Equal(2, V.ArchiveModule<MArchiveModule>().GetStageMessageFromJsonUtility()._parentDownCount);
    }

    [Fact]
    public void TheGoldAimTrialStartsOnLevelTenWithItsCountdownAndTurnsTheAimLineGold()
    {
        GamePlayer player = Level(null, 10);
        Assert.Contains("Super Aim is yours to try for 10 minutes!", player.Screen());
        Assert.True(MM.MTimeModule().isInSuperAimState);
        Assert.Equal(1, V.ArchiveModule<MArchiveModule>().MGoldAimTryCount);
        Assert.Matches(@"text   09:\d\d", player.Screen());

        player.Command("click superaimtips_panel(Clone)/close_button");
        player.Command("click gamestart_panel(Clone)/play_button");
        player.Idle();
        player.Command("down 360 400");
        player.Command("drag 300 700");
        SpriteRenderer arrow = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Single(s => s.name == "arrow_sprite");
        SpriteRenderer[] line = arrow.transform.parent.GetComponentsInChildren<SpriteRenderer>(true);
        Assert.Equal(4, line.Count(s => ((Color32)s.color).Equals(new Color32(250, 193, 47, 255))));
        player.Command("up 300 700");
        player.Idle();
        Assert.True(Scene.ballMgr.isReady);
    }

    [Fact]
    public void TheAddBallPropOnTheBoardGivesOneMoreBallNextTurn()
    {
        GamePlayer player = Level();
        Assert.Contains("X3", player.Screen());
        Drag(player, 90); // straight up through the prop at (0, 2.62)
        EndOfTurn(player);
        Assert.Equal(4, Scene.ballMgr.ballsCount);
        Assert.Contains("X4", player.Screen());
    }

    [Fact]
    public void LevelDataFillsTheGridFromTheBottomRowUpAndUnreadableDataUnlocksTheNextLevel()
    {
        GamePlayer player = Level();
        // Level 1's rows 2 and 1 (of 10) are the top two of the nine rows shown; row 0 is the one left to come.
        Assert.Equal(new[] { "-1.56, 2.62: 1", "-2.34, 3.40: 1", "-3.12, 2.62: 1", "1.56, 2.62: 1", "2.34, 3.40: 1", "3.12, 2.62: 1" }, Board(player));
        Assert.Contains("1 rows left", player.Screen());

        player = TestGame.Start();
        V.ArchiveModule<MArchiveModule>().UnlockedStageCount = 2;
        LevelInfoRowData level2 = V.SheetData<LevelInfoSheetData>().GetRowData(1002);
        string numbers = level2.numberConfig;
        try
        {
            level2.numberConfig = "1,2";
            player.Command("click home_panel(Clone)/play_button");
            Assert.Equal(3, V.ArchiveModule<MArchiveModule>().UnlockedStageCount);
        }
        finally { level2.numberConfig = numbers; }
    }

    [Fact]
    public void BombsBreakTheirRowOrTheirColumn()
    {
        Level(null, 4);
        BaseBlock rowBomb = Blocks().First(b => b is RowBoomBlock);
        Assert.True(Blocks().Count(b => b.row == rowBomb.row) > 2);
        int others = Blocks().Count(b => b.row != rowBomb.row);
        rowBomb.number = 0;
        Assert.DoesNotContain(Blocks(), b => b.row == rowBomb.row);
        Assert.Equal(others, Blocks().Length);

        for (int i = 0; i < 3; i++) Scene.blockMgr.CreateNextLineBlocks(); // the last level row brings the column bomb
        BaseBlock columnBomb = Blocks().Single(b => b is ColumnBoomBlock);
        others = Blocks().Count(b => b.column != columnBomb.column);
        columnBomb.number = 0;
        Assert.DoesNotContain(Blocks(), b => b.column == columnBomb.column);
        Assert.Equal(others, Blocks().Length);
    }

    [Fact]
    public void NoShotFromATouchReleasedOutsideThePlayBandOrADragInsideTheDeadZoneInEitherStyle()
    {
        GamePlayer player = Level();
        float below = Scene.TopRate * Screen.height - 20; // under the play band, over the prop buttons
        Drag(player, -90, 400 - below); // pressed in the band, released under it
        Drag(player, 90, 40); // shorter than the dead zone
        player.Frames(30);
        Assert.True(Scene.ballMgr.isReady);
        Assert.Empty(FlyingBalls());

        Assert.Equal("", player.Command("click ballctrl_image"));
        Assert.Equal(0, V.ArchiveModule<MArchiveModule>().BallMgrCtrl);
        player.Command("down 360 900");
        player.Command(FormattableString.Invariant($"drag 360 {below}"));
        player.Command(FormattableString.Invariant($"up 360 {below}"));
        player.Frames(30);
        Assert.True(Scene.ballMgr.isReady);
        player.Command("down 360 900"); // the point style aims from the ball at the finger
        player.Command("up 360 900");
        Assert.InRange(ShotAngle(player), 89, 91);
    }

    [Fact]
    public void AFlatDragIsRaisedToTenDegreesALongVolleySpeedsUpAndRecallEndsTheTurn()
    {
        GamePlayer player = Level();
        Drag(player, 0);
        Assert.InRange(ShotAngle(player), 9, 11);
        player.Frames(4 * 60 + 30);
        Assert.Equal(2, Time.timeScale);

        Assert.Equal("", player.Command("click downBall_button"));
        player.Idle();
        Assert.Empty(FlyingBalls());
        Assert.True(Scene.ballMgr.isReady);
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("0 rows left", player.Screen());
    }

    [Fact]
    public void ClearingTheBoardPassesTheLevelAndABlockAtTheFailLineFailsIt()
    {
        GamePlayer player = Level();
        Drag(player, 90);
        EndOfTurn(player);
        Scene.blockMgr.HitAllBlocks(0, true);
        Drag(player, 90);
        player.Idle();
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MOverPanel>()));
        Assert.Equal(2, V.ArchiveModule<MArchiveModule>().UnlockedStageCount);

        player = Level();
        for (int i = 0; i < 8 && !Scene.isFailing; i++)
        {
            Scene.blockMgr.CreateNextLineBlocks();
            player.Frames(60);
        }
        Assert.True(Scene.isFailing);
        Assert.True(V.UIModule().IsPanelOnTop(V.Panel<MRevivePanel>()));
    }
}
