// A plain stand-in for the Unity engine, which can't run here: objects, components and prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name { get; set; }

    /// <summary>A new active scene object holding a copy of each component, public fields copied.</summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.transform.localScale = original.transform.localScale;
        foreach (var component in original.components)
        {
            var made = copy.Add((Component)Activator.CreateInstance(component.GetType()));
            // Only public fields are copied, and references still point where the original's did,
            // even into the original; Unity also copies serialized private fields and redirects
            // references inside the copied object to the copy.
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(made, field.GetValue(component));
        }
        return copy;
    }

    /// <summary>
    /// Destroying a component here destroys its whole object, unlike Unity, which removes just that
    /// component; with no delay the object is gone at once rather than at the end of the frame.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj as GameObject ?? ((Component)obj).gameObject, t);
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live().SelectMany(g => g.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool dead;
    public string tag = "Untagged";
    public int layer;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name) : this(name, true) { }

    GameObject(string name, bool inScene)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        if (inScene) Engine.Add(this);
    }

    /// <summary>Stand-in only: a prefab, an object kept out of the scene, never updated nor found.</summary>
    public static GameObject Prefab(string name) => new GameObject(name, false);

    internal Component Add(Component component)
    {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T GetComponentInChildren<T>() => GetComponent<T>();
    public bool CompareTag(string tag) => this.tag == tag;
    public void SetActive(bool value) => activeSelf = value;

    /// <summary>Calls the method of that name, public or private, on each component.</summary>
    public void SendMessage(string methodName, object value)
    {
        if (!activeSelf) return;
        foreach (var component in components.ToArray())
            Engine.Call(component, methodName, value);
    }

    public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.name == name);
    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Vector3 up => rotation * Vector3.up;
    public void Translate(Vector3 translation) => position += rotation * translation;
}

public class MonoBehaviour : Component
{
    internal bool started;
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
}

public class Coroutine { }

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}
