// A plain stand-in for the Unity engine, which can't run here: vectors, turns, Mathf, Color and Random.
using System;
using System.Globalization;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 down => new Vector2(0, -1);
    public float sqrMagnitude => x * x + y * y;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 Reflect(Vector2 direction, Vector2 normal) => direction - normal * (2 * Dot(direction, normal));
    public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
    {
        Vector2 to = target - current;
        float distance = to.magnitude;
        return distance <= maxDistanceDelta ? target : current + to * (maxDistanceDelta / distance);
    }
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

/// <summary>A turn about z alone, the only one a 2D game makes.</summary>
public struct Quaternion
{
    float degrees;
    public static Quaternion identity => default;
    /// <summary>
    /// Only z is kept here; x and y are ignored, unlike Unity's Euler, which combines turns about
    /// all three axes.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { degrees = z };
    /// <summary>
    /// Gives the degrees as set, negative or beyond 360 included, unlike Unity, whose eulerAngles
    /// lie from 0 up to 360.
    /// </summary>
    public Vector3 eulerAngles => new Vector3(0, 0, degrees);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        float r = q.degrees * Mathf.Deg2Rad, c = MathF.Cos(r), s = MathF.Sin(r);
        return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
    }
}

public static class Mathf
{
    public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Max(float a, float b) => MathF.Max(a, b);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static float PingPong(float t, float length)
    {
        float r = t - MathF.Floor(t / (2 * length)) * 2 * length;
        return length - MathF.Abs(r - length);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public static class Random
{
    static System.Random random = new System.Random();
    public static void InitState(int seed) => random = new System.Random(seed);
    /// <summary>
    /// Always below 1, as NextDouble gives, while Unity's value can also be exactly 1.
    /// </summary>
    public static float value => (float)random.NextDouble();
}
