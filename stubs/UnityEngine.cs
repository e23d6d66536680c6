// Stand-in for the parts of the Unity engine (UnityEngine, UnityEngine.SceneManagement) that the
// game's scripts, the kit stand-in and host/ call. Plain objects in memory: nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool Dead => false;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.Dead;
            bool bNull = b is null || b.Dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.Objects)
            {
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return null;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform root = target is GameObject go ? go.transform : ((Component)target).transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            root.gameObject.persistent = true;
        }

        /// <summary>
        /// The object and its children are removed at once, so here they compare equal to null
        /// right after the call. Unity destroys them only at the end of the current frame.
        /// </summary>
        public static void Destroy(GameObject obj)
        {
            obj.transform.parent = null;
            Stack<Transform> left = new Stack<Transform>();
            left.Push(obj.transform);
            while (left.Count > 0)
            {
                Transform t = left.Pop();
                t.gameObject.destroyed = true;
                Engine.Objects.Remove(t.gameObject);
                foreach (Transform child in t.children)
                {
                    left.Push(child);
                }
            }
            Engine.Purge();
        }
    }

    public class GameObject : Object
    {
        internal bool destroyed;
        internal bool persistent;
        bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.Objects.Add(this);
        }

        internal override bool Dead => destroyed;

        public Transform transform { get; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (!value)
            {
                Engine.Purge();
            }
            else if (!Engine.Building)
            {
                Engine.Awaken();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// No Awake is called here; it comes only from a scene load or a later SetActive(true).
        /// Unity calls Awake at once when the object is active.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override bool Dead => gameObject.destroyed;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Position only: no rotation or scale.</summary>
    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            // The localPosition is kept, so the world position moves with the new parent. Unity's
            // parent setter keeps the world position instead.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        internal void Call(string method)
        {
            // The return value is dropped, so a Start written as an IEnumerator never runs as a
            // coroutine. Unity starts such a Start as a coroutine.
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { Owner = this, Body = routine };
            Engine.Routines.Add(r);
            r.Advance();
        }

        public void Invoke(string methodName, float time)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method == null)
            {
                Debug.Log("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            Engine.Invokes.Add(new Delayed { Owner = this, Method = method, Due = Engine.Now + time });
        }

        /// <summary>Drops this behaviour's pending Invokes of that method.</summary>
        public void CancelInvoke(string methodName)
        {
            Engine.Invokes.RemoveAll(d => d.Owner == this && d.Method.Name == methodName);
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        float Length => (float)Math.Sqrt(x * x + y * y + z * z);

        /// <summary>Turns the direction from a toward b by the fraction t of the angle between them,
        /// and moves the length linearly; t is clamped to 0..1.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            float la = a.Length, lb = b.Length;
            if (la == 0 || lb == 0)
            {
                return a + (b - a) * t;
            }
            Vector3 na = a * (1 / la), nb = b * (1 / lb);
            double angle = Math.Acos(Math.Clamp(na.x * nb.x + na.y * nb.y + na.z * nb.z, -1f, 1f));
            double sin = Math.Sin(angle);
            Vector3 direction = sin < 1e-6 ? na : na * (float)(Math.Sin((1 - t) * angle) / sin) + nb * (float)(Math.Sin(t * angle) / sin);
            return direction * (la + (lb - la) * t);
        }

        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    /// <summary>
    /// Values live only in Engine.Prefs for the run and are cleared by Engine.Reset. Unity keeps
    /// them on disk between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        public static int GetInt(string key) => Engine.Prefs.TryGetValue(key, out object v) && v is int i ? i : 0;

        public static float GetFloat(string key) => Engine.Prefs.TryGetValue(key, out object v) && v is float f ? f : 0;

        public static void SetInt(string key, int value) => Engine.Prefs[key] = value;

        public static void SetFloat(string key, float value) => Engine.Prefs[key] = value;
    }

    public static class AudioListener
    {
        public static bool pause;
        public static float volume = 1;
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class Application
    {
        /// <summary>No browser here: the URL is printed.</summary>
        public static void OpenURL(string url) => Engine.Print("OpenURL " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString());
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static int Min(int a, int b) => Math.Min(a, b);

        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;

        /// <summary>Nothing is heard here.</summary>
        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    /// <summary>Blank named asset.</summary>
    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    /// <summary>Blank named asset.</summary>
    public class Material : Object
    {
        public Material(string name) => this.name = name;
    }

    /// <summary>Blank named asset.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class ParticleSystem
    {
    }

    /// <summary>
    /// No channels here, unlike Unity's Color, which has r, g, b and a.
    /// </summary>
    public struct Color
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame, after every object not kept by
        /// DontDestroyOnLoad is destroyed.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Engine.Scenes.ContainsKey(sceneName))
            {
                Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.PendingScene = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
