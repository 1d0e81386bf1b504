// Stand-in for Unity's Addressables package: a catalog of keys per label that the Player or a test
// fills (Addressables.Catalog); assets load as blank placeholders (no art here) and complete on the
// next engine frame; scenes load through the engine's SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }
    internal class HandleState<T>
    {
        public T result;
        public AsyncOperationStatus status;
        public string name;
        public Action run;
        public Action<AsyncOperationHandle<T>> completed;
    }
    public struct AsyncOperationHandle { }
    public struct AsyncOperationHandle<T> : IEnumerator
    {
        internal HandleState<T> state;
        public T Result => state == null ? default : state.result;
        public AsyncOperationStatus Status => state == null ? AsyncOperationStatus.None : state.status;
        public bool IsDone => state != null && state.status != AsyncOperationStatus.None;
        public string DebugName => state == null ? "InvalidHandle" : state.name;
        public bool IsValid() => state != null;
        /// <summary>Completes the load now (the work it would do on the next frame) and returns its result.</summary>
        public T WaitForCompletion() { if (!IsDone) state.run?.Invoke(); return Result; }
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add { if (IsDone) value(this); else state.completed += value; }
            remove { if (state != null) state.completed -= value; }
        }
        internal void Finish(T result, bool ok)
        {
            state.result = result;
            state.status = ok ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            state.completed?.Invoke(this);
        }
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation { string PrimaryKey { get; } string InternalId { get; } }
    internal class KeyLocation : IResourceLocation { public string PrimaryKey { get; set; } public string InternalId => PrimaryKey; }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public enum SceneReleaseMode { ReleaseSceneWhenSceneUnloaded }
    public struct SceneInstance { public Scene Scene { get; internal set; } }
}

namespace UnityEngine.AddressableAssets
{

    [Serializable]
    public class AssetLabelReference
    {
        [SerializeField] string m_LabelString;
        public string labelString { get => m_LabelString; set => m_LabelString = value; }
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_LabelString);
    }
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;
        public AssetReference() { }
        public string AssetGUID => m_AssetGUID;
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public AsyncOperationHandle<T> LoadAssetAsync<T>() => Addressables.LoadAssetAsync<T>(this);
    }

    public static class Addressables
    {
        /// <summary>The keys each label names (filled by the Player or a test, as the build's catalog would be).</summary>
        public static readonly Dictionary<string, List<string>> Catalog = new Dictionary<string, List<string>>();
        static readonly List<Action> nextFrame = new List<Action>();
        public static int Released { get; private set; }
        static Addressables()
        {
            StandInHooks.OnFrame += () => { var l = nextFrame.ToList(); nextFrame.Clear(); foreach (var a in l) a(); };
            StandInHooks.OnReset += () => { Catalog.Clear(); nextFrame.Clear(); Released = 0; };
        }
        static bool Known(string key) => Catalog.Any(c => c.Key == key || c.Value.Contains(key));
        static AsyncOperationHandle<T> Later<T>(string name, Func<(T, bool)> work)
        {
            var h = new AsyncOperationHandle<T> { state = new HandleState<T> { name = name } };
            h.state.run = () => { h.state.run = null; var (r, ok) = work(); h.Finish(r, ok); };
            nextFrame.Add(() => h.state.run?.Invoke());
            return h;
        }

        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            string label = key is AssetLabelReference l ? l.labelString : key?.ToString();
            return Later<IList<IResourceLocation>>(label, () =>
            {
                var list = Catalog.TryGetValue(label ?? "", out var keys) ? keys.Select(k => (IResourceLocation)new KeyLocation { PrimaryKey = k }).ToList() : new List<IResourceLocation>();
                return (list, true);
            });
        }
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            string k = key is AssetReference r ? r.AssetGUID : key?.ToString();
            return Later<T>(k, () =>
            {
                if (k == null || !Known(k)) return (default(T), false);
                object asset = typeof(T) == typeof(AudioClip) ? new AudioClip { name = k }
                    : typeof(T) == typeof(Sprite) ? new Sprite { name = k }
                    : typeof(T) == typeof(Texture2D) ? new Texture2D(1, 1) { name = k }
                    : typeof(T) == typeof(Video.VideoClip) ? new Video.VideoClip { name = k } : null;
                return ((T)asset, asset != null);
            });
        }
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100, SceneReleaseMode releaseMode = SceneReleaseMode.ReleaseSceneWhenSceneUnloaded)
        {
            string name = key?.ToString();
            var h = new AsyncOperationHandle<SceneInstance> { state = new HandleState<SceneInstance> { name = name } };
            AsyncOperation op = SceneManager.LoadSceneAsync(name, mode);
            if (op == null) nextFrame.Add(() => h.Finish(default, false));
            else op.completed += _ => h.Finish(new SceneInstance { Scene = SceneManager.GetSceneByName(name) }, true);
            return h;
        }
        public static void Release<T>(AsyncOperationHandle<T> handle) { if (!handle.IsValid()) throw new Exception("Attempting to use an invalid operation handle"); Released++; }
    }
}
