using System.Collections.Generic;
using System.Linq;
using UIWidgets;
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// One step timeline: name, image, keyframe groups, and the start state of every scene object.
    /// </summary>
    public class TimelineItemDescription
    {
        public string Name { get; set; }

        public string ImagePath { get; set; }

        public ObservableList<KeyframeItemDescription> Groups { get; } = new ObservableList<KeyframeItemDescription>();

        /// <summary>Start state, recorded from the scene objects when the step is created.</summary>
        public TimelineRecorder Recorder { get; } = new TimelineRecorder();
    }

    /// <summary>
    /// Records the local transform and active flag of every object that has an ObjectData.
    /// </summary>
    public class TimelineRecorder
    {
        private readonly List<TransformRecorder> recorders;

        public TimelineRecorder()
        {
            recorders = SceneObjectsManager.Instance.Objects.Where(o => o != null).Select(o => new TransformRecorder(o.transform)).ToList();
        }

        public IEnumerable<TransformRecorder> Recorders { get { return recorders; } }

        /// <summary>Puts every recorded object back into its recorded state.</summary>
        public void Apply()
        {
            recorders.ForEach(o => o.Apply());
        }
    }

    public class TransformRecorder
    {
        public TransformRecorder(Transform transform)
        {
            Transform = transform;
            LocalPosition = transform.localPosition;
            LocalRotation = transform.localRotation;
            LocalScale = transform.localScale;
            Active = transform.gameObject.activeSelf;
        }

        public Transform Transform { get; private set; }
        public Vector3 LocalPosition { get; set; }
        public Quaternion LocalRotation { get; set; }
        public Vector3 LocalScale { get; set; }
        public bool Active { get; set; }

        public void Apply()
        {
            if (Transform == null)
                return;
            Transform.localPosition = LocalPosition;
            Transform.localRotation = LocalRotation;
            Transform.localScale = LocalScale;
            Transform.gameObject.SetActive(Active);
        }
    }
}
