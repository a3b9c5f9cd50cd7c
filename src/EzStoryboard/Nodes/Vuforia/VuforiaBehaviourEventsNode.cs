/*
 * Node that forwards Vuforia behaviour callbacks into storyboard events. Register hooks private
 * handlers onto the VuforiaBehaviour singleton and Unregister removes the same handlers, so the
 * two calls should be paired. OnInitialized and OnStarted are both attached to StartEvent, so they
 * fire together, while OnTrackablesUpdated is attached to UpdateEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

namespace EzStoryboard.Nodes.Vuforia {
    [StoryNode("VuforiaBehaviour Events", "Vuforia")]
    public sealed class VuforiaBehaviourEventsNode : StoryNode {

        [NodeMember("OnInitialized", true)]
        public NodeEvent onInitialized = new NodeEvent();

        [NodeMember("OnStarted", true)]
        public NodeEvent onStarted = new NodeEvent();

        [NodeMember("OnTrackablesUpdated", true)]
        public NodeEvent onTrackablesUpdated = new NodeEvent();

        [NodeMember("Register", true)]
        public void Register() {
            // Each Register call adds the handlers again, so two calls without an Unregister in
            // between make each event fire twice.
            VuforiaBehaviour.Instance.StartEvent += OnInitialized;
            VuforiaBehaviour.Instance.StartEvent += OnStarted;
            VuforiaBehaviour.Instance.UpdateEvent += OnTrackablesUpdated;
        }

        [NodeMember("Unregister", true)]
        public void Unregister() {
            // Delegates built from the same method and instance compare equal, so these removals
            // detach the handlers that Register added.
            VuforiaBehaviour.Instance.StartEvent -= OnInitialized;
            VuforiaBehaviour.Instance.StartEvent -= OnStarted;
            VuforiaBehaviour.Instance.UpdateEvent -= OnTrackablesUpdated;
        }

        void OnInitialized() {
            onInitialized.Send();
        }

        void OnStarted() {
            onStarted.Send();
        }

        void OnTrackablesUpdated() {
            onTrackablesUpdated.Send();
        }
    }
}
