/*
 * Converts the timelines held by TimelinesManager to and from a versioned JSON file using Unity's
 * JsonUtility. Save writes the "1.1" layout through Save_1: it snapshots each timeline's recorders
 * and each keyframe group's animations into the nested *_1 data classes, and leaves out objects
 * that carry a DestroyedMark. Load reads the file, checks only its version field, and sends "1.1"
 * text to Load_1. Load_1 rebuilds the timeline descriptions, links saved target IDs back to live
 * scene objects through SceneObjectsManager, and then replaces the manager's whole timeline list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using System;
using UIWidgets;

namespace SceneStudio
{
	public class PersistentTimelines
	{
		#region 方法区

		/// <summary>
		/// Holds just the version field, so Load can read the version before choosing a parser;
		/// JsonUtility skips JSON fields that have no matching member.
		/// </summary>
		[Serializable] class VersionData
		{
			public string version = string.Empty;
		}

        #region 1.1版本数据结构

        /// <summary>
        /// Root of the 1.1 file, with one entry in steps for each timeline, in the manager's order.
        /// </summary>
        [Serializable] class TimelinesData_1
		{
			public string version = string.Empty;
			public List<TimelineData_1> steps = new List<TimelineData_1>();
		}

        /// <summary>
        /// One timeline: transforms holds the recorded start state of the objects, and groups holds
        /// one entry for each keyframe group.
        /// </summary>
        [Serializable] class TimelineData_1
        {
            public string name;
            public string path;
            public List<RecorderData_1> transforms = new List<RecorderData_1>();
            public List<FrameData_1> groups = new List<FrameData_1>();
        }

        /// <summary>
        /// Local transform snapshot of one recorded object; the rotation is kept as all four
        /// quaternion components, so it is restored exactly.
        /// </summary>
        [Serializable] class RecorderData_1
        {
            public string id;
            /// <summary>
            /// Empty when the object has no parent or the parent has no ObjectData.
            /// </summary>
            public string parent_id;
            public float local_position_x;
            public float local_position_y;
            public float local_position_z;
            public float local_rotation_x;
            public float local_rotation_y;
            public float local_rotation_z;
            public float local_rotation_w;
            public float local_scale_x;
            public float local_scale_y;
            public float local_scale_z;
            public bool active = false;
        }

        /// <summary>
        /// Each kind of animation goes in its own list, so the order inside a group is kept only by
        /// the index fields, which are shared across all six lists.
        /// </summary>
        [Serializable] class FrameData_1
        {
            public List<TransformTweenAnimationData_1> transform_tween_animation_data_list = new List<TransformTweenAnimationData_1>();
            public List<ToggleActiveAnimationData_1> toggle_active_animation_data_list = new List<ToggleActiveAnimationData_1>();
            public List<PlayAudioAnimationData_1> play_audio_animation_data_list = new List<PlayAudioAnimationData_1>();
            public List<PlayVideoAnimationData_1> play_video_animation_data_list = new List<PlayVideoAnimationData_1>();
            public List<PlayContextAnimationData_1> play_context_animation_data_list = new List<PlayContextAnimationData_1>();
            public List<PlayBundleAnimationData_1> play_bundle_animation_data_list = new List<PlayBundleAnimationData_1>();
        }

        /// <summary>
        /// Rotation is stored as three floats because TargetRotation is a Vector3; type holds the
        /// Ease enum as an int.
        /// </summary>
        [Serializable] class TransformTweenAnimationData_1
        {
            public int index = 0;
            /// <summary>
            /// Empty string means the animation had no target when saved.
            /// </summary>
            public string target_id;
            public float position_x;
            public float position_y;
            public float position_z;
            public float rotation_x;
            public float rotation_y;
            public float rotation_z;
            public float scale_x;
            public float scale_y;
            public float scale_z;
            public float duration;
            public int type;
        }

        [Serializable] class ToggleActiveAnimationData_1
        {
            public int index = 0;
            public string target;
            public bool active = false;
        }

        [Serializable] class PlayAudioAnimationData_1
        {
            public int index = 0;
            public string path;
            public float duration = 0f;
            public bool loop = false;
        }

        [Serializable] class PlayVideoAnimationData_1
        {
            public int index = 0;
            public string path;
            public float duration = 0f;
            public bool loop = false;
        }

        [Serializable] class PlayContextAnimationData_1
        {
            public int index = 0;
            public string text;
            public float duration = 0f;
        }

        /// <summary>
        /// target holds the ObjectData ID of the object that owns the bundle animation.
        /// </summary>
        [Serializable] class PlayBundleAnimationData_1
        {
            public int index = 0;
            public string target;
            public float totalTime = 0f;
            public float delayTime = 0f;
            public float startTime = 0f;
            public float speed = 0f;
            public float durationTime = 0f;
        }

        #endregion 1.1版本数据结构


        /// <summary>
        /// An empty path returns quietly; saving always uses the 1.1 layout.
        /// </summary>
        public static void Save(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			Save_1(filePath); //1.1版本
		}
		/// <summary>
		/// Returns without any change when the path is empty or the version is not "1.1", so the
		/// timelines already loaded stay in place.
		/// </summary>
		public static void Load(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}
			string serialized = Encoding.UTF8.GetString(Singleton<ReadByte>.Instance.GetBytes(filePath));
			// The same JSON text is parsed twice: once here for the version, and again in the
			// versioned loader.
			VersionData versionData = JsonUtility.FromJson<VersionData>(serialized);
			switch (versionData.version)
			{
				case "1.1": Load_1(serialized); break; //1.1版本
				default: return;
			}
		}

		/// <summary>
		/// Builds the whole data tree in memory first and writes the file once at the end, so a
		/// file is only written after every timeline has been converted.
		/// </summary>
		private static void Save_1(string filePath)
		{
			TimelinesData_1 timelinesData = new TimelinesData_1();
			timelinesData.version = "1.1";

			Debug.Log(Singleton<TimelinesManager>.Instance.Timelines.Count);
			//遍历时间轴
			Singleton<TimelinesManager>.Instance.Timelines.ForEach(item =>
			{
				TimelineData_1 stepData = new TimelineData_1();
				stepData.name = item.Name;
				stepData.path = item.ImagePath;
				//找到所有属性录制器
				var recorders = item.Recorder.Recorders.Where(recoder =>
				{
					bool flag = false;
					//判断该物体是否被销毁标记组件挂着
					flag = recoder.Transform.GetComponent<DestroyedMark>() != null ? true : false;
					// GetComponentsInParent with includeInactive true also checks the object
					// itself, so a DestroyedMark on the recorder's transform or on any ancestor,
					// active or not, leaves the recorder out.
					var trans = recoder.Transform.GetComponentsInParent<DestroyedMark>(true);
					flag = trans != null && trans.Length > 0 ? true : false;
					if (flag)
					{
						return false;
					}
					return true;
				});

				Debug.Log(recorders.Count());
				//保存属性录制器的数据
				stepData.transforms = recorders.Select(recorder =>
					{
						// The recorder's transform needs an ObjectData component, because its ID
						// is the key Load_1 uses to match recorders again.
						return new RecorderData_1()
						{
							id = recorder.Transform.GetComponent<ObjectData>().ID,
							parent_id = (recorder.Transform.parent == null || recorder.Transform.parent.GetComponent<ObjectData>() == null) ? string.Empty : recorder.Transform.parent.GetComponent<ObjectData>().ID,
							local_position_x = recorder.LocalPosition.x,
							local_position_y = recorder.LocalPosition.y,
							local_position_z = recorder.LocalPosition.z,
							local_rotation_x = recorder.LocalRotation.x,
							local_rotation_y = recorder.LocalRotation.y,
							local_rotation_z = recorder.LocalRotation.z,
							local_rotation_w = recorder.LocalRotation.w,
							local_scale_x = recorder.LocalScale.x,
							local_scale_y = recorder.LocalScale.y,
							local_scale_z = recorder.LocalScale.z,
							active = recorder.Active
						};
					}).ToList();


				//保存时间轴的每个组的帧数据
				stepData.groups = item.Groups.Select(group =>
				{
					// One counter for each group, shared by every animation kind; for example
					// tween, audio, tween get indices 0, 1 and 2, even though they end up in two
					// different lists.
					int index = 0;
					FrameData_1 frameData = new FrameData_1();
					//过滤已经被删除的物体的动画
					var animations = group.Animations.Where(animation =>
					{
						//Transform Tween 动画
						if (animation is TransformTweenAnimationDescription)
						{
							// A tween with no target is kept and later saved with an empty
							// target_id; only a target under a DestroyedMark removes it.
							TransformTweenAnimationDescription item = animation as TransformTweenAnimationDescription;
							if (item.Target == null)
							{
								return true;
							}
							bool flag = false;
							flag = item.Target.GetComponent<DestroyedMark>() != null ? true : false;
							var trans = item.Target.GetComponentsInParent<DestroyedMark>(true);
							flag = trans != null && trans.Length > 0 ? true : false;
							if (flag)
							{
								return false;
							}
							return true;
						}
						else if (animation is ToggleActiveAnimationDescription)
						{
							ToggleActiveAnimationDescription item = animation as ToggleActiveAnimationDescription;
							if (item.Target == null)
							{
								return true;
							}
							bool flag = false;
							flag = item.Target.GetComponent<DestroyedMark>() != null ? true : false;
							var trans = item.Target.GetComponentsInParent<DestroyedMark>(true);
							flag = trans != null && trans.Length > 0 ? true : false;
							if (flag)
							{
								return false;
							}
							return true;
						}
						else if (animation is PlayBundleAnimationDescription)
						{
							PlayBundleAnimationDescription item = animation as PlayBundleAnimationDescription;
							if (item.Target == null)
							{
								return true;
							}
							bool flag = false;
							flag = item.Target.GetComponent<DestroyedMark>() != null ? true : false;
							var trans = item.Target.GetComponentsInParent<DestroyedMark>(true);
							flag = trans != null && trans.Length > 0 ? true : false;
							if (flag)
							{
								return false;
							}
							return true;
						}
						else if (animation is PlayAudioAnimationDescription || animation is PlayVideoAnimationDescription || animation is PlayContextAnimationDescription)
						{
							// Audio, video and text animations have no scene target, so they are
							// always kept.
							return true;
						}
						// Any other animation kind is dropped here and never reaches the file.
						return false;
					});
					//按顺序为动画编号0~n
					animations.ForEach(animation =>
					{
						if (animation is TransformTweenAnimationDescription)
						{
							TransformTweenAnimationDescription item = animation as TransformTweenAnimationDescription;
							TransformTweenAnimationData_1 animationData = new TransformTweenAnimationData_1();
							// The index is taken only after filtering, so animations that were
							// dropped leave no gaps in the numbering.
							animationData.index = index++;
							animationData.duration = item.Duration;
							animationData.position_x = item.TargetPosition.x;
							animationData.position_y = item.TargetPosition.y;
							animationData.position_z = item.TargetPosition.z;
							animationData.rotation_x = item.TargetRotation.x;
							animationData.rotation_y = item.TargetRotation.y;
							animationData.rotation_z = item.TargetRotation.z;
							animationData.scale_x = item.TargetScale.x;
							animationData.scale_y = item.TargetScale.y;
							animationData.scale_z = item.TargetScale.z;
							animationData.target_id = string.Empty;
							if (item.Target != null)
							{
								// The target needs ObjectData, because the ID is what Load_1
								// searches for in SceneObjectsManager.
								animationData.target_id = item.Target.GetComponent<ObjectData>().ID;
							}
							animationData.type = (int)item.TransformType;
							frameData.transform_tween_animation_data_list.Add(animationData);
						}
						else if (animation is ToggleActiveAnimationDescription)
						{
							ToggleActiveAnimationDescription item = animation as ToggleActiveAnimationDescription;
							ToggleActiveAnimationData_1 animationData = new ToggleActiveAnimationData_1();
							animationData.index = index++;
							animationData.target = string.Empty;
							if (item.Target != null)
							{
								animationData.target = item.Target.GetComponent<ObjectData>().ID;
							}
							animationData.active = item.Active;
							frameData.toggle_active_animation_data_list.Add(animationData);
						}
						else if (animation is PlayAudioAnimationDescription)
						{
							PlayAudioAnimationDescription item = animation as PlayAudioAnimationDescription;
							PlayAudioAnimationData_1 animationData = new PlayAudioAnimationData_1();
							animationData.index = index++;
							animationData.path = item.Path;
							animationData.loop = item.Loop;
							animationData.duration = item.Duration;
							frameData.play_audio_animation_data_list.Add(animationData);
						}
						else if (animation is PlayVideoAnimationDescription)
						{
							PlayVideoAnimationDescription item = animation as PlayVideoAnimationDescription;
							PlayVideoAnimationData_1 animationData = new PlayVideoAnimationData_1();
							animationData.index = index++;
							animationData.path = item.Path;
							animationData.loop = item.Loop;
							animationData.duration = item.Duration;
							frameData.play_video_animation_data_list.Add(animationData);
						}
						else if (animation is PlayContextAnimationDescription)
						{
							PlayContextAnimationDescription item = animation as PlayContextAnimationDescription;
							PlayContextAnimationData_1 animationData = new PlayContextAnimationData_1();
							animationData.index = index++;
							animationData.text = item.Text;
							animationData.duration = item.Duration;
							frameData.play_context_animation_data_list.Add(animationData);
						}
						else if (animation is PlayBundleAnimationDescription)
						{
							PlayBundleAnimationDescription item = animation as PlayBundleAnimationDescription;
							PlayBundleAnimationData_1 animationData = new PlayBundleAnimationData_1();
							animationData.index = index++;
							animationData.target = string.Empty;
							if (item.Target != null)
							{
								// For a bundle animation the Target is already an ObjectData, so
								// its ID is read directly.
								animationData.target = item.Target.ID;
							}
							animationData.totalTime = item.TotalTime;
							animationData.delayTime = item.DelayTime;
							animationData.startTime = item.StartTime;
							animationData.speed = item.Speed;
							animationData.durationTime = item.DurationTime;
							frameData.play_bundle_animation_data_list.Add(animationData);
						}
					});
					return frameData;
				}).ToList();
				// Steps are added in the order of the manager's Timelines, so that order comes
				// back on load.
				timelinesData.steps.Add(stepData);
			});

			//保存到本地文件中
			File.WriteAllBytes(filePath, Encoding.UTF8.GetBytes(JsonUtility.ToJson(timelinesData)));
		}

		/// <summary>
		/// Expects text already checked as version 1.1; builds new descriptions and does not change
		/// existing ones.
		/// </summary>
		private static void Load_1(string serialized)
		{
			TimelinesData_1 timelinesData = JsonUtility.FromJson<TimelinesData_1>(serialized);
			// Built off to the side and assigned to the manager only at the end, so observers of
			// the manager's list see a single swap.
			UIWidgets.ObservableList<TimelineItemDescription> timelines = new UIWidgets.ObservableList<TimelineItemDescription>();
			//遍历数据，存些状态到时间轴
			timelinesData.steps.ForEach(step =>
			{
				// A new item's Recorder is expected to come with recorders already in place; this
				// loop only overwrites their values.
				TimelineItemDescription stepItem = new TimelineItemDescription();
				stepItem.Name = step.name;
				stepItem.ImagePath = step.path;
                //遍历录制器
                stepItem.Recorder.Recorders.ToList().ForEach(recorder=> {
                    // Matches by ObjectData ID, so each recorder's transform needs that component.
                    string id = recorder.Transform.GetComponent<ObjectData>().ID;
                    // If the file has no entry for this ID, the recorder keeps the values it was
                    // created with; if there are duplicate entries, the first one is used.
                    var item = step.transforms.FirstOrDefault(o => o.id == id);
                    if (item != null)
                    {
                        recorder.LocalPosition = new Vector3(item.local_position_x, item.local_position_y, item.local_position_z);
                        recorder.LocalRotation = new Quaternion(item.local_rotation_x, item.local_rotation_y, item.local_rotation_z, item.local_rotation_w);
                        recorder.LocalScale = new Vector3(item.local_scale_x, item.local_scale_y, item.local_scale_z);
                        recorder.Active = item.active;
                    }
                });

                //遍历时间轴的组
                step.groups.ForEach(group =>
				{
					KeyframeItemDescription keyItem = new KeyframeItemDescription();
					// The total across all six lists gives the range of indices the save step
					// wrote, 0 to count-1.
					int count = 0;
					count += group.transform_tween_animation_data_list.Count;
					count += group.toggle_active_animation_data_list.Count;
					count += group.play_audio_animation_data_list.Count;
					count += group.play_video_animation_data_list.Count;
					count += group.play_context_animation_data_list.Count;
					count += group.play_bundle_animation_data_list.Count;
					//遍历所有动画
					for (int i = 0; i < count; i++)
					{
						// Looks for each index in the lists in a fixed order and takes the first
						// list that has it; for example, with tween indices [0, 2] and audio index
						// [1], i = 0, 1, 2 rebuilds tween, audio, tween.
						var transformTween = group.transform_tween_animation_data_list.FirstOrDefault(o => o.index == i);
						if (transformTween != null)
						{
							TransformTweenAnimationDescription item = new TransformTweenAnimationDescription();
							item.Duration = transformTween.duration;
							item.TargetPosition = new Vector3(transformTween.position_x, transformTween.position_y, transformTween.position_z);
							item.TargetRotation = new Vector3(transformTween.rotation_x, transformTween.rotation_y, transformTween.rotation_z);
							item.TargetScale = new Vector3(transformTween.scale_x, transformTween.scale_y, transformTween.scale_z);
							// Casts the stored int back to the Ease enum.
							item.TransformType = (TransformTweenAnimationDescription.Ease)transformTween.type;
							if (!string.IsNullOrEmpty(transformTween.target_id))
							{
								// Finds the object by ID and skips null entries; if no object
								// matches, the tween is still added, with no target.
								var target = Singleton<SceneObjectsManager>.Instance.Objects.FirstOrDefault(o => o == null ? false : o.ID == transformTween.target_id);
								if (target != null)
								{
									item.Target = target.transform;
								}
							}
							keyItem.Animations.Add(item);
						}
						else
						{
							var toggleActive = group.toggle_active_animation_data_list.FirstOrDefault(o => o.index == i);
							if (toggleActive != null)
							{
								ToggleActiveAnimationDescription item = new ToggleActiveAnimationDescription();
								item.Active = toggleActive.active;
								if (!string.IsNullOrEmpty(toggleActive.target))
								{
									var target = Singleton<SceneObjectsManager>.Instance.Objects.FirstOrDefault(o => o == null ? false : o.ID == toggleActive.target);
									if (target != null)
									{
										item.Target = target.transform;
									}
								}
								keyItem.Animations.Add(item);
							}
							else
							{
								var playAudio = group.play_audio_animation_data_list.FirstOrDefault(o => o.index == i);
								if (playAudio != null)
								{
									PlayAudioAnimationDescription item = new PlayAudioAnimationDescription();
									item.Path = playAudio.path;
									item.Loop = playAudio.loop;
									item.Duration = playAudio.duration;
									keyItem.Animations.Add(item);
								}
								else
								{
									var playVideo = group.play_video_animation_data_list.FirstOrDefault(o => o.index == i);
									if (playVideo != null)
									{
										PlayVideoAnimationDescription item = new PlayVideoAnimationDescription();
										item.Path = playVideo.path;
										item.Loop = playVideo.loop;
										item.Duration = playVideo.duration;
										keyItem.Animations.Add(item);
									}
									else
									{
										var playContext = group.play_context_animation_data_list.FirstOrDefault(o => o.index == i);
										if (playContext != null)
										{
											PlayContextAnimationDescription item = new PlayContextAnimationDescription();
											item.Text = playContext.text;
											item.Duration = playContext.duration;
											keyItem.Animations.Add(item);
										}
										else
										{
											var playBundle = group.play_bundle_animation_data_list.FirstOrDefault(o => o.index == i);
											if (playBundle != null)
											{
												PlayBundleAnimationDescription item = new PlayBundleAnimationDescription();
												item.TotalTime = playBundle.totalTime;
												item.DelayTime = playBundle.delayTime;
												item.StartTime = playBundle.startTime;
												item.Speed = playBundle.speed;
                                                item.DurationTime = playBundle.durationTime;
                                                if (!string.IsNullOrEmpty(playBundle.target))
												{
													var target = Singleton<SceneObjectsManager>.Instance.Objects.FirstOrDefault(o => o == null ? false : o.ID == playBundle.target);
													if (target != null)
													{
														// A bundle animation targets the matched object's
														// ObjectData, not its transform.
														item.Target = target.GetComponent<ObjectData>();
													}
												}
												keyItem.Animations.Add(item);
											}
										}
									}
								}
							}
						}
					}
					// Groups are added in file order, which matches the order they had when saved.
					stepItem.Groups.Add(keyItem);
				});
				timelines.Add(stepItem);
			});
			// Replaces the manager's timeline list as a whole, not merged with it.
			Singleton<TimelinesManager>.Instance.Timelines = timelines;
        }
		#endregion 方法区
	}
}
