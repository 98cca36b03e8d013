// A plain stand-in for the Unity engine, which can't run here: bodies, circle colliders, contacts and rays.
using System;
using System.Linq;

namespace UnityEngine;

public class Rigidbody2D : Component
{
    public Vector2 linearVelocity;
    public float angularVelocity;

    /// <summary>Degrees about z; setting it turns the transform.</summary>
    public float rotation
    {
        get => transform.rotation.eulerAngles.z;
        set => transform.rotation = Quaternion.Euler(0, 0, value);
    }
}

/// <summary>A circle of its radius around its object's position.</summary>
public class Collider2D : Component
{
    public float radius = 0.5f;
}

public struct ContactPoint2D
{
    public Vector2 point;
}

public class Collision2D
{
    readonly Vector2 contact;
    public GameObject gameObject { get; }

    public Collision2D(GameObject other, Vector2 contact)
    {
        gameObject = other;
        this.contact = contact;
    }

    public ContactPoint2D GetContact(int index) => new ContactPoint2D { point = contact };
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector2 point, normal;
}

public static class Physics2D
{
    /// <summary>The nearest circle that the ray enters within distance; one that holds the origin is not met.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var hit = new RaycastHit2D();
        float nearest = distance;
        Vector2 d = direction.normalized;
        foreach (var collider in Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
        {
            Vector2 center = collider.transform.position, m = origin - center;
            float b = Vector2.Dot(m, d), c = m.sqrMagnitude - collider.radius * collider.radius, disc = b * b - c;
            if (c <= 0 || disc < 0 || b > 0) continue;
            float t = -b - MathF.Sqrt(disc);
            if (t > nearest) continue;
            nearest = t;
            hit = new RaycastHit2D { collider = collider, point = origin + d * t };
            hit.normal = (hit.point - center).normalized;
        }
        return hit;
    }
}

public static class LayerMask
{
    // Unity's own layers, then the project's Player layer at 8, as its layer settings name it.
    static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" };

    public static int NameToLayer(string layerName) => Array.IndexOf(layers, layerName);
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Sum(l => 1 << l);
}
