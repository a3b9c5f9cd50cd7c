/*
 * Describes a tween of a target's local position, rotation and scale over Duration, with a choice
 * of easing. Apply jumps straight to the end values, while TransformTweenAnimationPreview animates
 * toward them.
 */
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// 关键动画帧转换动画描述
    /// </summary>
    public class TransformTweenAnimationDescription : AnimationItemDescription
    {
        /// <summary>
        /// The numeric values matter: the preview casts this enum to DOTween's Ease by number, so
        /// each value must equal the intended DOTween member.
        /// </summary>
        public enum Ease
        {
            平滑 = 22,
            线性变换 = 1,
        }
        #region 基本属性

        /// <summary>
        /// Euler angles in degrees, which Apply turns into a rotation with Quaternion.Euler.
        /// </summary>
        [SerializeField]
        private Vector3 targetRotation;
        /// <summary>
        /// Unlike the other fields it has no SerializeField, so Unity serialization does not store
        /// it.
        /// </summary>
        private Transform target=null;
        /// <summary>
        /// Defaults to 线性变换, value 1. Duration defaults to 1, position to zero and scale to one.
        /// </summary>
        [SerializeField]
        private Ease transformType = Ease.线性变换;
        [SerializeField]
        private float duration = 1;
        [SerializeField]
        private Vector3 targetPosition = Vector3.zero;
        [SerializeField]
        private Vector3 targetScale = Vector3.one;

        public override string Name
        {
            get
            {
                return ("补间动画");
            }
        }

        public Ease TransformType
        {
            get { return transformType; }
            set { transformType = value; }
        }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public Vector3 TargetPosition
        {
            get { return targetPosition; }
            set { targetPosition = value; }
        }

        public Vector3 TargetRotation
        {
            get { return targetRotation; }
            set { targetRotation = value; }
        }

        public Vector3 TargetScale
        {
            get { return targetScale; }
            set { targetScale = value; }
        }

        public Transform Target
        {
            get { return target; }
            set { target = value; }
        }
        #endregion

        /// <summary>
        /// 将动画应用到指定时间
        /// </summary>
        public override void Apply()
        {
            if (Target == null)
            {
                return;
            }

            // All three values are local to the parent; a TargetRotation of (0, 90, 0) becomes a
            // 90-degree turn about the local Y axis.
            Target.localPosition = TargetPosition;
            Target.localRotation = Quaternion.Euler(TargetRotation);
            Target.localScale = TargetScale;
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public override AnimationItemDescription Copy()
        {
            // Shallow copy: the Target Transform is shared with the original.
            return this.MemberwiseClone() as TransformTweenAnimationDescription;
        }
    }
}
