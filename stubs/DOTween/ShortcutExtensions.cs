// Stand-in for DOTween's shortcut extensions (Transform, RectTransform, Graphic) that the app calls.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub, unlike DOTween, which then rounds the
        /// tweened values to whole numbers; the same holds for the other snapping arguments below.
        /// </summary>
        public static TweenerCore<Vector3> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration);
        public static TweenerCore<float> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration);
        // Turns through the Euler angles themselves, so FastBeyond360 turns 720 on one axis twice.
        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => DOTween.To(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration);

        // Blendable tweens add only the change since their last update, so several can act on one transform.
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => By(byValue, duration, d => target.localPosition += d);
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => By(byValue, duration, d => target.localRotation = target.localRotation * Quaternion.Euler(d));
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
            => By(byValue, duration, d => target.rotation = target.rotation * Quaternion.Euler(d));
        static Tweener By(Vector3 byValue, float duration, System.Action<Vector3> addDelta)
        {
            Vector3 done = Vector3.zero;
            return DOTween.To(() => Vector3.zero, x => { addDelta(x - done); done = x; }, byValue, duration);
        }

        public static TweenerCore<Vector2> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);
        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
            => DOTween.To(() => target.color.a, x => { var c = target.color; c.a = x; target.color = c; }, endValue, duration);
    }
}
