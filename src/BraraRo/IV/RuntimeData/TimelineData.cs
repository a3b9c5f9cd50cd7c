/*
 * Keeps a scene's timeline as a list of steps, each holding recorded start states and an ordered
 * list of animation groups, and plays or applies them for preview. Before any group is played,
 * applied, paused or stopped, its animations are copied and passed through prepare actions kept
 * sorted by priority. Each resulting item goes to the first registered custom preview whose
 * predicate accepts it, or else to a built-in tween, model or active previewer chosen by its type.
 * A preview plays the groups of one step in sequence, each group finishing only when all its items
 * report completion. The current step index, the current group and the preview flag are shared
 * state that pause and stop rely on to find what is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BraraRo.IV.Common;
using DG.Tweening;

namespace BraraRo.IV.RuntimeData
{
    /// <summary>
    /// Raises groupChanged whenever a group index is set and previewStateChanged only when the
    /// preview flag flips.
    /// </summary>
    public class TimelineData
    {
        // Preview timeline state
        private bool isOnPreview = false;
        /// <summary>
        /// Index into sceneTimelineData of the step being previewed; pause and stop read it
        /// together with CurrentGroup.
        /// </summary>
        private int currentStep = 0;
        private int currentGroup = 0;

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no subscriber.
        /// </summary>
        public event TimelineData.PreviewEvent groupChanged = delegate { };
        public event TimelineData.PreviewStateEvent previewStateChanged = delegate { };
        // sceneTimelineData
        private ObservableList<AnimationStepData> sceneTimelineData = new ObservableList<AnimationStepData>();
        // bundlePreviewer
        private ScenePlayBundleAnimationPreview bundlePreviewer = new ScenePlayBundleAnimationPreview();
        // activePreviewer
        private SceneToggleActiveAnimationPreview activePreviewer = new SceneToggleActiveAnimationPreview();
        // tweenPreviewer
        private SceneTransformTweenAnimationPreview tweenPreviewer = new SceneTransformTweenAnimationPreview();
        // customPreviewActions
        private Dictionary<Func<AnimationItemData, bool>, IAnimationItemPreview> previewActions = new Dictionary<Func<AnimationItemData, bool>, IAnimationItemPreview>();
        // prepareActions

        private SortedDictionary<int, AnimationGroupPrepareBase> prepareActions = new SortedDictionary<int, AnimationGroupPrepareBase>();

        /// <summary>
        /// Callers add predicate-to-preview pairs here; a matching pair overrides the built-in
        /// previewers for that item in apply, play, pause and stop.
        /// </summary>
        public Dictionary<Func<AnimationItemData, bool>, IAnimationItemPreview> PreviewActions
        {
            get { return previewActions; }
        }

        public ObservableList<AnimationStepData> SceneTimelineData
        {
            get { return sceneTimelineData; }
        }

        // Properties
        public bool IsOnPreview { get => isOnPreview; private set {
                // The event fires before the field changes and only on a real change, so setting
                // true twice notifies once.
                if(value != isOnPreview)
                {
                    previewStateChanged?.Invoke(value);
                }
                isOnPreview = value;
            } }
        public int CurrentGroup { get => currentGroup; private set {
                // Unlike IsOnPreview, this fires even when the value is unchanged.
                currentGroup = value;
                groupChanged?.Invoke(value);
            }
        }
        // Methods
        /// <summary>
        /// Register your own action to modify animation before preview
        /// </summary>
        /// <param name="prepareAction"></param>
        public void RegisterPrepareAction(AnimationGroupPrepareBase prepareAction)
        {
            // Priority is the key, so registering a second action with an existing priority
            // replaces the first instead of adding to it.
            if (prepareActions.ContainsKey(prepareAction.Priority))
            {
                prepareActions[prepareAction.Priority] = prepareAction;
            }
            else
            {
                prepareActions.Add(prepareAction.Priority, prepareAction);
            }
        }

        /// <summary>
        /// Remove your prepare base
        /// </summary>
        /// <param name="priorityKey"></param>
        public void UnRegisterPrepareAction(int priorityKey)
        {
            // Unknown keys are ignored rather than raising.
            if (prepareActions.ContainsKey(priorityKey))
            {
                prepareActions.Remove(priorityKey);
            }
        }

        /// <summary>
        /// Returns a fresh list so prepare actions can reshape it without touching the group's own
        /// Animations.
        /// </summary>
        public ObservableList<AnimationItemData> GetPreparedAnimations(AnimationGroupData groupData)
        {
            ObservableList<AnimationItemData> preparedGroup = new ObservableList<AnimationItemData>();
            preparedGroup.AddRange(groupData.Animations);

            // The SortedDictionary orders actions by priority key, so with the constructor
            // defaults they are visited model (0), tween (10), then active (20).
            prepareActions.ForEach(x => x.Value.Prepare(preparedGroup));

            return preparedGroup;
        }

        /// <summary>
        /// Registers the three built-in prepare actions at spaced priorities, leaving gaps where
        /// callers can insert their own.
        /// </summary>
        public TimelineData()
        {
            RegisterPrepareAction(new ModelAnimationPrepareAction(0));
            RegisterPrepareAction(new TweenAnimationPrepareAction(10));
            RegisterPrepareAction(new ActiveAnimationPrepareAction(20));
        }

        /// <summary>
        /// Apply Timeline by: use the list of recorded transforms to apply record
        /// </summary>
        /// <param name="stepData"></param>
        public void ApplyTimeline(AnimationStepData stepData)
        {
            // Steps not held in this timeline are silently skipped.
            if (!sceneTimelineData.Contains(stepData))
            {
                return;
            }

            // Restores every recorded start state of the step.
            stepData.RecordDic.ForEach(x => x.Value.Apply());
        }

        /// <summary>
        /// Applies a group's end result at once through each previewer's Apply, with no playback or
        /// callbacks.
        /// </summary>
        public void ApplyAnimationGroup(AnimationGroupData groupData)
        {
            ObservableList<AnimationItemData> preparedGroup = GetPreparedAnimations(groupData);
            
            for (int i = 0; i < preparedGroup.Count; i++)
            {
                //First, use custom actions
                bool handled = false;
                // The first predicate that accepts the item wins and the remaining custom actions
                // and the built-in type checks are skipped.
                for (int j = 0; j < previewActions.Count; j++)
                {
                    if (previewActions.Keys.ToObservableList(true)[j](preparedGroup[i]))
                    {
                        //ignore other actions
                        previewActions[previewActions.Keys.ToObservableList(true)[j]].Apply(preparedGroup[i]);
                        handled = true;
                        break;
                    }
                }
                if (handled)
                {
                    continue;
                }
                //Then, use default preview actions
                if (preparedGroup[i] is TweenAnimationItemData)
                {
                    tweenPreviewer.Apply(preparedGroup[i]);
                }
                else if (preparedGroup[i] is ModelAnimationItemData)
                {
                    bundlePreviewer.Apply(preparedGroup[i]);
                }
                else if (preparedGroup[i] is ActiveAnimationItemData)
                {
                    activePreviewer.Apply(preparedGroup[i]);
                }
                //Unknown...
            }
        }

        /// <summary>
        /// Rebuilds the scene state at the end of a group by finding the first step that contains
        /// it.
        /// </summary>
        public void ApplyAnimationGroupInTimeLine(AnimationGroupData groupData)
        {
            //Find the data
            int stepIndex = -1;
            int groupIndex = -1;
            for (int i = 0; i < sceneTimelineData.Count; i++)
            {
                if (sceneTimelineData[i].Groups.Contains(groupData))
                {
                    stepIndex = i;
                    groupIndex = sceneTimelineData[i].Groups.IndexOf(groupData);
                    break;
                }
            }
            //Apply
            if (stepIndex >=0 && groupIndex >=0)
            {
                // The step's records are restored first so the groups stack on a known start
                // state.
                ApplyTimeline(sceneTimelineData[stepIndex]); //first apply the start transform
                // Groups up to and including the target are applied in order; for a target at
                // index 2, groups 0, 1 and 2 are applied.
                for (int i = 0; i <= groupIndex; i++)
                {
                    ApplyAnimationGroup(sceneTimelineData[stepIndex].Groups[i]);
                }
            }
        }

        /// <summary>
        /// Main preview method: preview animations from a index in timeline
        /// </summary>
        /// <param name="index"></param>
        public void PreviewSceneStepData(int index, Action callback = null)
        {
            // Starts from the first group of the step.
            PreviewSceneStepData(index, 0, callback);
        }

        public void PreviewSceneStepData(int index, int startGroup, Action callback = null)
        {
            // Only one preview may run at a time; a second request is logged and dropped.
            if (IsOnPreview)
            {
                Debug.LogWarning("Can not preview again when previewing");
                return;
            }

            // currentStep is stored here so pause and stop can later find the running group.
            AnimationStepData stepData = sceneTimelineData[index];
            currentStep = index;
            PreviewSceneStepData(stepData, callback, startGroup);
        }

        private void PreviewSceneStepData(AnimationStepData stepData, Action callback, int startGroup = 0)
        {
            try
            {
                // The flag is set before anything runs so reentrant calls are refused.
                IsOnPreview = true;
                ApplyTimeline(stepData);
                // A step with no groups completes immediately after its records are applied.
                if (stepData.Groups.Count <= 0)
                {
                    callback?.Invoke();
                    IsOnPreview = false;
                    return;
                }

                CurrentGroup = startGroup;
                // A start group past the end turns the flag off and returns without invoking
                // callback.
                if (CurrentGroup >= stepData.Groups.Count)
                {
                    IsOnPreview = false;
                    return;
                }
                // Earlier groups are fast-applied so the scene matches where playback starts; with
                // startGroup 2 the loop applies group 0, then records plus groups 0 and 1.
                for (int i = 0; i < CurrentGroup; i++)
                {
                    ApplyAnimationGroupInTimeLine(stepData.Groups[i]);
                }

                Action recursiveCallback = null;
                // Each finished group advances CurrentGroup and plays the next; with 3 groups
                // starting at 0 it plays 0, 1, 2, then invokes callback and clears the flag.
                recursiveCallback = () =>
                {
                    if (CurrentGroup < stepData.Groups.Count - 1)
                    {
                        CurrentGroup++;
                        PreviewAnimationGroupData(stepData.Groups[CurrentGroup], recursiveCallback);
                    }
                    else
                    {
                        callback?.Invoke();
                        IsOnPreview = false;
                    }
                };

                PreviewAnimationGroupData(stepData.Groups[CurrentGroup], recursiveCallback);
            }
            catch (Exception e)
            {
                // Any exception thrown while starting the preview is logged and the flag is
                // cleared so a new preview can begin.
                Debug.LogError(e);
                IsOnPreview = false;
            }
        }

        /// <summary>
        /// Preview synchronized control animation
        /// </summary>
        /// <param name="groupData"></param>
        /// <param name="callback"></param>
        private void PreviewAnimationGroupData(AnimationGroupData groupData, Action callback)
        {
            // An empty group still advances the sequence by calling back immediately.
            if(groupData.Animations.Count <= 0)
            {
                callback?.Invoke();
                return;
            }

            ObservableList<AnimationItemData> preparedGroup = GetPreparedAnimations(groupData);
            // Counts outstanding items; with 3 items the count goes 3, 2, 1, 0 and callback runs
            // once, on the last completion.
            int runningAnimation = preparedGroup.Count;
            preparedGroup.ForEach(o => { PreviewAnimationData(o,
                new Action(() => { 
                    runningAnimation--;
                    if(runningAnimation <= 0)
                    {
                        callback?.Invoke();
                    }
                })); 
            });
        }

        /// <summary>
        /// Dispatches one item to a previewer that plays it and reports completion through
        /// callback.
        /// </summary>
        private void PreviewAnimationData(AnimationItemData animationData, Action callback)
        {
            //First, use custom actions
            for (int i = 0; i < previewActions.Count; i++)
            {
                if (previewActions.Keys.ToObservableList(true)[i].Invoke(animationData))
                {
                    //ignore another action
                    previewActions[previewActions.Keys.ToObservableList(true)[i]].PreviewAnimation(this, animationData, callback);
                    return; 
                }
            }
            //Then, use default action
            //Type checks
            if (animationData is TweenAnimationItemData)
            {
                // Default dispatch checks tween, active, then model types.
                tweenPreviewer.PreviewAnimation(this, animationData as TweenAnimationItemData, callback);
            }
            else if (animationData is ActiveAnimationItemData)
            {
                activePreviewer.PreviewAnimation(this, animationData as ActiveAnimationItemData, callback);
            }
            else if (animationData is ModelAnimationItemData)
            {
                bundlePreviewer.PreviewAnimation(this, animationData as ModelAnimationItemData, callback);
            }
            else
                //Unknown...
            {
                // Unknown item types complete at once so the group counter still reaches zero.
                callback?.Invoke();
            }
        }

        /// <summary>
        /// Pauses or resumes the items of the group currently playing; does nothing outside a
        /// preview.
        /// </summary>
        public void TogglePausePreview()
        {
            //Check
            if (!IsOnPreview)
            {
                return;
            }
            //Action
            ObservableList<AnimationItemData> preparedGroup = GetPreparedAnimations(sceneTimelineData[currentStep].Groups[CurrentGroup]);
            preparedGroup.ForEach(x => {
                TogglePauseAnimationData(x);
            });
        }

        /// <summary>
        /// Only tween and model items have a default pause; other types with no custom match are
        /// left untouched.
        /// </summary>
        private void TogglePauseAnimationData(AnimationItemData animationData)
        {
            //First, use custom actions
            for (int i = 0; i < previewActions.Count; i++)
            {
                if (previewActions.Keys.ToObservableList(true)[i].Invoke(animationData))
                {
                    //ignore another action
                    previewActions[previewActions.Keys.ToObservableList(true)[i]].TogglePauseAnimation(animationData);
                    return;
                }
            }
            //Then, use default action
            //Type checks
            if (animationData is TweenAnimationItemData)
            {
                tweenPreviewer.TogglePauseAnimation(animationData);
            }
            else if (animationData is ModelAnimationItemData)
            {
                bundlePreviewer.TogglePauseAnimation(animationData);
            }
        }

        /// <summary>
        /// Stops the current group's items, then clears the preview flag so a new preview can
        /// start.
        /// </summary>
        public void StopPreview()
        {
            //Check
            if (!IsOnPreview)
            {
                return;
            }
            //Action
            ObservableList<AnimationItemData> preparedGroup = GetPreparedAnimations(sceneTimelineData[currentStep].Groups[CurrentGroup]);
            preparedGroup.ForEach(x =>
            {
                StopAnimationData(x);
            });
            //State
            IsOnPreview = false;
        }

        /// <summary>
        /// As with pause, only tween and model items have a default stop.
        /// </summary>
        private void StopAnimationData(AnimationItemData animationData)
        {
            //First, use custom actions
            for (int i = 0; i < previewActions.Count; i++)
            {
                if (previewActions.Keys.ToObservableList(true)[i].Invoke(animationData))
                {
                    //ignore another action
                    previewActions[previewActions.Keys.ToObservableList(true)[i]].StopAnimation(animationData);
                    return;
                }
            }
            //Then, use default action
            //Type checks
            if (animationData is TweenAnimationItemData)
            {
                tweenPreviewer.StopAnimation(animationData);
            }
            else if (animationData is ModelAnimationItemData)
            {
                bundlePreviewer.StopAnimation(animationData);
            }
        }

        /// <summary>
        /// Signature for groupChanged, receiving the new group index.
        /// </summary>
        public delegate void PreviewEvent(int index);
        /// <summary>
        /// Signature for previewStateChanged, receiving the new preview flag.
        /// </summary>
        public delegate void PreviewStateEvent(bool onPreview);
    }
}
