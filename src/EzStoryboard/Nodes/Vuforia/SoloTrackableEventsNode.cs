/*
 * Tracks which Vuforia trackable was found most recently among all the trackables the state
 * manager knows. Register attaches one TrackableHandler to each trackable. Each handler passes a
 * found status (detected, tracked or extended-tracked) to ChangeTrackable, which writes the name
 * into the CurrentTrackableName resource and fires OnCurrentChanged only when the name differs.
 * Losing tracking does not clear the name. Unregister detaches the handlers and resets the name to
 * empty.
 */
using Vuforia;
using System;
using System.Collections.Generic;

using UnityEngine;

using EzStoryboard.Player;
using EzStoryboard;

namespace EzStoryboard.Nodes.Vuforia {

	[StoryNodeAttribute("Solo Trackable Events", groupName:"Vuforia")]
	public sealed class SoloTrackableEventsNode : StoryNode {

		/// <summary>
		/// Per-trackable adapter that carries the trackable's name, so a single shared callback can
		/// tell which trackable was found.
		/// </summary>
		private class TrackableHandler : ITrackableEventHandler {
			public string trackableName = string.Empty;
			public TrackableBehaviour trackableBehaviour;
			public Action<string> changeTrackable;

			public void OnTrackableStateChanged(
				TrackableBehaviour.Status previousStatus,
				TrackableBehaviour.Status newStatus) {

				if (newStatus == TrackableBehaviour.Status.DETECTED ||
					newStatus == TrackableBehaviour.Status.TRACKED ||
					newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
					OnTrackingFound();
				} else {
					OnTrackingLost();
				}
			}

			private void OnTrackingFound() {
				if (changeTrackable != null) {
					changeTrackable(trackableName);
				}
			}

			private void OnTrackingLost() {

			}
		}

		/// <summary>
		/// Keeps the handlers so Unregister can detach them. Calling Register again before
		/// Unregister attaches a second handler to each trackable, and Unregister later detaches
		/// both.
		/// </summary>
		private List<TrackableHandler> list = new List<TrackableHandler>();

		[NodeMemberAttribute("OnCurrentChanged")]
		public NodeEvent OnCurrentChanged = new NodeEvent();

		[NodeMemberAttribute("CurrentTrackableName")]
		public NodeResource<string> trackableName = new NodeResource<string>(string.Empty);

		/// <summary>
		/// Example: when the current name is "A", a callback with "A" does nothing, and one with
		/// "B" stores "B" first and then sends the event, so listeners read the new name. Writing
		/// the resource also raises its own ValueChanged before OnCurrentChanged fires.
		/// </summary>
		private void ChangeTrackable(string name) {
			if (trackableName.GenericValue != name) {
				trackableName.GenericValue = name;
				OnCurrentChanged.Send();
			}
        }

		[NodeMemberAttribute("Register")]
		public void Register() {

			// Records the trackable already being tracked when registration happens. If several
			// are, the last one enumerated wins.
			string current = string.Empty;

            // 注册事件
			foreach (var trackableBehaviour in TrackerManager.Instance.GetStateManager().GetTrackableBehaviours())
			{
				TrackableHandler handler = new TrackableHandler();
				list.Add(handler);

				handler.trackableBehaviour = trackableBehaviour;
				handler.changeTrackable = ChangeTrackable;

				handler.trackableName = trackableBehaviour.TrackableName;

				trackableBehaviour.RegisterTrackableEventHandler(handler);

				if (trackableBehaviour.CurrentStatus == TrackableBehaviour.Status.DETECTED ||
					trackableBehaviour.CurrentStatus == TrackableBehaviour.Status.TRACKED ||
					trackableBehaviour.CurrentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
					
					current = trackableBehaviour.TrackableName;
				}
			}

			// 发送事件
			if (current != string.Empty) {
				ChangeTrackable(current);
			}
		}

		[NodeMemberAttribute("Unregister")]
		public void Unregister()
		{
			foreach (TrackableHandler handler in list) {
				handler.trackableBehaviour.UnregisterTrackableEventHandler(handler);
			}

			list.Clear();

			// Fires OnCurrentChanged only if a name was set before, because ChangeTrackable skips
			// equal names.
			ChangeTrackable(string.Empty);
		}
	}	
}
