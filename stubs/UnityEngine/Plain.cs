// Stand-in for Unity's rendering, audio, animation, particles and 2D physics: plain components
// that keep their state and produce no output (nothing is drawn or heard). Physics2D answers
// point queries against the live Collider2D bounds, which input paths need for a hit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } = 1; public int height { get; set; } = 1; }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public bool Create() => true;
        public void Release() { }
    }
    public class Sprite : Object
    {
    }
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
    /// <summary>Keeps shader properties; nothing is drawn.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { if (source != null) { color = source.color; foreach (var p in source.properties) properties[p.Key] = p.Value; } }
        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetInt(string name, int value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? (float)v : 0f;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) ? (Color)v : default;
    }
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }
    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    /// <summary>An axis-aligned box (rotation is not applied) for ray hits.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z))); } }
    }
    public static class Physics
    {
        /// <summary>The nearest enabled collider on an active object that the ray enters (slab test on its bounds).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled) continue;
                Bounds b = c.bounds;
                float tMin = 0f, tMax = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z;
                    float hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                    if (Math.Abs(d) < 1e-9f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                    miss = tMin > tMax;
                }
                if (miss || tMin >= best) continue;
                best = tMin;
                hit = new RaycastHit { collider = c, distance = tMin, point = ray.origin + ray.direction * tMin };
            }
            return hit.collider != null;
        }
    }
    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
        public int sortingOrder { get; set; }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>A camera that maps screen to world for an orthographic view centred on its position (Screen.height pixels span 2*orthographicSize).</summary>
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; }
        public RenderTexture activeTexture => targetTexture;
        float UnitsPerPixel => 2f * orthographicSize / Math.Max(1, Screen.height);
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Quaternion r = transform.rotation;
            return transform.position + r * new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward);
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            return new Vector3(local.x / UnitsPerPixel + Screen.width / 2f, local.y / UnitsPerPixel + Screen.height / 2f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3(s.x / Math.Max(1, Screen.width), s.y / Math.Max(1, Screen.height), s.z); }
    }

    public struct AnimatorStateInfo { public float length; }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
    /// <summary>Keeps parameters and triggers. In place of a controller asset, the Player or a test may
    /// give a trigger a state (AddState): it is entered once its length has played at the animator's
    /// speed, and the state's behaviours get OnStateEnter.</summary>
    public class Animator : Behaviour
    {
        Dictionary<string, (float length, Type[] behaviours)> states = new Dictionary<string, (float, Type[])>();
        [NonSerialized] readonly Dictionary<string, StateMachineBehaviour[]> behaviours = new Dictionary<string, StateMachineBehaviour[]>();
        static readonly List<(Animator animator, string trigger, float progress)> playing = new List<(Animator, string, float)>();
        static Animator()
        {
            StandIn.StandInHooks.OnFrame += () =>
            {
                for (int i = playing.Count - 1; i >= 0; i--)
                {
                    var (a, trigger, progress) = playing[i];
                    if (a == null) { playing.RemoveAt(i); continue; }
                    if (!a.isActiveAndEnabled) continue;
                    var state = a.states[trigger];
                    progress += Time.deltaTime * a.speed;
                    if (progress < state.length) { playing[i] = (a, trigger, progress); continue; }
                    playing.RemoveAt(i);
                    if (!a.behaviours.TryGetValue(trigger, out var list))
                        a.behaviours[trigger] = list = state.behaviours.Select(t => (StateMachineBehaviour)ScriptableObject.CreateInstance(t)).ToArray();
                    foreach (var b in list) b.OnStateEnter(a, new AnimatorStateInfo { length = state.length }, 0);
                }
            };
            StandIn.StandInHooks.OnReset += () => playing.Clear();
        }
        public readonly List<string> Triggers = new List<string>();
        public float speed { get; set; } = 1f;
        public void AddState(string trigger, float length, params Type[] behaviours) => states[trigger] = (length, behaviours);
        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            if (!states.ContainsKey(name)) return;
            playing.RemoveAll(p => p.animator == this);
            playing.Add((this, name, 0f));
        }
    }

    public class ParticleSystem : Component
    {
        public struct EmissionModule { internal ParticleSystem ps; public float rateOverTime { get => ps.rate; set => ps.rate = value; } }
        internal float rate = 10f;
        internal bool emitting = true;
        bool playing;
        public struct ShapeModule { internal ParticleSystem ps; public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; } }
        public struct Particle { public Vector3 position, velocity; public float startSize, startLifetime; public Color startColor; }
        public struct EmitParams { public Particle particle; }
        internal float shapeRadius = 1f;
        public int Emitted { get; private set; }
        public ShapeModule shape => new ShapeModule { ps = this };
        public void Emit(EmitParams emitParams, int count) => Emitted += count;
        public EmissionModule emission => new EmissionModule { ps = this };
        public bool isPlaying => playing;
        public int particleCount => playing && emitting ? Math.Max(0, (int)rate) : 0;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Simulate(float t) { }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }
    /// <summary>An audio source: playback is timed on the engine clock (the clip's length) and never heard.</summary>
    public class AudioSource : Behaviour
    {
        AudioClip clipValue;
        /// <summary>As Unity: another clip given to a playing source stops it.</summary>
        public AudioClip clip { get => clipValue; set { if (value != clipValue) Stop(); clipValue = value; } }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public readonly List<AudioClip> OneShots = new List<AudioClip>();
        float startedAt = -1f, pausedAt = -1f;
        public bool isPlaying => startedAt >= 0 && pausedAt < 0 && (loop || clip == null || Time.time - startedAt < clip.length / Math.Max(0.01f, Math.Abs(pitch)));
        public void Play() { startedAt = Time.time; pausedAt = -1f; }
        public void Stop() { startedAt = -1f; pausedAt = -1f; }
        public void Pause() { if (startedAt >= 0) pausedAt = Time.time; }
        public void PlayOneShot(AudioClip c) => OneShots.Add(c);
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public Bounds bounds => new Bounds((Vector3)((Vector2)transform.position + offset), new Vector3(size.x * transform.lossyScale.x, size.y * transform.lossyScale.y, 0));
        public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }
    public class BoxCollider2D : Collider2D { }
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }
    public static class Physics2D
    {
        /// <summary>Point query (direction zero, as the callers use it): every enabled collider that holds the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
            => Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && c.OverlapPoint(origin))
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameters (in decibels) as Unity's mixer does; nothing is mixed.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { bool ok = values.TryGetValue(name, out value); if (!ok) value = 0f; return true; }
    }
}

namespace UnityEngine.Rendering { }

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off } }

namespace UnityEngine.Device
{
    /// <summary>The device's view of SystemInfo; the same values here.</summary>
    public static class SystemInfo
    {
        public static DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
    }
}
