// Stand-in for the DOTween package: a tween runs on the engine's clock, sets its end value when its
// time is up and raises OnUpdate/OnComplete; sequences run their parts in order; Kill, Pause, Play
// and Restart work. Easing is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum RotateMode { Fast, LocalAxisAdd = 3 }
    public enum Ease { Unset, Linear, InSine, OutSine }
    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class Tween
    {
        internal float delay, elapsed, duration;
        internal int loops = 1, loopsDone;
        internal bool autoKill = true, playing = true, begun, killed, inSequence;
        internal TweenCallback onComplete;
        internal Ease ease = Ease.Unset;
        internal object target;
        internal virtual void Begin() { }
        internal abstract void Apply(float t);
        /// <summary>Advances by dt; returns true once finished.</summary>
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (!playing) return false;
            if (delay > 0) { float d = Math.Min(delay, dt); delay -= d; dt -= d; if (delay > 0) return false; }
            if (!begun) { begun = true; Begin(); }
            elapsed += dt;
            while (true)
            {
                float t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
                Apply(yoyo && loopsDone % 2 == 1 ? 1f - t : t);
                if (t < 1f) return false;
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops) { onComplete?.Invoke(); return true; }
                elapsed -= duration; begun = false; Begin(); begun = true;
                if (duration <= 0) return false;
            }
        }
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { if (!begun) { begun = true; Begin(); } Apply(1f); onComplete?.Invoke(); }
            killed = true;
            DOTween.running.Remove(this);
        }
        internal bool yoyo;
        internal Func<float, float> from;
        public void Play() { playing = true; }
        public bool IsPlaying() => playing && !killed && (inSequence || DOTween.running.Contains(this));
        /// <summary>Back to the start, not playing.</summary>
        public void Rewind(bool includeDelay = true) { if (begun) Apply(0f); elapsed = 0; loopsDone = 0; playing = false; }
        public Tween Pause() { playing = false; return this; }
        public void Rewind() { elapsed = 0; loopsDone = 0; begun = false; playing = false; }
        /// <summary>Waits in a coroutine until the tween has completed or been killed.</summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitUntil(() => killed || loopsDone >= loops && loops >= 0);
        public void Restart(bool includeDelay) => Restart();
        public void Restart() { elapsed = 0; loopsDone = 0; begun = false; killed = false; playing = true; if (!inSequence && !DOTween.running.Contains(this)) DOTween.running.Add(this); }
    }
    public class Tweener : Tween
    {
        readonly Action<float, bool> apply;
        internal (float value, bool relative)? fromScalar;
        internal Color? fromColor;
        /// <summary>Set by a shortcut that supports From: puts the start value in place.</summary>
        internal Action<Tweener> applyFrom;
        internal Tweener(Action<float, bool> apply) { this.apply = apply; }
        internal override void Begin() { apply(0, true); applyFrom?.Invoke(this); }
        internal override void Apply(float t) => apply(t, false);
    }
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween, TweenCallback call)> parts = new List<(float, Tween, TweenCallback)>();
        float lastStart;
        internal override void Begin() { foreach (var p in parts) if (p.tween != null) { p.tween.elapsed = 0; p.tween.begun = false; p.tween.loopsDone = 0; p.tween.killed = false; } }
        internal override void Apply(float t)
        {
            float now = t * duration;
            foreach (var p in parts)
            {
                if (now < p.at - 1e-6f) continue;
                if (p.call != null) { if (!called.Contains(p.call)) { called.Add(p.call); p.call(); } continue; }
                Tween tw = p.tween;
                if (tw.killed && tw.loopsDone > 0) continue;
                float local = now - p.at - tw.elapsed - tw.delay;
                if (local > 0 || !tw.begun) tw.Step(Math.Max(0, local));
            }
            if (t >= 1f) called.Clear();
        }
        readonly HashSet<TweenCallback> called = new HashSet<TweenCallback>();
        Sequence Add(float at, Tween t)
        {
            DOTween.running.Remove(t);
            t.inSequence = true;
            parts.Add((at, t, null));
            lastStart = at;
            duration = Math.Max(duration, at + t.delay + t.duration * Math.Max(1, t.loops));
            return this;
        }
        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(lastStart, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { parts.Add((duration, null, callback)); return this; }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static DOTween()
        {
            StandInHooks.OnFrame += () => { foreach (var t in running.ToList()) if (running.Contains(t) && t.Step(Time.deltaTime)) { running.Remove(t); if (!t.autoKill) continue; t.killed = true; } };
            StandInHooks.OnReset += () => running.Clear();
        }
        internal static T Add<T>(T t) where T : Tween { running.Add(t); return t; }
        /// <summary>Kills the running tweens of the target.</summary>
        public static int Kill(object target, bool complete = false)
        {
            var of = running.Where(t => t.target == target).ToList();
            foreach (var t in of) t.Kill(complete);
            return of.Count;
        }
        public static Sequence Sequence() => Add(new Sequence());
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0;
            return Add(new Tweener((t, begin) => { if (begin) start = getter(); else setter(start + (endValue - start) * t); }) { duration = duration });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.yoyo = loopType == LoopType.Yoyo; return t; }
        /// <summary>Plays from the given start (relative: added to the end value) to the tween's end value.</summary>
        public static Tweener From(this Tweener t, float fromValue, bool setImmediately = true, bool isRelative = false) { t.fromScalar = (fromValue, isRelative); return t; }
        public static Tweener From(this Tweener t, Color fromValue, bool setImmediately = true, bool isRelative = false) { t.fromColor = fromValue; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float duration, Action<float, bool> apply) => DOTween.Add(new Tweener(apply) { duration = duration, target = target });
        static Tweener Scalar(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            float s = 0;
            Tweener tw = null;
            tw = Make(target, duration, (t, b) => { if (b) s = get(); else set(s + (end - s) * t); });
            tw.applyFrom = x => { if (x.fromScalar is (float v, bool rel)) { s = rel ? end + v : v; set(s); } };
            return tw;
        }
        static Tweener Tint(object target, float duration, Func<Color> get, Action<Color> set, Color end)
        {
            Color s = default;
            Tweener tw = null;
            tw = Make(target, duration, (t, b) => { if (b) s = get(); else set(Color.LerpUnclamped(s, end, t)); });
            tw.applyFrom = x => { if (x.fromColor is Color c) { s = c; set(c); } };
            return tw;
        }
        public static Tweener DOColor(this SpriteRenderer r, Color end, float duration) => Tint(r, duration, () => r.color, c => r.color = c, end);
        public static Tweener DOColor(this Material m, Color end, string property, float duration) => Tint(m, duration, () => m.GetColor(property), c => m.SetColor(property, c), end);
        public static Tweener DOFade(this AudioSource a, float end, float duration) => Scalar(a, duration, () => a.volume, v => a.volume = v, end);
        public static Tweener DOAnchorPos3DY(this RectTransform tr, float end, float duration, bool snapping = false)
            => Scalar(tr, duration, () => tr.anchoredPosition3D.y, v => tr.anchoredPosition3D = new Vector3(tr.anchoredPosition3D.x, v, tr.anchoredPosition3D.z), end);
        public static Tweener DOHorizontalNormalizedPos(this ScrollRect s, float end, float duration, bool snapping = false)
            => Scalar(s, duration, () => s.horizontalNormalizedPosition, v => s.horizontalNormalizedPosition = v, end);
        /// <summary>Shakes away from the start and settles back on it.</summary>
        static Tweener Punch(Transform tr, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 punch, int vibrato)
        {
            Vector3 s = default;
            return Make(tr, duration, (t, b) => { if (b) s = get(); else set(t >= 1f ? s : s + punch * (MathF.Sin(t * MathF.PI * Math.Max(1, vibrato)) * (1f - t))); });
        }
        public static Tweener DOPunchPosition(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) => Punch(tr, duration, () => tr.localPosition, v => tr.localPosition = v, punch, vibrato);
        public static Tweener DOPunchScale(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) => Punch(tr, duration, () => tr.localScale, v => tr.localScale = v, punch, vibrato);
        public static Tweener DOPunchRotation(this Transform tr, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Quaternion s = default;
            return Make(tr, duration, (t, b) => { if (b) s = tr.localRotation; else tr.localRotation = t >= 1f ? s : s * Quaternion.Euler(punch * (MathF.Sin(t * MathF.PI * Math.Max(1, vibrato)) * (1f - t))); });
        }
        public static Tweener DOColor(this Graphic g, Color end, float duration)
        { Color s = default; return Make(g, duration, (t, b) => { if (b) s = g.color; else g.color = Color.LerpUnclamped(s, end, t); }); }
        public static Tweener DOFade(this Graphic g, float end, float duration) => Scalar(g, duration, () => g.color.a, a => { var c = g.color; c.a = a; g.color = c; }, end);
        public static Tweener DOFade(this CanvasGroup g, float end, float duration) => Scalar(g, duration, () => g.alpha, a => g.alpha = a, end);
        public static Tweener DOText(this TMPro.TMP_Text text, string end, float duration)
        { return Make(text, duration, (t, b) => { if (!b) text.text = end.Substring(0, (int)Math.Round(end.Length * t)); }); }
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.position; else tr.position = Vector3.LerpUnclamped(s, end, t); }); }
        public static Tweener DORotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion s = default, e = default;
            return Make(tr, duration, (t, b) =>
            {
                if (b) { s = tr.localRotation; e = mode == RotateMode.LocalAxisAdd ? s * Quaternion.Euler(end) : Quaternion.Euler(end); }
                else if (t >= 1f) tr.localRotation = e;
                else tr.localRotation = mode == RotateMode.LocalAxisAdd ? s * Quaternion.Euler(end * t) : Quaternion.Euler(end * t);
            });
        }
        public static Tweener DOLocalMove(this Transform tr, Vector3 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.localPosition; else tr.localPosition = Vector3.LerpUnclamped(s, end, t); }); }
        public static Tweener DOLocalRotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion s = default, e = Quaternion.Euler(end);
            return Make(tr, duration, (t, b) => { if (b) s = tr.localRotation; else tr.localRotation = t >= 1f ? e : Quaternion.Euler(Vector3.LerpUnclamped(s.eulerAngles, end, t)); });
        }
        public static Tweener DOAnchorPosY(this RectTransform tr, float end, float duration, bool snapping = false)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition.y; else tr.anchoredPosition = new Vector2(tr.anchoredPosition.x, s + (end - s) * t); }); }
        public static Tweener DOOrthoSize(this Camera cam, float end, float duration)
        { float s = 0; return Make(cam, duration, (t, b) => { if (b) s = cam.orthographicSize; else cam.orthographicSize = s + (end - s) * t; }); }
        public static Tweener DOAnchorPos(this RectTransform tr, Vector2 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition; else tr.anchoredPosition = Vector3.LerpUnclamped(s, end, t); }); }
    }
}

// Imported by a file that takes nothing from it; a namespace exists in a built assembly only
// through a type.
namespace DG.Tweening.Plugins.Core.PathCore { internal static class Marker { } }
