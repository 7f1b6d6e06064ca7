// Stand-in for the Unity engine: only the members that src/ calls, and the engine's own part
// (PlayerLoop) that the host drives. No rendering, sound, gravity or collision detection.
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

public enum KeyCode { Space, A, D, LeftArrow, RightArrow, C, L }

public enum ForceMode { VelocityChange }

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);

    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public static class Mathf
{
    public const float PI = MathF.PI;
    public const float Epsilon = float.Epsilon;

    public static float Sin(float f) => MathF.Sin(f);
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
}

public static class Input
{
    internal static HashSet<KeyCode> held = new(), previous = new();

    public static bool GetKey(KeyCode key) => held.Contains(key);

    // True only in the frame the key starts being held.
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public class GameObject
{
    public string tag = "Untagged";
    public readonly Transform transform = new Transform();
    internal readonly List<Component> components = new();

    // Like Unity, a new object joins the active scene.
    public GameObject() => PlayerLoop.objects.Add(this);

    public static GameObject FindWithTag(string tag) => PlayerLoop.objects.Find(o => o.tag == tag);

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;

    public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add((this, methodName, Time.time + time));

    // Messages reach the scripts' private methods by name, as in Unity.
    internal void Send(string message, params object[] args) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class Transform
{
    // src/ turns about z only, so the angles are simply added up.
    public Vector3 position, eulerAngles;

    public void Rotate(Vector3 eulers) => eulerAngles = eulerAngles + eulers;

    public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
}

public class Rigidbody : Component
{
    public bool freezeRotation;
    public Vector3 velocity;

    // VelocityChange, the only mode src/ uses: the force, turned by the body's z angle, adds to the velocity.
    public void AddRelativeForce(Vector3 force, ForceMode mode)
    {
        float angle = transform.eulerAngles.z * Mathf.PI / 180, cos = MathF.Cos(angle), sin = MathF.Sin(angle);
        velocity = velocity + new Vector3(force.x * cos - force.y * sin, force.x * sin + force.y * cos, force.z);
    }
}

public class AudioClip { }

public class AudioSource : Component
{
    // One-shots sound over each other until Stop; none ends by itself here.
    public int oneShots { get; private set; }

    public bool isPlaying => oneShots > 0;

    public void PlayOneShot(AudioClip clip) => oneShots++;

    public void Stop() => oneShots = 0;
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;
}

public class Collision
{
    public GameObject gameObject { get; internal set; }
}

/// <summary>
/// The engine's own part: the host starts it with its scene layout, then runs frames, makes objects
/// collide and fills serialized fields as Unity does from a scene.
/// </summary>
public static class PlayerLoop
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new();
    internal static int? pendingScene;
    private static Action<int> layout;

    public static void Start(int sceneCount, Action<int> sceneLayout)
    {
        SceneManager.sceneCountInBuildSettings = sceneCount;
        layout = sceneLayout;
        Time.time = 0;
        Input.held.Clear();
        LoadScene(0);
    }

    public static void Frame(float deltaTime, IEnumerable<KeyCode> keys)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        Input.previous = Input.held;
        Input.held = new HashSet<KeyCode>(keys);
        var behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
        var fresh = behaviours.Where(b => !b.started).ToList();
        fresh.ForEach(b => b.Send("Awake"));
        fresh.ForEach(b => { b.started = true; b.Send("Start"); });
        foreach (var behaviour in behaviours)
        {
            if (behaviour.enabled) { behaviour.Send("Update"); }
        }
        foreach (var due in invokes.Where(i => i.due <= Time.time).ToList())
        {
            invokes.Remove(due);
            due.target.Send(due.method);
        }
        foreach (var body in objects.Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null))
        {
            body.transform.position = body.transform.position + body.velocity * deltaTime;
        }
        if (pendingScene is int index) { LoadScene(index); }
    }

    // Sends OnCollisionEnter to the first object's scripts.
    public static void Collide(GameObject first, GameObject second)
    {
        var collision = new Collision { gameObject = second };
        first.components.OfType<MonoBehaviour>().ToList().ForEach(b => b.Send("OnCollisionEnter", collision));
    }

    public static void SetField(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    // The old scene's objects and their pending Invokes go; the host's layout makes the new ones.
    private static void LoadScene(int index)
    {
        pendingScene = null;
        objects.Clear();
        invokes.Clear();
        SceneManager.active = new Scene { buildIndex = index };
        layout(index);
    }
}
