/*
 * Defines the base for single animation entries, which report changes through PropertyChanged, and
 * three kinds of entry: a show/hide step on a Transform, an entry whose data is a CustomData, and
 * a model animation with target, timing and speed values. Copy is overridden per kind. The
 * show/hide and model entries use MemberwiseClone, so the copy shares the same target Transform,
 * while the custom entry builds a new instance around a cloned CustomData. Only some setters call
 * Changed, so listeners hear about Name and, for model animations, Target, Speed and DurationTime,
 * but not about other edits.
 */
using System.ComponentModel;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    /// <summary>
    /// 单一动画数据容器
    /// </summary>
    public abstract class AnimationItemData : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler so Changed never needs a null check.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = (x, y) => { return; };

        protected AnimationItemData() { }

        protected virtual void Changed(string propertyName)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 动画名稱
        /// </summary>
        public virtual string Name { get => string.Empty; set { } }
        /// <summary>
        /// 动画浅拷贝
        /// </summary>
        /// <returns></returns>
        public virtual AnimationItemData Copy()
        {
            // MemberwiseClone also copies the delegate behind PropertyChanged, so a copy made this
            // way starts with the original's subscribers.
            return MemberwiseClone() as AnimationItemData;
        }
    }

    /// <summary>
    /// 显隐动画
    /// </summary>
    public class ActiveAnimationItemData : AnimationItemData
    {
        [SerializeField]
        Transform target;
        string name = "显隐动画";
        [SerializeField]
        bool active = true;

        public override string Name
        {
            get => name;
            set
            {
                name = value;
                Changed(nameof(Name));
            }
        }

        /// <summary>
        /// Setting Target or Active raises no change notification, unlike Name.
        /// </summary>
        public Transform Target
        {
            get => target;
            set => target = value;
        }
        /// <summary>
        /// 显示或者隐藏
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public override AnimationItemData Copy()
        {
            return MemberwiseClone() as ActiveAnimationItemData;
        }
    }

    /// <summary>
    /// 自定义动画
    /// </summary>
    public class CustomAnimationItemData : AnimationItemData
    {
        [SerializeField]
        CustomData animationcustomData;

        /// <summary>
        /// Overrides only the getter, so assignments fall through to the base setter and are
        /// ignored. The name is the template's Description, or empty when no custom data is set.
        /// </summary>
        public override string Name { get => animationcustomData == null ? string.Empty : animationcustomData.Template.Description; }
        public CustomData AnimationCustomData { get => animationcustomData; set => animationcustomData = value; }

        public override AnimationItemData Copy()
        {
            // Builds a new instance rather than using MemberwiseClone, so the copy starts without
            // the original's PropertyChanged subscribers.
            var result = new CustomAnimationItemData();
            // Stays null when the animation has no custom data.
            result.animationcustomData = animationcustomData?.Clone();

            return result;
        }
    }

    /// <summary>
    /// 模型动画的数据容器
    /// </summary>
    public class ModelAnimationItemData : AnimationItemData
    {
        [SerializeField]
        Transform target;
        [SerializeField]
        float totalTime;
        [SerializeField]
        float delayTime;
        [SerializeField]
        float startTime;
        [SerializeField]
        float durationTime;
        string modelAnimationName = "模型动画";
        [SerializeField]
        float speed = 1;
        public override string Name
        { 
            get 
            {
                // A null name, possible after assigning null, reads as an empty string.
                if (modelAnimationName == null)
                {
                    return string.Empty;
                }
                else
                {
                    return modelAnimationName;
                }
            }
            set 
            {
                modelAnimationName = value;
                Changed(nameof(Name));
            }
        }

        public Transform Target
        {
            get => target;
            set
            {
                target = value;
                Changed(nameof(Target));
            }
        }
        /// <summary>
        /// These three setters raise no change notification.
        /// </summary>
        public float TotalTime { get => totalTime; set => totalTime = value; }
        public float DelayTime { get => delayTime; set => delayTime = value; }
        public float StartTime { get => startTime; set => startTime = value; }
        public float Speed
        {
            get => speed;
            set
            {
                speed = value;
                Changed(nameof(Speed));
            }
        }
        public float DurationTime
        {
            get => durationTime;
            set
            {
                durationTime = value;
                Changed(nameof(DurationTime));
            }
        }

        public override AnimationItemData Copy()
        {
            return MemberwiseClone() as ModelAnimationItemData;
        }
    }
}
