// Stand-in for the DOTween package: a tween runs on the engine's clock, sets its end value when its
// time is up and raises OnUpdate/OnComplete; sequences run their parts in order; loops (restart or
// yoyo), Goto, playing backwards, Kill, Pause, Play and Restart work. Easing is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

// Holds a type so that the namespace, which callers import, exists in the assembly.
namespace DG.Tweening.Core { internal class NamespaceMarker { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum RotateMode { Fast, LocalAxisAdd = 3 }
    public enum Ease { Unset = 0, Linear = 1, InSine = 2, OutSine = 3, InOutSine = 4, InCubic = 8, OutCubic = 9, InOutCubic = 10 }
    public enum LoopType { Restart = 0, Yoyo = 1, Incremental = 2 }

    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
    public enum UpdateType { Normal = 0, Late = 1, Fixed = 2, Manual = 3 }

    public abstract class Tween
    {
        internal float delay, elapsed, duration;
        internal int loops = 1, loopsDone;
        internal LoopType loopType;
        internal bool autoKill = true, playing = true, begun, killed, inSequence;
        public bool isBackwards;
        internal TweenCallback onComplete, onUpdate, onStepComplete;
        internal Ease ease = Ease.Unset;
        internal object target;
        internal virtual void Begin() { }
        internal abstract void Apply(float t);
        internal virtual void LoopRestart() { }
        // A yoyo loop plays its odd rounds backwards.
        internal void ApplyLoop(float t) => ApplyLoop(t, loopsDone);
        /// <summary>
        /// Only Yoyo changes the direction here; Incremental loops the same way as Restart, whereas
        /// DOTween shifts each Incremental loop on by the whole change of the one before.
        /// </summary>
        internal void ApplyLoop(float t, int loop) { Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - t : t); onUpdate?.Invoke(); }
        void EnsureBegun() { if (!begun) { begun = true; Begin(); } }
        /// <summary>Advances by dt (backwards when isBackwards); returns true once finished.</summary>
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (!playing) return false;
            if (isBackwards)
            {
                EnsureBegun();
                elapsed -= dt;
                while (elapsed < 0 && loopsDone > 0) { loopsDone--; elapsed += duration; }
                if (elapsed <= 0) { elapsed = 0; playing = false; }
                ApplyLoop(duration <= 0 ? 0f : elapsed / duration);
                return false;
            }
            if (delay > 0) { float d = Math.Min(delay, dt); delay -= d; dt -= d; if (delay > 0) return false; }
            EnsureBegun();
            elapsed += dt;
            while (true)
            {
                float t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
                // As DOTween, a loop counts as completed when its last step is applied (callbacks
                // placed at its end already see it).
                int loop = loopsDone;
                if (t >= 1f) loopsDone++;
                ApplyLoop(t, loop);
                if (t < 1f) return false;
                onStepComplete?.Invoke();
                if (loops >= 0 && loopsDone >= loops) { onComplete?.Invoke(); return true; }
                elapsed -= duration;
                if (loopType != LoopType.Yoyo) LoopRestart();
                if (duration <= 0 || !playing || killed) return killed;
            }
        }
        internal void Run() { if (!killed && !inSequence && !DOTween.running.Contains(this)) DOTween.running.Add(this); }
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) { EnsureBegun(); Apply(1f); onComplete?.Invoke(); }
            killed = true;
            DOTween.running.Remove(this);
        }
        public void Play() { playing = true; Run(); }
        public void PlayForward() { isBackwards = false; Play(); }
        public void PlayBackwards() { isBackwards = true; Play(); }
        public Tween Pause() { playing = false; return this; }
        public void Restart(bool includeDelay = true, float changeDelayTo = -1, bool onlyIfPlaying = false) { if (!onlyIfPlaying || IsPlaying()) Restart(); }
        /// <summary>
        /// Step uses the delay up and nothing here restores it, so a tween restarted after its
        /// delay begins at once; DOTween replays the delay when includeDelay is true and sets a new
        /// one from a changeDelayTo of zero or more, and both arguments are ignored here.
        /// </summary>
        public void Restart() { elapsed = 0; loopsDone = 0; isBackwards = false; begun = false; killed = false; playing = true; Run(); }
        /// <summary>Jumps to a time (loops included) and plays or pauses there.</summary>
        public void Goto(float to, bool andPlay = false)
        {
            EnsureBegun();
            loopsDone = duration <= 0 ? 0 : (int)(to / duration);
            if (loops >= 0) loopsDone = Math.Min(loopsDone, Math.Max(0, loops - 1));
            elapsed = Math.Min(duration, to - loopsDone * duration);
            ApplyLoop(duration <= 0 ? 1f : elapsed / duration);
            playing = andPlay;
            Run();
        }
        public int CompletedLoops() => loopsDone;
        public float Elapsed(bool includeLoops = true) => includeLoops ? loopsDone * duration + elapsed : elapsed;
        public float Duration(bool includeLoops = true) => !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;
        public bool IsPlaying() => playing && !killed && (inSequence || DOTween.running.Contains(this));
        /// <summary>Back to the start, not playing.</summary>
        public void Rewind(bool includeDelay = true) { if (begun) Apply(0f); elapsed = 0; loopsDone = 0; playing = false; }
        public bool IsBackwards() => isBackwards;
        /// <summary>Waits in a coroutine until the tween has completed or been killed.</summary>
        public CustomYieldInstruction WaitForCompletion() => new WaitUntil(() => killed || loopsDone >= loops && loops >= 0);
    }
    public class Tweener : Tween
    {
        readonly Action<float, bool> apply;
        internal bool reversed;
        internal (float value, bool relative)? fromScalar;
        internal Color? fromColor;
        /// <summary>Set by a shortcut that supports From: puts the start value in place.</summary>
        internal Action<Tweener> applyFrom;
        internal Tweener(Action<float, bool> apply) { this.apply = apply; }
        internal override void Begin() { apply(0, true); applyFrom?.Invoke(this); }
        internal override void Apply(float t) => apply(reversed ? 1f - t : t, false);
    }
    /// <summary>Parts are placed by time: each step sets every started part to its own time, and
    /// callbacks run when the playhead passes them (either way, as yoyo loops do).</summary>
    public sealed class Sequence : Tween
    {
        class Part { public float at; public Tween tween; public TweenCallback call; public bool done; }
        readonly List<Part> parts = new List<Part>();
        float lastStart, playhead = -1f;
        internal override void Begin() { playhead = -1f; }
        internal override void LoopRestart() { playhead = -1f; }
        internal override void Apply(float t)
        {
            float now = t * duration, before = playhead;
            playhead = now;
            foreach (var p in parts.ToList())
            {
                if (p.call != null)
                {
                    if (now >= before ? before < p.at && p.at <= now : now <= p.at && p.at < before) p.call();
                    continue;
                }
                Tween tw = p.tween;
                float local = now - p.at - tw.delay;
                if (local < 0 && !tw.begun) continue;
                if (!tw.begun) { tw.begun = true; tw.Begin(); }
                float span = tw.duration * Math.Max(1, tw.loops);
                local = Math.Max(0, Math.Min(span, local));
                tw.loopsDone = tw.duration <= 0 ? 0 : Math.Min(Math.Max(1, tw.loops) - 1, (int)(local / tw.duration));
                tw.ApplyLoop(tw.duration <= 0 ? 1f : Math.Min(1f, (local - tw.loopsDone * tw.duration) / tw.duration));
                bool done = local >= span;
                if (done && !p.done) tw.onComplete?.Invoke();
                p.done = done;
            }
        }
        Sequence Add(float at, Tween t)
        {
            DOTween.running.Remove(t);
            t.inSequence = true;
            parts.Add(new Part { at = at, tween = t });
            lastStart = at;
            duration = Math.Max(duration, at + t.delay + t.duration * Math.Max(1, t.loops));
            return this;
        }
        public Sequence Append(Tween t) => Add(duration, t);
        public Sequence Join(Tween t) => Add(lastStart, t);
        public Sequence Insert(float atPosition, Tween t) => Add(atPosition, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { parts.Add(new Part { at = duration, call = callback }); return this; }
        public Sequence InsertCallback(float atPosition, TweenCallback callback) { parts.Add(new Part { at = atPosition, call = callback }); duration = Math.Max(duration, atPosition); return this; }
        /// <summary>Takes the loops, auto-kill and step callback of the parameters (easing stays linear).</summary>
        public Sequence SetAs(TweenParams tweenParams)
        {
            loops = tweenParams.loops; loopType = tweenParams.loopType; autoKill = tweenParams.autoKill;
            if (tweenParams.onStepComplete != null) onStepComplete = tweenParams.onStepComplete;
            return this;
        }
    }

    /// <summary>Settings to give a tween through SetAs.</summary>
    public class TweenParams
    {
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true;
        internal TweenCallback onStepComplete;
        public TweenParams SetEase(EaseFunction customEase) => this;
        public TweenParams SetAutoKill(bool autoKillOnCompletion = true) { autoKill = autoKillOnCompletion; return this; }
        public TweenParams SetLoops(int loops, LoopType loopType = LoopType.Restart) { this.loops = loops; this.loopType = loopType; return this; }
        /// <summary>
        /// Ignored, as is SetEase above, so a sequence given these parameters still runs on
        /// Time.deltaTime with linear timing.
        /// </summary>
        public TweenParams SetUpdate(UpdateType updateType, bool isIndependentUpdate = false) => this;
        public TweenParams OnStepComplete(TweenCallback action) { onStepComplete = action; return this; }
    }
    /// <summary>Easing is linear here: the factory's curves are accepted and not applied.</summary>
    public static class EaseFactory
    {
        public static EaseFunction StopMotion(int motionFps, Ease? ease = null) => (time, duration, overshoot, period) => duration <= 0 ? 1f : time / duration;
    }
    public static class DOVirtual
    {
        /// <summary>
        /// ignoreTimeScale is ignored: the interval runs on Time.deltaTime, so it stretches with
        /// Time.timeScale, whereas DOTween's default of true makes the call wait in unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => DOTween.Sequence().AppendInterval(delay).OnComplete(callback);
    }

    public class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();
        static DOTween()
        {
            StandInHooks.OnFrame += () => { foreach (var t in running.ToList()) if (running.Contains(t) && t.Step(Time.deltaTime)) { running.Remove(t); if (!t.autoKill) continue; t.killed = true; } };
            StandInHooks.OnReset += () => running.Clear();
        }
        internal static T Add<T>(T t) where T : Tween { running.Add(t); return t; }
        public static void Init() { }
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
        public static int KillAll(bool complete = false) { var all = running.ToList(); foreach (var t in all) t.Kill(complete); return all.Count; }
        /// <summary>
        /// Only the target is compared; DOTween also matches a tween's id, which tweens here do not
        /// have.
        /// </summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => running.Any(t => Equals(t.target, targetOrId) && (!alsoCheckIfIsPlaying || t.playing));
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        /// <summary>
        /// The ease is stored but no code reads it, so every tween here moves linearly; DOTween
        /// applies it, and with no ease set it uses OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        /// <summary>Easing is linear here: a custom ease is accepted and not applied.</summary>
        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween => t;
        /// <summary>
        /// The flag is ignored and the tween advances by Time.deltaTime; in DOTween true makes it
        /// run on unscaled time, so it is unaffected by Time.timeScale.
        /// </summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t;
        /// <summary>Turns the tween around: the target jumps to the end value now and tweens back to where it was.</summary>
        public static T From<T>(this T t) where T : Tweener { t.reversed = true; t.begun = true; t.Begin(); t.Apply(0f); return t; }
        /// <summary>Plays from the given start (relative: added to the end value) to the tween's end value.</summary>
        public static Tweener From(this Tweener t, float fromValue, bool setImmediately = true, bool isRelative = false) { t.fromScalar = (fromValue, isRelative); return t; }
        public static Tweener From(this Tweener t, Color fromValue, bool setImmediately = true, bool isRelative = false) { t.fromColor = fromValue; return t; }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween t) => !t.killed;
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
        /// <summary>
        /// snapping is ignored here, as it is in DOAnchorPos3DY and DOHorizontalNormalizedPos, so
        /// the value is never rounded; DOTween snaps it to whole numbers.
        /// </summary>
        public static Tweener DOAnchorPosY(this RectTransform tr, float end, float duration, bool snapping = false)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition.y; else tr.anchoredPosition = new Vector2(tr.anchoredPosition.x, s + (end - s) * t); }); }
        public static Tweener DOOrthoSize(this Camera cam, float end, float duration)
        { float s = 0; return Make(cam, duration, (t, b) => { if (b) s = cam.orthographicSize; else cam.orthographicSize = s + (end - s) * t; }); }
        public static Tweener DOFade(this SpriteRenderer r, float end, float duration) => Scalar(r, duration, () => r.color.a, a => { var c = r.color; c.a = a; r.color = c; }, end);
        public static Tweener DOMoveY(this Transform tr, float end, float duration)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.position.y; else { var p = tr.position; p.y = s + (end - s) * t; tr.position = p; } }); }
        public static Tweener DOMoveZ(this Transform tr, float end, float duration)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.position.z; else { var p = tr.position; p.z = s + (end - s) * t; tr.position = p; } }); }
        public static Tweener DOScale(this Transform tr, Vector3 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.localScale; else tr.localScale = Vector3.LerpUnclamped(s, end, t); }); }
        public static Tweener DOScale(this Transform tr, float end, float duration) => tr.DOScale(new Vector3(end, end, end), duration);
        public static Tweener DOScaleX(this Transform tr, float end, float duration) => Scalar(tr, duration, () => tr.localScale.x, v => tr.localScale = new Vector3(v, tr.localScale.y, tr.localScale.z), end);
        public static Tweener DOScaleY(this Transform tr, float end, float duration) => Scalar(tr, duration, () => tr.localScale.y, v => tr.localScale = new Vector3(tr.localScale.x, v, tr.localScale.z), end);
        public static Tweener DOAnchorPosX(this RectTransform tr, float end, float duration)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition.x; else tr.anchoredPosition = new Vector2(s + (end - s) * t, tr.anchoredPosition.y); }); }
        /// <summary>Kills the tweens made on this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            var mine = DOTween.running.Where(t => Equals(t.target, target)).ToList();
            foreach (var t in mine) t.Kill(complete);
            return mine.Count;
        }
        public static Tweener DOAnchorPos(this RectTransform tr, Vector2 end, float duration)
        { Vector3 s = default; return Make(tr, duration, (t, b) => { if (b) s = tr.anchoredPosition; else tr.anchoredPosition = Vector3.LerpUnclamped(s, end, t); }); }
        /// <summary>With snapping, the position is kept on whole units.</summary>
        public static Tweener DOAnchorPos(this RectTransform tr, Vector2 end, float duration, bool snapping)
        {
            Vector3 s = default;
            return Make(tr, duration, (t, b) =>
            {
                if (b) { s = tr.anchoredPosition; return; }
                Vector2 p = Vector3.LerpUnclamped(s, end, t);
                tr.anchoredPosition = snapping ? new Vector2(MathF.Round(p.x), MathF.Round(p.y)) : p;
            });
        }
        public static Tweener DOLocalMoveX(this Transform tr, float end, float duration)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.localPosition.x; else { var p = tr.localPosition; p.x = s + (end - s) * t; tr.localPosition = p; } }); }
        public static Tweener DOLocalMoveY(this Transform tr, float end, float duration)
        { float s = 0; return Make(tr, duration, (t, b) => { if (b) s = tr.localPosition.y; else { var p = tr.localPosition; p.y = s + (end - s) * t; tr.localPosition = p; } }); }
        /// <summary>The position shakes by up to strength, dying out, and ends where it began.</summary>
        public static Tweener DOShakePosition(this Transform tr, float duration, float strength = 1f, int vibrato = 10)
        {
            Vector3 s = default;
            return Make(tr, duration, (t, b) =>
            {
                if (b) { s = tr.localPosition; return; }
                float k = t >= 1f ? 0f : strength * (1f - t);
                tr.localPosition = s + new Vector3(UnityEngine.Random.Range(-k, k), UnityEngine.Random.Range(-k, k), 0f);
            });
        }
    }

    /// <summary>DOTween's UI module: the same shortcuts, called as static methods.</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPosY(RectTransform target, float endValue, float duration, bool snapping = false) => target.DOAnchorPosY(endValue, duration, snapping);
        public static Tweener DOFade(CanvasGroup target, float endValue, float duration) => target.DOFade(endValue, duration);
    }
}

// Imported by a file that takes nothing from it; a namespace exists in a built assembly only
// through a type.
namespace DG.Tweening.Plugins.Core.PathCore { internal static class Marker { } }
