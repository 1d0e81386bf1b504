// Stand-in for Unity's physics bodies and collisions (2D and 3D), line renderers, animation curves,
// clips and override controllers, and the editor's ContextMenu attribute. Bodies get the plainest
// motion that the games' input paths need for a hit: each frame a dynamic 2D body falls under
// gravity and a 3D body moves by its velocity; where its colliders' bounds meet another collider
// it stops (a solid one), and OnCollision/OnTrigger Enter (new contact) and Stay (every frame of
// a contact), 2D or 3D, are sent to both; a kinematic 2D body only reports its contacts. No
// rotation, bounce or friction.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string name) { } }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum ForceMode { Force = 0, Impulse = 1 }
    /// <summary>The contact step shared by both kinds of body.</summary>
    static class Contacts
    {
        static readonly HashSet<(Component, Component)> touching = new HashSet<(Component, Component)>();
        static Contacts() => StandIn.StandInHooks.OnReset += touching.Clear;
        static bool On(Component c) => c.gameObject.activeInHierarchy && (c is Behaviour b ? b.enabled : !(c is Collider k) || k.enabled);
        static void Send(GameObject go, string message, object arg)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>()) if (mb.isActiveAndEnabled) StandIn.Engine.CallMethod(mb, message, new[] { arg });
        }
        /// <summary>Moves the body by delta and reports its contacts: Enter for a new one, Stay for every
        /// current one. A dynamic body (block) that runs into a solid collider is put back and false returned.</summary>
        internal static bool Move<TCollider>(Component body, Vector3 delta, bool block, Func<TCollider, Bounds> bounds, Func<TCollider, bool> trigger, Func<TCollider, object> hitOn, string suffix) where TCollider : Component
        {
            Transform t = body.transform;
            Vector3 before = t.position;
            t.position = before + delta;
            var mine = body.GetComponentsInChildren<TCollider>().Where(On).ToList();
            bool blocked = false;
            var now = new HashSet<(Component, Component)>();
            foreach (var other in Object.FindObjectsOfType<TCollider>())
            {
                if (mine.Contains(other) || !On(other)) continue;
                foreach (var c in mine)
                {
                    Bounds a = bounds(c), b = bounds(other);
                    if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
                    var key = RuntimeHelpers.GetHashCode(c) < RuntimeHelpers.GetHashCode(other) ? ((Component)c, (Component)other) : (other, c);
                    now.Add(key);
                    bool isTrigger = trigger(c) || trigger(other);
                    if (!isTrigger) blocked = true;
                    string phase = touching.Add(key) ? "Enter" : "Stay";
                    string message = (isTrigger ? "OnTrigger" : "OnCollision") + phase + suffix;
                    Send(c.gameObject, message, isTrigger ? other : hitOn(other));
                    Send(other.gameObject, message, isTrigger ? c : hitOn(c));
                }
            }
            touching.RemoveWhere(k => (mine.Contains(k.Item1) || mine.Contains(k.Item2)) && !now.Contains(k));
            if (blocked && block) { t.position = before; return false; }
            return true;
        }
    }
    public class Rigidbody2D : Component
    {
        static Rigidbody2D()
        {
            StandIn.StandInHooks.OnFrame += () =>
            {
                if (Time.deltaTime <= 0) return;
                foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                {
                    if (!rb.simulated) continue;
                    if (!rb.isKinematic) rb.velocity += Physics2D.gravity * Time.deltaTime;
                    // A kinematic body's velocity is not applied here, so it never moves by
                    // itself, while Unity moves a kinematic Rigidbody2D by its velocity, only
                    // without gravity.
                    Vector2 delta = rb.isKinematic ? Vector2.zero : rb.velocity * Time.deltaTime;
                    if (!Contacts.Move<Collider2D>(rb, delta, !rb.isKinematic, c => Flat(c.bounds), c => c.isTrigger, c => new Collision2D { collider = c }, "2D"))
                        rb.velocity = Vector2.zero;
                }
            };
        }
        /// <summary>2D contacts ignore depth.</summary>
        static Bounds Flat(Bounds b) => new Bounds(new Vector3(b.center.x, b.center.y, 0), new Vector3(b.size.x, b.size.y, 0));
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public Vector2 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool IsSleeping() => !simulated || velocity.magnitude < 0.005f;
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) => velocity += force * ((mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) / mass);
        /// <summary>
        /// The position is ignored, so no torque is added, unlike Unity, where a force off the
        /// centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { float r = radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y)); return new Bounds((Vector3)((Vector2)transform.position + offset), new Vector3(2 * r, 2 * r, 0)); } }
    }
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public ContactFilter2D NoFilter() { useTriggers = true; return this; }
    }
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }
    public class Rigidbody : Component
    {
        static Rigidbody()
        {
            StandIn.StandInHooks.OnFrame += () =>
            {
                if (Time.deltaTime <= 0) return;
                // No gravity is added to 3D bodies here, unlike Unity, where a Rigidbody falls by
                // default.
                foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
                    if (!Contacts.Move<Collider>(rb, rb.linearVelocity * Time.deltaTime, true, c => c.bounds, c => c.isTrigger, c => new Collision { collider = c }, ""))
                        rb.linearVelocity = Vector3.zero;
            };
        }
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => linearVelocity += force * ((mode == ForceMode.Impulse ? 1f : Time.fixedDeltaTime) / mass);
    }
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }
    public enum LineTextureMode { Stretch = 0, Tile = 1 }
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public LineTextureMode textureMode { get; set; }
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; positions.CopyTo(points, 0); }
        public Vector3 GetPosition(int index) => points[index];
    }
    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Does nothing here; in Unity it removes the trail's points.
        /// </summary>
        public void Clear() { }
    }
    public class AnimationClip : Object
    {
        /// <summary>
        /// One second unless set, while Unity's length is read-only and comes from the clip's own
        /// keys.
        /// </summary>
        public float length { get; set; } = 1f;
    }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
    /// <summary>Clips swapped by the name of the clip they replace.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();
        public AnimationClip this[string name] { get => overrides.TryGetValue(name, out var c) ? c : animationClips.FirstOrDefault(a => a.name == name); set => overrides[name] = value; }
    }
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }
    /// <summary>A curve through its keys, linear between them and flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) => new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        /// <summary>
        /// Unity interpolates with the keys' tangents, so between keys its curve can differ from
        /// this straight line; AnimationCurve.Linear gives the same straight line in both.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, time));
            return keys[keys.Length - 1].value;
        }
    }
    public class MeshRenderer : Renderer { }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
