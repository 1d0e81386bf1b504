// The engine stand-in's driver: the frame loop, life-cycle calls, coroutines, Invoke, Destroy,
// Instantiate and the registry of live objects, scenes and Resources. It replaces what the Unity
// player does; the Player (the start) and the tests drive it with Reset/Tick/RunFrames/RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>
        /// RunFrames and RunUntil move the clock by this fixed step each frame, whatever real time
        /// the frame took. The Unity player measures each frame's time instead.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        static List<GameObject> gameObjects = new List<GameObject>();
        static List<Routine> routines = new List<Routine>();
        static List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static Scene DontDestroyScene;
        internal static bool BuildingAsset;
        /// <summary>What each scene holds: the Player or a test builds it when the scene loads.</summary>
        public static readonly Dictionary<string, Action<Scene>> SceneContents = new Dictionary<string, Action<Scene>>();
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool EchoLog;
        public static bool QuitRequested;
        public static int FrameCount;

        public static string RepoRoot
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (dir != null && !File.Exists(Path.Combine(dir, "Program.csproj"))) dir = Path.GetDirectoryName(dir);
                return dir ?? Directory.GetCurrentDirectory();
            }
        }

        /// <summary>Empties the world: no objects, no scenes loaded, time at 0, fresh data folders.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToList()) go.destroyed = true;
            gameObjects = new List<GameObject>();
            routines = new List<Routine>();
            fixedTime = 0f;
            toDestroy = new List<(Object, float)>();
            lock (waiting) waiting.Clear();
            resources.Clear();
            SceneContents.Clear();
            Log.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            FrameCount = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            DontDestroyScene = SceneManager.CreateSceneInternal("DontDestroyOnLoad", -1);
            string root = Path.Combine(Path.GetTempPath(), "advent-standin", Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = Path.Combine(root, "persistent");
            Application.temporaryCachePath = Path.Combine(root, "cache");
            Application.dataPath = Path.Combine(root, "Data");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            Directory.CreateDirectory(Application.dataPath);
            PlayerPrefs.Reload();
            Screen.Reset();
            Application.Reset();
            GUIUtility.systemCopyBuffer = "";
            SystemInfo.deviceType = DeviceType.Desktop;
            SystemInfo.operatingSystemFamily = OperatingSystemFamily.Windows;
            Application.platform = RuntimePlatform.WindowsPlayer;
            StandInHooks.RaiseReset();
        }

        /// <summary>As Unity's domain reload on entering play: every static field of the assembly back to
        /// its first value (defaults, then the static initializers run again).</summary>
        public static void ReloadDomain(Assembly assembly)
        {
            foreach (Type t in assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                if (t.TypeInitializer == null) continue;
                // A type initializer cannot be invoked through reflection; a dynamic method can call it.
                var rerun = new DynamicMethod("reload", null, Type.EmptyTypes, t.Module, true);
                var il = rerun.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                rerun.Invoke(null, null);
            }
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] hooks of the given assembly of a load type.</summary>
        public static void RunInitializeHooks(Assembly assembly, RuntimeInitializeLoadType type)
        {
            foreach (Type t in assembly.GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                    if (attr != null && attr.loadType == type && m.GetParameters().Length == 0) m.Invoke(null, null);
                }
        }

        // ---------- Resources ----------
        /// <summary>Registers an object (a prefab the host would hold) under its Resources path.</summary>
        public static void RegisterResource(string path, Object obj) => resources[path] = obj;
        internal static Object FindResource(string path) => resources.TryGetValue(path, out var o) && o != null ? o : null;
        /// <summary>The registered objects at path or in its folder (path/name).</summary>
        internal static IEnumerable<Object> FindResources(string path) => resources.Where(r => r.Value != null && (r.Key == path || r.Key.StartsWith(path.TrimEnd('/') + "/"))).Select(r => r.Value);

        /// <summary>Builds a prefab: objects made inside build stay out of every scene and get no life-cycle calls.</summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build = null)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try
            {
                var go = new GameObject(name);
                build?.Invoke(go);
                return go;
            }
            finally { BuildingAsset = was; }
        }

        // ---------- frames ----------
        public static void Frame(float dt = FrameTime)
        {
            FrameCount++;
            Time.Advance(dt);
            RunFinishedTasks();
            CallStarts();
            // Update is called here before the frame's FixedUpdate steps, while the Unity player
            // runs FixedUpdate first and Update after it. A value set in FixedUpdate and read in
            // Update therefore reaches Update one frame later here than in Unity.
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) CallMethod(b, "Update", null);
            // FixedUpdate runs once per whole fixed step that the frame covers, as in Unity.
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
                foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) CallMethod(b, "FixedUpdate", null);
            StandInHooks.RaiseFrame();
            StepRoutines(Wait.Frame);
            CallStarts();
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) CallMethod(b, "LateUpdate", null);
            StepRoutines(Wait.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessPending();
            Input.EndFrame();
        }
        static readonly List<(System.Threading.Tasks.Task task, Action then)> waiting = new List<(System.Threading.Tasks.Task, Action)>();
        /// <summary>Runs then on the main thread, at the first frame after the task has finished.</summary>
        public static void WhenDone(System.Threading.Tasks.Task task, Action then) { lock (waiting) waiting.Add((task, then)); }
        static void RunFinishedTasks()
        {
            List<(System.Threading.Tasks.Task task, Action then)> done;
            lock (waiting) { done = waiting.Where(w => w.task.IsCompleted).ToList(); waiting.RemoveAll(w => w.task.IsCompleted); }
            foreach (var d in done) d.then();
        }
        /// <summary>True while a web request or other background work is still running.</summary>
        public static bool Busy { get { lock (waiting) return waiting.Count > 0; } }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Tick(float seconds) { float end = Time.time + seconds; while (Time.time < end - 1e-6f) Frame(Math.Min(FrameTime, end - Time.time)); }
        /// <summary>Runs frames until the condition holds; false once maxSeconds have passed both on the
        /// engine's clock and in real time (the app's own threads and servers run in real time). While
        /// the app talks to a server or waits on a web request, the clock runs no faster than real time.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float start = Time.unscaledTime, end = Time.time + maxSeconds;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                bool engineTimeUp = Time.time >= end;
                if (engineTimeUp && clock.Elapsed.TotalSeconds >= maxSeconds) return false;
                if ((LocalServer.Open > 0 || Busy) && Time.unscaledTime - start > clock.Elapsed.TotalSeconds) { System.Threading.Thread.Sleep(2); continue; }
                Frame();
                if (engineTimeUp || Busy) System.Threading.Thread.Sleep(2);
            }
            return true;
        }

        static IEnumerable<Behaviour> Behaviours()
            => gameObjects.ToList().Where(g => !g.destroyed).SelectMany(g => g.components.ToList()).OfType<Behaviour>().Where(b => !b.destroyed);

        static void CallStarts()
        {
            foreach (var b in Behaviours().ToList())
                if (!b.started && b.awoken && b.isActiveAndEnabled && !DestroyDue(b))
                {
                    b.started = true;
                    object r = CallMethod(b, "Start", null);
                    if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
        }

        /// <summary>As Unity: a behaviour destroyed before its first frame (say in its own Awake) never starts.</summary>
        static bool DestroyDue(Behaviour b)
            => toDestroy.Any(d => d.time <= Time.time + 1e-6f && (ReferenceEquals(d.obj, b) || d.obj is GameObject g && g.Descendants(true).Contains(b.gameObject)));

        // ---------- life cycle ----------
        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static IEnumerable<GameObject> LiveGameObjects() => gameObjects.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<Object> LiveObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToList())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static string PathOf(GameObject g) => g.transform.parent == null ? "/" + g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        static int building;
        static float fixedTime;
        /// <summary>Creates objects as a scene load does: every Awake/OnEnable runs once all are built
        /// (so [SerializeField] fields can be set first), then Start on the next frame.</summary>
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(gameObjects);
            building++;
            try { build(); }
            finally { building--; }
            foreach (var c in LiveGameObjects().Where(g => !before.Contains(g)).SelectMany(g => g.components)) FillSerialized(c);
            if (building == 0)
            {
                foreach (var go in LiveGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy)) Activate(go);
            }
        }
        public static T Build<T>(Func<T> build) { T r = default; Build(() => { r = build(); }); return r; }

        internal static void Activate(GameObject go)
        {
            if (building > 0) return;
            foreach (var g in go.Descendants(false).ToList())
                foreach (var c in g.components.ToList()) if (!c.destroyed) Activate(c);
        }
        internal static void Activate(Component c)
        {
            if (building > 0 || !(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; CallMethod(b, "Awake", null); }
            if (b.enabled && !b.onEnabledCalled && !b.destroyed && b.gameObject.activeInHierarchy) { b.onEnabledCalled = true; CallMethod(b, "OnEnable", null); }
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (var g in go.Descendants(false).ToList())
            {
                foreach (var c in g.components.ToList()) if (c is Behaviour b) CallDisable(b);
                routines.RemoveAll(r => r.owner.gameObject == g);
            }
        }
        internal static void CallDisable(Behaviour b)
        {
            if (!b.onEnabledCalled) return;
            b.onEnabledCalled = false;
            CallMethod(b, "OnDisable", null);
        }

        internal static void ScheduleDestroy(Object obj, float t) => toDestroy.Add((obj, Time.time + t));
        static void ProcessDestroys()
        {
            var due = toDestroy.Where(d => d.time <= Time.time + 1e-6f).ToList();
            toDestroy.RemoveAll(d => d.time <= Time.time + 1e-6f);
            foreach (var d in due) DestroyNow(d.obj);
        }
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                CallDisable(b);
                if (b.awoken) CallMethod(b, "OnDestroy", null);
                routines.RemoveAll(r => r.owner == b);
            }
            c.destroyed = true;
        }

        /// <summary>Tells every live behaviour that the application quits (OnApplicationQuit).</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (var b in Behaviours().ToList()) CallMethod(b, "OnApplicationQuit", null);
        }

        // ---------- reflection calls ----------
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(object target, string name, int argCount)
        {
            var key = (target.GetType(), name, argCount);
            if (methods.TryGetValue(key, out var found)) return found;
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && t != typeof(object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
            return methods[key] = m;
        }
        public static object CallMethod(object target, string name, object[] args)
        {
            var m = FindMethod(target, name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // ---------- coroutines ----------
        enum Wait { Frame, EndOfFrame }
        class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public IEnumerator root;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public float resumeAt, resumeAtReal;
            public bool endOfFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) return null;
            var r = new Routine { owner = owner, root = e, handle = new Coroutine() };
            r.stack.Push(e);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }
        internal static void StopCoroutine(MonoBehaviour owner, object what)
        {
            // A string stops each of the owner's coroutines whose iterator type name holds
            // "<name>", whether it was started by name or from an IEnumerator. Unity's
            // StopCoroutine(string) stops only coroutines that were started with
            // StartCoroutine(string).
            foreach (var r in routines.Where(r => r.owner == owner && (r.handle == what || r.root == what ||
                (what is string s && r.root.GetType().Name.Contains("<" + s + ">")))).ToList())
                Finish(r);
        }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (var r in routines.Where(r => r.owner == owner).ToList()) Finish(r); }
        static void Finish(Routine r) { routines.Remove(r); r.handle.done = true; }

        static void StepRoutines(Wait phase)
        {
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r) || r.owner == null || !r.owner.gameObject.activeInHierarchy) continue;
                if (r.endOfFrame != (phase == Wait.EndOfFrame)) continue;
                if (!Ready(r)) continue;
                Advance(r);
            }
        }
        static bool Ready(Routine r)
        {
            switch (r.waitingOn)
            {
                case null: return true;
                case WaitForSeconds: return Time.time >= r.resumeAt - 1e-5f;
                case WaitForSecondsRealtime: return Time.realtimeSinceStartup >= r.resumeAtReal - 1e-5f;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.isDone;
                default: return true;
            }
        }
        static void Advance(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Finish(r); return; }
                if (!routines.Contains(r)) return;
                if (!more) { r.stack.Pop(); continue; }
                object y = top.Current;
                r.waitingOn = y;
                r.endOfFrame = y is WaitForEndOfFrame;
                if (y is IEnumerator nested) { r.stack.Push(nested); r.waitingOn = null; continue; }
                if (y is WaitForSeconds ws) r.resumeAt = Time.time + ws.seconds;
                if (y is WaitForSecondsRealtime wr) r.resumeAtReal = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
            Finish(r);
        }


        // ---------- Instantiate ----------
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original is Component oc ? oc.gameObject : original as GameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
                else if (pair.Key is Transform st)
                {
                    var ct = (Transform)pair.Value;
                    ct.localPosition = st.localPosition; ct.localRotation = st.localRotation; ct.localScale = st.localScale;
                    foreach (var f in typeof(RectTransform).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (st is RectTransform) f.SetValue(ct, f.GetValue(st));
                }
            bool asset = BuildingAsset;
            foreach (GameObject g in map.Values.OfType<GameObject>())
            {
                g.isAsset = asset;
                if (!asset) { g.scene = SceneManager.GetActiveScene(); Register(g); }
            }
            foreach (var made in map.Values.OfType<Component>()) FillSerialized(made);
            if (parent != null) clone.transform.SetParent(parent, worldStays);
            if (pos.HasValue) clone.transform.position = pos.Value;
            if (rot.HasValue) clone.transform.rotation = rot.Value;
            if (clone.activeInHierarchy) Activate(clone);
            return original is Component c ? (Object)map[c] : clone;
        }
        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            go.activeSelfFlag = src.activeSelfFlag;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }
        static readonly Type[] engineBases = { typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };
        static IEnumerable<FieldInfo> AllFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        /// <summary>As Unity: public and [SerializeField] fields of a type it serializes are copied (all state of the stand-in's own
        /// components); any other field keeps what the clone's own initializer gave it.</summary>
        static bool Copied(FieldInfo f)
            => !f.IsInitOnly && !f.IsNotSerialized && !engineBases.Contains(f.DeclaringType) && !(f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1) &&
               ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && Serialized(f.FieldType) || f.DeclaringType.Assembly == typeof(Engine).Assembly);
        /// <summary>Primitives, enums, strings, structs, engine objects, [Serializable] classes (UnityEvents among them), and arrays and lists of these.</summary>
        static bool Serialized(Type t)
            => t.IsArray ? Serialized(t.GetElementType()) : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? Serialized(t.GetGenericArguments()[0])
               : t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t) && !(t.Namespace ?? "").StartsWith("System");
        /// <summary>As Unity's deserializer: a serialized field never holds null lists, arrays, strings or [Serializable] classes.</summary>
        internal static void FillSerialized(object target, int depth = 0)
        {
            // Filling stops below depth 4, so a [Serializable] object nested more than four levels
            // under the target is still created but keeps null fields. Unity's serializer goes ten
            // levels deep before it stops.
            if (depth > 4 || target.GetType().Assembly == typeof(Engine).Assembly) return;
            foreach (var f in AllFields(target.GetType()))
            {
                if (!Copied(f)) continue;
                object current = f.GetValue(target);
                if (current != null)
                {
                    if (current is IList items && !(current is string)) { foreach (var item in items) if (IsSerializableClass(item?.GetType())) FillSerialized(item, depth + 1); }
                    else if (IsSerializableClass(current.GetType())) FillSerialized(current, depth + 1);
                    continue;
                }
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    v = Activator.CreateInstance(t);
                    FillSerialized(v, depth + 1);
                }
                if (v != null) f.SetValue(target, v);
            }
        }

        static bool IsSerializableClass(Type t)
            => t != null && t.IsClass && !t.IsAbstract && t.GetCustomAttribute<SerializableAttribute>() != null && !typeof(Object).IsAssignableFrom(t)
               && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in AllFields(src.GetType()))
                if (Copied(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Delegate) return v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in list) nl.Add(CopyValue(item, map));
                return nl;
            }
            if (t.IsSerializable || t.GetCustomAttribute<SerializableAttribute>() != null)
            {
                if (t.Namespace != null && t.Namespace.StartsWith("System")) return v;
                object n;
                try { n = Activator.CreateInstance(t, true); } catch { return v; }
                foreach (var f in AllFields(t)) if (Copied(f)) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }
    }

    /// <summary>Lets other stand-ins (the server, vendor kits) clear their state on Engine.Reset.</summary>
    public static class StandInHooks
    {
        public static event Action OnReset;
        /// <summary>Raised once a frame after Update (tweens run here).</summary>
        public static event Action OnFrame;
        internal static void RaiseReset() => OnReset?.Invoke();
        internal static void RaiseFrame() => OnFrame?.Invoke();
    }
}
