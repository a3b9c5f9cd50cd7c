/*
 * Previews an activation item by setting its target's active state at once, so the preview reports
 * completion immediately and pause and stop have nothing to do.
 */
using System;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    public class SceneToggleActiveAnimationPreview : IAnimationItemPreview
    {
        public void Apply(AnimationItemData animationItemData)
        {
            var animData = animationItemData as ActiveAnimationItemData;
            if (animData.Target == null)
            {
                return;
            }
            animData.Target.gameObject.SetActive(animData.Active);
        }

        /// <summary>
        /// Expects an ActiveAnimationItemData; the callback fires within this call whether or not a
        /// target exists.
        /// </summary>
        public void PreviewAnimation(TimelineData previewer, AnimationItemData animationData, Action callback)
        {
            var data = animationData as ActiveAnimationItemData;
            if (data.Target)
            {
                data.Target.gameObject.SetActive(data.Active);
                callback();
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public void TogglePauseAnimation(AnimationItemData animationData)
        {
        }

        public void StopAnimation(AnimationItemData animationData)
        {
        }

    }
}
