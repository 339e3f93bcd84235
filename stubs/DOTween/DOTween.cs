// Stand-in for DOTween (DG.Tweening): tweens, sequences, settings and easing, run by a hidden manager on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

// Named by `using` in two files and otherwise unused; a namespace needs a type to be written into the assembly.
namespace DG.Tweening.Plugins.Options { internal static class Placeholder { } }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutSine, OutQuad, OutCubic, OutQuart, InOutQuart, InBack, OutBack, OutElastic }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { Linear }
    public enum PathMode { Full3D }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent manager;

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// This returns nothing and takes no arguments, whereas DOTween's KillAll takes an optional
        /// complete flag and returns the number of tweens it killed.
        /// </summary>
        public static void KillAll()
        {
            foreach (var t in tweens.ToArray()) t.Kill();
        }

        internal static void Add(Tween t)
        {
            if (manager == null)
            {
                // first tween, or the manager went with everything else (scene reset): start afresh
                foreach (var old in tweens) old.killed = true;
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                manager = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.paused) continue;
                if (t.target is not null && t.target == null) { t.Kill(); continue; }
                float step = dt;
                if (t.delayDone < t.delay)
                {
                    t.delayDone += dt;
                    if (t.delayDone < t.delay) continue;
                    step = t.delayDone - t.delay;
                }
                t.Goto(t.time + step);
                if (t.completed) t.killed = true;
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static float Evaluate(Ease ease, float p)
        {
            const float s = 1.70158f;
            float q = 1 - p;
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(p * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(p * Math.PI / 2);
                case Ease.OutQuad: return 1 - q * q;
                case Ease.OutCubic: return 1 - q * q * q;
                case Ease.OutQuart: return 1 - q * q * q * q;
                case Ease.InOutQuart: return p < 0.5f ? 8 * p * p * p * p : 1 - 8 * q * q * q * q;
                case Ease.InBack: return p * p * ((s + 1) * p - s);
                case Ease.OutBack: return 1 - q * q * ((s + 1) * q - s);
                case Ease.OutElastic:
                    if (p <= 0 || p >= 1) return p <= 0 ? 0 : 1;
                    return (float)(Math.Pow(2, -10 * p) * Math.Sin((p - 0.075) * 2 * Math.PI / 0.3) + 1);
                default: return p;
            }
        }
    }

    // The hidden manager's behaviour: advances every live tween once per frame by scaled time.
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, delayDone, time, startAt;
        internal int loops = 1, loopIndex;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete;
        internal bool started, completed, killed, paused;

        internal Tween() { DOTween.Add(this); }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        // Moves the tween to time t of its own timeline (delay excluded): start values are read on the first call.
        internal void Goto(float t)
        {
            if (completed || killed) return;
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            time = FullDuration - t < 1e-4f ? FullDuration : t;   // within float error of the end counts as the end
            int loop = duration > 0 ? (int)(time / duration) : 0;
            float local = time - loop * duration;
            if (loops >= 0 && loop >= loops) { loop = Math.Max(loops - 1, 0); local = duration; }
            Evaluate(loop, duration > 0 ? local / duration : 1);
            if (time >= FullDuration) { completed = true; onComplete?.Invoke(); }
        }

        internal virtual void Startup() { }
        internal virtual void Evaluate(int loop, float p) { }
        internal virtual void Rewind() { completed = false; time = 0; }
    }

    public class Tweener : Tween
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; this.startup = startup; this.apply = apply;
        }

        internal override void Startup() => startup();

        internal override void Evaluate(int loop, float p)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) p = 1 - p;
            if (target != null) apply(DOTween.Evaluate(ease, p));
        }

        internal override void Rewind()
        {
            if (!started) return;
            base.Rewind();
            Evaluate(0, 0);
        }
    }

    // Plays its tweens one after another (Restart loops; a Yoyo loop type plays like Restart).
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            DOTween.tweens.Remove(t);
            if (t.loops < 0) t.loops = 1;
            t.startAt = duration + t.delay;
            duration = t.startAt + t.FullDuration;
            children.Add(t);
            return this;
        }

        /// <summary>
        /// Every loop plays forward here, whereas DOTween plays the odd loops of a Yoyo sequence
        /// backward.
        /// </summary>
        internal override void Evaluate(int loop, float p)
        {
            if (loop != loopIndex)
            {
                // a new loop: finish what the last one left, then rewind to the start
                foreach (var c in children) c.Goto(c.FullDuration);
                for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
                loopIndex = loop;
            }
            float at = DOTween.Evaluate(ease, p) * duration;
            foreach (var c in children)
                if (at >= c.startAt) c.Goto(p >= 1 ? c.FullDuration : at - c.startAt);
        }

        internal override void Rewind()
        {
            if (!started) return;
            base.Rewind();
            loopIndex = 0;
            for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
        }

        internal void KillChildren()
        {
            foreach (var c in children) { c.killed = true; (c as Sequence)?.KillChildren(); }
        }
    }

    // What WaitForCompletion hands to a coroutine: waits while the tween is alive and not complete.
    internal class WaitForTween : CustomYieldInstruction
    {
        readonly Tween tween;
        internal WaitForTween(Tween tween) { this.tween = tween; }
        public override bool keepWaiting => !tween.killed && !tween.completed;
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete && t.loops >= 0) t.Goto(t.FullDuration);
            t.killed = true;
            (t as Sequence)?.KillChildren();
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitForTween(t);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.paused = false; return t; }

        // Path orientation is not simulated: the settings are accepted and the path tween returned.
        public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3 forwardDirection, Vector3 up) => t;
    }
}
