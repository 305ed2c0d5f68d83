using System;
using System.IO;
using BouncePlayer;
using Dalmevia;
using UnityEngine;
using Xunit;

/// <summary>
/// One game per test process, booted by the player as the program does. Start() gives a test a fresh data folder and
/// restarts the game's core through its own restart path (VLaunchManager.ReStart), then runs to the home screen.
/// </summary>
public static class TestGame
{
    static GamePlayer _player;

    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "bounce-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static GamePlayer Start(string dataFolder = null)
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA", dataFolder ?? NewDataFolder());
        PlayerPrefs.Reload();
        Time.timeScale = 1;
        if (_player == null)
        {
            _player = new GamePlayer();
            _player.Boot();
        }
        else
        {
            VLaunchManager.instance.ReStart();
        }
        _player.Idle();
        return _player;
    }

    /// <summary>Touches a button as the player does (the touch must be taken), then runs until the screen is idle.</summary>
    public static void Click(GamePlayer player, string path)
    {
        Assert.Equal("", player.Command("click " + path));
        player.Idle();
    }

    /// <summary>Home's play, then the start panel's play: the level the home screen offers is on the board.</summary>
    public static GamingScene StartLevel(GamePlayer player)
    {
        Click(player, "home_panel(Clone)/play_button");
        Click(player, "gamestart_panel(Clone)/play_button");
        return (GamingScene)V.SceneMudule().currentScene;
    }
}
