/*
 * Stand-in for the engine (UnityEngine and TMPro): a scene of GameObjects and components, the frame
 * loop that calls the behaviours' message methods, the log events, keys, time and downloads. It
 * lets the add-on's code run and does no more. Engine is the host's side: Frame runs one frame and
 * Clear empties the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum KeyCode { LeftControl, LeftAlt, F1 }

    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>Live components of the type, newest first.</summary>
        public static Object[] FindObjectsOfType(Type type) =>
            Engine.components.Where(type.IsInstanceOfType).Reverse().ToArray();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();

        public static void Destroy(Object obj)
        {
            var gameObject = (GameObject)obj;
            foreach (var component in gameObject.components)
            {
                component.destroyed = true;
                Engine.components.Remove(component);
            }
            gameObject.destroyed = true;
            Engine.objects.Remove(gameObject);
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static void DontDestroyOnLoad(Object obj) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponentInParent<T>() where T : class
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return null;
        }
    }

    public class Transform : Component
    {
        public Transform parent;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        public void StartCoroutine(IEnumerator routine) => coroutines.Add(routine);

        /// <summary>Calls the named method once time seconds have passed, from the next frame on.</summary>
        public void Invoke(string methodName, float time) => StartCoroutine(Later(methodName, time));

        IEnumerator Later(string methodName, float time)
        {
            for (; time > 0; time -= Time.deltaTime) yield return null;
            Engine.Send(this, methodName);
        }
    }

    public static class Application
    {
        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action<string, string, LogType> logMessageReceivedThreaded;

        internal static void LogException(Exception e)
        {
            if (e is TargetInvocationException) e = e.InnerException;
            var condition = e.GetType().Name + ": " + e.Message;
            logMessageReceived?.Invoke(condition, e.StackTrace, LogType.Exception);
            logMessageReceivedThreaded?.Invoke(condition, e.StackTrace, LogType.Exception);
        }

        internal static void Clear() => logMessageReceived = logMessageReceivedThreaded = null;
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
    }

    /// <summary>The host holds and releases keys between frames.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static void Hold(KeyCode key)
        {
            if (held.Add(key)) down.Add(key);
        }

        public static void Release(KeyCode key) => held.Remove(key);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>Downloads at once, over http(s) or from a file:// path; text is "" when that fails.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<string> download;

        public WWW(string url)
        {
            download = Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    return uri.IsFile ? File.ReadAllText(uri.LocalPath) : await client.GetStringAsync(uri);
                }
                catch (Exception)
                {
                    return "";
                }
            });
        }

        public bool isDone => download.IsCompleted;
        public string text => download.Result;
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();

        /// <summary>True while a behaviour has a coroutine that hasn't finished.</summary>
        public static bool Waiting => Behaviours().Any(b => b.coroutines.Count > 0);

        /// <summary>
        /// Runs one frame. The host's step runs first, as a game behaviour's own code would; an
        /// exception from it, a message method or a coroutine is logged and the frame goes on.
        /// </summary>
        public static void Frame(Action step = null)
        {
            Run(step);
            foreach (var b in Behaviours()) Send(b, "FixedUpdate");
            foreach (var b in Behaviours())
            {
                if (!b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
                Send(b, "Update");
            }
            foreach (var b in Behaviours())
                foreach (var routine in b.coroutines.ToList())
                    if (!(routine.Current is WWW www && !www.isDone) && b)
                        Run(() => { if (!routine.MoveNext()) b.coroutines.Remove(routine); });
            foreach (var b in Behaviours()) Send(b, "OnGUI");
            Input.down.Clear();
        }

        public static void Clear()
        {
            foreach (var o in objects.ToList()) Object.Destroy(o);
            Application.Clear();
        }

        static List<MonoBehaviour> Behaviours() => components.OfType<MonoBehaviour>().ToList();

        internal static void Send(Component component, string message)
        {
            if (component)
                Run(() => component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null));
        }

        static void Run(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Application.LogException(e);
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
    }
}
