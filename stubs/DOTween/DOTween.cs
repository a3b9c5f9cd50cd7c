// Stand-in for DOTween's static entry: DOTween.To/Sequence, the ease functions and the hidden runner that steps tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        public static TweenerCore<float> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        public static TweenerCore<Vector3> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));
        /// <summary>
        /// This Vector2 overload is internal in this stub, while DOTween offers it publicly, so
        /// only code in this assembly can call it.
        /// </summary>
        internal static TweenerCore<Vector2> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => Add(new TweenerCore<Vector2>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b));

        public static Sequence Sequence() => Add(new Sequence());

        static T Add<T>(T t) where T : Tween
        {
            if (!runner)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                try { t.Step(dt); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween killed after error: " + e); t.Kill(); }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    return t < 0.5f ? 0.5f * (float)Math.Pow(2, 10 * (2 * t - 1)) : 0.5f * (2 - (float)Math.Pow(2, -10 * (2 * t - 1)));
                case Ease.InOutCirc:
                    return t < 0.5f ? -0.5f * ((float)Math.Sqrt(1 - 4 * t * t) - 1) : 0.5f * ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1);
                // Every ease not listed above, Unset included, falls back to the OutQuad curve in
                // this stub, unlike DOTween, which computes each of its ease types by its own
                // curve.
                default: return -t * (t - 2);
            }
        }
    }

    // The hidden object whose Update drives all tweens with the frame's delta time.
    internal class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    }
}
