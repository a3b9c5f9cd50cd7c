/*
 * Describes a text timeline entry that holds the text and a display duration defaulting to 1. It
 * keeps the base no-op Apply, and PreviewManager completes it at once during preview.
 */
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// 文字动画描述
    /// </summary>
    public class PlayContextAnimationDescription : AnimationItemDescription
    {
        [SerializeField]
        private string text;
        [SerializeField]
        private float duration = 1;

        public override string Name
        {
            get
            {
                return ("播放文字");
            }
        }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public override AnimationItemDescription Copy()
        {
            // Shallow copy of text and duration.
            return this.MemberwiseClone() as PlayContextAnimationDescription;
        }
    }
}
