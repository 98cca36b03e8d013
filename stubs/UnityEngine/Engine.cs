// A plain stand-in for the Unity engine, which can't run here: the frames, the scene and its loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>Stand-in only: what Unity's player loop does, one frame a call.</summary>
public static class Engine
{
    public const float Step = 0.02f;

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public float due;
    }

    static readonly List<GameObject> scene = new List<GameObject>();
    static readonly List<Routine> routines = new List<Routine>();
    static readonly List<(GameObject obj, float due)> doomed = new List<(GameObject, float)>();

    internal static void Add(GameObject obj) => scene.Add(obj);
    static bool IsLive(GameObject obj) => !obj.dead && obj.activeSelf;
    internal static IEnumerable<GameObject> Live() => scene.Where(IsLive);

    internal static void Call(Component component, string methodName, object value = null)
    {
        var method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
    }

    /// <summary>Each live behaviour of the scene as it stands now, skipped once its object is gone or inactive.</summary>
    static IEnumerable<MonoBehaviour> Behaviours() =>
        scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>().Where(b => IsLive(b.gameObject));

    static void Each(string methodName)
    {
        foreach (var behaviour in Behaviours()) Call(behaviour, methodName);
    }

    /// <summary>Start, once, on each live behaviour that has not had it.</summary>
    public static void StartPending()
    {
        foreach (var behaviour in Behaviours().Where(b => !b.started))
        {
            behaviour.started = true;
            Call(behaviour, "Start");
        }
    }

    public static void Frame()
    {
        Time.deltaTime = Step * Time.timeScale;
        Time.time += Time.deltaTime;
        StartPending();
        if (Time.timeScale > 0)
        {
            Each("FixedUpdate");
            foreach (var body in Object.FindObjectsOfType<Rigidbody2D>())
                body.transform.position += (Vector3)(body.linearVelocity * Time.deltaTime);
        }
        Each("Update");
        foreach (var routine in routines.ToArray())
        {
            if (routine.owner.gameObject.dead) routines.Remove(routine);
            else if (Time.time >= routine.due) Resume(routine);
        }
        foreach (var d in doomed.ToArray().Where(d => Time.time >= d.due))
        {
            d.obj.dead = true;
            doomed.Remove(d);
        }
        scene.RemoveAll(g => g.dead);
        // Objects made during this frame start now, so that nothing reaches them unstarted between frames.
        StartPending();
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
    {
        var routine = new Routine { owner = owner, steps = steps };
        routines.Add(routine);
        Resume(routine);
        return new Coroutine();
    }

    static void Resume(Routine routine)
    {
        if (!routine.steps.MoveNext()) routines.Remove(routine);
        else routine.due = Time.time + (routine.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
    }

    /// <summary>Gone from every find and frame at once, or once that much scaled time has passed.</summary>
    internal static void Destroy(GameObject obj, float seconds)
    {
        if (seconds <= 0) obj.dead = true;
        else doomed.Add((obj, Time.time + seconds));
    }

    internal static void Clear()
    {
        scene.ForEach(g => g.dead = true);
        scene.Clear();
        routines.Clear();
        doomed.Clear();
    }
}

public static class Time
{
    public static float time, deltaTime, timeScale = 1;
}
