/*
 * Binds one story node to the Vuforia trackable whose name matches the TrackableName property and
 * turns its status changes into OnTrackingFound or OnTrackingLost events. GetTrackable first
 * detaches from any trackable bound earlier. It then registers on the first trackable whose name
 * matches and publishes that trackable's GameObject through the TrackableGameObject resource.
 * Clear detaches the node and empties the name and the object.
 */
using Vuforia;
using EzStoryboard.Player;
using EzStoryboard;

using UnityEngine;

namespace EzStoryboard.Nodes.Vuforia {

	[StoryNodeAttribute("Trackable Events", groupName:"Vuforia")]
	public sealed class TrackableEventsNode : StoryNode, ITrackableEventHandler {

		private TrackableBehaviour trackable;

		[NodeMemberAttribute("OnTrackingFound")]
		public NodeEvent onTrackingFound = new NodeEvent();

		[NodeMemberAttribute("OnTrackingLost")]
		public NodeEvent onTrackingLost = new NodeEvent();

		[NodeMemberAttribute("TrackableName")]
		public NodeProperty<string> trackableName = new NodeProperty<string>(string.Empty); 

		[NodeMemberAttribute("TrackableGameObject", visibleDefault : false)]
		public NodeResource<GameObject> trackableGameObject = new NodeResource<GameObject>(null);	

		#region ITrackableEventHandler IMPLEMENTATION

		/// <summary>
		/// Every status other than detected, tracked or extended-tracked counts as lost, so a
		/// repeated lost status sends OnTrackingLost again.
		/// </summary>
		public void OnTrackableStateChanged(
			TrackableBehaviour.Status previousStatus,
			TrackableBehaviour.Status newStatus)
		{
			if (newStatus == TrackableBehaviour.Status.DETECTED ||
				newStatus == TrackableBehaviour.Status.TRACKED ||
				newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
				onTrackingFound.Send();
			} else {
				onTrackingLost.Send();
			}
		}
		#endregion // ITrackableEventHandler IMPLEMENTATION

		[NodeMemberAttribute("Get Trackable")]
		public void GetTrackable()
		{
			if (trackable != null) {
				trackable.UnregisterTrackableEventHandler(this);
			}

			foreach (var trackableBehaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours()) {				
				// Names are compared exactly and are case-sensitive. With no match, nothing is
				// registered and TrackableGameObject keeps its previous value.
				if (trackableBehaviour.TrackableName == trackableName.GenericValue) {
					trackable = trackableBehaviour;
					trackableGameObject.GenericValue = trackableBehaviour.gameObject;
					trackableBehaviour.RegisterTrackableEventHandler(this);
					break;
				}		       
			}
		}

		[NodeMemberAttribute("Clear", visibleDefault : false)]
		public void Clear()
		{
			// Does nothing unless a trackable was bound before. If TrackableName is linked,
			// writing the empty string goes through to its source.
			if (trackable != null) {
				trackable.UnregisterTrackableEventHandler(this);
                trackableName.GenericValue = string.Empty;
				trackableGameObject.GenericValue = null;
			}
		}
	}
}
