using System;
using UnityEngine;

/// <summary>
/// The engine's part of each scene: builds its root objects and the references between the
/// game's own objects that the scene file would hold. Engine fields left empty get blank
/// placeholders from the stand-in.
/// </summary>
public static partial class Scenes
{
    public const string Boot = "Boot";

    public static void Register()
    {
        EngineHost.RegisterScene(Boot, () => Add<FirstLevelLoad>("FirstLevelLoad"));
        EngineHost.RegisterScene("LoadScene", () => Add<SceneLoading>("SceneLoading"));
        RegisterLevels();
        RegisterHub();
        RegisterTutorials();
    }

    /// <summary>A new root object holding one component.</summary>
    public static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent;
        return go.AddComponent<T>();
    }
}
