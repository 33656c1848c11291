// Stand-in for the Unity engine: the frame loop (Awake, Start, Update, coroutines, OnGUI) and the
// static services the game's scripts call. Engine is not a Unity class: it is what the start program
// and the tests drive in place of the Unity player, one frame per Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loaded;

        /// <summary>The length of one frame; the loop's clock advances by it every Step.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>Forgets the scene and every recorded state, as a new start of the player.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            Errors.Clear();
            loaded = false;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            Screen.Reset();
            Application.Reset();
            AudioListener.volume = 1f;
            Resources.Reset();
            AudioSource.Played.Clear();
        }

        /// <summary>Runs one frame: Awake on the first, then Start, Update, coroutines and OnGUI of
        /// the active, enabled behaviours.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            Input.BeginFrame();
            if (!loaded)
            {
                loaded = true;
                foreach (GameObject go in objects.ToArray())
                    if (go.activeInHierarchy)
                        foreach (Component c in go.components.ToArray())
                            Awaken(c);
            }
            foreach (MonoBehaviour b in Live())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in Live())
                if (b.started && Runs(b))
                    Call(b, "Update");
            RunCoroutines(false);
            GUI.BeginFrame();
            foreach (MonoBehaviour b in Live())
                if (b.started && Runs(b))
                    Call(b, "OnGUI");
            RunCoroutines(true);
        }

        /// <summary>Ends the player as Unity does after Application.Quit: OnApplicationQuit on every behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in Live())
                Call(b, "OnApplicationQuit");
        }

        internal static void Awaken(Component c)
        {
            if (loaded && c is MonoBehaviour b && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        /// <summary>The components of type T on the active objects, for the start program to read.</summary>
        public static List<T> FindAll<T>()
        {
            List<T> list = new List<T>();
            foreach (GameObject go in objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t)
                            list.Add(t);
            return list;
        }

        static List<MonoBehaviour> Live()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components)
                    if (c is MonoBehaviour b)
                        list.Add(b);
            return list;
        }

        static bool Runs(MonoBehaviour b)
        {
            return b && b.enabled && b.gameObject.activeInHierarchy;
        }

        static void Call(MonoBehaviour b, string method)
        {
            Type t = b.GetType();
            if (!methods.TryGetValue((t, method), out MethodInfo m))
            {
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                methods[(t, method)] = m;
            }
            if (m == null)
                return;
            Guard(() => m.Invoke(b, null));
        }

        /// <summary>Exceptions the scripts threw, in order; as Unity does, each was logged and
        /// the frame went on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Runs script code as Unity runs a callback: an exception is logged, not raised.</summary>
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                Errors.Add(inner);
                Console.Error.WriteLine(inner);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, string name, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, name = name, body = body, frame = Time.frameCount };
            if (r.Advance())
                coroutines.Add(r);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Routine r in coroutines.ToArray())
            {
                if (!coroutines.Contains(r))
                    continue;
                bool due;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy)
                    due = false;
                else if (r.body.Current is WaitForEndOfFrame)
                    due = endOfFrame;
                else if (endOfFrame || r.frame == Time.frameCount)
                    due = false;
                else
                    due = Time.time >= r.resumeAt;
                bool more = true;
                if (due)
                    Guard(() => more = r.Advance());
                if (!more)
                    coroutines.Remove(r);
            }
        }

        internal class Routine
        {
            internal MonoBehaviour owner;
            internal string name;
            internal IEnumerator body;
            internal int frame;
            internal float resumeAt;

            internal bool Advance()
            {
                if (!body.MoveNext())
                    return false;
                frame = Time.frameCount;
                resumeAt = body.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
                return true;
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        /// <summary>A new start begins at frame 0; the clock goes on, as the wall clock does.</summary>
        internal static void Reset()
        {
            deltaTime = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }

    /// <summary>Input as the scripts read it; the Set/Type members are the stand-in's own, for the
    /// start program and tests to press keys and the mouse.</summary>
    public static class Input
    {
        static bool held, wasHeld, down, up;
        static readonly HashSet<string> keys = new HashSet<string>();
        static string typed = string.Empty;

        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = string.Empty;

        public static bool anyKey
        {
            get { return keys.Count > 0 || held; }
        }

        public static bool GetKey(string name)
        {
            return keys.Contains(name);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }

        /// <summary>Moves the pointer; y counts from the bottom of the screen, as in Unity.</summary>
        public static void SetMousePosition(float x, float y)
        {
            mousePosition = new Vector3(x, y);
        }

        public static void SetMouseButton(bool pressed)
        {
            held = pressed;
        }

        public static void SetKey(string name, bool pressed)
        {
            if (pressed)
                keys.Add(name);
            else
                keys.Remove(name);
        }

        /// <summary>Characters typed; they reach inputString in the next frame only.</summary>
        public static void Type(string text)
        {
            typed += text;
        }

        internal static void BeginFrame()
        {
            down = held && !wasHeld;
            up = !held && wasHeld;
            wasHeld = held;
            inputString = typed;
            typed = string.Empty;
        }

        internal static void Reset()
        {
            held = wasHeld = down = up = false;
            keys.Clear();
            typed = string.Empty;
            inputString = string.Empty;
            mousePosition = Vector3.zero;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A display offering the usual desktop modes, 1920x1080 at start.</summary>
    public static class Screen
    {
        static readonly int[,] Modes = { { 640, 480 }, { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        /// <summary>In a window, the desktop's mode (the largest), as Unity gives it.</summary>
        public static Resolution currentResolution
        {
            get { return fullScreen ? new Resolution { width = width, height = height } : resolutions[resolutions.Length - 1]; }
        }

        public static Resolution[] resolutions
        {
            get
            {
                Resolution[] r = new Resolution[Modes.GetLength(0)];
                for (int i = 0; i < r.Length; i++)
                    r[i] = new Resolution { width = Modes[i, 0], height = Modes[i, 1] };
                return r;
            }
        }

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
        }

        static Screen()
        {
            Reset();
        }
    }

    /// <summary>Quit and OpenURL are recorded for the start program to report.</summary>
    public static class Application
    {
        public static int targetFrameRate { get; set; }
        public static bool quitRequested { get; private set; }
        public static readonly List<string> openedURLs = new List<string>();

        /// <summary>The folder set by UNITY_PERSISTENT_DATA_PATH, else ~/.config/unity3d/TQ.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "TQ");
                return dir;
            }
        }

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            openedURLs.Add(url);
        }

        internal static void Reset()
        {
            quitRequested = false;
            openedURLs.Clear();
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine(exception.Message);
        }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }
    }
}
