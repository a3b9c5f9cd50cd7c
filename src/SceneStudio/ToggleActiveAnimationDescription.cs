/*
 * Describes a show-or-hide timeline entry: Apply sets the target GameObject's active state, and a
 * null target makes it a no-op. Active defaults to true. Copy is shallow, so the copy targets the
 * same Transform.
 */
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// 开关状态动画描述
    /// </summary>
    public class ToggleActiveAnimationDescription : AnimationItemDescription
    {
        [SerializeField]
        private Transform target;
        [SerializeField]
        private bool active = true;

        public override string Name
        {
            get
            {
                return ("显示／隐藏");
            }
        }

        public Transform Target
        {
            get { return target; }
            set { target = value; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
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

            // SetActive acts on the whole GameObject, so its children are shown or hidden along
            // with it.
            Target.gameObject.SetActive(Active);
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public override AnimationItemDescription Copy()
        {
            return this.MemberwiseClone() as ToggleActiveAnimationDescription;
        }
    }
}
