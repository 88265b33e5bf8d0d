// Stand-in for Unity's Time, Input, Application, Debug and scene loading: values the host sets or
// the frame loop advances. Written for this project.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        // One frame is a fixed step so that runs repeat exactly.
        public const float frameStep = 1f / 60f;
        static float scale = 1f;
        internal static bool inFixedStep;
        static float scaledDelta;

        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime * scale : scaledDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity smooths this over recent frames; here it is just deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float fixedDeltaTime { get; set; } = frameStep;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Unity restarts this at each scene load; here it is the total game time.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedTime { get { return time; } }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = frameStep;
            scaledDelta = frameStep * scale;
            time += scaledDelta;
            unscaledTime += frameStep;
            realtimeSinceStartup += frameStep;
        }

        internal static void ResetClock()
        {
            scale = 1f; scaledDelta = 0f; unscaledDeltaTime = 0f; time = 0f; unscaledTime = 0f;
            realtimeSinceStartup = 0f; frameCount = 0; fixedDeltaTime = frameStep; inFixedStep = false;
        }
    }

    // Key and mouse state that the host sets between frames; the Down/Up flags last one frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static string inputString { get; set; } = "";
        public static bool anyKey { get { return held.Count > 0; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            else if (!pressed && held.Remove(key)) up.Add(key);
        }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
        /// <summary>
        /// Unity gives true only in the frame the button goes down; this stub gives true every
        /// frame while the axis is non-zero, the same as GetButton.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return GetAxis(buttonName) != 0f; }

        static KeyCode KeyFromName(string name)
        {
            // A name that is not a key gives KeyCode.None here, so the key queries just return
            // false, while Unity throws an ArgumentException.
            return Enum.TryParse(name.Replace(" ", ""), true, out KeyCode k) ? k : KeyCode.None;
        }

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            // Mouse movement and scrolling are per-frame deltas.
            axes.Remove("Mouse X"); axes.Remove("Mouse Y"); axes.Remove("Mouse ScrollWheel");
            mouseScrollDelta = Vector2.zero;
            inputString = "";
        }

        internal static void ResetAll() { held.Clear(); EndFrame(); axes.Clear(); mousePosition = Vector3.zero; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { English = 10, Unknown = 42 }

    public static class Application
    {
        // Application.Quit only asks; the host ends its loop when it sees this.
        public static bool quitRequested;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isFocused { get { return true; } }
        public static bool runInBackground { get; set; }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string version { get; set; } = "1.0";
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        // A folder under the home directory, or the one that GAME_PERSISTENT_DATA_PATH names.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (GameObject go in Engine.SceneObjects())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed) Lifecycle.Call(mb, "OnApplicationQuit");
        }
        /// <summary>
        /// Only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class Debug
    {
        public static Action<string> output = Console.WriteLine;

        public static void Log(object message) { output(message == null ? "Null" : message.ToString()); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception exception) { Log("Exception: " + exception); }
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static bool isDebugBuild { get { return false; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
    }

    // Scenes are code: the host registers a builder under each scene name.
    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<(int index, LoadSceneMode mode)> pending = new List<(int, LoadSceneMode)>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
        public static Scene GetActiveScene() { return active; }
        public static int sceneCountInBuildSettings { get { return scenes.Count; } }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = scenes.FindIndex(s => s.Key == sceneName);
            if (index < 0) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not in the build"); return; }
            LoadScene(index, mode);
        }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        /// <summary>
        /// The index isn't checked here; an out-of-range one throws later in LoadPending, while
        /// Unity logs an error at once.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { pending.Add((sceneBuildIndex, mode)); }

        // Unity loads a scene at the end of the frame that asked for it.
        internal static void LoadPending()
        {
            foreach (var (index, mode) in pending.ToArray())
            {
                pending.Remove((index, mode));
                if (mode == LoadSceneMode.Single) Engine.UnloadScene();
                scenes[index].Value?.Invoke();
                active = new Scene { name = scenes[index].Key, buildIndex = index };
                sceneLoaded?.Invoke(active, mode);
            }
        }

        internal static void Clear() { scenes.Clear(); pending.Clear(); active = default(Scene); sceneLoaded = null; }
    }
}
