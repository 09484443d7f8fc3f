// Stand-in for the Unity engine (UnityEngine), written from what the scripts in src/ call: objects,
// components, transforms, maths, time, input, PlayerPrefs and the other small engine services.
// Nothing is drawn, simulated or played; the frame loop that runs the scripts is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object reads as null and as false.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Only a GameObject works here, because a component makes the cast throw. Unity's Destroy
        /// also accepts a component and removes just that component.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

        /// <summary>
        /// A component makes this cast throw. Unity applies DontDestroyOnLoad to the component's
        /// GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static GameObject Instantiate(GameObject original) =>
            Instantiate(original, original.transform.position, original.transform.rotation);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = original.Copy(map, null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var component in map.Values.OfType<MonoBehaviour>()) {
                component.Remap(map);
            }
            if (copy.activeSelf) {
                copy.Enable();
            }
            return copy;
        }

        /// <summary>The components of the given type on active objects of the play world.</summary>
        public static Object[] FindObjectsOfType(Type type) =>
            Engine.objects.Where(g => g.live && g.activeInHierarchy)
                .SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();

        internal Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, kept;

        public GameObject(string name) {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;
        internal GameObject root => transform.parent is null ? this : transform.parent.gameObject.root;
        // Part of the play world: not destroyed and not inside a prefab.
        internal bool live => !destroyed && !root.prefab;

        /// <summary>
        /// No Awake or OnEnable runs here, even on an active object; the script wakes only when its
        /// object is next enabled. Unity calls Awake at once when a script is added to an active
        /// object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value) {
            if (activeSelf == value) {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            if (!live || Engine.building) {
                return;
            }
            if (!was && activeInHierarchy) {
                Enable();
            } else if (was && !activeInHierarchy) {
                Disable();
            }
        }

        /// <summary>Calls the named Unity message on each of the object's scripts.</summary>
        public void SendMessage(string methodName, object value) {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) {
                behaviour.Message(methodName, value);
            }
        }

        internal void Enable() {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) {
                if (!behaviour.awoken) {
                    behaviour.awoken = true;
                    behaviour.Message("Awake");
                }
                behaviour.Message("OnEnable");
            }
            foreach (var child in transform.children.ToList()) {
                if (child.gameObject.activeSelf) {
                    child.gameObject.Enable();
                }
            }
        }

        internal void Disable() {
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) {
                behaviour.routines.Clear();
                if (behaviour.awoken) {
                    behaviour.Message("OnDisable");
                }
            }
            foreach (var child in transform.children.ToList()) {
                if (child.gameObject.activeSelf) {
                    child.gameObject.Disable();
                }
            }
        }

        /// <summary>
        /// OnDisable is sent but OnDestroy never is, whereas Unity calls OnDestroy on each script
        /// of a destroyed object.
        /// </summary>
        internal void Kill() {
            if (destroyed) {
                return;
            }
            if (live && activeInHierarchy) {
                Disable();
            }
            transform.parent = null;
            MarkDestroyed();
        }

        void MarkDestroyed() {
            destroyed = transform.destroyed = true;
            Engine.objects.Remove(this);
            foreach (var component in components) {
                component.destroyed = true;
            }
            foreach (var child in transform.children) {
                child.gameObject.MarkDestroyed();
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent) {
            var copy = new GameObject(parent is null ? name + "(Clone)" : name);
            copy.activeSelf = activeSelf;
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var component in components) {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) {
                    behaviour.awoken = behaviour.started = false;
                    behaviour.routines = new List<Routine>();
                }
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in transform.children) {
                child.gameObject.Copy(map, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>() {
            for (var t = transform; t is not null; t = t.parent) {
                var found = t.gameObject.GetComponent<T>();
                if (found is not null) {
                    return found;
                }
            }
            return default;
        }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal bool awoken, started;
        internal List<Routine> routines = new List<Routine>();

        internal bool running => awoken && gameObject.live && gameObject.activeInHierarchy;

        public void StartCoroutine(IEnumerator routine) {
            var coroutine = new Routine { body = routine };
            if (coroutine.Next()) {
                routines.Add(coroutine);
            }
        }

        internal void RunCoroutines() {
            foreach (var routine in routines.ToList()) {
                if (routines.Contains(routine) && routine.due && !routine.Next()) {
                    routines.Remove(routine);
                }
            }
        }

        /// <summary>
        /// Calls a Unity message found by name, private ones too. As in Unity, an exception is
        /// logged and play goes on.
        /// </summary>
        internal object Message(string name, params object[] args) {
            var key = (GetType(), name);
            if (!messages.TryGetValue(key, out var method)) {
                messages[key] = method = GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try {
                return method?.Invoke(this, method.GetParameters().Length == 0 ? null : args);
            } catch (TargetInvocationException e) {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        // Points fields that named parts of the original at the same parts of the copy.
        internal void Remap(Dictionary<Object, Object> map) {
            for (var type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType) {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    var value = field.GetValue(this);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) {
                        field.SetValue(this, mapped);
                    } else if (value is Object[] array) {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++) {
                            if (copy[i] is not null && map.TryGetValue(copy[i], out var item)) {
                                copy[i] = item;
                            }
                        }
                        field.SetValue(this, copy);
                    }
                }
            }
        }
    }

    /// <summary>A running coroutine and what it waits for: the next frame, or an amount of scaled time.</summary>
    internal class Routine
    {
        public IEnumerator body;
        int frame;
        double until;

        public bool due => Engine.frameCount > frame && Time.now >= until - 1e-6;

        public bool Next() {
            if (!body.MoveNext()) {
                return false;
            }
            frame = Engine.frameCount;
            until = body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    /// <summary>Position, rotation and scale are kept per object; a parent's are not applied to its children.</summary>
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent {
            get => parentTransform;
            set {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 up {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public void Rotate(Vector3 eulers) {
            rotation = (rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z)).normalized;
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(Dot(this, this));
        public Vector3 normalized => this / magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        internal Quaternion normalized {
            get {
                float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                return new Quaternion(x / n, y / n, z / n, w / n);
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis) {
            double half = angle * Math.PI / 360;
            var a = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(half));
        }

        // Unity's order: around z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
            var from = fromDirection.normalized;
            var to = toDirection.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.99999f) {
                var axis = Vector3.Cross(Vector3.right, from);
                return AngleAxis(180, axis.magnitude > 1e-3f ? axis : Vector3.Cross(Vector3.up, from));
            }
            var c = Vector3.Cross(from, to);
            return new Quaternion(c.x, c.y, c.z, 1 + dot).normalized;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>minInclusive up to, and never reaching, maxExclusive.</summary>
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum KeyCode { Escape }

    /// <summary>Axes are held at what the host set; buttons and keys are pressed for one frame.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> pressed = new HashSet<string>();

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void Press(string buttonOrKey) => pressed.Add(buttonOrKey);

        /// <summary>
        /// An axis that was never set reads as 0. Unity throws for an axis that is not set up in
        /// its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        /// <summary>
        /// GetButton is true only in the frame of the press, like GetButtonDown. Unity's GetButton
        /// stays true while the button is held.
        /// </summary>
        public static bool GetButton(string buttonName) => pressed.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());

        internal static void EndFrame() => pressed.Clear();

        internal static void Clear() {
            axes.Clear();
            pressed.Clear();
        }
    }

    /// <summary>Keys are kept in a JSON file, written at every change.</summary>
    public static class PlayerPrefs
    {
        static string file = "playerprefs.json";
        static Dictionary<string, string> keys;

        /// <summary>The file; setting it drops what was read, so the next call reads the new file.</summary>
        public static string path {
            get => file;
            set {
                file = value;
                keys = null;
            }
        }

        static Dictionary<string, string> Keys =>
            keys ??= File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

        static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(Keys));

        public static bool HasKey(string key) => Keys.ContainsKey(key);

        public static string GetString(string key) => Keys.GetValueOrDefault(key, "");

        public static float GetFloat(string key) =>
            Keys.TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0f;

        public static void SetString(string key, string value) {
            Keys[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value) => SetString(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void DeleteAll() {
            Keys.Clear();
            Save();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// The address is printed rather than opened, as Unity would open it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        /// <summary>
        /// Only the flag that Example's loop checks is set; the process goes on until that loop
        /// stops.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public class Camera : Component
    {
        public float fieldOfView = 60;
    }

    public class Animator : Component
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Component
    {
        /// <summary>
        /// The object's name is printed and no sound is played.
        /// </summary>
        public void Play() => Console.WriteLine("sound: " + gameObject.name);
    }

    public class Collider : Component
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) {
        }
    }
}
