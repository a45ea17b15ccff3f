// A plain stand-in for the Unity engine: only the members that src/ and the start call. It keeps objects,
// runs messages, coroutines and scene loads on a fixed-step clock, and answers contacts the host reports.
// No physics, rendering or sound output: sounds are printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class Object
{
    public string name;
    internal bool destroyed;

    static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Gone(a) && Gone(b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object b && this == b;
    public override int GetHashCode() => base.GetHashCode();

    public static void Destroy(Object o) => Engine.doomed.Add(o);
    public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).kept = true;
    /// <summary>
    /// Unlike Unity, which skips inactive objects, this stub has no active flag and returns every
    /// component not destroyed.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.all.SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed).ToArray();
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var clone = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        clone.transform.localScale = original.transform.localScale;
        foreach (var c in original.components.Skip(1)) clone.Add(c.Clone(clone));
        return clone;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public int layer;
    public readonly Transform transform;
    internal bool kept;
    internal readonly List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = Add(new Transform { gameObject = this });
        Engine.all.Add(this);
    }

    internal T Add<T>(T c) where T : Component
    {
        components.Add(c);
        if (c is MonoBehaviour b) Engine.Created(b);
        return c;
    }

    public T AddComponent<T>() where T : Component, new() => Add(new T { gameObject = this });
    public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
    public static GameObject Find(string name) => Engine.all.FirstOrDefault(g => g.name == name);

    /// <summary>
    /// A message that no component handles is dropped silently here; Unity, by default, logs an
    /// error when a message has no receiver.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var c in GetComponents<MonoBehaviour>()) Engine.Call(c, methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public bool CompareTag(string tag) => gameObject.tag == tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    internal Component Clone(GameObject owner)
    {
        var c = (Component)MemberwiseClone();
        c.gameObject = owner;
        return c;
    }
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(new Engine.Coroutine { owner = this, body = routine });
}

public class Transform : Component
{
    public Vector3 position;
    public Vector3 localScale = new Vector3(1f, 1f, 1f);
    public Quaternion rotation = Quaternion.identity;
    public void Rotate(float x, float y, float z) => rotation = rotation * Quaternion.Euler(x, y, z);
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    // Degrees about z, then x, then y, as the engine turns.
    public static Quaternion Euler(float x, float y, float z) => Axis(0, y, 0) * Axis(x, 0, 0) * Axis(0, 0, z);

    static Quaternion Axis(float x, float y, float z)
    {
        float half = (x + y + z) * MathF.PI / 360f, s = MathF.Sin(half);
        return new Quaternion(x != 0 ? s : 0f, y != 0 ? s : 0f, z != 0 ? s : 0f, MathF.Cos(half));
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public static class Mathf
{
    public const float Epsilon = float.Epsilon;
    public static float Abs(float f) => Math.Abs(f);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static float MoveTowards(float current, float target, float maxDelta) =>
        Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
}

public static class Time
{
    /// <summary>
    /// Fixed at Engine.step, 0.02 seconds every frame, where Unity measures the length of each
    /// frame.
    /// </summary>
    public static float deltaTime => Engine.step;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class LayerMask
{
    static readonly List<string> layers = new() { "Default" };

    /// <summary>
    /// Unity returns -1 for a layer name not defined in the project; this stub appends the name and
    /// returns a new index, so any name is accepted.
    /// </summary>
    public static int NameToLayer(string layerName)
    {
        if (!layers.Contains(layerName)) layers.Add(layerName);
        return layers.IndexOf(layerName);
    }

    public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
}

/// <summary>
/// No simulation runs here, unlike Unity: velocity changes only when code sets it, and gravityScale
/// is never applied.
/// </summary>
public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1f;
    public bool IsTouchingLayers(int layerMask) => gameObject.GetComponents<Collider2D>().Any(c => c.IsTouchingLayers(layerMask));
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    public bool IsTouchingLayers(int layerMask) =>
        Engine.contacts.Any(p => p.a == this && (layerMask >> p.b.gameObject.layer & 1) == 1
                              || p.b == this && (layerMask >> p.a.gameObject.layer & 1) == 1);
}

public class CapsuleCollider2D : Collider2D { }
public class BoxCollider2D : Collider2D { }

public class Collision2D
{
    public Collider2D collider;
}

public class Animator : Behaviour
{
    readonly Dictionary<string, bool> values = new();
    public void SetBool(string name, bool value) => values[name] = value;
    /// <summary>
    /// A trigger stays true here until it is set otherwise; Unity resets a trigger once a
    /// transition uses it.
    /// </summary>
    public void SetTrigger(string name) => values[name] = true;
    public bool GetBool(string name) => values.TryGetValue(name, out var v) && v;
}

public class AnimationClip : Object { }
public class AudioClip : Object { }

public class Animation : Behaviour
{
    public AnimationClip clip;
    /// <summary>
    /// The body is empty, so the clip is not added, unlike Unity's Animation.AddClip.
    /// </summary>
    public void AddClip(AnimationClip clip, string newName) { }
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public void Play() => Console.WriteLine("music: " + clip.name);
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Console.WriteLine("sound: " + clip.name);
}

public class Camera : Behaviour
{
    /// <summary>
    /// Returns any Camera here; Unity's Camera.main returns the first enabled camera tagged
    /// MainCamera.
    /// </summary>
    public static Camera main => Object.FindObjectOfType<Camera>();
}

public class SpriteRenderer : Component
{
    public Color color = new Color(1f, 1f, 1f, 1f);
}

public class Canvas : Behaviour { }

public class WaitForSecondsRealtime
{
    public readonly float waitTime;
    public WaitForSecondsRealtime(float time) => waitTime = time;
}

/// <summary>The frame loop, and what the host tells the engine: contacts, prefabs and a fresh start.</summary>
public static class Engine
{
    public const float step = 0.02f;
    internal static readonly List<GameObject> all = new();
    internal static readonly List<Object> doomed = new();
    internal static readonly List<(Collider2D a, Collider2D b)> contacts = new();
    static readonly List<Coroutine> coroutines = new();
    static List<MonoBehaviour> awaiting;
    static double clock;

    internal class Coroutine
    {
        public MonoBehaviour owner;
        public IEnumerator body;
        public double at;
    }

    public static void Reset()
    {
        doomed.AddRange(all);
        EndOfFrame();
        SceneManager.queued = null;
    }

    /// <summary>Takes an object out of the scene, as a prefab asset: never found or updated.</summary>
    public static GameObject Prefab(GameObject g)
    {
        all.Remove(g);
        return g;
    }

    internal static void Created(MonoBehaviour b)
    {
        if (awaiting != null) awaiting.Add(b);
        else Call(b, "Awake");
    }

    internal static void Call(MonoBehaviour b, string message, object value = null)
    {
        var m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
    }

    /// <summary>Puts two colliders in touch and tells both objects.</summary>
    public static void Touch(Collider2D a, Collider2D b)
    {
        contacts.Add((a, b));
        foreach (var (self, other) in new[] { (a, b), (b, a) })
            if (a.isTrigger || b.isTrigger) self.gameObject.SendMessage("OnTriggerEnter2D", other);
            else self.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other });
    }

    /// <summary>Parts two colliders; triggers are told.</summary>
    public static void Leave(Collider2D a, Collider2D b)
    {
        if (contacts.RemoveAll(p => p.a == a && p.b == b || p.a == b && p.b == a) == 0 || !a.isTrigger && !b.isTrigger) return;
        a.gameObject.SendMessage("OnTriggerExit2D", b);
        b.gameObject.SendMessage("OnTriggerExit2D", a);
    }

    /// <summary>One frame: Start, Update, due coroutines, then destroys and a queued scene load. True when a scene loaded.</summary>
    public static bool Frame()
    {
        clock += step;
        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
        {
            b.started = true;
            Call(b, "Start");
        }
        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>()) Call(b, "Update");
        foreach (var c in coroutines.ToList())
            if (clock + step / 2 >= c.at) Resume(c);
        EndOfFrame();
        if (SceneManager.queued is not int index) return false;
        SceneManager.queued = null;
        doomed.AddRange(all.Where(g => !g.kept));
        EndOfFrame();
        SceneManager.active = index;
        awaiting = new();
        SceneManager.scenes[index]();
        var fresh = awaiting;
        awaiting = null;
        foreach (var b in fresh.Where(b => all.Contains(b.gameObject))) Call(b, "Awake");
        EndOfFrame();
        return true;
    }

    /// <summary>Runs a coroutine to its next yield: null waits a frame, WaitForSecondsRealtime its time.</summary>
    internal static void Resume(Coroutine c)
    {
        coroutines.Remove(c);
        if (!c.body.MoveNext()) return;
        c.at = clock + Math.Max(step, (c.body.Current as WaitForSecondsRealtime)?.waitTime ?? 0);
        coroutines.Add(c);
    }

    static void EndOfFrame()
    {
        foreach (var o in doomed)
        {
            o.destroyed = true;
            if (o is GameObject g) g.components.ForEach(c => c.destroyed = true);
            else ((Component)o).gameObject.components.Remove((Component)o);
            all.Remove(o as GameObject);
        }
        doomed.Clear();
        contacts.RemoveAll(p => p.a.destroyed || p.b.destroyed);
        coroutines.RemoveAll(c => c.owner.destroyed);
    }
}
