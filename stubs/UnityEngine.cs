// A plain stand-in of UnityEngine, not Unity: only the members that this project, its example and its tests
// call, and Loop.Play, which plays one frame as Unity's player loop would.
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Reflection.BindingFlags;

namespace UnityEngine;

#pragma warning disable 660, 661
public class Object
{
    internal virtual bool Dead => false;
    // As in Unity, a destroyed object compares equal to null.
    public static bool operator ==(Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    // Takes effect at the end of the frame.
    public static void Destroy(Object gameObject) => Loop.doomed.Add((GameObject)gameObject);

    // Copies the original's components with their public fields.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // Unlike Unity's Instantiate, this copy skips private serialized fields and child objects.
        var copy = new GameObject(original.name) { tag = original.tag };
        foreach (var component in original.components)
        {
            var clone = copy.AddComponent(component.GetType());
            foreach (var field in component.GetType().GetFields())
            {
                field.SetValue(clone, field.GetValue(component));
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    // A prefab neither runs nor is found by tag; its copies do.
    public bool prefab;
    internal List<Component> components = new();
    internal bool destroyed;
    internal override bool Dead => destroyed;

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Loop.objects.Add(this);
        foreach (var type in components.Prepend(typeof(Transform)))
        {
            AddComponent(type);
        }
    }

    public Component AddComponent(Type type)
    {
        var component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.RemoveAll(c => component is Transform && c is Transform);
        components.Add(component);
        return component;
    }

    public Transform transform => GetComponent<Transform>();
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool CompareTag(string tag) => this.tag == tag;
    /// <summary>
    /// An undefined tag gives an empty array in this stub, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Loop.objects.Where(o => !o.prefab && o.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    internal override bool Dead => gameObject.Dead;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    internal bool started;
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 up => new Vector3(-Mathf.Sin(rotation.z * Mathf.Deg2Rad), Mathf.Cos(rotation.z * Mathf.Deg2Rad), 0);
    public void Rotate(Vector3 axis, float angle) => rotation.z += axis.z * angle;
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
}

public class Rigidbody2D : Component { }

public class Collider2D : Component
{
    public float radius = .5f;
    public bool isTrigger;
}

public class Collision2D
{
    public GameObject gameObject;
}

// The game is 2D: a rotation is a turn of z degrees about the z axis.
public struct Quaternion
{
    public float z;
    public static Quaternion Euler(Vector3 euler) => new Quaternion { z = euler.z };
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(float k, Vector2 a) => new Vector2(k * a.x, k * a.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static float Angle(Vector2 a, Vector2 b) => MathF.Abs(MathF.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y)) / Mathf.Deg2Rad;
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => default;
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    /// <summary>
    /// Only an exactly zero vector gives zero here; Unity also returns zero for very small
    /// magnitudes.
    /// </summary>
    public Vector3 normalized => magnitude == 0 ? zero : this * (1 / magnitude);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}

public struct Rect
{
    public Vector2 min, max;
    public Rect(Vector2 position, Vector2 size) { min = position; max = position + size; }
    public float width => max.x - min.x;
    public float height => max.y - min.y;
}

public static class Mathf
{
    public const float PI = MathF.PI, Deg2Rad = PI / 180;
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
}

public static class Random
{
    public static float value => System.Random.Shared.NextSingle();
    public static float Range(float min, float max) => min + value * (max - min);
}

public static class Time
{
    public static float deltaTime;
}

public static class Loop
{
    internal static List<GameObject> objects = new(), doomed = new();
    private static HashSet<(Collider2D, Collider2D)> touching = new();

    public static void Clear()
    {
        objects.Clear();
        doomed.Clear();
        touching.Clear();
    }

    // Start on new behaviours, Update on all, then new contacts, then the destroyed are removed.
    public static void Play(float seconds)
    {
        Time.deltaTime = seconds;
        var live = objects.Where(o => !o.prefab).SelectMany(o => o.components).ToList();
        // Awake, OnEnable and FixedUpdate are never sent in this stub, unlike Unity.
        var behaviours = live.OfType<MonoBehaviour>().ToList();
        foreach (var behaviour in behaviours.Where(b => !b.started))
        {
            behaviour.started = true;
            Send(behaviour, "Start");
        }
        behaviours.ForEach(b => Send(b, "Update"));
        var colliders = live.OfType<Collider2D>().ToList();
        HashSet<(Collider2D, Collider2D)> now = new();
        foreach (var a in colliders)
        {
            foreach (var b in colliders.SkipWhile(c => c != a).Skip(1))
            {
                Vector2 apart = a.transform.position - b.transform.position;
                // Contacts are circle overlaps sent as Enter only, with no Stay or Exit messages,
                // and need no Rigidbody2D, unlike Unity.
                if (a.gameObject != b.gameObject && apart.magnitude <= a.radius + b.radius && now.Add((a, b)) && !touching.Contains((a, b)))
                {
                    Touch(a, b);
                    Touch(b, a);
                }
            }
        }
        touching = now;
        foreach (var gameObject in doomed)
        {
            // OnDestroy is not sent to the destroyed object's behaviours, unlike Unity.
            gameObject.destroyed = true;
            objects.Remove(gameObject);
        }
        doomed.Clear();
    }

    private static void Touch(Collider2D self, Collider2D other)
    {
        bool trigger = self.isTrigger || other.isTrigger;
        foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>())
        {
            Send(behaviour, trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? other : new Collision2D { gameObject = other.gameObject });
        }
    }

    // Finds the method even when private and declared in a base class, as Unity does.
    private static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
    {
        for (var type = behaviour.GetType(); type != null; type = type.BaseType)
        {
            var method = type.GetMethod(message, Public | NonPublic | Instance | DeclaredOnly);
            if (method != null)
            {
                // An exception from a message propagates out of Loop.Play as thrown, where Unity
                // logs it and carries on with the frame.
                method.Invoke(behaviour, DoNotWrapExceptions, null, arguments, null);
                return;
            }
        }
    }
}
