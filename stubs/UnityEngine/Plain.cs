// Stand-in for Unity's rendering, audio, animation, particles and 2D physics: plain components
// that keep their state and produce no output (nothing is drawn or heard). Physics2D answers
// point queries against the live Collider2D bounds, which input paths need for a hit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { public int width { get; set; } = 1; public int height { get; set; } = 1; }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    /// <summary>A texture that holds its pixels (row 0 at the bottom, as Unity) and reads and writes
    /// PNG; nothing is uploaded or drawn. A render target reads back as the clear colour.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public bool isReadable => true;
        Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Texture2D(int width, int height, Experimental.Rendering.GraphicsFormat format, Experimental.Rendering.TextureCreationFlags flags) : this(width, height) { }
        int Index(int x, int y) => Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1);
        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, whatever wrapMode is set;
        /// in Unity a Repeat texture wraps them instead.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        /// <summary>
        /// Returns the nearest pixel (clamped) with no blending, while Unity's GetPixelBilinear
        /// interpolates between the four surrounding pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int)(u * width), (int)(v * height));
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[Index(x, y)] = c; }
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }
        public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
        public Color32[] GetPixels32() => pixels.Select(c => (Color32)c).ToArray();
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>Reads the active render target: it was drawn by nothing, so it reads as clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }
        public byte[] EncodeToPNG()
        {
            var png = BigGustave.PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = GetPixel(x, height - 1 - y);
                    png.SetPixel(new BigGustave.Pixel(c.r, c.g, c.b, c.a, false), x, y);
                }
            return png.Save();
        }
        /// <summary>
        /// Only PNG data is read, through BigGustave, whereas Unity's LoadImage also decodes JPG;
        /// success always returns true, and the width and height are replaced by the image's.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            var png = BigGustave.Png.Open(data);
            width = png.Width; height = png.Height; pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, height - 1 - y);
                    pixels[y * width + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return true;
        }
    }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth) { }
        /// <summary>
        /// Each call makes a new texture with no pooling, unlike Unity's temporary pool, and
        /// ReleaseTemporary does nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture temp) { }
        public bool Create() => true;
        public void Release() { }
    }
    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, so the destination keeps no pixels; Unity draws the source into dest.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        /// <summary>The sprite's area in its texture (sprites are not packed, so its rect).</summary>
        public Rect textureRect => rect;
        /// <summary>The rect in world units (a blank sprite made with new is one unit square).</summary>
        public Bounds bounds => new Bounds(Vector3.zero, rect.width > 0 ? new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0) : new Vector3(1, 1, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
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
        public void SetTexture(string name, Texture value) => properties[name] = value;
        public Texture GetTexture(string name) => properties.TryGetValue(name, out var v) ? v as Texture : null;
        public float GetFloat(string name) => properties.TryGetValue(name, out var v) ? (float)v : 0f;
        public Color GetColor(string name) => properties.TryGetValue(name, out var v) ? (Color)v : Color.clear;
        public Vector2 mainTextureOffset { get; set; }
    }
    public struct Ray
    {
        public Vector3 origin, direction;
        /// <summary>
        /// The direction is stored as given, while Unity's Ray constructor normalizes it, so ray
        /// lengths here depend on the caller's vector.
        /// </summary>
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
        public bool isTrigger { get; set; }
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
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray, out hit) && hit.distance <= maxDistance;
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
                // The distance is tMin in multiples of the ray's direction, so it is a world
                // distance only for a unit-length direction. Unity normalizes the direction, so a
                // ray along (0,0,2) hitting 4 units away reports 2 here and 4 there.
                hit = new RaycastHit { collider = c, distance = tMin, point = ray.origin + ray.direction * tMin };
            }
            return hit.collider != null;
        }
    }
    public class Renderer : Component
    {
        public Material material { get; set; } = new Material();
        public int sortingOrder { get; set; }
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.values.Clear(); foreach (var v in block.values) dest.values[v.Key] = v.Value; }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block.values.Clear(); foreach (var v in properties.values) block.values[v.Key] = v.Value; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>A unit square at the object, scaled with it (nothing is drawn).</summary>
        public virtual Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }
    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        /// <summary>The sprite's rect in world units at the transform's scale (without a sprite, a unit square).</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector2 s = new Vector2(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit);
                var scale = transform.lossyScale;
                // The box is centred on the transform position whatever the sprite's pivot is, and
                // flipX/flipY have no effect. Unity offsets the bounds by the pivot.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), 0));
            }
        }
        /// <summary>
        /// Always a unit cube at the origin, whereas Unity derives localBounds from the sprite.
        /// </summary>
        public Bounds localBounds => new Bounds(Vector3.zero, Vector3.one);
    }

    /// <summary>A camera that maps screen to world for an orthographic view centred on its position (Screen.height pixels span 2*orthographicSize).</summary>
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
        public float orthographicSize { get; set; } = 5f;
        float? aspectSet;
        public float aspect { get => aspectSet ?? (Screen.height == 0 ? 1f : (float)Screen.width / Screen.height); set => aspectSet = value; }
        public float depth { get; set; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public void Render() { }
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
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Math.Max(1, Screen.width), p.y / Math.Max(1, Screen.height), p.z);
        public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3(s.x / Math.Max(1, Screen.width), s.y / Math.Max(1, Screen.height), s.z); }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public struct AnimatorStateInfo
    {
        public float length, normalizedTime;
        public int fullPathHash;
        internal string state;
        public bool IsName(string name) => state == name;
    }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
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
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        float normalizedTime;
        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void ResetTrigger(string name) => Triggers.Remove(name);
        /// <summary>The state last played (Play or PlayInFixedTime), "Idle" until then.</summary>
        public string CurrentState { get; private set; } = "Idle";
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => CurrentState = stateName;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { CurrentState = stateName; this.normalizedTime = normalizedTime; }
        /// <summary>Replays the current state when given its hash (the one GetCurrentAnimatorStateInfo reports).</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { if (stateNameHash != CurrentState.GetHashCode()) CurrentState = stateNameHash.ToString(); this.normalizedTime = normalizedTime; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = CurrentState, fullPathHash = CurrentState.GetHashCode(), normalizedTime = normalizedTime };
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
        public struct ShapeModule { internal ParticleSystem ps; public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; } public SpriteRenderer spriteRenderer { get => ps.shapeSprite; set => ps.shapeSprite = value; } }
        internal SpriteRenderer shapeSprite;
        public struct MinMaxGradient { public Gradient gradient; public static implicit operator MinMaxGradient(Gradient g) => new MinMaxGradient { gradient = g }; }
        public struct ColorOverLifetimeModule { internal ParticleSystem ps; public bool enabled { get => ps.colorOverLifetimeOn; set => ps.colorOverLifetimeOn = value; } public MinMaxGradient color { get => ps.lifetimeColor; set => ps.lifetimeColor = value; } }
        internal bool colorOverLifetimeOn;
        internal MinMaxGradient lifetimeColor;
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { ps = this };
        public float emissionRate { get => rate; set => rate = value; }
        public struct Particle { public Vector3 position, velocity; public float startSize, startLifetime; public Color startColor; }
        public struct EmitParams { public Particle particle; }
        internal float shapeRadius = 1f;
        public int Emitted { get; private set; }
        public ShapeModule shape => new ShapeModule { ps = this };
        public void Emit(EmitParams emitParams, int count) => Emitted += count;
        public void Emit(int count) => Emitted += count;
        public EmissionModule emission => new EmissionModule { ps = this };
        public bool isPlaying => playing;
        /// <summary>
        /// Reports the emission rate (cast to int) while the system is playing and emitting, not a
        /// count of live particles as in Unity. For example, a rate of 10.7 reads as 10, and Emit
        /// calls do not change it.
        /// </summary>
        public int particleCount => playing && emitting ? Math.Max(0, (int)rate) : 0;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public struct MainModule
        {
            public float simulationSpeed { get; set; }
            public float startSize { get; set; }
            public float startSpeed { get; set; }
            public float startLifetime { get; set; }
            public float gravityModifierMultiplier { get; set; }
        }
        /// <summary>
        /// Each read gives a fresh module with no link to this system, so values set on it are
        /// lost; Unity's MainModule writes through to the system.
        /// </summary>
        public MainModule main => new MainModule();
        /// <summary>
        /// Advances nothing, whereas Unity fast-forwards the simulation by t seconds.
        /// </summary>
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
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Stays at whatever was last set and does not advance during playback, unlike Unity, where
        /// time follows the playhead.
        /// </summary>
        public float time { get; set; }
        public float volume { get; set; } = 1f;
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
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
        public bool isTrigger { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        /// <summary>
        /// The offset is added in world units, unscaled and unrotated, and rotation does not turn
        /// the box. Unity moves the offset with the transform's scale and rotation.
        /// </summary>
        public virtual Bounds bounds => new Bounds((Vector3)((Vector2)transform.position + offset), new Vector3(size.x * transform.lossyScale.x, size.y * transform.lossyScale.y, 0));
        /// <summary>Every other enabled collider whose bounds meet this one's.</summary>
        public int Overlap(ContactFilter2D filter, List<Collider2D> results)
        {
            results.Clear();
            Bounds b = bounds;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c != this && c.isActiveAndEnabled && (filter.useTriggers || !c.isTrigger) && Physics2D.Meet(b, c.bounds)) results.Add(c);
            return results.Count;
        }
        public bool OverlapPoint(Vector2 p) { var b = bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
    }
    public class BoxCollider2D : Collider2D { }
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }
    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        /// <summary>Point query (direction zero, as the callers use it): every enabled collider that holds the origin.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
            => Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && c.OverlapPoint(origin))
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();

        /// <summary>
        /// A mask of -1, the default on these queries, takes every layer including Ignore Raycast.
        /// Unity's default, DefaultRaycastLayers, leaves that layer out.
        /// </summary>
        static IEnumerable<Collider2D> Live(int layerMask) => Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        internal static bool Meet(Bounds a, Bounds b) => a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1) => Live(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
        /// <summary>The collider nearest the point among those whose bounds come within radius of it.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
            => OverlapCircleAll(point, radius, layerMask).OrderBy(c => ((Vector2)c.bounds.center - point).magnitude).FirstOrDefault();
        /// <summary>Layers are not kept apart: every collider stays a query target.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }
        /// <summary>Colliders whose bounds come within radius of the point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
            => Live(layerMask).Where(c => { Bounds b = c.bounds; float dx = Math.Max(b.min.x - point.x, Math.Max(0, point.x - b.max.x)), dy = Math.Max(b.min.y - point.y, Math.Max(0, point.y - b.max.y)); return dx * dx + dy * dy <= radius * radius; }).ToArray();
        /// <summary>A ray against the colliders' bounds, grown by radius for a circle cast; nearest first.</summary>
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Live(layerMask))
            {
                Bounds b = c.bounds;
                float[] lo = { b.min.x - radius, b.min.y - radius }, hi = { b.max.x + radius, b.max.y + radius }, o = { origin.x, origin.y }, v = { d.x, d.y };
                float tMin = 0f, tMax = distance; int axis = -1; bool miss = false;
                for (int i = 0; i < 2 && !miss; i++)
                {
                    if (Math.Abs(v[i]) < 1e-9f) { miss = o[i] < lo[i] || o[i] > hi[i]; continue; }
                    float t1 = (lo[i] - o[i]) / v[i], t2 = (hi[i] - o[i]) / v[i];
                    if (Math.Min(t1, t2) > tMin) { tMin = Math.Min(t1, t2); axis = i; }
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                    miss = tMin > tMax;
                }
                if (miss) continue;
                Vector2 normal = axis == 0 ? new Vector2(-Math.Sign(d.x), 0) : axis == 1 ? new Vector2(0, -Math.Sign(d.y)) : -1f * d;
                hits.Add(new RaycastHit2D { collider = c, distance = tMin, point = origin + d * tMin - normal * radius, normal = normal });
            }
            return hits.OrderBy(h => h.distance);
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) => Cast(origin, 0f, direction, distance, layerMask).FirstOrDefault();
        /// <summary>
        /// Gives every collider the grown ray meets, sorted by distance, and does not cap the count
        /// by the collider's shape. The circle is treated as a box grown by radius, so corners are
        /// hit a little farther out than in Unity.
        /// </summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1) => Cast(origin, radius, direction, distance, layerMask).ToArray();
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps exposed parameters (in decibels) as Unity's mixer does; nothing is mixed.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        /// <summary>
        /// Returns true even for a name never set, with value 0; Unity returns false for a
        /// parameter that is not exposed.
        /// </summary>
        public bool GetFloat(string name, out float value) { bool ok = values.TryGetValue(name, out value); if (!ok) value = 0f; return true; }
    }
}

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off }
    /// <summary>The render pipeline's debug window: keeps whether its runtime UI is on.</summary>
    public class DebugManager
    {
        public static DebugManager instance { get; } = new DebugManager();
        public bool enableRuntimeUI { get; set; } = true;
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { R8G8B8A8_UNorm = 8 }
    public enum TextureCreationFlags { None = 0 }
}

namespace UnityEngine.Device
{
    /// <summary>The device's view of SystemInfo; the same values here.</summary>
    public static class SystemInfo
    {
        public static DeviceType deviceType => UnityEngine.SystemInfo.deviceType;
        public static OperatingSystemFamily operatingSystemFamily => UnityEngine.SystemInfo.operatingSystemFamily;
        public static string operatingSystem => UnityEngine.SystemInfo.operatingSystem;
    }
}
