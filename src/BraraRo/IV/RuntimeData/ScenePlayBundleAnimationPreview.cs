/*
 * Plays a model's legacy Animation clip as part of a timeline preview, using one temporary player
 * GameObject per run. ScenePlayBundleAnimationPreview creates a BundleAnimationPlayer, keeps it
 * per item in playerDic and forwards pause and stop to it; Apply instead jumps straight to the end
 * pose by sampling. Update does nothing until Play has run: Play initializes the fields, picks the
 * clip, sets its start time and speed, and only then sets isPlaying. Update then waits out the
 * delay, starts the clip, and after the duration samples the final pose, runs the callback and
 * destroys its own GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    public class BundleAnimationPlayer : MonoBehaviour
    {
        Animation bundleAnimation;

        bool isInitialized = false;//标志动画播放器完成预备工作
        bool isPlaying = false;
        bool isStarted = false;
        float delayTime;
        float startTime;
        float speed;
        float durationTime;//一次播放持续的时间
        Action callback;

        /// <summary>
        /// Seconds since Play, counted only on frames where the player is initialized and not
        /// paused; the delay is included.
        /// </summary>
        float currentTime = 0;


        void Update()
        {
            // Example: delayTime 1 and durationTime 2 start the clip on the first frame with
            // currentTime at or above 1, and finish on the first frame past 3.
            if (isInitialized && isPlaying)
            {
                currentTime += Time.deltaTime;
                if (currentTime < delayTime)
                {
                    return;
                }
                if (currentTime >= delayTime && currentTime <=delayTime+ durationTime)
                {
                    if (!isStarted)
                    {
                        bundleAnimation.Play();
                        isStarted = true;
                    }
                    // If the clip ends before the window closes, the pose is held each frame by
                    // sampling at durationTime*speed; with durationTime 2 and speed 1.5 that is 3
                    // seconds into the clip.
                    if (!bundleAnimation.isPlaying)
                    {
                        bundleAnimation.clip.SampleAnimation(bundleAnimation.gameObject, durationTime * speed);//采样录制
                    }
                }
                else if (currentTime > delayTime + durationTime)
                {
                    // The end pose is sampled after Stop so the model stays on that frame; the
                    // callback runs before the player destroys itself.
                    bundleAnimation.Stop();
                    bundleAnimation.clip.SampleAnimation(bundleAnimation.gameObject, durationTime * speed);//采样录制
                    if (callback != null)
                    {
                        callback();
                    }
                    Stop();
                }
            }
        }
        /// <summary>
        /// A null target makes GetComponent throw, which is logged and destroys the player's
        /// GameObject.
        /// </summary>
        void Initialize(Transform target, Action callback, float delayTime = 0, float startTime = 0, float speed = 1, float durationTime = 0)
        {
            try
            {
                bundleAnimation = target.GetComponent<Animation>();
                this.delayTime = delayTime;
                this.startTime = startTime;
                this.speed = speed;
                this.durationTime = durationTime;
                this.callback = callback;
                isInitialized = true;//初始化完成
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);//报错信息
                Debug.Log("player initialize failed");
                Destroy(gameObject);
            }
        }

        public void Play(Transform target, Action callback, float delayTime = 0, float startTime = 0, float speed = 1, float durationTime = 0)
        {
            Initialize(target, callback, delayTime, startTime, speed, durationTime);
           //暂时只有一段动画,所以先这样获取动画,后续可添加选择列表
            foreach (AnimationState state in bundleAnimation)
            {
                // The loop leaves the last state's clip in bundleAnimation.clip; with no states
                // the clip stays as it was.
                bundleAnimation.clip = state.clip;
            }
            if (bundleAnimation.clip == null)
            {
                Debug.LogError("No AnimationClip founded on Animation");
                Destroy(gameObject);
                return;
            }
            // State time and speed are set before isPlaying, so Update starts the clip from
            // startTime at that rate.
            AnimationState myState = bundleAnimation[bundleAnimation.clip.name];
            myState.time = startTime;
            myState.speed = speed;
            // Speed 0 with a start time before the clip's end would never advance, so the call is
            // rejected and the player removed.
            if (startTime < bundleAnimation.clip.length && speed == 0)
            {
                Debug.LogError("wrong play params");
                Destroy(gameObject);
                return;
            }
            isPlaying = true;
        }

        /// <summary>
        /// Pausing halts both the time counter in Update and the clip, by setting the state speed
        /// to 0; resuming restores the stored speed.
        /// </summary>
        public void TogglePause()
        {
            isPlaying = !isPlaying;
            bundleAnimation[bundleAnimation.clip.name].speed = isPlaying ? speed : 0;
        }

        /// <summary>
        /// 停止播放动画
        /// </summary>

        public void Stop()
        {
            // Destroying the GameObject ends the player for good, so each Play needs a new player.
            isPlaying = false;
            if (bundleAnimation.isPlaying)
            {
                bundleAnimation.Stop();
            }
            Destroy(gameObject);
        }
    }

    public class ScenePlayBundleAnimationPreview : IAnimationItemPreview
    {


        /// <summary>
        /// One player per item; destroyed players stay in the map and are filtered out by Unity's
        /// null check on the component.
        /// </summary>
        Dictionary<ModelAnimationItemData, BundleAnimationPlayer> playerDic = new Dictionary<ModelAnimationItemData, BundleAnimationPlayer>();

        /// <summary>
        /// Expects a ModelAnimationItemData; poses the target at DurationTime*Speed seconds into
        /// the clip without playing anything.
        /// </summary>
        public void Apply(AnimationItemData animationItemData)
        {
            ModelAnimationItemData modelAnimationItemData = animationItemData as ModelAnimationItemData;
            if (modelAnimationItemData.Target == null)
            {
                return;
            }
            Animation animation = modelAnimationItemData.Target.GetComponent<Animation>();
            if (animation != null && animation.clip != null)
            {
                animation.clip.SampleAnimation(modelAnimationItemData.Target.gameObject, modelAnimationItemData.DurationTime * modelAnimationItemData.Speed);
            }
        }


        public void PreviewAnimation(TimelineData previewer, AnimationItemData animationData, Action callback)
        {
            ModelAnimationItemData modelAnimationItemData = animationData as ModelAnimationItemData;

            if (modelAnimationItemData.Target)
            {
                var animation = modelAnimationItemData.Target.GetComponent<Animation>();
                // No Animation, no clip, or a TotalTime below StartTime ends the preview at once
                // through the callback.
                if (!animation || !animation.clip || modelAnimationItemData.TotalTime < modelAnimationItemData.StartTime)
                {
                    callback();
                    return;
                }

                var player = new GameObject("Temp").AddComponent<BundleAnimationPlayer>();

                // A player already stored for this item is stopped and replaced here.
                if (!playerDic.ContainsKey(modelAnimationItemData))
                {
                    playerDic.Add(modelAnimationItemData, player);
                }
                else
                {
                    // Unity's bool check is false for a player that was already destroyed, so only
                    // a live one is stopped.
                    if (playerDic[modelAnimationItemData])
                    {
                        playerDic[modelAnimationItemData].Stop();
                    }
                    playerDic[modelAnimationItemData] = player;
                }
                player.Play(modelAnimationItemData.Target, callback, modelAnimationItemData.DelayTime, modelAnimationItemData.StartTime, modelAnimationItemData.Speed, modelAnimationItemData.DurationTime);
                return;
            }
            if (callback != null)
            {
                callback();
            }
        }

        public void TogglePauseAnimation(AnimationItemData animationData)
        {
            ModelAnimationItemData modelAnimationItemData = animationData as ModelAnimationItemData;
            if (modelAnimationItemData.Target == null)
            {
                return;
            }
            // Items without a live player are ignored.
            if (playerDic.ContainsKey(modelAnimationItemData) && playerDic[modelAnimationItemData])
            {
                playerDic[modelAnimationItemData].TogglePause();
                return;
            }
        }

        public void StopAnimation(AnimationItemData animationData)
        {
            ModelAnimationItemData modelAnimationItemData = animationData as ModelAnimationItemData;

            if (modelAnimationItemData.Target == null)
            {
                return;
            }

            // Stopping destroys the player, so a later pause or stop for this item finds no live
            // player.
            if (playerDic.ContainsKey(modelAnimationItemData) && playerDic[modelAnimationItemData])
            {
                playerDic[modelAnimationItemData].Stop();
                return;
            }
        }
    }
}
