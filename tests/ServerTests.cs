/*
 * Starts the servers program as a child process on a free loopback port and points the game's
 * server hosts at it through `STANDIN_HOSTS`. xUnit shares one `ServersStandIn` across all
 * `ServerTests`, so the stats log builds up, and tests compare against a count taken first. The
 * tests cover the server time read at start and on resume, the level statistics the server
 * receives, cloud save upload and download, and refused empty account values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Dalmevia;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>The servers stand-in on a free local port for these tests (built with them: Tests.csproj references it),
/// with STANDIN_HOSTS pointing every server host the code names at it. Closing its standard input stops it.</summary>
public class ServersStandIn : IDisposable
{
    readonly Process _server;
    public readonly string Data = TestGame.NewDataFolder(), Hosts;

    public ServersStandIn()
    {
        // Binding to port 0 lets the OS choose a free port. The probe is stopped so the server
        // process can bind that port itself.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string local = "=127.0.0.1:" + port;
        Hosts = "wechatlogin.example" + local + ",pvp.example" + local + ",203.0.113.10:9993" + local + ",saves.example" + local;
        // Three levels up from the test output directory is the tests project folder.
        string tests = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../.."));
        var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        // `Servers.dll` is taken from the same relative output path under `stubs/Servers` as the
        // tests' own build output.
        start.ArgumentList.Add(Path.Combine(tests, "../stubs/Servers", Path.GetRelativePath(tests, AppContext.BaseDirectory), "Servers.dll"));
        start.ArgumentList.Add(port.ToString());
        start.Environment["STANDIN_SERVER_DATA"] = Data;
        _server = Process.Start(start);
        // Blocks until the server's first output line says it is listening, so no test reaches it
        // before it accepts.
        Assert.Contains("listening", _server.StandardOutput.ReadLine());
        Environment.SetEnvironmentVariable("STANDIN_HOSTS", Hosts);
    }

    public string[] Stats()
    {
        string log = Path.Combine(Data, "stats.log");
        // A missing log means no statistic has been received yet, which gives an empty array.
        return File.Exists(log) ? File.ReadAllLines(log) : new string[0];
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("STANDIN_HOSTS", null);
        // Closing standard input stops the server. If it is still running after five seconds, it
        // is killed.
        _server.StandardInput.Close();
        if (!_server.WaitForExit(5000)) _server.Kill();
    }
}

public class ServerTests : IClassFixture<ServersStandIn>
{
    readonly ServersStandIn _servers;
    public ServerTests(ServersStandIn servers) { _servers = servers; }

    [Fact]
    public void ServerTimeIsReadAtStartAndAgainOnResume()
    {
        int answers = 0;
        DateTime last = DateTime.MinValue;
        // Counts every server time answer and keeps the last one.
        Action<DateTime> onTime = t => { answers++; last = t; };
        MGetServerTime.onUpdateServerTimeCallBack += onTime;
        try
        {
            BouncePlayer.GamePlayer player = TestGame.Start();
            Assert.True(answers > 0);
            // The first answer must fall within a minute of the local clock.
            Assert.True(Math.Abs((last - DateTime.Now).TotalMinutes) < 1);
            answers = 0;
            player.Command("pause");
            player.Command("resume");
            player.Frames(30);
            // Pausing and resuming must trigger exactly one new read within 30 frames.
            Assert.Equal(1, answers);
        }
        finally { MGetServerTime.onUpdateServerTimeCallBack -= onTime; }
    }

    [Fact]
    public void LevelFailAndFinishSendTheirStatisticsWithThePlayCount()
    {
        BouncePlayer.GamePlayer player = TestGame.Start();
        // A baseline count, because earlier tests in the class may already have sent stats.
        int sent = _servers.Stats().Length;
        GamingScene scene = StartLevel(player);
        scene.Deal2OverGame();
        player.Idle();
        string[] stats = _servers.Stats();
        Assert.Equal(sent + 1, stats.Length);
        Assert.Contains("stcs_type=2&i_param1=1&", stats.Last());
        // `i_param4` is 2 for this failed level; the finish below expects 1.
        Assert.Contains("&i_param4=2&", stats.Last());
        Assert.Contains("&i_param11=1&", stats.Last());

        // `Start` returns the same `GamePlayer`, so the earlier `player` still drives the
        // restarted game.
        scene = StartLevel(TestGame.Start());
        var level = (BaseStageBlockMgr)scene.blockMgr;
        // Scores ten points per block; for example, 20 blocks give 200, which `i_param3` must then
        // carry.
        level.CalculateCrashedScore(level.stageRowdata.blockCount * 10, Vector3.zero);
        scene.Deal2FinishedGame();
        player.Idle();
        Assert.Equal(sent + 2, _servers.Stats().Length);
        Assert.Contains("&i_param3=" + level.stageRowdata.blockCount * 10 + "&i_param4=1&", _servers.Stats().Last());
    }

    [Fact]
    public void AWinBelowTheLevelsLeastScoreIsNotReported()
    {
        int sent = _servers.Stats().Length;
        BouncePlayer.GamePlayer player = TestGame.Start();
        // Finishing with no score sends nothing, because a win below the level's least score is
        // not reported.
        StartLevel(player).Deal2FinishedGame();
        player.Idle();
        Assert.Equal(sent, _servers.Stats().Length);
    }

    [Fact]
    public void BoundSaveUploadsWhenFocusIsLostAndAnotherDeviceRestartsOnIt()
    {
        BouncePlayer.GamePlayer player = TestGame.Start();
        // Binding an account, then pausing, so that losing focus uploads the save holding 777
        // coins.
        Assert.True(V.ArchiveModule().BindAccountInfo("facebook", "1234567"));
        player.Idle();
        V.ArchiveModule<MArchiveModule>().GameCoin = 777;
        player.Command("pause");
        player.Idle();

        // A new data folder acts as another device that starts at 0 coins.
        player = TestGame.Start();
        Assert.Equal(0, V.ArchiveModule<MArchiveModule>().GameCoin);
        V.ArchiveModule<MArchiveModule>().GameCoin = 500;
        bool? downloaded = null;
        // True only if the download succeeded and the file it names exists.
        V.ArchiveModule().DownloadSpecifyArchive("facebook", "1234567", (platform, id, ok, file) => downloaded = ok && ES3.FileExists(file));
        player.Idle();
        Assert.True(downloaded);
        V.ArchiveModule().ApplyCloudArchive("facebook", "1234567");
        player.Idle();
        Assert.Equal("1234567", V.ArchiveModule().bind_platform_id);
        // Applying the cloud save brings back the 777 coins and opens no data error panel.
        Assert.Equal(777, PlayerPrefs.GetInt("PFBPES3CoinNumber"));
        Assert.False(V.UIModule().IsPanelWillOpened(V.Panel<MDataErrorPanel>()));
        Assert.Equal("", player.Command("click home_panel(Clone)/player_button"));
        player.Idle();
        // Carriage returns are removed so the match works whatever the line endings.
        Assert.Contains("Coins\n  text   777", player.Screen().Replace("\r", ""));
    }

    [Fact]
    public void AnEmptyPlatformOrIdIsRefused()
    {
        BouncePlayer.GamePlayer player = TestGame.Start();
        // Binding with an empty id or an empty platform is refused.
        Assert.False(V.ArchiveModule().BindAccountInfo("google", ""));
        Assert.False(V.ArchiveModule().BindAccountInfo("", "1234567"));
        bool? uploaded = null, downloaded = null;
        V.ArchiveModule().UploadArchive2Cloud(ok => uploaded = ok);
        V.ArchiveModule().DownloadSpecifyArchive("google", "", (p, i, ok, f) => downloaded = ok);
        player.Idle();
        Assert.False(uploaded);
        // An empty id never calls the download callback, and no save folder is created for it on
        // the server.
        Assert.Null(downloaded);
        Assert.False(Directory.Exists(Path.Combine(_servers.Data, "saves", Application.productName, "google")));
    }
}
