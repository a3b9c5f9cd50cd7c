/*
 * Loads a storyboard graph from JSON, creates its nodes by reflection, links them, and drives them
 * from Unity's lifecycle. Load resolves Path from the chosen root and reads the text, using a
 * coroutine for Android "jar:" paths, then hands it to LoadJSON. LoadJSON creates each node and
 * maps every point id to an action, event, property or resource object. A second pass then
 * connects the event-to-action and property-to-resource links. IPlayerEventHandler nodes hear
 * about initialisation, Play and Stop, while IMonoEventHandler nodes receive the Unity callbacks
 * only while playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.Events;

namespace EzStoryboard.Player
{	
	public sealed class EzStoryboardPlayer : MonoBehaviour
	{	
		// storyboard event
		[Serializable]
		private class StoryboardEvent : UnityEvent
		{}
			
		// event
		[Serializable]
		private class Event
		{
			/// <summary>
			/// SendEvent matches this name with exact, case-sensitive string equality.
			/// </summary>
			public string eventName = string.Empty;
			public StoryboardEvent storyboardEvent = new StoryboardEvent();
		}

		// root path enum
		private enum RootPath
		{			
			DataPath, 
			StreamingAssetsPath, 
			PersistentDataPath, 
			TemporaryCachePath, 
			UserPath, 
			Custom
		}

		// root path
		[SerializeField]	private RootPath rootPath = RootPath.StreamingAssetsPath;

		// storyboard path
		[SerializeField]	private string storyboardPath = ".qsc";

		// play flag
		private bool playing;

		// auto load
		[SerializeField]	private bool autoLoad = true;

		// auto play
		[SerializeField]	private bool autoPlay = true;

		// actions
		private List<Action<string>> actions = new List<Action<string>>();

		// events
		[SerializeField]	private List<Event> events = new List<Event>();	

		// variables
		[SerializeField]	private QuickUtils.QuickVarContainer variables = new QuickUtils.QuickVarContainer();

		// storybord nodes
		private Dictionary<string, StoryNode> nodes = new Dictionary<string, StoryNode>();
        
		// storyboard points
		private Dictionary<string, object> points = new Dictionary<string, object>();

		// player event handlers
		private List<IPlayerEventHandler> playerEventHandlers = new List<IPlayerEventHandler>();

		// mono event handlers
		private List<IMonoEventHandler> monoEventHandlers = new List<IMonoEventHandler>();

		// storyboard path

		public string Path
		{
			get
			{
				string path = string.Empty;

				// Example: with StreamingAssetsPath and storyboardPath "story/main.qsc", the
				// result is Application.streamingAssetsPath + "/story/main.qsc". Custom returns
				// storyboardPath unchanged.
				switch (rootPath) {
				case RootPath.DataPath:
					path = Application.dataPath + "/" + storyboardPath;
					break;					
				case RootPath.StreamingAssetsPath:
					path = Application.streamingAssetsPath + "/" + storyboardPath;
					break;					
				case RootPath.PersistentDataPath:
					path = Application.persistentDataPath + "/" + storyboardPath;
					break;					
				case RootPath.TemporaryCachePath:
					path = Application.temporaryCachePath + "/" + storyboardPath;
					break;					
				case RootPath.UserPath:
					path = EzStoryboardManager.Instance.UserRootPath + "/" + storyboardPath;					
					break;					
				case RootPath.Custom:
					path = storyboardPath;
					break;
				}

				return path;
			}
			set
			{
				// Assigning a path switches to Custom, so the value is later used verbatim as the
				// full path.
				rootPath = RootPath.Custom;
				storyboardPath = value;
			}
		}

		// auto load

		public bool AutoLoad
		{
			get
			{
				return autoLoad;
			}
			set
			{
				autoLoad = value;
			}
		}

		// auto play

		public bool AutoPlay
		{
			get
			{
				return autoPlay;
			}
			set
			{
				autoPlay = value;
			}
		}

		// is playing

		public bool IsPlaying
		{
			get
			{
				return playing;
			}
		}

		// player action

		[Obsolete("Use InvokeAction(string).")]
		public void PlayerAction(string actionName)
		{
			// Same behaviour as InvokeAction.
			foreach (Action<string> action in actions) {
				action(actionName);
			}
		}

		// invoke action
		public void InvokeAction(string actionName)
		{
			// Passes the name to the OnAction method of each loaded PlayerActionNode, in load
			// order. With none loaded, nothing runs.
			foreach (Action<string> action in actions) {
				action(actionName);
			}
		}

		// send event
		private void SendEvent(string eventName)
		{
			// Invokes every entry with a matching name, in list order, so duplicate names all
			// fire.
			foreach (Event evt in events) {
				if (evt.eventName.Equals(eventName)) {
					evt.storyboardEvent.Invoke();
				}
			}
		}

		// www load
		private IEnumerator WWWLoad(string url)
		{
			WWW www = new WWW(url);

			// Suspends the coroutine until the download finishes.
			yield return www;

			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();

			// The downloaded bytes are decoded as UTF-8 text.
			string qsc = encoding.GetString(www.bytes);

			if (qsc == null) {
				yield break;
			}

			LoadJSON(qsc);

			// Start has run before this load ended, so a player that is playing now sends it here.
			if (playing) {
				foreach (IMonoEventHandler handler in monoEventHandlers) {
					handler.Start();
				}
			}
		}
			
		// load
		public void Load()
		{
			string path = Path;

			if (Application.platform == RuntimePlatform.Android && path.Length > 4 && 
				path[0] == 'j' && path[1] == 'a' && path[2] == 'r' && path[3] == ':') {
				
				// Cancels any earlier pending load, and any other coroutine on this component, so
				// that two loads never race.
				StopAllCoroutines();

				StartCoroutine(WWWLoad(path));	

				return;			
			}

			string qsc = QuickUtils.QuickFile.ReadFile(Path);

			// A null read leaves the player unchanged.
			if (qsc == null) {
				return;
			}

			LoadJSON(qsc);
		}

		// load by path
		public void Load(string path)
		{
			// Goes through the Path setter, so the argument becomes a Custom full path.
			Path = path;
			Load();
		}

		// load JSON string
		public void LoadJSON(string qscJSON)
		{
			// Nodes come from data.canvas.nodes. Each needs a "name" that Type.GetType can resolve
			// to a StoryNode type with a parameterless constructor, and an "id" unique within
			// nodes, because Dictionary.Add throws on a repeated key. Point ids must likewise be
			// unique within points.
			var root = SimpleJSON.JSON.Parse(qscJSON);

			// reflection
			Type NodeActionDelegateType = typeof(StoryNode.ActionDelegate);

			// action delegates
			Dictionary<string, StoryNode.NodeAction> actionDelegates = new Dictionary<string, StoryNode.NodeAction>();

			// source delegates
			Dictionary<string, StoryNode.INodeResource> sourceDelegates = new Dictionary<string, StoryNode.INodeResource>();

			// build storyboard nodes
			foreach (var node in root["data"]["canvas"]["nodes"].Childs) {

				// get node type
                Type nodeType = Type.GetType((string)node["name"]);
				
				// build node
				StoryNode storyboardNode = Activator.CreateInstance(nodeType) as StoryNode;

				// store node
				nodes.Add((string)node["id"], storyboardNode);

				// build node points
				foreach (var point in node["points"].Childs) {
					
					// Binds a public method by name with throwOnBindFailure set to false. A method
					// that is not void and parameterless yields a null delegate, and the
					// NodeAction then does nothing when invoked.
					if (((string)point["type"]).Equals("action")) {

						// method info
						MethodInfo methodInfo = nodeType.GetMethod((string)point["name"]);

						if (methodInfo != null) {

							// action method
							StoryNode.ActionDelegate action = Delegate.CreateDelegate(NodeActionDelegateType, storyboardNode, methodInfo, false) as StoryNode.ActionDelegate;

							// convert to node action
							StoryNode.NodeAction nodeAction = new StoryNode.NodeAction(action);

							// add
							points.Add((string)point["id"], nodeAction);
							// Also kept by id in a typed map, so the link pass can attach this
							// action to events.
							actionDelegates.Add((string)point["id"], nodeAction);
						} else {
							Debug.LogError("Can not found action!");
						}

					}

					// Uses the node's own NodeEvent field instance, so actions linked later run
					// whenever the node calls Send.
					if (((string)point["type"]).Equals("event")) {

						// field info
						FieldInfo fieldInfo = nodeType.GetField((string)point["name"]);

						if (fieldInfo != null) {

							// field value
							StoryNode.NodeEvent nodeEvent = fieldInfo.GetValue(storyboardNode) as StoryNode.NodeEvent;

							// add node event
							points.Add((string)point["id"], nodeEvent);

						} else {
							Debug.LogError("Can not found event!");
						}

					}					

					if (((string)point["type"]).Equals("property")) {

						// field info
						FieldInfo fieldInfo = nodeType.GetField((string)point["name"]);

						if (fieldInfo != null) {

							// field value
							StoryNode.INodeProperty nodeProperty = fieldInfo.GetValue(storyboardNode) as StoryNode.INodeProperty;
							
							points.Add((string)point["id"], nodeProperty);

							// get define value
							switch((string)point["define"]) {
								
							case "System.String":
								string stringValue = (string)point["value"];
								nodeProperty.Value = stringValue;
								break;

							case "System.Boolean":
								nodeProperty.Value = point["value"].AsBool;
								break;

							// Example: value "5" gives a boxed int 5. A NodeProperty<int> accepts
							// it, but a NodeProperty<float> rejects it in its Value setter because
							// int is not assignable to float, so the field keeps its old value.
							case "System.Int32":
								nodeProperty.Value = point["value"].AsInt;
								break;

							case "System.Single":
								nodeProperty.Value = point["value"].AsFloat;
								break;

							case "System.Double":
								nodeProperty.Value = point["value"].AsDouble;
								break;

							}
					
						} else {
							Debug.LogError("Can not found property!");
						}

					}

					if (((string)point["type"]).Equals("source")) {

						// field info
						FieldInfo fieldInfo = nodeType.GetField((string)point["name"]);

						if (fieldInfo != null) {

							// field value
							StoryNode.INodeResource nodeSource = fieldInfo.GetValue(storyboardNode) as StoryNode.INodeResource;							
							
							// Also kept by id in a typed map, so the link pass can connect
							// properties to this resource.
							points.Add((string)point["id"], nodeSource);

							// add source
							sourceDelegates.Add((string)point["id"], nodeSource);
							                        
						} else {
							Debug.LogError("Can not found source!");
						}                        

                        
						
					}

				}

				// Binds the node's private OnAction into actions, which lets InvokeAction reach it
				// from outside the graph.
				if (nodeType.Equals(typeof(Nodes.PlayerActionNode))) {

					// method info
					MethodInfo methodInfo = nodeType.GetMethod("OnAction", BindingFlags.NonPublic | BindingFlags.Instance);

					if (methodInfo != null) {

						// action method
						Action<string> action = Delegate.CreateDelegate(typeof(Action<string>), storyboardNode, methodInfo, false) as Action<string>;

						actions.Add(action);
					} else {
						Debug.LogError("Can not found action!");
					}

				}

				if (nodeType.Equals(typeof(Nodes.PlayerEventNode))) {

					// field info
					FieldInfo fieldInfo = nodeType.GetField("playerEvent", BindingFlags.NonPublic | BindingFlags.Instance);

					Action<string> action = SendEvent;

					// Injects SendEvent into the node's private playerEvent field, so the node can
					// fire the player's inspector events by name.
					fieldInfo.SetValue(storyboardNode, action);

				}

				// add player event handler

				if (typeof(IPlayerEventHandler).IsAssignableFrom(nodeType)) {

					IPlayerEventHandler handler = storyboardNode as IPlayerEventHandler;

					if (handler != null) {
						playerEventHandlers.Add(handler);
					}
					
				}

				// add mono event handler

				if (typeof(IMonoEventHandler).IsAssignableFrom(nodeType)) {
				
					IMonoEventHandler handler = storyboardNode as IMonoEventHandler;

					if (handler != null) {
						monoEventHandlers.Add(handler);
					}

				}

			}

			// build storyboard links

			foreach (var node in root["data"]["canvas"]["nodes"].Childs) {

				// A second pass is needed because a link can name a point on a node listed later,
				// so every point must exist before any link is resolved. Event links must name
				// action points and property links must name source points, because the dictionary
				// indexer throws on a missing key.
				foreach (var point in node["points"].Childs) {

					if (((string)point["type"]).Equals("event")) {

						StoryNode.NodeEvent nodeEvent = points[(string)point["id"]] as StoryNode.NodeEvent;

						foreach (var link in point["links"].Childs) {
                            nodeEvent.Add(actionDelegates[(string)link["id"]]);
						}

					}

					if (((string)point["type"]).Equals("property")) {

						StoryNode.INodeProperty nodeProperty = points[(string)point["id"]] as StoryNode.INodeProperty;

						foreach (var link in point["links"].Childs) {
							// A property with several links ends bound to the last one, because
							// each SetSource replaces the previous source.
							nodeProperty.SetSource(sourceDelegates[(string)link["id"]]);
						}

					}
				}
			}
                        
			// clear
			actionDelegates.Clear();
			// Only the local lookup maps are emptied. The linked objects stay reachable through
			// points and the nodes.
			sourceDelegates.Clear();

			// initialize player event handlers
			foreach (IPlayerEventHandler handler in playerEventHandlers) {
				// Nodes receive OnInitialized after all linking is done and before any automatic
				// Play.
				handler.OnInitialized(this);
			}

			// auto play
			if (autoPlay) Play();
			
		}

		// play
		[ContextMenu("Play")]
		public void Play()
		{
			// Set before notifying handlers, so they already see IsPlaying as true.
			playing = true;

			foreach (IPlayerEventHandler handler in playerEventHandlers) {
				handler.OnStoryboardPlay();
			}

		}

		// stop
		[ContextMenu("Stop")]
		public void Stop()
		{
			// player event handler play over
			foreach (IPlayerEventHandler handler in playerEventHandlers) {
				// Handlers are notified first, so IsPlaying is still true during OnStoryboardStop.
				handler.OnStoryboardStop();
			}

			playing = false;
		}

		// on enable
		private void OnEnable()
		{
			// Unity calls OnEnable before Start, so with autoLoad the first enable arrives before
			// anything is playing and is not forwarded.
			if (!playing)
				return;

			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.OnEnable();
			}
		}

		// on disable
		private void OnDisable()
		{
			if (!playing)
				return;
			
			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.OnDisable();
			}
		}

		// start
		private void Start()
		{
			// load or play?
			if (autoLoad)
				Load();

			// With autoLoad and autoPlay set and a synchronous load, playing is already true here
			// and handlers get Start this frame. A "jar:" load finishes later and sends Start itself.
			if (!playing)
				return;

			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.Start();
			}
		}

		// update
		private void Update()
		{
			if (!playing)
				return;

			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.Update();
			}
		}

		// late update
		private void LateUpdate()
		{
			if (!playing)
				return;

			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.LateUpdate();
			}
		}

		// fixed update
		private void FixedUpdate()
		{
			if (!playing)
				return;

			foreach (IMonoEventHandler handler in monoEventHandlers) {
				handler.FixedUpdate();
			}
		}

		// on destroy
		private void OnDestroy()
		{
		}
	}
}
