/*
 * Describes a video-playing timeline entry with a path, a loop flag and a duration. It keeps the
 * base no-op Apply, and PreviewManager has no branch for it, so previewing it completes at once.
 */
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// 动画播放视频描述
    /// </summary>
    public class PlayVideoAnimationDescription : AnimationItemDescription
    {
        [SerializeField]
        private string path;
        [SerializeField]
        private bool loop;
        /// <summary>
        /// Defaults to 1; nothing here checks for zero or negative values.
        /// </summary>
        [SerializeField]
        private float duration = 1;

        public override string Name
        {
            get
            {
                return ("播放视频");
            }
        }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public bool Loop
        {
            get { return loop; }
            set { loop = value; }
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public override AnimationItemDescription Copy()
        {
            // Shallow copy of path, loop and duration.
            return this.MemberwiseClone() as PlayVideoAnimationDescription;
        }
    }
}
