// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, Sequence, the DOTween entry point and
// the settings extensions. Tweens advance by Time.deltaTime each frame (see DOTweenComponent);
// easing is always linear (SetEase is accepted and ignored).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public abstract class Tween
    {
        public float duration;
        public int loops = 1;
        public LoopType loopType;
        /// <summary>
        /// Linear is the default in this stub; DOTween's own default ease is OutQuad.
        /// </summary>
        public Ease easeType = Ease.Linear;
        public TweenCallback onUpdate, onComplete;
        public object target;
        public bool autoKill = true;
        internal bool active = true, playing = true, startupDone, completed;
        internal float elapsed;          // time played, loops included
        internal int curLoop;
        internal Sequence parent;
        internal float seqStart;         // start inside the parent sequence
        internal bool seqDone;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        protected virtual void Startup() { }
        protected virtual void Rewind() { }
        /// <summary>Renders the tween at t (0..1) of one loop, after easing and yoyo.</summary>
        internal abstract void Apply(float t);

        /// <summary>Moves to `time` since the start (loops included) and fires the callbacks.</summary>
        internal void Goto(float time)
        {
            if (!startupDone) { startupDone = true; Startup(); }
            float full = FullDuration;
            bool end = time >= full;
            int loop; float pos;
            if (end) { loop = Math.Max(loops, 1) - 1; pos = duration; }
            else if (duration <= 0) { loop = 0; pos = 0; }
            else { loop = (int)(time / duration); pos = time - loop * duration; }
            if (loop < curLoop) { curLoop = 0; Rewind(); }
            while (curLoop < loop)
            {
                Render(curLoop, duration);
                curLoop++;
                if (loopType == LoopType.Restart) Rewind();
            }
            Render(loop, pos);
            onUpdate?.Invoke();
            if (!end) completed = false;
            else if (!completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        void Render(int loop, float pos)
        {
            float t = duration <= 0 ? 1 : Math.Clamp(pos / duration, 0, 1);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(t);
        }

        /// <summary>One frame of a playing top-level tween; true once it is complete.</summary>
        internal bool Advance(float dt)
        {
            if (!playing) return false;
            elapsed += dt;
            Goto(elapsed);
            if (completed && !autoKill) playing = false;
            return completed;
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete && !completed)
            {
                elapsed = loops < 0 ? (curLoop + 1) * duration : FullDuration;
                if (loops < 0) { Render(curLoop, duration); onComplete?.Invoke(); }
                else Goto(elapsed);
            }
            active = false; playing = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>Tweens played one after another (Append), with callbacks and intervals.</summary>
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> children = new List<Tween>();
        float lastP;

        internal void Add(Tween t)
        {
            TweenManager.Remove(t);
            t.parent = this;
            t.seqStart = duration;
            children.Add(t);
            duration += t.FullDuration;
        }

        protected override void Rewind()
        {
            for (int i = children.Count - 1; i >= 0; i--)
            {
                var c = children[i];
                if (c.startupDone && !(c is CallbackTween)) c.Goto(0);
                c.seqDone = false;
            }
            lastP = 0;
        }

        internal override void Apply(float t)
        {
            float p = t * duration;
            if (p >= lastP)
            {
                foreach (var c in children)
                {
                    if (p < c.seqStart) break;
                    if (c.seqDone) continue;
                    float end = c.seqStart + c.FullDuration;
                    c.Goto(Math.Min(p, end) - c.seqStart);
                    if (p >= end) c.seqDone = true;
                }
            }
            else
            {
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    var c = children[i];
                    if (c.seqStart + c.FullDuration <= p) break;
                    if (c.startupDone && !(c is CallbackTween)) c.Goto(Math.Max(0, p - c.seqStart));
                    c.seqDone = false;
                }
            }
            lastP = p;
        }
    }

    /// <summary>A sequence's callback or interval: nothing to render but the callback, once per pass.</summary>
    internal sealed class CallbackTween : Tween
    {
        readonly TweenCallback callback;
        public CallbackTween(TweenCallback callback, float interval) { this.callback = callback; duration = interval; }
        internal override void Apply(float t) { if (t >= 1 && callback != null && !seqDone) callback(); }
    }


    public static class DOTween
    {
        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        /// <summary>A virtual tween: the setter gets each value from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, Plugins.Options.FloatOptions>(() => startValue, x => setter(x), endValue, duration, Plugins.FloatPlugin.Instance);
            return TweenManager.Add(t);
        }

        /// <summary>Kills every tween; returns how many.</summary>
        public static int KillAll(bool complete = false) => TweenManager.KillAll(complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.SetLoops(loops); t.loopType = loopType; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.easeType = ease; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        /// <summary>
        /// DOTween refuses to add to a sequence that has already started; this stub still appends,
        /// lengthening the running sequence.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t) { if (t != null && t.active && t.parent == null) s.Add(t); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(new CallbackTween(callback, 0)); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Add(new CallbackTween(null, interval)); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween where it is, or first jumps it to its end when `complete`.</summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null && t.parent == null) t.DoKill(complete); }
        public static bool IsActive(this Tween t) => t != null && t.active;
    }
}
