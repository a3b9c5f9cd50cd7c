/*
 * Defines the base type for storyboard nodes and the wiring pieces the player connects by
 * reflection. An action wraps a method, and an event keeps a list of actions and calls them in the
 * order they were added. A property holds its own value until it is linked to a resource, after
 * which it reads and writes through that resource. A resource raises ValueChanged on every write,
 * and a linked property relays that as SourceValueChanged. Two attributes carry the editor display
 * names, the group and the default visibility.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

namespace EzStoryboard {
    /// <summary>
    /// Story node.
    /// </summary>
	public abstract class StoryNode {

		// CLASSES //////////////////////// action

		public delegate void ActionDelegate();

		/// <summary>
		/// Wraps a parameterless delegate. LoadJSON builds only this non-generic form.
		/// </summary>
		public sealed class NodeAction
		{
			private ActionDelegate nodeAction;

			public NodeAction(ActionDelegate actionDelegate)
			{
				nodeAction = actionDelegate;
			}

			public void Invoke()
			{
				// A delegate that failed to bind is stored as null, so Invoke quietly does
				// nothing.
				if (nodeAction != null)
					nodeAction();
			}
		}

		public delegate void ActionDelegate<T0>(T0 arg0);

		/// <summary>
		/// Generic variants follow the same null-tolerant pattern and take one to four arguments.
		/// </summary>
		public sealed class NodeAction<T0>
		{
			private ActionDelegate<T0> nodeAction;

			public NodeAction(ActionDelegate<T0> actionDelegate)
			{
				nodeAction = actionDelegate;
			}

			public void Invoke(T0 arg0)
			{
				if (nodeAction != null)
					nodeAction(arg0);
			}
		}

		public delegate void ActionDelegate<T0, T1>(T0 arg0, T1 arg1);

		public sealed class NodeAction<T0, T1>
		{
			private ActionDelegate<T0, T1> nodeAction;

			public NodeAction(ActionDelegate<T0, T1> actionDelegate)
			{
				nodeAction = actionDelegate;
			}

			public void Invoke(T0 arg0, T1 arg1)
			{
				if (nodeAction != null)
					nodeAction(arg0, arg1);
			}
		}

		public delegate void ActionDelegate<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

		public sealed class NodeAction<T0, T1, T2>
		{
			private ActionDelegate<T0, T1, T2> nodeAction;

			public NodeAction(ActionDelegate<T0, T1, T2> actionDelegate)
			{
				nodeAction = actionDelegate;
			}

			public void Invoke(T0 arg0, T1 arg1, T2 arg2)
			{
				if (nodeAction != null)
					nodeAction(arg0, arg1, arg2);
			}
		}

		public delegate void ActionDelegate<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

		public sealed class NodeAction<T0, T1, T2, T3>
		{
			private ActionDelegate<T0, T1, T2, T3> nodeAction;

			public NodeAction(ActionDelegate<T0, T1, T2, T3> actionDelegate)
			{
				nodeAction = actionDelegate;
			}

			public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
			{
				if (nodeAction != null)
					nodeAction(arg0, arg1, arg2, arg3);
			}
		}
            
		// CLASSES //////////////////////// event

		public class NodeEvent
		{
			// actions
			protected List<NodeAction> nodeActions = new List<NodeAction>();

			public NodeEvent()
			{
			}

			/// <summary>
			/// Calls actions in the order they were added, and an action added twice runs twice. If
			/// an action throws, the later ones do not run, and adding to this event during Send
			/// makes the list enumerator throw.
			/// </summary>
			public virtual void Send()
			{
				foreach (NodeAction action in nodeActions) {
					action.Invoke();
				}                    
			}

			public virtual void Add(NodeAction action)
			{
				nodeActions.Add(action);
			}

			/// <summary>
			/// Single actions cannot be removed, only all of them at once.
			/// </summary>
			public virtual void Clear()
			{
				nodeActions.Clear();
			}
		}

		public class NodeEvent<T0>
		{
			// actions
			protected List<NodeAction<T0>> nodeActions = new List<NodeAction<T0>>();

			public NodeEvent()
			{
			}

			public virtual void Send(T0 arg0)
			{
				foreach (NodeAction<T0> action in nodeActions) {
					action.Invoke(arg0);
				}
			}

			public virtual void Add(NodeAction<T0> action)
			{
				nodeActions.Add(action);
			}

			public virtual void Clear()
			{
				nodeActions.Clear();
			}
		}

		public class NodeEvent<T0, T1>
		{
			// actions
			protected List<NodeAction<T0, T1>> nodeActions = new List<NodeAction<T0, T1>>();

			public NodeEvent()
			{
			}

			public virtual void Send(T0 arg0, T1 arg1)
			{
				foreach (NodeAction<T0, T1> action in nodeActions) {
					action.Invoke(arg0, arg1);
				}
			}

			public virtual void Add(NodeAction<T0, T1> action)
			{
				nodeActions.Add(action);
			}

			public virtual void Clear()
			{
				nodeActions.Clear();
			}
		}

		public class NodeEvent<T0, T1, T2>
		{
			// actions
			protected List<NodeAction<T0, T1, T2>> nodeActions = new List<NodeAction<T0, T1, T2>>();

			public NodeEvent()
			{
			}

			public virtual void Send(T0 arg0, T1 arg1, T2 arg2)
			{
				foreach (NodeAction<T0, T1, T2> action in nodeActions) {
					action.Invoke(arg0, arg1, arg2);
				}
			}

			public virtual void Add(NodeAction<T0, T1, T2> action)
			{
				nodeActions.Add(action);
			}

			public virtual void Clear()
			{
				nodeActions.Clear();
			}
		}

		public class NodeEvent<T0, T1, T2, T3>
		{
			// actions
			protected List<NodeAction<T0, T1, T2, T3>> nodeActions = new List<NodeAction<T0, T1, T2, T3>>();

			public NodeEvent()
			{
			}

			public virtual void Send(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
			{
				foreach (NodeAction<T0, T1, T2, T3> action in nodeActions) {
					action.Invoke(arg0, arg1, arg2, arg3);
				}
			}

			public virtual void Add(NodeAction<T0, T1, T2, T3> action)
			{
				nodeActions.Add(action);
			}

			public virtual void Clear()
			{
				nodeActions.Clear();
			}
		}

		// CLASSES //////////////////////// property

		public delegate void ValueChangedDelegate();
		
		/// <summary>
		/// Node property interface
		/// </summary>
		public interface INodeProperty : QuickUtils.IQuickVar
        {
			bool IsLinked { get; }

			void SetSource(INodeResource output);

			void ClearSource();
		}

		/// <summary>
		/// Node resource interface
		/// Provide variables as the source of node valeus
		/// </summary>
		public interface INodeResource : QuickUtils.IQuickVar
		{
			event ValueChangedDelegate ValueChanged;
		}

		/// <summary>
		/// While source is null, the value lives in the inherited aov field. Once a source is
		/// linked, every read and write goes to the source instead.
		/// </summary>
		public class NodeProperty<T> : QuickUtils.QuickVar<T>, INodeProperty, QuickUtils.IQuickVar
        {             
			protected NodeResource<T> source;

			public NodeProperty() : base()
			{				
			}

			public NodeProperty(T value) : base(value)
			{
			}

			public event ValueChangedDelegate SourceValueChanged;

			public virtual bool IsLinked
			{
				get
				{
					return (source != null);					
				}
			}

			// set source
			public virtual void SetSource(NodeResource<T> resource)
			{
				// The old resource is unsubscribed before the new one is subscribed, so the
				// property listens to at most one resource. Passing the same resource again
				// therefore does not double-subscribe it.
				if (source != null) {
					source.ValueChanged -= this.OnSourceValueChanged;
				}

				source = resource;

				if (source != null) {
					source.ValueChanged += this.OnSourceValueChanged;
				}

				// Fires even when nothing changed, so a new link always notifies listeners once.
				OnSourceValueChanged();
			}

			public virtual void SetSource(INodeResource resource)
			{
				if (resource == null) {
					
					if (source != null) {
						source.ValueChanged -= this.OnSourceValueChanged;
					}
						
					source = null;

					OnSourceValueChanged();

					return;
				}

				// A resource whose Type differs is ignored silently, without unlinking or
				// notifying. For example, a NodeProperty<string> handed a resource of another Type
				// keeps its previous source.
				if (resource.Type.Equals(Type)) {
					NodeResource<T> res = resource as NodeResource<T>;

					if (res != null) {
						if (source != null) {
							source.ValueChanged -= this.OnSourceValueChanged;
						}

						source = res;

						if (source != null) {
							source.ValueChanged += this.OnSourceValueChanged;
						}

						OnSourceValueChanged();
					}
				}
            
			}

			// clear source
			public virtual void ClearSource()
			{
				if (source != null) {
					source.ValueChanged -= this.OnSourceValueChanged;
				}

				source = null;

				OnSourceValueChanged();
			}

			// IQuickVar

			// object value
			public override object Value
			{
				get
				{					
					if (IsLinked)
						return source.Value;

					return aov;
				}
				set
				{
					// A null value stores default(T) in the source or locally, depending on the
					// link.
					if (value == null) {
						if (IsLinked)
							source.Value = default(T);
						else
							aov = default(T);
						return;
					}

					// Non-null values are accepted only if their runtime type is assignable to T,
					// and others are dropped silently. For example, a boxed int given to a float
					// property is ignored.
					if (typeof(T).IsAssignableFrom(value.GetType())) {
						if (IsLinked)
							source.Value = (T)Convert.ChangeType(value, typeof(T));
						else
							aov = (T)Convert.ChangeType(value, typeof(T));
					}		
				}
			}

			// Generic value
			public override T GenericValue
			{
				get
				{
					if (IsLinked)
						return source.GenericValue;
					
					return aov;
				}
				set
				{
					// When linked, the write goes through the source's object Value setter. That
					// setter raises ValueChanged, which comes back here as SourceValueChanged.
					if (IsLinked)
						source.Value = value;
					else
						aov = value;
				}
			}

			// on source value changed
			protected virtual void OnSourceValueChanged()
			{
				// Overried me...
								
				if (SourceValueChanged != null)
					SourceValueChanged();
			}
		}

		/// <summary>
		/// Getters are inherited, and both setters raise ValueChanged after every write, even when
		/// the value is unchanged.
		/// </summary>
		public class NodeResource<T> : QuickUtils.QuickVar<T>, INodeResource, QuickUtils.IQuickVar
		{
			public NodeResource() : base()
			{

			}

			public NodeResource(T value) : base(value)
			{

			}

			public event ValueChangedDelegate ValueChanged;

			// IQuickVar

			// object value
			public override object Value
			{
				set
				{
					base.Value = value;

					if (ValueChanged != null)
						ValueChanged();
				}
			}

			// Generic value
			public override T GenericValue
			{
				set
				{					
					base.GenericValue = value;

					if (ValueChanged != null)
						ValueChanged();
				}
			}
		}
    }

    /// <summary>
    /// Story node attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class StoryNodeAttribute : System.Attribute {

		private string displayName;

		private string groupName;

		/// <summary>
		/// Groups nodes under "Ungrouped" when no group is given.
		/// </summary>
		public StoryNodeAttribute(string displayName, string groupName = "Ungrouped") {
			this.displayName = displayName;
			this.groupName = groupName;
		}

		public string DisplayName {
			get {
				return displayName;
			}
		}

		public string GroupName {
			get {
				return groupName;
			}
		}

	}

    /// <summary>
    /// Node member attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public sealed class NodeMemberAttribute : System.Attribute
    {

        private string displayName; // Editor display name

		private bool visibleDefault;    // Initialize visibility in editor
        
		public NodeMemberAttribute(string displayName, bool visibleDefault = true)
		{
		    this.displayName = displayName;
			this.visibleDefault = visibleDefault;
		}

		public string DisplayName
        {
			get {
				return displayName;
			}
		}

        public bool VisibleDefault
        {
			get {
				return visibleDefault;
			}
        }

	}
}
