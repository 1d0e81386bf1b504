// Stand-in for Unity's core services: Time, Debug, PlayerPrefs (a JSON file in
// persistentDataPath), Application, Screen, SystemInfo, Input (state set by the Player or a test),
// Resources (registered prefabs plus the repo's Resources/ folders), JsonUtility (on Newtonsoft),
// the inspector attributes, yield instructions and plain asset types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using StandIn;

namespace UnityEngine
{
    // ---------- attributes ----------
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class NonReorderable : Attribute { }
    /// <summary>
    /// Header, Tooltip, Space, Range and TextArea discard their constructor arguments here, whereas
    /// Unity's versions keep them in public fields (header, tooltip, height, min and max, minLines
    /// and maxLines), so reading them back by reflection finds nothing in this stub.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class Header : Attribute { public Header(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class Tooltip : Attribute { public Tooltip(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class Space : Attribute { public Space() { } public Space(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenu : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type a) { types = new[] { a }; }
        public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
    }
    /// <summary>
    /// Only two load types exist here; Unity's enum also has AfterAssembliesLoaded,
    /// BeforeSplashScreen and SubsystemRegistration.
    /// </summary>
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) { }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }

    // ---------- yield instructions ----------
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime; float until = -1;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting { get { if (until < 0) until = Time.realtimeSinceStartup + waitTime; return Time.realtimeSinceStartup < until; } }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal bool done; }
    public class AsyncOperation : YieldInstruction
    {
        bool isDoneFlag;
        public bool isDone => isDoneFlag;
        public event Action<AsyncOperation> completed;
        public void Complete() { if (isDoneFlag) return; isDoneFlag = true; completed?.Invoke(this); }
    }

    // ---------- time ----------
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Tracks unscaledTime, so it moves only when Advance steps a frame, not with the wall
        /// clock as in Unity; WaitForSecondsRealtime therefore counts simulated frame time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        internal static float levelLoadTime;
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = levelLoadTime = 0; timeScale = 1f; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; unscaledTime += dt;
            deltaTime = dt * timeScale; time += deltaTime;
        }
    }

    // ---------- log ----------
    public static class Debug
    {
        // The stand-in plays a release build.
        public static bool isDebugBuild => false;
        /// <summary>
        /// Each line gets its level prefix and is appended to Engine.Log, and echoed to the console
        /// only when EchoLog is on, instead of going to Unity's console and player log.
        /// </summary>
        static void Write(string level, object message)
        {
            string line = level + message;
            lock (Engine.Log) Engine.Log.Add(line);
            if (Engine.EchoLog) Console.WriteLine(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e);
        /// <summary>
        /// Empty body: nothing is drawn, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // ---------- PlayerPrefs ----------
    public class MissingComponentException : Exception { public MissingComponentException(string message) : base(message) { } }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        internal static void Reload()
        {
            values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                : new Dictionary<string, object>();
        }
        /// <summary>
        /// Every change is written to the JSON file at once, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { values[key] = v; Save(); }
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    // ---------- application, screen, device ----------
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public static class Application
    {
        /// <summary>
        /// Defaults to the shared system temp folder, whereas Unity gives each application its own
        /// folder.
        /// </summary>
        public static string persistentDataPath { get; internal set; } = Path.GetTempPath();
        public static string temporaryCachePath { get; internal set; } = Path.GetTempPath();
        public static string dataPath { get; internal set; } = Path.GetTempPath();
        /// <summary>
        /// Fixed at true, whereas Unity reports false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Advent";
        public static string identifier { get; set; } = "com.example.advent";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The URL the app was opened with (a deep link); the Player or a test sets it.</summary>
        public static string absoluteURL { get; set; } = "";
        public static event Action<string> deepLinkActivated;
        /// <summary>The system opens the app on a deep link while it runs (stand-in call).</summary>
        public static void OpenDeepLink(string url) { absoluteURL = url; deepLinkActivated?.Invoke(url); }
        internal static void Reset() { absoluteURL = ""; deepLinkActivated = null; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; platform = RuntimePlatform.WindowsPlayer; }
        public static bool isEditor => false;
        public static string consoleLogPath => System.IO.Path.Combine(persistentDataPath, "Player.log");
        /// <summary>
        /// Records the URL in Engine.OpenedUrls and logs it instead of handing it to the system as
        /// Unity does, so nothing is opened.
        /// </summary>
        public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("[OpenURL] " + url); }
        public static void Quit() => Engine.Quit();
    }

    public struct Resolution
    {
        public int width, height;
        public int refreshRate;
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed = 3 }
    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; }
        public static float dpi { get; set; }
        public static Resolution[] resolutions { get; set; }
        internal static void Reset()
        {
            width = 1280; height = 720; fullScreen = false; dpi = 96; fullScreenMode = FullScreenMode.Windowed;
            resolutions = new[] { (800, 600), (1280, 720), (1600, 900), (1920, 1080) }
                .Select(r => new Resolution { width = r.Item1, height = r.Item2, refreshRate = 60 }).ToArray();
        }
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; fullScreenMode = full ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        /// <summary>
        /// The refresh rate is ignored, and the new size shows in width and height at once, whereas
        /// Unity applies a resolution change only at the end of the frame.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
    }
    public static class SystemInfo
    {
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem { get; set; } = "Windows 11 (10.0.22631) 64bit";
        public static OperatingSystemFamily operatingSystemFamily { get; set; } = OperatingSystemFamily.Windows;
    }
    /// <summary>The system clipboard, kept in memory.</summary>
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    // ---------- input ----------
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, Minus = 45, Equals = 61,
        A = 97, B = 98, C = 99, D = 100, G = 103, H = 104, R = 114, S = 115,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        LeftShift = 304, RightControl = 305, LeftControl,
        Mouse0 = 323
    }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public struct Touch { public int fingerId { get; set; } public Vector2 position { get; set; } public Vector2 deltaPosition { get; set; } public TouchPhase phase { get; set; } }
    /// <summary>Input state: the Player or a test presses keys and buttons; a press lasts one frame for *Down/*Up.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey => held.Count > 0;
        public static Vector2 mouseScrollDelta { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mousePosition = Vector3.zero; touches = new Touch[0]; }
        internal static void EndFrame() { down.Clear(); up.Clear(); axes.Remove("Mouse ScrollWheel"); mouseScrollDelta = Vector2.zero; }
        public static void Press(KeyCode k) { held.Add(k); down.Add(k); }
        public static void Release(KeyCode k) { held.Remove(k); up.Add(k); }
        public static void SetAxis(string axis, float value) => axes[axis] = value;
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
        /// <summary>
        /// Names are parsed as KeyCode enum names ignoring case, so "a" works but Unity key names
        /// such as "left shift" give KeyCode.None and read false; Unity throws an ArgumentException
        /// for an unknown name.
        /// </summary>
        static KeyCode Named(string name) => Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        public static bool GetKey(string name) => GetKey(Named(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Named(name));
        /// <summary>
        /// An axis that was never set reads 0 and values change without smoothing, whereas Unity
        /// throws an ArgumentException for an axis not set up and smooths keyboard axes.
        /// </summary>
        public static float GetAxis(string axis) => axes.TryGetValue(axis, out var v) ? v : 0f;
    }

    // ---------- Resources ----------
    public static class Resources
    {
        static string[] Roots() => Directory.GetDirectories(Engine.RepoRoot, "Resources", SearchOption.AllDirectories)
            .Where(d => !d.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar) && !d.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)).ToArray();
        static IEnumerable<string> Files(string path)
        {
            foreach (string root in Roots())
            {
                string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
                if (!Directory.Exists(dir)) continue;
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) yield return f;
            }
        }
        static Object FromFile(string file, Type type)
        {
            string text = File.ReadAllText(file);
            string name = Path.GetFileNameWithoutExtension(file);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(text, so);
                so.name = name;
                return so;
            }
            // Only JSON ScriptableObjects and text assets are built from files and any other
            // requested type gives null, whereas Unity also loads textures, audio, prefabs and
            // other asset types.
            if (type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(text) { name = name };
            return null;
        }
        /// <summary>Every asset of the type in the folder (registered ones first, then the files of every Resources root).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var found = Engine.FindResources(path).Select(o => o is T t ? t : (o is GameObject g ? g.GetComponent(typeof(T)) as T : null)).Where(o => o != null).ToList();
            foreach (string root in Roots())
            {
                string dir = Path.Combine(root, path);
                if (Directory.Exists(dir)) found.AddRange(Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).Select(f => FromFile(f, typeof(T)) as T).Where(o => o != null));
            }
            return found.ToArray();
        }
        /// <summary>
        /// Empty body: nothing is released, whereas Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            Object reg = Engine.FindResource(path);
            if (reg != null) return type.IsInstanceOfType(reg) ? reg : (reg is GameObject g ? g.GetComponent(type) : null);
            foreach (string f in Files(path))
            {
                Object o = FromFile(f, type);
                if (o != null) return o;
            }
            return null;
        }
    }

    // ---------- JsonUtility ----------
    public static class JsonUtility
    {
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                var list = new List<MemberInfo>();
                for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(), ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = e.ErrorContext.Error is JsonSerializationException && e.CurrentObject != null && e.ErrorContext.Member != null,
        };
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool pretty) => obj == null ? "" : JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object o = Activator.CreateInstance(type, true);
            Populate(json, o);
            Engine.FillSerialized(o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object target) { if (!string.IsNullOrWhiteSpace(json)) Populate(json, target); }
        /// <summary>Unity reports text that is no JSON as an ArgumentException.</summary>
        static void Populate(string json, object target)
        {
            try { JsonConvert.PopulateObject(json, target, settings); }
            catch (JsonReaderException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }
    }

    // ---------- plain assets ----------
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = Color.white;
            // Only '#' hex forms are read; Unity also accepts colour names such as "red" or
            // "teal", which return false here.
            if (string.IsNullOrEmpty(html) || html[0] != '#') return false;
            string h = html.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            if (h.Length == 6) v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
