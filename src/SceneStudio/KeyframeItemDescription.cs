/*
 * One keyframe group of a timeline: an observable list of animation descriptions whose changes
 * surface as a PropertyChanged event named "Animations".
 */
using System.ComponentModel;
using UIWidgets;

namespace SceneStudio
{
    /// <summary>
    /// 动画关键帧
    /// </summary>
    public class KeyframeItemDescription : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = (x, y) => { };

        private ObservableList<AnimationItemDescription> animations = new ObservableList<AnimationItemDescription>();
        public KeyframeItemDescription()
        {
            // Any change to the list raises PropertyChanged for "Animations".
            animations.OnChange += OnAnimationsChange;
        }

        private void Changed(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnAnimationsChange()
        {
            Changed("Animations");
        }

        public ObservableList<AnimationItemDescription> Animations
        {
            get { return animations; }
            set
            {
                // The handler moves from the old list to the new one, so only the current list
                // notifies this object.
                animations.OnChange -= OnAnimationsChange;

                animations = value;

                Changed("Animations");

                animations.OnChange += OnAnimationsChange;
            }
        }

        public KeyframeItemDescription Copy()
        {
            // Shallow copy: the copy shares the same Animations list, whose OnChange is still
            // wired to the original instance.
            return this.MemberwiseClone() as KeyframeItemDescription;
        }
    }
}
