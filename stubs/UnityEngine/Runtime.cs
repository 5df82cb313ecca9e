// Stands in for the Unity engine's runtime services: time, input, screen, application, logging, prefs, resources, scenes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's runtime services as static state that a host drives. Time moves on a
    /// fixed 1/60 second a frame through Advance, and Input keeps held, pressed and released sets
    /// that EndFrame clears. PlayerPrefs keeps a type-tagged, escaped key=value file and reloads it
    /// when persistentDataPath changes. Resources and SceneManager serve only what the host
    /// registered, and a scene load is left in Engine for the host to carry out.
    /// </summary>
    public static class Time
    {
        internal static double t, real;
        /// <summary>
        /// Fixed at one sixtieth of a second and never scaled by timeScale, and time ignores
        /// timeScale too, unlike Unity, where both are scaled.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float unscaledDeltaTime => deltaTime;
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale = 1f;
        public static float time => (float)t;
        public static float unscaledTime => (float)t;
        public static float timeSinceLevelLoad => (float)t;
        public static float realtimeSinceStartup => (float)real;
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; t += deltaTime; real += deltaTime; }
    }

    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305, LeftAlt = 308, RightAlt = 307,
        Mouse0 = 323, Mouse1, Mouse2 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition, rawPosition;
        public float pressure, maximumPossiblePressure, deltaTime, radius;
        public int tapCount;
        public TouchPhase phase;
        public TouchType type;
    }

    /// <summary>Input state that the host sets; Down and Up flags last one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector2 mouseScrollDelta;
        public static bool touchSupported, multiTouchEnabled = true, stylusTouchSupported;
        public static List<Touch> touches = new List<Touch>();
        static HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int i) => touches[i];
        // The first touch also acts as the left mouse button, as on a phone.
        static bool Touching => touches.Count > 0 && touches[0].phase != TouchPhase.Ended && touches[0].phase != TouchPhase.Canceled;
        public static bool GetMouseButton(int b) => buttons.Contains(b) || b == 0 && Touching;
        public static bool GetMouseButtonDown(int b) => buttonsDown.Contains(b) || b == 0 && touches.Count > 0 && touches[0].phase == TouchPhase.Began;
        public static bool GetMouseButtonUp(int b) => buttonsUp.Contains(b) || b == 0 && touches.Count > 0 && touches[0].phase == TouchPhase.Ended;
        public static bool GetKey(KeyCode k) => keys.Contains(k);
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);
        public static bool GetKeyUp(KeyCode k) => keysUp.Contains(k);
        public static bool anyKey => keys.Count > 0 || buttons.Count > 0;
        public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;
        /// <summary>
        /// Only the scroll wheel axis has a value and any other name gives 0, unlike Unity, which
        /// reads the configured axis and throws for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;

        public static void SetMouseButton(int b, bool down)
        {
            if (down && buttons.Add(b)) buttonsDown.Add(b);
            if (!down && buttons.Remove(b)) buttonsUp.Add(b);
        }
        public static void SetKey(KeyCode k, bool down)
        {
            if (down && keys.Add(k)) keysDown.Add(k);
            if (!down && keys.Remove(k)) keysUp.Add(k);
        }
        internal static void Reset()
        {
            buttons.Clear(); keys.Clear(); touches.Clear(); mousePosition = Vector3.zero;
            EndFrame();
        }
        internal static void EndFrame()
        {
            buttonsDown.Clear(); buttonsUp.Clear(); keysDown.Clear(); keysUp.Clear();
            mouseScrollDelta = Vector2.zero;
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; }
                touches[i] = t;
            }
        }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

    public static class Screen
    {
        public static int width = 720, height = 1280;
        public static float dpi = 320;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool fullScreen = true;
        public static int sleepTimeout;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static string version = "1.0";
        public static string productName = "App";
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "app-data");
        public static string dataPath => persistentDataPath;
        public static string temporaryCachePath => persistentDataPath;
        public static int targetFrameRate = -1;
        public static bool runInBackground;
        public static bool isQuitting;
        public static event Action quitting;
        /// <summary>
        /// Only prints the link and opens nothing, unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        /// <summary>
        /// Only sets isQuitting, prints and raises quitting, so the process keeps running, unlike
        /// Unity, which ends the player.
        /// </summary>
        public static void Quit() { isQuitting = true; Console.WriteLine("Quit"); quitting?.Invoke(); }
        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
        internal static void Reset() { logMessageReceived = null; quitting = null; isQuitting = false; }
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogWarning only write to the console and never raise
        /// Application.logMessageReceived, unlike Unity, which raises it for every log type; here
        /// only LogError and LogException reach it.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            Application.Log(message + "", "", LogType.Error);
        }
        public static void LogException(Exception e)
        {
            Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + (Environment.GetEnvironmentVariable("UNITY_TRACE") != null ? e.StackTrace : (e.StackTrace ?? "").Split('\n')[0].Trim()));
            Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
    }

    /// <summary>Stored as a file in persistentDataPath, one key a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;
        static string File_ => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != File_)
                {
                    loadedFrom = File_;
                    values = new Dictionary<string, string>();
                    if (File.Exists(File_))
                        foreach (string line in File.ReadAllLines(File_))
                        {
                            int i = line.IndexOf('=');
                            if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
                        }
                }
                return values;
            }
        }
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetString(string key, string value) { Values[key] = "s" + value; Save(); }
        public static void SetInt(string key, int value) { Values[key] = "i" + value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString(System.Globalization.CultureInfo.InvariantCulture); Save(); }
        public static string GetString(string key, string def = "") => Values.TryGetValue(key, out string v) && v[0] == 's' ? v.Substring(1) : def;
        public static int GetInt(string key, int def = 0) => Values.TryGetValue(key, out string v) && v[0] == 'i' ? int.Parse(v.Substring(1)) : def;
        public static float GetFloat(string key, float def = 0) => Values.TryGetValue(key, out string v) && v[0] == 'f' ? float.Parse(v.Substring(1), System.Globalization.CultureInfo.InvariantCulture) : def;
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(File_, Values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    /// <summary>What the host registers under a path: prefabs, textures, text.</summary>
    public static class Resources
    {
        static Dictionary<string, Object> items = new Dictionary<string, Object>();
        public static void Register(string path, Object o)
        {
            items[path] = o;
            if (o is GameObject g) Engine.Store(g);
        }
        public static Object Load(string path) => items.TryGetValue(path, out Object o) ? o : null;
        public static Object Load(string path, Type type) => Load(path) is Object o && type.IsInstanceOfType(o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        public static Object[] LoadAll(string path) => items.Where(p => p.Key.StartsWith(path.TrimEnd('/') + "/")).OrderBy(p => p.Key).Select(p => p.Value).ToArray();
        public static Object[] LoadAll(string path, Type type) => LoadAll(path).Where(type.IsInstanceOfType).ToArray();
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path).OfType<T>().ToArray();
        /// <summary>
        /// Unloads nothing and returns an operation that is already done, unlike Unity, which frees
        /// unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        public int priority;
    }

    public static class SystemInfo
    {
        public static int graphicsShaderLevel = 50;
        public static bool supportsComputeShaders = false;
        public static bool supports32bitsIndexBuffer = true;
        public static int systemMemorySize = 4096;
        public static string deviceModel = "Host";
        public static string deviceUniqueIdentifier = "host";
        public static string operatingSystem = "Android OS";
        public static DeviceType deviceType = DeviceType.Handheld;
    }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    /// <summary>The on-screen keyboard; the host answers it (Answer).</summary>
    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }
        public static TouchScreenKeyboard current;
        public string text;
        public bool active = true;
        public Status status = Status.Visible;
        public bool done => status == Status.Done;
        public bool wasCanceled => status == Status.Canceled;
        public static bool hideInput;
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            // Ignores the keyboard type, autocorrection, multiline, secure and alert arguments and
            // shows nothing, unlike Unity; the keyboard stays Visible until Answer closes it.
            Debug.Log("Keyboard: " + textPlaceholder + " [" + text + "]");
            return current = new TouchScreenKeyboard { text = text };
        }
        public static void Answer(string text)
        {
            if (current == null) return;
            current.text = text;
            current.status = Status.Done;
            current.active = false;
        }
    }

    /// <summary>
    /// The Android side is a host: calls do nothing but print, and values are default unless the
    /// host has set them in values (by member name).
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public static Dictionary<string, object> values = new Dictionary<string, object>();
        public AndroidJavaObject(string className, params object[] args) { }
        static T Value<T>(string name) => values.TryGetValue(name, out object v) && v is T t ? t : default(T);
        public void Call(string method, params object[] args) => Console.WriteLine("Android " + method + " " + string.Join(" ", args.Where(a => !(a is AndroidJavaObject))));
        public T Call<T>(string method, params object[] args) => Value<T>(method);
        public T Get<T>(string field) => Value<T>(field);
        public void Set<T>(string field, T value) => values[field] = value;
        public void CallStatic(string method, params object[] args) => Call(method, args);
        public T CallStatic<T>(string method, params object[] args) => Value<T>(method);
        public T GetStatic<T>(string field) => Value<T>(field);
        public void SetStatic<T>(string field, T value) => values[field] = value;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public int buildIndex;
        public string name => buildIndex >= 0 && buildIndex < Engine.scenes.Count ? Engine.scenes[buildIndex].name : "";
        public bool IsValid() => buildIndex >= 0;
    }

    /// <summary>Loads the scenes that the host registers (Engine.scenes), at the end of the frame.</summary>
    public static class SceneManager
    {
        static int IndexOf(string name) => Engine.scenes.FindIndex(s => s.name == name);
        public static void LoadScene(int index) { Engine.pendingScene = index; Engine.pendingOperation = null; }
        public static void LoadScene(string name) => LoadScene(IndexOf(name));
        public static AsyncOperation LoadSceneAsync(int index)
        {
            AsyncOperation op = new AsyncOperation { progress = 0.9f };
            Engine.pendingScene = index;
            Engine.pendingOperation = op;
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(IndexOf(name));
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };
        public static int sceneCountInBuildSettings => Engine.scenes.Count;
    }
}
