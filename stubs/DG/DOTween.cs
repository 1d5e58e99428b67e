// Stand-in for the DOTween tween library (not the real one): a small tween engine updated once a frame by FrameDriver.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub knows only nine eases. DOTween's Ease enum has many more, such as InSine, InQuad,
    /// InOutBack and the elastic and bounce curves, which are missing here.
    /// </summary>
    public enum Ease { Linear, OutQuad, InOutQuad, OutSine, InOutSine, OutQuart, OutExpo, InBack, OutBack }
    /// <summary>
    /// DOTween also has LoopType.Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween also offers FastBeyond360, WorldAxisAdd and LocalAxisAdd, while this stub has only
    /// Fast.
    /// </summary>
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, time, at;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, alive = true, nested, finished;
        internal Action onComplete;

        internal float FullDuration => delay + duration * Math.Max(loops, 1);
        internal virtual bool TargetGone => target is not null && target == null;
        internal virtual void Begin() { }
        internal abstract void Render(float f, int loop);

        // Puts the tween t seconds past its delay; true once its last loop has ended.
        internal bool Goto(float t)
        {
            if (!started) { started = true; Begin(); }
            bool done = duration <= 0 || (loops >= 0 && t >= duration * loops);
            int loop = done ? Math.Max(loops, 1) - 1 : (int)(t / duration);
            float f = done ? 1 : t / duration - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            Render(f, loop);
            return done;
        }
    }

    public sealed class Tweener : Tween
    {
        // Reads the start value (relative or not) and returns the setter for an eased 0..1 position.
        internal Func<bool, Action<float>> setup;
        Action<float> apply;

        internal override void Begin() => apply = setup(relative);
        internal override void Render(float f, int loop) => apply(DOTween.Evaluate(ease, f));
    }

    public sealed class Sequence : Tween
    {
        readonly List<Tween> kids = new List<Tween>();
        int loopNow;

        public Sequence Append(Tween t)
        {
            t.nested = true;
            t.at = duration;
            kids.Add(t);
            duration += t.FullDuration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal override bool TargetGone => kids.Exists(k => k.TargetGone);

        internal override void Render(float f, int loop)
        {
            float t = f * duration;
            if (loop != loopNow)
            {
                // Ends the loop just left, then rewinds every child (last first) for the new one.
                foreach (var k in kids)
                    if (!k.finished) k.Goto(k.FullDuration - k.delay);
                for (int i = kids.Count - 1; i >= 0; i--)
                {
                    if (kids[i].started) kids[i].Goto(0);
                    kids[i].finished = false;
                }
                loopNow = loop;
            }
            foreach (var k in kids)
            {
                if (k.finished || t < k.at + k.delay) continue;
                k.finished = k.Goto(t - k.at - k.delay);
                if (k.finished) k.onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>(), added = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Float(null, duration, getter, setter, endValue);

        public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) =>
            Make(null, duration, rel =>
            {
                Color s = getter(), e = rel ? s + endValue : endValue;
                return k => setter(s + (e - s) * k);
            });

        internal static Tweener Make(UnityEngine.Object target, float duration, Func<bool, Action<float>> setup) =>
            Add(new Tweener { target = target, duration = duration, setup = setup });

        internal static Tweener Float(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float end) =>
            Make(target, duration, rel =>
            {
                float s = get(), e = rel ? s + end : end;
                return k => set(s + (e - s) * k);
            });

        static T Add<T>(T t) where T : Tween
        {
            added.Add(t);
            return t;
        }

        internal static int Kill(Component target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (ReferenceEquals(t.target, target) && t.alive && !t.nested) { t.Kill(complete); n++; }
            foreach (var t in added.ToArray())
                if (ReferenceEquals(t.target, target) && t.alive && !t.nested) { t.Kill(complete); n++; }
            return n;
        }

        internal static void FrameUpdate(float dt)
        {
            // Tweens made before this call start now; those made during it wait for the next one.
            tweens.AddRange(added);
            added.Clear();
            foreach (var t in tweens.ToArray())
            {
                if (!t.alive || t.nested) continue;
                if (t.TargetGone) { t.alive = false; continue; }
                t.time += dt;
                if (t.time >= t.delay && t.Goto(t.time - t.delay))
                {
                    t.alive = false;
                    t.onComplete?.Invoke();
                }
            }
            tweens.RemoveAll(t => !t.alive || t.nested);
        }

        internal static void ResetAll()
        {
            tweens.Clear();
            added.Clear();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2;
                case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                default: return t * (2 - t); // OutQuad, DOTween's default
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        // Tweens play on their own from the next update.
        public static T Play<T>(this T t) where T : Tween => t;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.alive) return;
            t.alive = false;
            if (complete && t.loops >= 0)
            {
                t.Goto(t.duration * t.loops);
                t.onComplete?.Invoke();
            }
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new TweenWait(t);

        class TweenWait : CustomYieldInstruction
        {
            readonly Tween tween;
            public TweenWait(Tween t) { tween = t; }
            public override bool keepWaiting => tween.alive;
        }
    }
}
