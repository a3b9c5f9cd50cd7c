// Stand-in for DOTween's Tween/Tweener/Sequence: tweens that really interpolate, stepped each frame by DOTween's hidden runner.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Only these eases exist in this stub, while DOTween's Ease has many more, such as InQuad or
    /// OutBack.
    /// </summary>
    public enum Ease { Unset = 0, Linear = 1, OutQuad = 6, OutExpo = 18, InOutExpo = 19, InOutCirc = 22 }
    /// <summary>
    /// This LoopType lacks DOTween's Incremental mode.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1, lastLoop = -1;
        internal LoopType loopType;
        /// <summary>
        /// Every new tween starts with OutQuad and auto-kill fixed here, matching DOTween's
        /// defaults, while DOTween lets DOTween.defaultEaseType and DOTween.defaultAutoKill change
        /// them.
        /// </summary>
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, playing = true, active = true, started, complete, autoKill = true;
        internal TweenCallback onComplete;
        internal Sequence parent;

        public float Duration(bool includeLoops = true) => !includeLoops ? duration : loops < 0 ? float.PositiveInfinity : duration * loops;
        public bool IsPlaying() => active && playing && !complete;
        // With complete, the tween is first sent to its end and its OnComplete raised.
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete && loops >= 0) { Render(Duration()); onComplete?.Invoke(); }
            active = false;
            DOTween.tweens.Remove(this);
        }
        public void Goto(float to, bool andPlay = false) { complete = false; Render(to); playing = andPlay; }
        public void Rewind() { complete = false; if (started) Render(0); playing = false; }
        public void TogglePause() { playing = !playing; }

        // Sends the tween to a position on its whole timeline (loops included) and applies the value there.
        internal void Render(float t)
        {
            if (!started) { started = true; Startup(); }
            float full = Duration();
            t = Math.Max(0, Math.Min(t, full));
            elapsed = t;
            int loop = duration > 0 ? (int)(t / duration) : 0;
            float local = duration > 0 ? t - loop * duration : 0;
            if (loops >= 0 && loop >= loops || duration <= 0) { loop = Math.Max(0, loops - 1); local = duration; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            Apply(local, loop);
            lastLoop = loop;
        }

        internal void Step(float dt)
        {
            if (!active || !playing || complete) return;
            Render(elapsed + dt);
            if (loops >= 0 && elapsed >= Duration())
            {
                complete = true;
                onComplete?.Invoke();
                if (autoKill) Kill();
            }
        }

        internal float Eased(float local) => DOTween.Evaluate(ease, duration > 0 ? local / duration : 1);
        internal abstract void Startup();
        internal abstract void Apply(float local, int loop);
    }

    public class Tweener : Tween
    {
        internal override void Startup() { }
        internal override void Apply(float local, int loop) { }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween t)> items = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback cb)> callbacks = new List<(float, TweenCallback)>();
        float lastAt, prevLocal = -1;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { lastAt = duration; return Insert(duration, t); }
        public Sequence Join(Tween t) => Insert(lastAt, t);
        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.tweens.Remove(t);
            t.parent = this;
            items.Add((atPosition, t));
            lastAt = atPosition;
            duration = Math.Max(duration, atPosition + t.Duration());
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) { callbacks.Add((duration, callback)); return this; }

        internal override void Startup() { }
        internal override void Apply(float local, int loop)
        {
            if (loop != lastLoop) prevLocal = -1;
            for (int i = items.Count - 1; i >= 0; i--)
                if (local < items[i].at && items[i].t.started) items[i].t.Render(0);
            foreach (var (at, t) in items)
                if (local >= at) t.Render(local - at);
            foreach (var (at, cb) in callbacks)
                if (prevLocal < at && local >= at) cb?.Invoke();
            prevLocal = local;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // A tween of one value between its start (read when it first runs) and its end value.
    public class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T start, end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp; this.add = add;
        }
        internal override void Startup() { start = getter(); if (isRelative) end = add(start, end); }
        internal override void Apply(float local, int loop) => setter(lerp(start, end, Eased(local)));
    }
}
