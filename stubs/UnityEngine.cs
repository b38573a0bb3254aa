// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.EventSystems).
// It is not Unity: it holds only the members that the game's scripts and the player call, with the
// lifecycle (Awake, OnEnable, Start, OnDisable), scaled game time (Invoke, coroutines, iTween),
// end-of-frame destroys and scene loads that the scripts rely on. Engine.Frame runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine's loop: scene roots, pending Starts, Invokes and coroutines, destroys and scene loads.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> destroyed = new List<GameObject>(), kept = new List<GameObject>();
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static string sceneToLoad;
        internal static bool loading;
        static double time;

        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public IEnumerator routine;
            public double due;
        }

        /// <summary>
        /// Runs one frame: pending Starts, then game time moves on by seconds * Time.timeScale and
        /// due Invokes, coroutines and tweens run; at its end destroys apply and a scene load happens.
        /// </summary>
        public static void Frame(float seconds)
        {
            // No Update or LateUpdate is sent to any behaviour, whereas Unity calls them on
            // enabled behaviours every frame.
            RunStarts();
            float step = seconds * Time.timeScale;
            time += step;
            while (true)
            {
                Timer timer = timers.Where(t => t.due <= time + 1e-6).OrderBy(t => t.due).FirstOrDefault();
                if (timer == null)
                {
                    break;
                }
                timers.Remove(timer);
                if (!timer.owner.gameObject.dead)
                {
                    if (timer.routine != null)
                    {
                        Step(timer);
                    }
                    else
                    {
                        Call(timer.owner, timer.method);
                    }
                }
            }
            iTween.Update(step);
            while (destroyed.Count > 0 || sceneToLoad != null)
            {
                foreach (GameObject g in destroyed.ToArray())
                {
                    destroyed.Remove(g);
                    Kill(g);
                }
                if (sceneToLoad != null)
                {
                    Load(sceneToLoad);
                }
            }
        }

        /// <summary>
        /// A new root that receives no messages and is found by nothing until Instantiate copies it.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject prefab = new GameObject(name);
            roots.Remove(prefab);
            prefab.prefab = true;
            return prefab;
        }

        /// <summary>Every object of the scene, depth first, active or not.</summary>
        public static IEnumerable<GameObject> All()
        {
            return roots.ToArray().SelectMany(Tree);
        }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            return new[] { g }.Concat(g.transform.children.ToArray().SelectMany(t => Tree(t.gameObject)));
        }

        public static string Path(GameObject g)
        {
            return g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name;
        }

        /// <summary>Sends a message by name to every behaviour of the object, whatever its access.</summary>
        public static void Send(GameObject g, string method, object arg)
        {
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                Call(b, method, arg);
            }
        }

        /// <summary>Runs the action; an exception is printed, as Unity's console would, and play goes on.</summary>
        public static void Catch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Console.WriteLine(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
            }
        }

        internal static void Call(MonoBehaviour b, string method, object arg = null)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                Catch(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }));
            }
        }

        internal static void Schedule(Timer timer, float delay)
        {
            timer.due = time + delay;
            timers.Add(timer);
        }

        internal static void Step(Timer timer)
        {
            Catch(() =>
            {
                if (timer.routine.MoveNext())
                {
                    // A yield of anything but WaitForSeconds, null included, makes the routine due
                    // at once. Inside a frame it therefore resumes in that same frame, whereas
                    // Unity resumes after yield null on the next frame.
                    Schedule(timer, (timer.routine.Current as WaitForSeconds)?.seconds ?? 0);
                }
            });
        }

        /// <summary>Awake on the first activation, then OnEnable and a pending Start when enabled.</summary>
        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled)
            {
                Call(b, "OnEnable");
                starts.Add(b);
            }
        }

        internal static void Activate(GameObject g, bool active)
        {
            if (loading)
            {
                return;
            }
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
            {
                if (active)
                {
                    Wake(b);
                }
                else if (b.enabled)
                {
                    Call(b, "OnDisable");
                }
            }
            foreach (Transform t in g.transform.children.ToArray())
            {
                if (t.gameObject.activeSelf)
                {
                    Activate(t.gameObject, active);
                }
            }
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                MonoBehaviour b = starts[0];
                starts.RemoveAt(0);
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }

        static void Kill(GameObject g)
        {
            if (g.dead)
            {
                return;
            }
            if (g.activeInHierarchy)
            {
                Activate(g, false);
            }
            foreach (GameObject o in Tree(g))
            {
                o.dead = true;
            }
            if (g.transform.parent != null)
            {
                g.transform.parent.children.Remove(g.transform);
            }
            roots.Remove(g);
            kept.Remove(g);
            timers.RemoveAll(t => t.owner.gameObject.dead);
        }

        /// <summary>
        /// Destroys every root that DontDestroyOnLoad does not keep, builds the scene through the
        /// builder registered under its name, then wakes its objects and runs their Starts.
        /// </summary>
        static void Load(string scene)
        {
            sceneToLoad = null;
            foreach (GameObject g in roots.Except(kept).ToArray())
            {
                Kill(g);
            }
            List<GameObject> before = roots.ToList();
            loading = true;
            Catch(SceneManagement.SceneManager.builders[scene]);
            loading = false;
            foreach (GameObject g in roots.Except(before).ToArray())
            {
                if (g.activeInHierarchy)
                {
                    Activate(g, true);
                }
            }
            RunStarts();
        }
    }

    public class Object
    {
        public virtual string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = original.Copy(null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            if (copy.activeInHierarchy)
            {
                Engine.Activate(copy, true);
            }
            return copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(GameObject obj)
        {
            Engine.destroyed.Add(obj);
        }

        public static void DontDestroyOnLoad(Component target)
        {
            Transform root = target.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            Engine.kept.Add(root.gameObject);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, dead;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.roots.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && !dead && (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy); }
        }

        public static GameObject Find(string name)
        {
            return Engine.All().FirstOrDefault(g => g.activeInHierarchy && ("/" + Engine.Path(g)).EndsWith("/" + name));
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour b && activeInHierarchy && !Engine.loading)
            {
                Engine.Wake(b);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
            {
                Engine.Activate(this, value);
            }
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.SetParent(parent);
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components)
            {
                copy.components.Add(c.CopyTo(copy));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CopyTo(GameObject copy)
        {
            // This is a shallow copy: fields that refer to objects or components inside the
            // original still refer to them. Unity's Instantiate points such references at the
            // clones instead.
            Component c = (Component)MemberwiseClone();
            c.gameObject = copy;
            return c;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour b && gameObject.activeInHierarchy && !Engine.loading)
                {
                    if (value)
                    {
                        Engine.Wake(b);
                    }
                    else
                    {
                        Engine.Call(b, "OnDisable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time)
        {
            Engine.Schedule(new Engine.Timer { owner = this, method = methodName }, time);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.timers.RemoveAll(t => t.owner == this && t.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.timers.Exists(t => t.owner == this && t.method == methodName);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Step(new Engine.Timer { owner = this, routine = routine });
        }

        internal override Component CopyTo(GameObject copy)
        {
            MonoBehaviour b = (MonoBehaviour)base.CopyTo(copy);
            b.awoken = b.started = false;
            return b;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        /// <summary>
        /// Position is stored apart from the parent, so moving a parent leaves its children's
        /// positions unchanged. In Unity, position is in world space and children follow their
        /// parent.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Becomes the parent's last child; null makes it a root of the scene.</summary>
        public void SetParent(Transform newParent)
        {
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            else
            {
                Engine.roots.Add(gameObject);
            }
        }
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
    }

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip)
        {
            // This prints the clip's name instead of playing it, as Unity would.
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played, for the player's show.</summary>
        public string state;

        public void Play(string stateName)
        {
            // This only records the name, and no animation plays, unlike Unity's Animator.
            state = stateName;
        }
    }

    public class BoxCollider2D : Behaviour
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return min < max ? random.Next(min, max) : min;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return prefs.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return prefs.TryGetValue(key, out object value) && value is string text ? text : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            prefs[key] = value;
        }

        public static bool HasKey(string key)
        {
            return prefs.ContainsKey(key);
        }

        /// <summary>
        /// This does nothing, unlike Unity, which writes the values to disk so a later run can read
        /// them.
        /// </summary>
        public static void Save()
        {
        }

        public static void DeleteAll()
        {
            prefs.Clear();
        }
    }

    public static class Input
    {
        /// <summary>
        /// This is assignable here, whereas Unity's Input.mousePosition is read-only and reports
        /// the pointer.
        /// </summary>
        public static Vector3 mousePosition;
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // This prints the address instead of opening it, as Unity would.
            Console.WriteLine("open url: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// This is a plain field with no effect, whereas Unity uses it to keep the device's screen
        /// from dimming.
        /// </summary>
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class HideInInspectorAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The player registers a builder for each scene by its name.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
