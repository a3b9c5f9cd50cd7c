/*
 * Describes a model-animation timeline entry aimed at an ObjectData target, with total, delay,
 * start and duration times and a playback speed. PreviewManager hands it to
 * PlayBundleAnimationPreview for previewing.
 */
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// 模型动画描述
    /// </summary>
    public class PlayBundleAnimationDescription : AnimationItemDescription
    {
        /// <summary>
        /// A component reference, so it points at a live scene object rather than holding an ID.
        /// </summary>
        [SerializeField]
        private ObjectData target;
        [SerializeField]
        private float totalTime;
        [SerializeField]
        private float delayTime;
        [SerializeField]
        private float startTime;
        [SerializeField]
        private float durationTime;
        /// <summary>
        /// Speed starts at 1, while every time field starts at 0.
        /// </summary>
        [SerializeField]
        private float speed = 1;
        public override string Name
        {
            get
            {
                return ("模型动画");
            }
        }
        public ObjectData Target
        {
            get { return target; }
            set { target = value; }
        }

        public float TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }
        public float DelayTime
        {
            get { return delayTime; }
            set { delayTime = value; }
        }

        public float StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public float Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        
        public float DurationTime
        {
            get { return durationTime; }
            set { durationTime = value; }
        }

        /// <summary>
        /// 将动画应用到指定时间
        /// </summary>
        public override void Apply()
        {
            if (Target == null)
            {
                return;
            }

            
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public override AnimationItemDescription Copy()
        {
            // Shallow copy: the copy points at the same ObjectData target.
            return this.MemberwiseClone() as PlayBundleAnimationDescription;
        }
    }
}
