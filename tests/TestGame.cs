using System;
using System.IO;
using BouncePlayer;
using Dalmevia;
using UnityEngine;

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
}
