/*
 * Plays a bundle animation preview on its target's legacy Animation component, then hands the
 * callback to PreviewManager.StartWait. With no target the callback runs at once. With no
 * Animation component, or when TotalTime is below StartTime, playback is skipped and only the wait
 * happens. Otherwise a coroutine waits for the delay, plays AnimationManager's clip from StartTime
 * at the given Speed for DurationTime, then stops it; for example, a delay of 1 and a duration of
 * 2 stop it about 3 seconds after the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UIWidgets;

namespace SceneStudio
{
	public class PlayBundleAnimationPreview : Singleton<PlayBundleAnimationPreview>
	{
		#region 方法区

		public void PreviewPlayBundleAnimation(PlayBundleAnimationDescription animationData, Action callback)
		{
			PlayBundleAnimationDescription item = animationData;
			if (item.Target)
			{
				Animation animationComponent = item.Target.GetComponent<Animation>();
				if (!animationComponent || item.TotalTime < item.StartTime)
				{
					Singleton<PreviewManager>.Instance.StartWait(callback);
				}
				else
				{
					StartCoroutine(PlayWithAnimation(animationComponent, item.DelayTime,
						item.StartTime, item.Speed,item.DurationTime, new Action(() =>
					{
						Singleton<PreviewManager>.Instance.StartWait(callback);
					})));
				}
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		}

		public IEnumerator PlayWithAnimation(Animation data, float delayTime , float startTime, float speed, float durationTime,
			Action action = null)
		{
			yield return new WaitForSeconds(delayTime);
			AnimationManager animationManager = Singleton<AnimationManager>.Instance;
			data[animationManager.ClipName].time = startTime;
			data[animationManager.ClipName].speed = speed;
			data.Play(animationManager.ClipName);
			yield return new WaitForSeconds(durationTime);
			// Stops the clip only if it is still playing after the duration, so a shorter clip
			// just ends on its own.
			if (data.isPlaying)
			{
				data.Stop();
			}
			if (action != null)
			{
				action();
			}
		}

		#endregion 方法区
	}
}
