using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Helpers the tests share: a fresh save folder, the game started as host/ starts it.</summary>
public static class TestGame
{
    /// <summary>Points the saved data at a new empty folder and clears the engine.</summary>
    public static string FreshPrefs()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        return dir;
    }
}
