/*
 * Previews a toggle-active animation by setting its target's active state at once, then calls
 * PreviewManager.StartWait; with no target the callback runs immediately.
 */
using System;
using UnityEngine;
using UIWidgets;

namespace SceneStudio
{
	public class ToggleActiveAnimationPreview : Singleton<ToggleActiveAnimationPreview>
	{
		#region 方法区

		public void PreviewToggleActiveAnimation(ToggleActiveAnimationDescription animationData, Action callback)
		{
			//物体开关动画
			ToggleActiveAnimationDescription item = animationData;
			if (item.Target)
			{
				item.Target.gameObject.SetActive(item.Active);
				Singleton<PreviewManager>.Instance.StartWait(callback);
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		}

		#endregion 方法区
	}
}
