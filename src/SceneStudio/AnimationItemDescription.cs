/*
 * Abstract base for timeline animation entries: subclasses override Name, Apply and Copy, and
 * raise PropertyChanged through Changed.
 */
using System.ComponentModel;

namespace SceneStudio
{
    /// <summary>
    /// 动画描述，特定动画需要制定从此类派生
    /// </summary>
    public abstract class AnimationItemDescription : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts with an empty handler so that Changed can invoke the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (x, y) => { };

        protected virtual void Changed(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 动画名称
        /// </summary>
        public virtual string Name { get { return string.Empty; } }

        /// <summary>
        /// 将动画应用到指定时间
        /// </summary>
        public virtual void Apply()
        {
        }

        /// <summary>
        /// 动画copy函数
        /// </summary>
        public virtual AnimationItemDescription Copy()
        {
            // Shallow copy: reference fields, including the event's handler list, are shared with
            // the original.
            return this.MemberwiseClone() as AnimationItemDescription;
        }
    }
}
