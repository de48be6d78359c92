using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Helpers the tests share: a fresh save folder, the game restarted and started as host/ starts it.</summary>
public static class TestGame
{
    /// <summary>Points the saved data at a new empty folder and clears the engine.</summary>
    public static string FreshPrefs()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);
        return dir;
    }

    /// <summary>
    /// As a new process would find it: the engine cleared, the game's static objects dropped and its
    /// static flags ("loaded", crash, tutorial) cleared, so the next StaticData.Init reads the data
    /// and the saves again.
    /// </summary>
    public static void Restart()
    {
        // QuestList's first values ask the game clock: set them up while it runs, once a process.
        SynchronizedTime.Init();
        System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(QuestList).TypeHandle);
        EngineHost.Reset();
        foreach (Type type in typeof(StaticData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.IsLiteral || field.IsInitOnly)
                    continue;
                if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                    field.SetValue(null, null);
                else if (field.FieldType == typeof(bool))
                    field.SetValue(null, false);
            }
        }
        StaticData.CurrentScene = "Solbetia";
    }

    /// <summary>A new player (or one with these saved ints) started at the boot scene, as host/ starts it.</summary>
    public static void Boot(params (string key, int value)[] prefs)
    {
        FreshPrefs();
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
        Restart();
        Program.Start();
    }

    /// <summary>Runs frames until the scene is loaded and has run a while (or the time runs out).</summary>
    public static void WaitForScene(string scene, float seconds = 30)
    {
        for (float t = 0; t < seconds && EngineHost.ActiveScene != scene; t += 0.5f)
            EngineHost.RunSeconds(0.5f);
        Assert.Equal(scene, EngineHost.ActiveScene);
        EngineHost.RunSeconds(2);
    }

    /// <summary>The first live component of this type.</summary>
    public static T Find<T>() where T : Component
    {
        return EngineHost.Objects.SelectMany(o => o.GetComponents<T>()).FirstOrDefault();
    }
}
