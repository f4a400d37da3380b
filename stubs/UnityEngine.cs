// Plain stand-in for the game engine, which no registry here serves: objects, components, transforms, maths,
// the frame loop, time, input and prefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class CreateAssetMenu : Attribute { public string fileName, menuName; }

public class Object
{
    internal bool m_bDestroyed;
    public virtual string name { get; set; }

    /// <summary>A destroyed object equals null.</summary>
    public static bool operator ==(Object a, Object b)
    {
        bool bNullA = (object)a == null || a.m_bDestroyed, bNullB = (object)b == null || b.m_bDestroyed;
        return bNullA || bNullB ? bNullA == bNullB : ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    /// <summary>
    /// Gives just the name; the engine's ToString also appends the type in brackets.
    /// </summary>
    public override string ToString() => name ?? GetType().Name;

    public static GameObject Instantiate(GameObject original, Transform parent = null) => Wake(Copy(original, parent));

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        GameObject copy = Copy(original, parent);
        (copy.transform.position, copy.transform.rotation) = (position, rotation);
        return Wake(copy);
    }

    static GameObject Wake(GameObject copy)
    {
        copy.Behaviours(false).ForEach(b => b.Wake());
        return copy;
    }

    /// <summary>Fields that point into the original point into the copy.</summary>
    static GameObject Copy(GameObject original, Transform parent)
    {
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        GameObject copy = Clone(original, parent, map);
        (copy.name, copy.m_bActive) = (original.name + "(Clone)", true);
        object Map(object value)
        {
            if (!(value is Object[] arr))
                return value is Object o && map.TryGetValue(o, out Object mapped) ? mapped : value;
            Array arrCopy = (Array)arr.Clone();
            for (int i = 0; i < arr.Length; i++)
                arrCopy.SetValue(Map(arr[i]), i);
            return arrCopy;
        }
        // Only Object fields and Object arrays are redirected; lists stay shared with the original
        // through MemberwiseClone, where the engine gives the copy its own serialized lists.
        foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>())
            foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(b, Map(f.GetValue(b)));
        return copy;
    }

    static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
    {
        GameObject copy = new GameObject(original.name, original.transform.GetType()) { layer = original.layer, m_bActive = original.m_bActive };
        copy.transform.SetParent(parent, false);
        (copy.transform.localPosition, copy.transform.localRotation) = (original.transform.localPosition, original.transform.localRotation);
        (map[original], map[original.transform]) = (copy, copy.transform);
        foreach (Component c in original.m_lstComponents.Skip(1))
        {
            map[c] = copy.Attach((Component)c.MemberwiseClone());
            if (map[c] is MonoBehaviour b)
                b.m_bAwakeCalled = b.m_bStartCalled = false;
            if (map[c] is Rigidbody rb)
                rb.m_lstContacts = new List<BoxCollider>();
        }
        foreach (Transform child in original.transform)
            Clone(child.gameObject, copy.transform, map);
        return copy;
    }

    /// <summary>
    /// Takes only a GameObject; the engine's Destroy also removes a single component.
    /// </summary>
    public static void Destroy(GameObject obj, float t = 0) => Engine.Later(obj, t, () => Engine.s_lstDestroy.Add(obj));
    public static void DontDestroyOnLoad(GameObject target) => target.m_bKeep = true;
}

public class GameObject : Object
{
    internal List<Component> m_lstComponents = new List<Component>();
    internal bool m_bActive = true, m_bKeep;
    public int layer;
    public Transform transform { get; }

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        transform = Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Behaviours not yet awoken get Awake and OnEnable only at the next frame, while the engine
    /// calls them inside SetActive.
    /// </summary>
    public void SetActive(bool value)
    {
        List<MonoBehaviour> lstBefore = Behaviours(true);
        m_bActive = value;
        Behaviours(true).Except(lstBefore).ToList().ForEach(b => b.Call("OnEnable"));
        lstBefore.Except(Behaviours(true)).ToList().ForEach(b => b.Call("OnDisable"));
    }

    internal List<MonoBehaviour> Behaviours(bool bAwoken) => Tree().Where(g => g.activeInHierarchy)
        .SelectMany(g => g.m_lstComponents.OfType<MonoBehaviour>()).Where(b => b.m_bAwakeCalled == bAwoken).ToList();

    internal IEnumerable<GameObject> Tree() => new[] { this }.Concat(transform.m_lstChildren.SelectMany(t => t.gameObject.Tree()));

    internal T Attach<T>(T component) where T : Component
    {
        component.gameObject = this;
        m_lstComponents.Add(component);
        return component;
    }

    public T AddComponent<T>() where T : Component, new() => Attach(new T());
    public T GetComponent<T>() => m_lstComponents.OfType<T>().FirstOrDefault();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T GetComponentInParent<T>() => GetComponent<T>() is T c ? c : transform.parent == null ? default : transform.parent.gameObject.GetComponentInParent<T>();

    internal void DestroyNow()
    {
        if (m_bDestroyed)
            return;
        // No OnDestroy is sent, unlike the engine.
        Behaviours(true).ForEach(b => b.Call("OnDisable"));
        foreach (GameObject g in Tree().ToList())
        {
            g.m_bDestroyed = true;
            g.m_lstComponents.ForEach(c => c.m_bDestroyed = true);
            Engine.objects.Remove(g);
        }
        transform.m_parent?.m_lstChildren.Remove(transform);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    internal bool m_bAwakeCalled, m_bStartCalled;

    internal object Call(string sMethod, params object[] args)
    {
        for (Type t = GetType(); t != null; t = t.BaseType)
            if (t.GetMethod(sMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is MethodInfo method)
                try
                {
                    return method.Invoke(this, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log(e.InnerException);
                    return null;
                }
        return null;
    }

    internal void Wake()
    {
        m_bAwakeCalled = true;
        Call("Awake");
        Call("OnEnable");
    }

    public void Invoke(string methodName, float time) => Engine.Later(this, time, () => Call(methodName));

    /// <summary>
    /// Returns nothing and honours only WaitForSeconds; any other yielded value, a nested routine
    /// included, resumes on the next frame.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.Later(this, routine.Current is WaitForSeconds w ? w.m_fSeconds : 0.01f, () => StartCoroutine(routine));
    }
}

public class WaitForSeconds { internal float m_fSeconds; public WaitForSeconds(float seconds) => m_fSeconds = seconds; }

public class ScriptableObject : Object { }

public class Transform : Component, IEnumerable
{
    /// <summary>
    /// No scale: world position and rotation come from the parent's position and rotation alone.
    /// </summary>
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    internal Transform m_parent;
    internal List<Transform> m_lstChildren = new List<Transform>();

    public Transform parent => m_parent;
    public Vector3 position
    {
        get => m_parent == null ? localPosition : m_parent.position + m_parent.rotation * localPosition;
        set => localPosition = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
    }
    public Quaternion rotation
    {
        get => m_parent == null ? localRotation : m_parent.rotation * localRotation;
        set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
    }
    public Vector3 forward => rotation * Vector3.forward;
    public int childCount => m_lstChildren.Count;
    public IEnumerator GetEnumerator() => m_lstChildren.ToList().GetEnumerator();

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        (Vector3 vecPosition, Quaternion rot) = (position, rotation);
        m_parent?.m_lstChildren.Remove(this);
        m_parent = p;
        p?.m_lstChildren.Add(this);
        if (worldPositionStays)
            (position, rotation) = (vecPosition, rot);
    }

    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
}

public class RectTransform : Transform { }

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-6f ? this / magnitude : default;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) =>
        Distance(current, target) <= maxDistanceDelta ? target : current + (target - current).normalized * maxDistanceDelta;
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion Euler(float x, float y, float z) => Axis(Vector3.up, y) * Axis(new Vector3(1, 0, 0), x) * Axis(Vector3.forward, z);
    static Quaternion Axis(Vector3 v, float fDegrees)
    {
        float fHalf = fDegrees * MathF.PI / 360, fSin = MathF.Sin(fHalf);
        return new Quaternion(v.x * fSin, v.y * fSin, v.z * fSin, MathF.Cos(fHalf));
    }

    public static Quaternion LookRotation(Vector3 forward)
    {
        Vector3 f = forward.normalized;
        return Euler(-MathF.Asin(f.y) * 180 / MathF.PI, MathF.Atan2(f.x, f.z) * 180 / MathF.PI, 0);
    }
}

public static class Mathf { public const float Infinity = float.PositiveInfinity; }

public static class Random
{
    static readonly System.Random s_random = new System.Random();
    public static int Range(int minInclusive, int maxExclusive) => s_random.Next(minInclusive, maxExclusive);
    /// <summary>
    /// Never returns maxInclusive itself, since NextDouble stays below 1; the engine's float Range
    /// can.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)s_random.NextDouble() * (maxInclusive - minInclusive);
    public static Quaternion rotationUniform => Uniform(Range(0f, 1), Range(0, 2 * MathF.PI), Range(0, 2 * MathF.PI));
    static Quaternion Uniform(float u, float a, float b) =>
        new Quaternion(MathF.Sqrt(1 - u) * MathF.Sin(a), MathF.Sqrt(1 - u) * MathF.Cos(a), MathF.Sqrt(u) * MathF.Sin(b), MathF.Sqrt(u) * MathF.Cos(b));
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int n) => new LayerMask { value = n };
    public override string ToString() => value.ToString();
}

public static class Time
{
    /// <summary>
    /// Every frame lasts exactly 0.02 s; the engine measures deltaTime from real frame times.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float fixedDeltaTime => 0.02f;
}

public static class Engine
{
    public static List<GameObject> objects = new List<GameObject>();
    internal static double s_dTime;
    internal static List<GameObject> s_lstDestroy = new List<GameObject>();
    static List<(double at, Object owner, Action act)> s_lstLater = new List<(double, Object, Action)>();

    public static void Step(int nFrames = 1)
    {
        for (int i = 0; i < nFrames; i++)
        {
            s_dTime += Time.deltaTime;
            Each(b => !b.m_bAwakeCalled, b => b.Wake());
            Each(b => b.m_bAwakeCalled && !b.m_bStartCalled, b =>
            {
                b.m_bStartCalled = true;
                if (b.Call("Start") is IEnumerator routine)
                    b.StartCoroutine(routine);
            });
            // FixedUpdate and physics run once per frame; the engine may run them several times or
            // not at all in a frame.
            Each(b => b.m_bStartCalled, b => b.Call("FixedUpdate"));
            Physics.Step();
            Each(b => b.m_bStartCalled, b => b.Call("Update"));
            for (List<(double at, Object owner, Action act)> lstDue; (lstDue = s_lstLater.FindAll(l => l.at <= s_dTime + 1e-6)).Count > 0;)
            {
                s_lstLater.RemoveAll(lstDue.Contains);
                lstDue.Where(l => l.owner != null).ToList().ForEach(l => l.act());
            }
            s_lstDestroy.ToList().ForEach(g => g.DestroyNow());
            s_lstDestroy.Clear();
        }
    }

    static void Each(Func<MonoBehaviour, bool> which, Action<MonoBehaviour> act)
    {
        foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(which))
            if (b != null && b.gameObject.activeInHierarchy)
                act(b);
    }

    internal static List<T> Live<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_lstComponents.OfType<T>()).ToList();
    internal static void Later(Object owner, float fSeconds, Action act) => s_lstLater.Add((s_dTime + fSeconds, owner, act));
}

public struct Touch { public int fingerId; public Vector2 position; }

public static class Input
{
    public static Vector3 mousePosition;
    public static Touch[] touches = new Touch[0];
    public static bool[] buttons = new bool[3];
    public static bool GetMouseButton(int button) => buttons[button];
}

/// <summary>Each key is kept in a file in the working folder, so it lasts from one run to the next.</summary>
public static class PlayerPrefs
{
    /// <summary>
    /// Each call reads or writes the file at once; the engine holds values in memory until Save or
    /// quit.
    /// </summary>
    public static string GetString(string key, string defaultValue = "") => File.Exists(key + ".pref") ? File.ReadAllText(key + ".pref") : defaultValue;
    public static void SetString(string key, string value) => File.WriteAllText(key + ".pref", value);
}

public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

/// <summary>
/// Takes the first live camera; the engine's main is the first enabled one tagged MainCamera.
/// </summary>
public class Camera : Behaviour { public static Camera main => Engine.Live<Camera>().FirstOrDefault(); }
public class Material : Object { }
public class Sprite : Object { }
public class AudioClip : Object { }
public class MeshRenderer : Component { public Material material; }
public class TextMesh : Component { public string text; }

public class LineRenderer : Component
{
    public bool enabled = true;
    Vector3[] m_arrPositions = new Vector3[2];
    public void SetPosition(int index, Vector3 position) => m_arrPositions[index] = position;
    public Vector3 GetPosition(int index) => m_arrPositions[index];
}

/// <summary>Stands in for the speaker: a clip played is logged by name.</summary>
public class AudioSource : Behaviour { public void PlayOneShot(AudioClip clip) => Debug.Log("sound: " + clip.name); }
