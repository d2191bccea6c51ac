// Stand-in for the Unity engine (UnityEngine): the frame loop, with its messages, coroutines, time, physics
// enter events, destroys and scene loads, and the settings store. The host (the start, the tests) builds
// scenes through Engine.Build and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60;

        /// <summary>Builds the named scene in code: the host's part.</summary>
        public static Action<string> Build;
        public static string scene;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        internal static double time, fixedTime;
        internal static bool loading;
        internal static string nextScene;

        /// <summary>The objects in the scene, prefabs left out.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Takes a built object and its children out of the scene: a prefab, which only Instantiate's
        /// copies bring in.</summary>
        public static T Prefab<T>(T prefab) where T : Object
        {
            foreach (var t in Hierarchy(prefab.Holder.transform)) objects.Remove(t.gameObject);
            return prefab;
        }

        static IEnumerable<Transform> Hierarchy(Transform t) => t.children.SelectMany(Hierarchy).Prepend(t);

        /// <summary>Destroys every object not kept by DontDestroyOnLoad and builds the named scene.</summary>
        public static void Load(string name)
        {
            foreach (var go in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) go.Kill();
            scene = name;
            Time.timeSinceLevelLoad = 0;
            loading = true;
            Build(name);
            loading = false;
            Refresh();
        }

        /// <summary>Runs frames of 1/60 s for that many seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
        }

        public static void Frame()
        {
            float dt = FrameTime * Time.timeScale;
            time += dt;
            Time.timeSinceLevelLoad += dt;
            foreach (var b in Behaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Time.deltaTime = Time.fixedDeltaTime;
            for (fixedTime += dt; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                Collide();
                Resume(c => c.wait is WaitForFixedUpdate);
            }
            Time.deltaTime = dt;
            Broadcast("Update");
            Resume(c => c.wait == null || c.wait is WaitForSeconds && time >= c.until);
            Resume(c => c.wait is WaitForEndOfFrame);
            foreach (var d in destroys.Where(d => d.at <= time).ToList()) d.obj.Kill();
            destroys.RemoveAll(d => d.at <= time);
            if (nextScene != null)
            {
                string name = nextScene;
                nextScene = null;
                Load(name);
            }
        }

        static List<Behaviour> Behaviours() => objects.SelectMany(g => g.components).OfType<Behaviour>().ToList();

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours())
                if (b.live && b.started) Send(b, message);
        }

        /// <summary>Sends Awake and OnEnable to the behaviours that became active and enabled.</summary>
        internal static void Refresh()
        {
            if (loading) return;
            foreach (var b in Behaviours())
            {
                if (!b.enabled || !b.gameObject.activeInHierarchy)
                {
                    b.live = false;
                    continue;
                }
                if (!b.awake)
                {
                    b.awake = true;
                    Send(b, "Awake");
                }
                if (!b.live)
                {
                    b.live = true;
                    Send(b, "OnEnable");
                }
            }
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var method))
                methods[(type, name)] = method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method;
        }

        static void Send(Behaviour b, string message, object arg = null)
        {
            var method = Method(b.GetType(), message);
            if (method != null && !b.destroyed)
                method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            if (Step(c)) routines.Add(c);
            return c;
        }

        static bool Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) return false;
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.until = time + w.seconds;
            return true;
        }

        /// <summary>Runs on the coroutines that are due; one whose object is gone or inactive ends.</summary>
        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var c in routines.ToList())
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy || due(c) && !Step(c)) routines.Remove(c);
        }

        /// <summary>Colliders are boxes of their object's scale. When two start to overlap and one of them (or a
        /// parent) has a Rigidbody, both objects get OnTriggerEnter if either is a trigger, else OnCollisionEnter.</summary>
        static void Collide()
        {
            var colliders = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!Overlap(a.transform, b.transform) || !HasBody(a.transform) && !HasBody(b.transform)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if (a.isTrigger || b.isTrigger)
                    {
                        Message(a.gameObject, "OnTriggerEnter", b);
                        Message(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Message(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                        Message(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
                    }
                }
            touching = now;
        }

        static bool Overlap(Transform a, Transform b)
        {
            Vector3 d = a.position - b.position, size = (a.localScale + b.localScale) / 2;
            return Math.Abs(d.x) < size.x && Math.Abs(d.y) < size.y && Math.Abs(d.z) < size.z;
        }

        static bool HasBody(Transform t) => t != null && (t.GetComponent<Rigidbody>() != null || HasBody(t.parent));

        static void Message(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToList())
                if (b.live) Send(b, message, arg);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f, fixedDeltaTime = 0.02f, timeSinceLevelLoad;
        public static float deltaTime = Engine.FrameTime, unscaledDeltaTime = Engine.FrameTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
    }

    /// <summary>Waits that many seconds of scaled game time.</summary>
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Resumes after the next fixed step; there are none while timeScale is 0.</summary>
    public class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>Resumes at the end of every frame, paused or not.</summary>
    public class WaitForEndOfFrame : YieldInstruction { }

    public class RequireComponentAttribute : Attribute
    {
        public RequireComponentAttribute(Type type) { }
    }

    /// <summary>Kept in a file beside the program, so the values outlive it.</summary>
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> prefs;

        static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static int GetInt(string key) => Prefs.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}
