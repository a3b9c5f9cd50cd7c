/*
 * Previews a transform tween item with DOTween: Apply jumps straight to the end values, while
 * PreviewAnimation builds a Sequence that animates position, rotation and scale together and runs
 * the callback when it ends. Under 相对坐标 the item's vectors are final local values; under the other
 * system they are offsets added to the current ones. SequenceDic keeps one Sequence per item, so a
 * later preview, TogglePauseAnimation or StopAnimation can reach it.
 */
using UnityEngine;
using System;
using DG.Tweening;
using System.Collections.Generic;

namespace BraraRo.IV.RuntimeData
{
    public class SceneTransformTweenAnimationPreview : IAnimationItemPreview
    {
        Dictionary<TweenAnimationItemData, Sequence> SequenceDic = new Dictionary<TweenAnimationItemData, Sequence>();

        public void Apply(AnimationItemData animationItemData)
        {
            var tweenAnimation = animationItemData as TweenAnimationItemData;
            if (tweenAnimation == null|| tweenAnimation.Target == null)
            {
                return;
            }

            // Under 相对坐标 each enabled channel is set directly; disabled channels keep their
            // current values.
            if (tweenAnimation.TransformType == TweenAnimationItemData.CoordinateSystemType.相对坐标)
            {
                if (tweenAnimation.PositionActive)
                {
                    tweenAnimation.Target.localPosition = tweenAnimation.TargetPosition;
                }
                if (tweenAnimation.RotationActive)
                {
                    tweenAnimation.Target.localEulerAngles = tweenAnimation.TargetRotation;
                }
                if (tweenAnimation.ScaleActive)
                {
                    tweenAnimation.Target.localScale = tweenAnimation.TargetScale;
                }
            }
            else
            {
                if (tweenAnimation.PositionActive)
                {
                    // Offsets add to the current values: localPosition (1,0,0) plus TargetPosition
                    // (0,2,0) gives (1,2,0), and calling Apply twice adds the offset twice.
                    tweenAnimation.Target.localPosition = tweenAnimation.Target.localPosition + tweenAnimation.TargetPosition;
                }
                if (tweenAnimation.RotationActive)
                {
                    // Rotation offsets are added to localEulerAngles as read back from the
                    // Transform.
                    tweenAnimation.Target.localEulerAngles = tweenAnimation.Target.localEulerAngles + tweenAnimation.TargetRotation;


                }
                if (tweenAnimation.ScaleActive)
                {
                    tweenAnimation.Target.localScale = tweenAnimation.Target.localScale + tweenAnimation.TargetScale;
                }
            }

        }

        public void PreviewAnimation(TimelineData previewer, AnimationItemData animationData, Action callback)
        {
            var tweenAnimationItemData = animationData as TweenAnimationItemData;

            if (tweenAnimationItemData.Target)
            {
                // With all three channels off there is nothing to tween, so the callback runs at
                // once.
                if (!tweenAnimationItemData.PositionActive && !tweenAnimationItemData.RotationActive && !tweenAnimationItemData.ScaleActive)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    return;
                }

                // The numeric value of TransformationType is reused as a DOTween Ease.
                var ease = (Ease)tweenAnimationItemData.TransformationType;
                // A Sequence already stored for this item is killed here and then replaced.
                if (SequenceDic.ContainsKey(tweenAnimationItemData))
                {
                    // Kill(false) stops the old Sequence without completing it, so its appended
                    // callback never runs.
                    SequenceDic[tweenAnimationItemData].Kill(false);
                    SequenceDic[tweenAnimationItemData] = DG.Tweening.DOTween.Sequence();
                }
                else
                {
                    SequenceDic.Add(tweenAnimationItemData, DG.Tweening.DOTween.Sequence());
                }

                if (tweenAnimationItemData.TransformType == TweenAnimationItemData.CoordinateSystemType.相对坐标)
                {
                    if (tweenAnimationItemData.PositionActive)
                    {
                        // Join places every tween at the start of the Sequence, so all enabled
                        // channels run in parallel over Duration.
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOLocalMove(tweenAnimationItemData.Target, tweenAnimationItemData.TargetPosition, tweenAnimationItemData.Duration, false).SetEase(ease));
                    }
                    if (tweenAnimationItemData.RotationActive)
                    {
                        // FastBeyond360 lets the rotation run past 360 degrees instead of taking
                        // the shortest path.
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOLocalRotate(tweenAnimationItemData.Target, tweenAnimationItemData.TargetRotation, tweenAnimationItemData.Duration, RotateMode.FastBeyond360).SetEase(ease));
                    }
                    if (tweenAnimationItemData.ScaleActive)
                    {
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOScale(tweenAnimationItemData.Target, tweenAnimationItemData.TargetScale, tweenAnimationItemData.Duration).SetEase(ease));
                    }
                    // The callback is appended after the joined tweens, so it runs once Duration
                    // has passed.
                    SequenceDic[tweenAnimationItemData].AppendCallback(() => callback());
                }
                else
                {
                    if (tweenAnimationItemData.PositionActive)
                    {
                        // SetRelative makes each target an offset from the value at tween start,
                        // matching the additive branch of Apply.
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOLocalMove(tweenAnimationItemData.Target, tweenAnimationItemData.TargetPosition, tweenAnimationItemData.Duration, false).SetEase(ease).SetRelative());
                    }
                    if (tweenAnimationItemData.RotationActive)
                    {
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOLocalRotate(tweenAnimationItemData.Target, tweenAnimationItemData.TargetRotation, tweenAnimationItemData.Duration, RotateMode.FastBeyond360).SetEase(ease).SetRelative());
                    }
                    if (tweenAnimationItemData.ScaleActive)
                    {
                        SequenceDic[tweenAnimationItemData].Join(DG.Tweening.ShortcutExtensions.DOScale(tweenAnimationItemData.Target, tweenAnimationItemData.TargetScale, tweenAnimationItemData.Duration).SetEase(ease).SetRelative());
                    }
                    SequenceDic[tweenAnimationItemData].AppendCallback(() => callback());
                }
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public void TogglePauseAnimation(AnimationItemData animationData)
        {
            var tweenAnimationItemData = animationData as TweenAnimationItemData;
            // Items that were never previewed have no entry and are ignored.
            if (SequenceDic.ContainsKey(tweenAnimationItemData))
            {
                SequenceDic[tweenAnimationItemData].TogglePause();
            }
        }

        public void StopAnimation(AnimationItemData animationData)
        {
            var tweenAnimationItemData = animationData as TweenAnimationItemData;
            if (SequenceDic.ContainsKey(tweenAnimationItemData))
            {
                // Killing without completion skips the appended callback; the entry stays in
                // SequenceDic until the next preview replaces it.
                SequenceDic[tweenAnimationItemData].Kill(false);
            }
        }
    }
}
