// Stand-in for Unity's scene management. The build scene list comes from
// ProjectSettings/EditorBuildSettings.txt (one scene name a line); what a scene holds is built by
// the Player or a test through Engine.SceneContents, since scenes are not written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        internal int handleValue;
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handleValue;
            return Engine.LiveGameObjects().Where(g => g.scene.handleValue == h && g.transform.parent == null).ToArray();
        }
        public bool Equals(Scene other) => handleValue == other.handleValue;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handleValue;
        public static bool operator ==(Scene a, Scene b) => a.handleValue == b.handleValue;
        public static bool operator !=(Scene a, Scene b) => a.handleValue != b.handleValue;
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> loaded = new List<Scene>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene active;
        static int nextHandle = 1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        /// <summary>Every scene that finished loading, in order (for the Player's print-out and tests).</summary>
        public static readonly List<string> LoadHistory = new List<string>();

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear(); LoadHistory.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            active = CreateSceneInternal("Untitled", -1);
            loaded.Add(active);
        }
        internal static Scene CreateSceneInternal(string name, int index) => new Scene { name = name, buildIndex = index, handleValue = nextHandle++ };

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => active;
        /// <summary>
        /// Always returns true and raises activeSceneChanged, whatever the scene; Unity returns
        /// false for a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene s) { var old = active; active = s; activeSceneChanged?.Invoke(old, s); return true; }
        public static Scene GetSceneByName(string name) => loaded.FirstOrDefault(s => s.name == name);

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        /// <summary>
        /// An index outside the build list throws IndexOutOfRangeException here, where Unity logs
        /// an error instead.
        /// </summary>
        public static void LoadScene(int index) => LoadScene(SceneUtility.NameOf(index));
        public static void LoadScene(string name, LoadSceneMode mode) => Queue(name, mode);
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => Queue(name, mode);

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            if (SceneUtility.GetBuildIndexByScenePath(name) < 0)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            pending.Add((name, mode, op));
            return op;
        }

        /// <summary>Runs the queued loads (the engine does it at the end of a frame).</summary>
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                Load(name, mode);
                op.Complete();
            }
        }

        static void Unload(Scene s)
        {
            foreach (var go in s.GetRootGameObjects()) Engine.DestroyNow(go);
            loaded.RemoveAll(x => x.handleValue == s.handleValue);
            sceneUnloaded?.Invoke(s);
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in loaded.ToList()) Unload(s);
            var scene = CreateSceneInternal(name, SceneUtility.GetBuildIndexByScenePath(name));
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single) SetActiveScene(scene);
            var previous = active;
            active = scene;
            Time.levelLoadTime = Time.time;
            if (Engine.SceneContents.TryGetValue(name, out var build)) Engine.Build(() => build(scene));
            active = mode == LoadSceneMode.Single ? scene : previous;
            LoadHistory.Add(name);
            sceneLoaded?.Invoke(scene, mode);
        }
    }

    public static class SceneUtility
    {
        internal static string[] BuildScenes
        {
            get
            {
                string file = Path.Combine(Engine.RepoRoot, "ProjectSettings", "EditorBuildSettings.txt");
                return File.Exists(file)
                    ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToArray()
                    : new string[0];
            }
        }
        internal static string NameOf(int index) => BuildScenes[index];
        public static int GetBuildIndexByScenePath(string scenePath)
        {
            string n = Path.GetFileNameWithoutExtension(scenePath ?? "");
            return Array.IndexOf(BuildScenes, n);
        }
    }
}
