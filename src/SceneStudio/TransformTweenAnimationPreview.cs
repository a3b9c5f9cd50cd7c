/*
 * Animates a transform tween description with DOTween and reports completion through a callback.
 */
using DG.Tweening;
using System;

namespace SceneStudio
{
    /// <summary>
    /// 动画预览控制
    /// </summary>
    public class TransformTweenAnimationPreview : Singleton<TransformTweenAnimationPreview>
    {

        public void PreviewTransformTweenAnimation(AnimationItemDescription animationData, Action callback)
        {
            TransformTweenAnimationDescription transformTweenData = animationData as TransformTweenAnimationDescription;
            // Without a target the callback runs at once.
            if (transformTweenData.Target)
            {
                // The cast goes by numeric value, so the description's enum numbers select the
                // DOTween easing members.
                Ease ease = (Ease)transformTweenData.TransformType;

                // All three tweens start together with the same duration and easing, so the scale
                // tween's completion also marks the end of the other two.
                transformTweenData.Target.DOLocalMove(transformTweenData.TargetPosition, transformTweenData.Duration, false).SetEase(ease);
                // FastBeyond360 lets the rotation go past 360 degrees instead of taking the
                // shortest path.
                transformTweenData.Target.DOLocalRotate(transformTweenData.TargetRotation, transformTweenData.Duration, RotateMode.FastBeyond360).SetEase(ease);
                transformTweenData.Target.DOScale(transformTweenData.TargetScale, transformTweenData.Duration).SetEase(ease).OnComplete(() =>
                 {
                     // StartWait delays the callback by one frame before PreviewManager's group
                     // counter sees it.
                     Singleton<PreviewManager>.Instance.StartWait(callback);
                 });
            }
            else
            {
                if (callback != null)
                    callback();
            }
        }
    }
}
