// A plain stand-in for the Unity engine, which can't run here: scenes are code that the start registers.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name;
}

public static class SceneManager
{
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static string active;

    /// <summary>Stand-in only: the code that builds the scene of that name.</summary>
    public static void Register(string name, Action build) => scenes[name] = build;

    public static Scene GetActiveScene() => new Scene { name = active };

    /// <summary>Removes every object of the scene and builds it anew; statics, PlayerPrefs and Time stay.</summary>
    public static void LoadScene(string name)
    {
        Engine.Clear();
        active = name;
        scenes[name]();
        Engine.StartPending();
    }
}
