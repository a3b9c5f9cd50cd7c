using UIWidgets;

namespace SceneStudio
{
    /// <summary>
    /// Holds the step timelines of the scene.
    /// </summary>
    public class TimelinesManager : Singleton<TimelinesManager>
    {
        public ObservableList<TimelineItemDescription> Timelines { get; set; } = new ObservableList<TimelineItemDescription>();
    }
}
