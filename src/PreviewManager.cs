/*
 * Plays timeline steps in preview and can also jump the scene straight to a chosen keyframe group.
 * A step preview first restores the timeline's recorded state. It then runs the groups one after
 * another, starting all animations inside a group together and finishing the group when the last
 * one reports back. PreviewAnimationData routes each animation type to its own preview singleton,
 * and types without one complete at once. isOnPreview stays true while a step preview runs, and
 * StartWait defers a callback by one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SceneStudio;

/// <summary>
/// 预览管理
/// </summary>
public class PreviewManager : Singleton<PreviewManager>
{
    /// <summary>
    /// Set at the start of PreviewSceneStepData and cleared only after the final callback has run,
    /// so that callback still sees true.
    /// </summary>
    public bool isOnPreview = false;

    /// <summary>
    /// 重置时间轴所有可变对像
    /// </summary>
    public void ResetTimeline(SceneStudio.TimelineItemDescription stepData)
    {
        // Only timelines held by TimelinesManager are reset; any other description is ignored.
        if (SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines.Contains(stepData))
        {
            stepData.Recorder.Apply();
        }
    }

    /// <summary>
    /// 将状态应用到某个时间段上
    /// </summary>
    public void ApplyAnimationGroupData(SceneStudio.KeyframeItemDescription groupData)
    {
        // Finds the owning timeline by scanning all timelines in order; the first one whose Groups
        // contains the group wins.
        int timelineIndex = -1;
        int groupIndex = -1;
        for (int i = 0; i < SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines.Count; i++)
        {
            if (SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines[i].Groups.Contains(groupData))
            {
                timelineIndex = i;
                groupIndex = SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines[i].Groups.IndexOf(groupData);
                break;
            }
        }

        // A group not found in any timeline leaves the scene untouched.
        if (timelineIndex < 0 || groupIndex < 0)
        {
            return;
        }

        // Restoring the recorded state first makes the result independent of whatever was shown
        // before.
        SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines[timelineIndex].Recorder.Apply();

        // Groups 0 through groupIndex are applied in order, so later groups overwrite earlier
        // ones: for groupIndex 2, groups 0, 1 and 2 run Apply and the scene ends in group 2's
        // state.
        for (int i = 0; i <= groupIndex; i++)
        {
            SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines[timelineIndex].Groups[i].Animations.ForEach(o => o.Apply());
        }
    }

    /// <summary>
    /// 将场景应用到指定场景
    /// </summary>
    public void PreviewSceneStepData(int index)
    {
        PreviewSceneStepData(index, null);
    }

    /// <summary>
    /// 将场景应用到指定场景
    /// </summary>
    public void PreviewSceneStepData(int index, Action callback)
    {
        // index is used directly as a list index, so it must lie between 0 and Timelines.Count -
        // 1.
        SceneStudio.TimelineItemDescription stepData = SceneStudio.Singleton<SceneStudio.TimelinesManager>.Instance.Timelines[index];

        PreviewSceneStepData(stepData, callback);
    }

    /// <summary>
    /// 将场景应用到指定场景
    /// </summary>
    public void PreviewSceneStepData(SceneStudio.TimelineItemDescription stepData, Action callback)
    {
        isOnPreview = true;
        ResetTimeline(stepData);

        // With no groups the callback runs at once and the flag is cleared straight away.
        if (stepData.Groups.Count <= 0)
        {
            if (callback != null)
                callback();
            isOnPreview = false;
            return;
        }

        int currentGroup = 0;

        // step is declared before it is assigned so the lambda can pass itself as the next group's
        // completion callback. With three groups, group 0 plays first. step then raises
        // currentGroup to 1 and plays group 1, then 2, and on its third call reaches 3, runs
        // callback and clears isOnPreview.
        Action step = null;
        step = () =>
        {
            currentGroup++;
            if (currentGroup < stepData.Groups.Count)
            {
                PreviewAnimationGroupData(stepData.Groups[currentGroup], step);
            }
            else
            {
                if (callback != null)
                    callback();
                isOnPreview = false;
            }
        };
        PreviewAnimationGroupData(stepData.Groups[currentGroup], step);
    }

    /// <summary>
    /// 预览时间段内所有动画
    /// </summary>
    public void PreviewAnimationGroupData(SceneStudio.KeyframeItemDescription groupData, Action callback)
    {
        // An empty group completes immediately so the step chain keeps moving.
        if (groupData.Animations.Count <= 0)
        {
            if (callback != null)
                callback();
            return;
        }

        // Counts down completions. With three animations the counter goes 3, 2, 1, 0, and the
        // group callback fires once, at 0. Animations that finish synchronously decrement it too.
        int runningAnimation = groupData.Animations.Count;
        groupData.Animations.ForEach(o => PreviewAnimationData(o, () =>
        {
            runningAnimation--;

            if (runningAnimation <= 0)
            {
                if (callback != null)
                    callback();
            }
        }));
    }

    /// <summary>
    /// 预览单个动画
    /// </summary>
    public void PreviewAnimationData(SceneStudio.AnimationItemDescription animationData, Action callback)
    {
        // The type tests run in this order. Other descriptions, such as the audio, video and text
        // ones, fall through to the last branch and complete right away.
        if (animationData is SceneStudio.TransformTweenAnimationDescription)
        {
            SceneStudio.TransformTweenAnimationPreview.Instance.PreviewTransformTweenAnimation(animationData as SceneStudio.TransformTweenAnimationDescription, callback);
        }
        else if (animationData is SceneStudio.ToggleActiveAnimationDescription)
        {
            SceneStudio.ToggleActiveAnimationPreview.Instance.PreviewToggleActiveAnimation(animationData as SceneStudio.ToggleActiveAnimationDescription, callback);
        }
        else if (animationData is SceneStudio.PlayBundleAnimationDescription)
        {
            SceneStudio.PlayBundleAnimationPreview.Instance.PreviewPlayBundleAnimation(animationData as SceneStudio.PlayBundleAnimationDescription, callback);
        }
        else
        {
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Defers callback until the next frame through a coroutine running on this component.
    /// </summary>
    public void StartWait(Action callback)
    {
        StartCoroutine(Wait(callback));
    }

    IEnumerator Wait(Action callback)
    {
        yield return null;

        if (callback != null)
        {
            callback();
        }
    }
}
