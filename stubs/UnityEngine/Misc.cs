// A plain stand-in for the Unity engine, which can't run here: input, camera, saved prefs, sound, sprites,
// lines and the log.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>What the start has set: axes by name, the mouse in screen units and its buttons.</summary>
public static class Input
{
    public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    public static readonly bool[] buttons = new bool[3];
    public static Vector3 mousePosition;
    public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
    public static bool GetMouseButton(int button) => buttons[button];
}

/// <summary>Screen units are world units.</summary>
public class Camera
{
    public static Camera main { get; } = new Camera();
    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
}

/// <summary>Kept in memory, across scene loads.</summary>
public static class PlayerPrefs
{
    static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
    public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static void SetFloat(string key, float value) => prefs[key] = value;
    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteAll() => prefs.Clear();
    public static void Save() { }
}

public class AudioClip : Object { }

/// <summary>There is no audio device here: a sound is a line naming the clip and where it played.</summary>
public class AudioSource
{
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
        Console.WriteLine($"sound {clip.name} at {(Vector2)position}");
}

public class SpriteRenderer : Component
{
    public Color color = new Color(1, 1, 1, 1);
}

public class LineRenderer : Component
{
    Vector3[] positions = new Vector3[0];

    public int positionCount
    {
        get => positions.Length;
        set => Array.Resize(ref positions, value);
    }

    public void SetPosition(int index, Vector3 position) => positions[index] = position;
    public Vector3 GetPosition(int index) => positions[index];
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}
