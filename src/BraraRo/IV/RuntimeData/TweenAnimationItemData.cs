/*
 * Describes one tween item: which of position, rotation and scale take part, whether the vectors
 * are final local values or offsets, the easing, the duration and the target Transform. Most
 * setters raise Changed so bound views update, but TransformationType and Duration do not.
 */
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
    public class TweenAnimationItemData : AnimationItemData
    {
        /// <summary>
        /// All three channels start enabled.
        /// </summary>
        private bool positionActive = true;
        private bool rotationActive = true;
        private bool scaleActive = true;

        /// <summary>
        /// SceneTransformTweenAnimationPreview treats 相对坐标 as final local values and 增量坐标 as
        /// offsets added to the current ones.
        /// </summary>
        public enum CoordinateSystemType { 增量坐标, 相对坐标 }

        private string tweenAnimationName = "补间动画";
        /// <summary>
        /// Defaults to the nested Ease.线性变换, whose number is cast to DOTween's Ease when the
        /// preview runs.
        /// </summary>
        [SerializeField]
        private Ease transformationType = Ease.线性变换;
        private CoordinateSystemType transformType = CoordinateSystemType.相对坐标;
        //动画执行总时长
        [SerializeField]
        private float duration = 1f;
        [SerializeField]
        private Vector3 targetPosition = Vector3.zero;
        [SerializeField]
        private Vector3 targetRotation;
        /// <summary>
        /// By default a position tween goes to zero and a scale tween to unit scale; targetRotation
        /// starts as the default zero Vector3.
        /// </summary>
        [SerializeField]
        private Vector3 targetScale = Vector3.one;

        private Transform target;

        public TweenAnimationItemData() { }

        public bool PositionActive
        {
            get
            {
                return positionActive;
            }

            set
            {
                positionActive = value;
                Changed("PositionActive");
            }
        }

        public bool RotationActive
        {
            get
            {
                return rotationActive;
            }

            set
            {
                rotationActive = value;
                Changed("RotationActive");
            }
        }

        public bool ScaleActive
        {
            get
            {
                return scaleActive;
            }

            set
            {
                scaleActive = value;
                Changed("ScaleActive");
            }
        }

        public override string Name
        {
            get
            {
                return tweenAnimationName;
            }

            set
            {
                tweenAnimationName = value;
                Changed("Name");
            }
        }

        public Ease TransformationType
        {
            get
            {
                return transformationType;
            }

            set
            {
                transformationType = value;
            }
        }

        public CoordinateSystemType TransformType
        {
            get
            {
                return transformType;
            }

            set
            {
                transformType = value;
                Changed("TransformType");
            }
        }

        public float Duration
        {
            get
            {
                return duration;
            }

            set
            {
                duration = value;
            }
        }

        public Vector3 TargetPosition
        {
            get
            {
                return targetPosition;
            }

            set
            {
                // Each component is rebuilt by formatting it to text and parsing it back;
                // listeners are notified under "TramsforPosition".
                targetPosition = new Vector3(float.Parse(value.x.ToString()), float.Parse(value.y.ToString()), float.Parse(value.z.ToString()));
                Changed("TramsforPosition");
            }
        }

        public Vector3 TargetRotation
        {
            get { return targetRotation; }
            set
            {
                targetRotation = new Vector3(float.Parse(value.x.ToString()), float.Parse(value.y.ToString()), float.Parse(value.z.ToString()));
                // Listeners are notified under "Rotation".
                Changed("Rotation");
            }
        }

        public Vector3 TargetScale
        {
            get
            {
                return targetScale;
            }

            set
            {
                targetScale = new Vector3(float.Parse(value.x.ToString()), float.Parse(value.y.ToString()), float.Parse(value.z.ToString()));
                // Listeners are notified under "TramsforScale".
                Changed("TramsforScale");
            }
        }

        public Transform Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
                Changed("Target");
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same Target Transform.
        /// </summary>
        public override AnimationItemData Copy()
        {
            return MemberwiseClone() as TweenAnimationItemData;
        }

        /// <summary>
        /// The explicit numbers are what the preview casts to DOTween's Ease, so changing them
        /// changes the easing used.
        /// </summary>
        public enum Ease
        {
            线性变换 = 1,
            平滑 = 22
        }
    }
}
