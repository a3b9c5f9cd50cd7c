/*
 * Serializable mirrors of Unity keyframes, curves and clips, plus a registry that turns them into
 * legacy clips on scene objects. KeyframeData, AnimationCurveData and AnimationClipCurveData nest
 * inside AnimationClipData, and each Get method rebuilds the matching Unity object.
 * AnimationManager maps clip names to that data and to a list of object IDs. InstantiateAnimations
 * matches those IDs against SceneObjectsManager's objects and adds each built clip to the match's
 * Animation component. DestroyAnimations removes the Animation component from every registered
 * scene object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SceneStudio
{
    [Serializable]
    public sealed class KeyframeData
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public KeyframeData()
        {

        }

        public Keyframe GetKeyframe()
        {
            // The arguments map in order to time, value, in tangent and out tangent.
            return new Keyframe(time, value, inTangent, outTangent);
        }
    }

    [Serializable]
    public sealed class AnimationCurveData
    {
        public List<KeyframeData> keys = new List<KeyframeData>();
        public WrapMode preWrapMode;
        public WrapMode postWrapMode;

        public AnimationCurveData()
        {

        }

        public AnimationCurve GetAnimationCurve()
        {
            // Keys are added in list order, and the wrap modes are copied afterwards.
            AnimationCurve curve = new AnimationCurve();
            foreach (KeyframeData keyframeData in keys)
            {
                curve.AddKey(keyframeData.GetKeyframe());
            }
            curve.preWrapMode = preWrapMode;
            curve.postWrapMode = postWrapMode;
            return curve;
        }
    }

    [Serializable]
    public sealed class AnimationClipCurveData
    {
        public AnimationCurveData curve;
        public string relativePath;
        public string propertyName;
        /// <summary>
        /// A type name string that GetTargetType resolves.
        /// </summary>
        public string type;

        public AnimationClipCurveData()
        {
            
        }

        /// <summary>
        /// Tries Type.GetType first, then treats the text before the first dot as an assembly name:
        /// for "UnityEngine.Transform" it loads assembly "UnityEngine" and looks up the full name
        /// there. It returns null when that load fails or the type is not found, and also for a
        /// dotless name that Type.GetType cannot resolve.
        /// </summary>
        public Type GetTargetType()
        {
            Type type1 = Type.GetType(type);
            if (type1 != null)
                return type1;
            if (type.Contains("."))
            {
                string name = type.Substring(0, type.IndexOf('.'));
                System.Reflection.Assembly assembly = null;
                try { assembly = System.Reflection.Assembly.Load(name); }
                catch (Exception) { assembly = null; }
                if (assembly == null)
                    return null;
                type1 = assembly.GetType(type);
                if (type1 != null)
                    return type1;
            }
            return null;
        }
    }

    [Serializable]
    public sealed class AnimationClipData
    {
        public List<AnimationClipCurveData> curves = new List<AnimationClipCurveData>();

        public AnimationClipData()
        {

        }

        public AnimationClip GetAnimationClip()
        {
            // legacy is set inside the loop, so a clip with no curves stays non-legacy. Each curve
            // binds propertyName of the resolved type on the object at relativePath.
            AnimationClip animationClip = new AnimationClip();
            foreach (AnimationClipCurveData acc in curves)
            {
                animationClip.legacy = true;
                animationClip.SetCurve(acc.relativePath, acc.GetTargetType(), acc.propertyName, acc.curve.GetAnimationCurve());
            }
            return animationClip;
        }
    }

    /// <summary>
    /// 时间轴动画管理
    /// </summary>
    public class AnimationManager : Singleton<AnimationManager>
    {
        /// <summary>
        /// Clip data plus the IDs of the scene objects that should receive it.
        /// </summary>
        protected class AnimationData
        {
            public string name;
            public AnimationClipData data;
            public List<string> objects = new List<string>();
        }

        private Dictionary<string, AnimationData> animations = new Dictionary<string, AnimationData>();

        /// <summary>
        /// Every built clip is added under this one fixed name.
        /// </summary>
        public string ClipName
        {
            get { return "Default"; }
        }

        public string[] AnimationClipNames
        {
            get { return animations.Keys.ToArray(); }
        }

        /// <summary>
        /// 清除所有动画
        /// </summary>
        public void ClearAllAnimationClipData()
        {
            animations.Clear();
        }

        /// <summary>
        /// 增加动画
        /// </summary>
        public void AddAnimationClipData(string animationClipName, AnimationClipData animationClipData)
        {
            // Replaces any entry with the same name, which also drops that entry's registered
            // object IDs.
            AnimationData data = new AnimationData();
            data.name = animationClipName;
            data.data = animationClipData;
            animations[animationClipName] = data;
        }

        /// <summary>
        /// 移除动画
        /// </summary>
        public void RemoveAnimationClipData(string animationClipName)
        {
            animations.Remove(animationClipName);
        }

        /// <summary>
        /// 获取动画数据
        /// </summary>
        public AnimationClipData GetAnimationClipData(string animationClipName)
        {
            // Dictionary indexer: an unknown name throws KeyNotFoundException. The same holds for
            // GetRegisteredObjects, RegisterAnimationClipData and UnregisterAnimationClipData.
            return animations[animationClipName].data;
        }

        /// <summary>
        /// 获取动画所有接受对象句柄
        /// </summary>
        public string[] GetRegisteredObjects(string animationClipName)
        {
            return animations[animationClipName].objects.ToArray();
        }

        /// <summary>
        /// 为动画注册可接受对象
        /// </summary>
        public void RegisterAnimationClipData(string animationClipName, string objectID)
        {
            // Duplicates are not checked, so one ID can appear more than once; Remove in
            // UnregisterAnimationClipData takes out only the first occurrence.
            animations[animationClipName].objects.Add(objectID);
        }

        /// <summary>
        /// 为动画注销可接受对象
        /// </summary>
        public void UnregisterAnimationClipData(string animationClipName, string objectID)
        {
            animations[animationClipName].objects.Remove(objectID);
        }

        /// <summary>
        /// 实例化所有动画与动画对象（注意，此函数不会创建新动画对象，仅会创建动画）
        /// </summary>
        public void InstantiateAnimations()
        {
            foreach (var i in animations)
            {
                // Objects returns a fresh array. The inner break stops at the first matching ID,
                // so an object gets each clip once even if its ID is registered twice. Animation
                // is added when missing, and GetAnimationClip builds a new clip for every match.
                SceneObjectsManager.Instance.Objects.ToList().ForEach(h =>
                {
                    foreach (var j in i.Value.objects)
                    {
                        if (h.ID == j)
                        {
                            Animation animation = h.GetComponent<Animation>();
                            if (animation == null)
                                animation = h.gameObject.AddComponent<Animation>();
                            animation.AddClip(i.Value.data.GetAnimationClip(), ClipName);
                            break;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 销毁所有动画 
        /// </summary>
        public void DestroyAnimations()
        {
            // Removes the Animation component from every registered object, not only those with
            // registered clips; DestroyImmediate takes effect at once.
            SceneObjectsManager.Instance.Objects.ToList().ForEach(h =>
            {
                if (h.GetComponent<Animation>())
                {
                    UnityEngine.Object.DestroyImmediate(h.GetComponent<Animation>());
                }
            });
        }
    }
}
