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
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public abstract class Tween
    {
        internal float delay, elapsed, duration;
        internal int loops = 1, loopsDone;
        internal bool autoKill = true, playing = true, begun, killed, inSequence;
        internal TweenCallback onComplete;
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
                Apply(t);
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
        public void Play() { playing = true; }
        public Tween Pause() { playing = false; return this; }
        public void Restart(bool includeDelay) => Restart();
        public void Restart() { elapsed = 0; loopsDone = 0; begun = false; killed = false; playing = true; if (!inSequence && !DOTween.running.Contains(this)) DOTween.running.Add(this); }
    }
    public class Tweener : Tween
    {
        readonly Action<float, bool> apply;
        internal Tweener(Action<float, bool> apply) { this.apply = apply; }
        internal override void Begin() => apply(0, true);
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
        public Sequence InsertCallback(float atPosition, TweenCallback callback) { parts.Add((atPosition, null, callback)); duration = Math.Max(duration, atPosition); return this; }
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
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        /// <summary>Kept for the caller; the stand-in eases linearly.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        /// <summary>Runs from the given end value back to the current one (float shortcuts).</summary>
        public static Tweener From(this Tweener t) { if (ShortcutExtensions.Floats.TryGetValue(t, out var f)) f.MakeFrom(); return t; }
    }

    public static class ShortcutExtensions
    {
        internal class FloatTween
        {
            internal Func<float> get; internal Action<float> set; internal float start, end;
            internal void MakeFrom() { float current = get(); set(end); end = current; }
            internal void Apply(float t, bool begin) { if (begin) start = get(); else set(start + (end - start) * t); }
        }
        internal static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Tween, FloatTween> Floats = new System.Runtime.CompilerServices.ConditionalWeakTable<Tween, FloatTween>();
        internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end)
        {
            var f = new FloatTween { get = get, set = set, end = end };
            Tweener tw = Make(target, duration, f.Apply);
            Floats.Add(tw, f);
            return tw;
        }
        public static Tweener DOAnchorPosX(this RectTransform tr, float end, float duration) => Float(tr, duration, () => tr.anchoredPosition.x, v => tr.anchoredPosition = new Vector2(v, tr.anchoredPosition.y), end);
        public static Tweener DOAnchorPosY(this RectTransform tr, float end, float duration) => Float(tr, duration, () => tr.anchoredPosition.y, v => tr.anchoredPosition = new Vector2(tr.anchoredPosition.x, v), end);
        public static Tweener DOScaleX(this Transform tr, float end, float duration) => Float(tr, duration, () => tr.localScale.x, v => tr.localScale = new Vector3(v, tr.localScale.y, tr.localScale.z), end);
        public static Tweener DOScaleY(this Transform tr, float end, float duration) => Float(tr, duration, () => tr.localScale.y, v => tr.localScale = new Vector3(tr.localScale.x, v, tr.localScale.z), end);
        public static Tweener DOScale(this Transform tr, float end, float duration) => Float(tr, duration, () => tr.localScale.x, v => tr.localScale = new Vector3(v, v, v), end);
        public static Tweener DOScale(this Transform tr, Vector3 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.localScale; else tr.localScale = Vector3.LerpUnclamped(s, end, t); }); }
        static Tweener Make(object target, float duration, Action<float, bool> apply) => DOTween.Add(new Tweener(apply) { duration = duration, target = target });
        public static Tweener DOColor(this Graphic g, Color end, float duration)
        { Color s = default; return Make(g, duration, (t, b) => { if (b) s = g.color; else g.color = Color.LerpUnclamped(s, end, t); }); }
        public static Tweener DOFade(this Graphic g, float end, float duration)
        { float s = 0; return Make(g, duration, (t, b) => { if (b) s = g.color.a; else { var c = g.color; c.a = s + (end - s) * t; g.color = c; } }); }
        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
        { float s = 0; return Make(g, duration, (t, b) => { if (b) s = g.alpha; else g.alpha = s + (end - s) * t; }); }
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
        public static Tweener DOOrthoSize(this Camera cam, float end, float duration)
        { float s = 0; return Make(cam, duration, (t, b) => { if (b) s = cam.orthographicSize; else cam.orthographicSize = s + (end - s) * t; }); }
        public static Tweener DOAnchorPos(this RectTransform tr, Vector2 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition; else tr.anchoredPosition = Vector3.LerpUnclamped(s, end, t); }); }
    }

    /// <summary>DOTween's UI module: the same shortcuts, called as static methods.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosY(RectTransform target, float endValue, float duration) => target.DOAnchorPosY(endValue, duration);
        public static Tweener DOFade(CanvasGroup target, float endValue, float duration) => ShortcutExtensions.Float(target, duration, () => target.alpha, v => target.alpha = v, endValue);
    }
}
