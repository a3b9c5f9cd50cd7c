/*
 * General-purpose storyboard nodes: value holders, relays of Unity lifecycle and player play/stop
 * callbacks, a two-input join, value copies, setters and UI components fetched from GameObjects, a
 * static string event bus, string concatenation and parsing, a timer and number-to-string
 * conversion. Nodes pass control by calling NodeEvent.Send and pass data by reading and writing
 * GenericValue on NodeProperty and NodeResource fields. Several nodes need a setup member,
 * GetSetter or GetUI, called before their action member. SharedEvent keeps a static listener list.
 * Listener nodes join it on play and leave on stop, and sender nodes broadcast to every entry.
 */
using EzComponents;
using EzStoryboard.Player;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace EzStoryboard.Nodes
{
    #region Resource
    /// <summary>
    /// Each node in this region only holds one typed value for other nodes to read or write. The
    /// value starts at false, 0 or an empty string.
    /// </summary>
    [StoryNode("Bool Value", "Resource")]
    public sealed class BoolResourceNode : StoryNode
    {
        [NodeMember("Value", true)]
        public NodeResource<bool> resource = new NodeResource<bool>(false);
    }
    [StoryNode("Float Value", "Resource")]
    public sealed class FloatResourceNode : StoryNode
    {
        [NodeMember("Value", true)]
        public NodeResource<float> resource = new NodeResource<float>(0);
    }
    [StoryNode("Int Value", "Resource")]
    public sealed class IntResourceNode : StoryNode
    {
        [NodeMember("Value", true)]
        public NodeResource<int> resource = new NodeResource<int>(0);
    }
    [StoryNode("String Value", "Resource")]
    public sealed class StringResourceNode : StoryNode
    {
        [NodeMember("Value", true)]
        public NodeResource<string> resource = new NodeResource<string>(string.Empty);
    }
    #endregion
    
    #region Runtime
    /// <summary>
    /// Relays each Unity lifecycle callback it gets through IMonoEventHandler to the matching node
    /// event, one to one, with no filtering.
    /// </summary>
    [StoryNode("MonoBehaviour Events", "Runtime")]
    public sealed class MonoRuntimeEventsNode : StoryNode, IMonoEventHandler
    {
        [NodeMember("Update", true)]
        public NodeEvent update = new NodeEvent();
        [NodeMember("LateUpdate", false)]
        public NodeEvent lateUpdate = new NodeEvent();
        [NodeMember("FixedUpdate", false)]
        public NodeEvent fixedUpdate = new NodeEvent();
        [NodeMember("Start", false)]
        public NodeEvent start = new NodeEvent();
        [NodeMember("OnEnable", false)]
        public NodeEvent onEnable = new NodeEvent();
        [NodeMember("OnDisable", false)]
        public NodeEvent onDisable = new NodeEvent();

        public void Start() { start.Send(); }
        public void Update() { update.Send(); }
        public void LateUpdate() { lateUpdate.Send(); }
        public void FixedUpdate() { fixedUpdate.Send(); }
        public void OnEnable() { onEnable.Send(); }
        public void OnDisable() { onDisable.Send(); }
    }
    /// <summary>
    /// Turns the player's play and stop notifications into the onPlay and onStop events.
    /// Initialization is ignored.
    /// </summary>
    [StoryNode("Storyboard Events", "Runtime")]
    public sealed class StoryboardEventsNode : StoryNode, IPlayerEventHandler
    {
        [NodeMember("OnPlay", true)]
        public NodeEvent onPlay = new NodeEvent();
        [NodeMember("OnStop", true)]
        public NodeEvent onStop = new NodeEvent();

        public void OnInitialized(EzStoryboardPlayer player) { }
        public void OnStoryboardPlay() { onPlay.Send(); }
        public void OnStoryboardStop() { onStop.Send(); }
    }
    [StoryNode("Wait All Finished", "Runtime")]
    public sealed class WaitAllFinishedNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent onFinished = new NodeEvent();
        
        /// <summary>
        /// Latches set by A and B. Each stays true until Reset, so repeated calls on the same input
        /// are ignored.
        /// </summary>
        bool doneA, doneB;

        [NodeMember("A", true)]
        public void A()
        {
            if(doneA)
            { return; }
            doneA = true;
            // Finished fires only on the call that completes the pair. For example, A then B sends
            // once, on B. Further A or B calls send nothing until Reset.
            if(doneA && doneB)
            { onFinished.Send(); }
        }
        [NodeMember("B", true)]
        public void B()
        {
            if(doneB)
            { return; }
            doneB = true;
            if(doneA && doneB)
            { onFinished.Send(); }
        }
        [NodeMember("Reset", true)]
        public void Reset()
        {
            // Clearing both latches lets the next A and B pair fire Finished again.
            doneA = false;
            doneB = false;
        }
    }
    #endregion

    #region Player
    [StoryNode("Player Action", "Player")]
    public sealed class PlayerActionNode : StoryNode
    {
        [NodeMember("OnAction", true)]
        public NodeEvent onAction = new NodeEvent();
        [NodeMember("Action Name", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);

        void OnAction(string name)
        {
            // string.Equals compares ordinally and case-sensitively, so "Jump" does not match
            // "jump".
            if (name.Equals(this.name.GenericValue))
            { onAction.Send(); }
        }
    }

    [StoryNode("Player Event", "Player")]
    public sealed class PlayerEventNode : StoryNode
    {
        Action<string> playerEvent;
        [NodeMember("Event Name", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);
        [NodeMember("Send", true)]
        public void Send()
        {
            // Sends the configured event name only when a handler is assigned. Otherwise Send does
            // nothing.
            if(playerEvent != null)
            { playerEvent(name.GenericValue); }
        }
    }
    [StoryNode("Player GameObject", "Player")]
    public sealed class PlayerGameObjectNode : StoryNode, IPlayerEventHandler
    {
        [NodeMember("GameObject", true)]
        public NodeResource<GameObject> gameObject = new NodeResource<GameObject>(null);

        /// <summary>
        /// Captures the GameObject the player sits on, so other nodes can read it as a resource
        /// from initialization onward.
        /// </summary>
        public void OnInitialized(EzStoryboardPlayer player) { gameObject.GenericValue = player.gameObject; }
        public void OnStoryboardPlay() { }
        public void OnStoryboardStop() { }
    }
    #endregion

    #region Set
    /// <summary>
    /// Set copies From into To and then fires Finished, so nodes chained on Finished see the new
    /// value. The float, int and string variants below follow the same copy-then-signal order.
    /// </summary>
    [StoryNode("Set Bool Value", "Set Resource")]
    public sealed class SetBoolNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<bool> fromValue = new NodeProperty<bool>(false);
        [NodeMember("To", true)]
        public NodeProperty<bool> toValue = new NodeProperty<bool>(false);
        [NodeMember("Set", true)]
        public void Set()
        {
            toValue.GenericValue = fromValue.GenericValue;
            finished.Send();
        }
    }
    [StoryNode("Set Float Value", "Set Resource")]
    public sealed class SetFloatNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<float> fromValue = new NodeProperty<float>(0);
        [NodeMember("To", true)]
        public NodeProperty<float> toValue = new NodeProperty<float>(0);
        [NodeMember("Set", true)]
        public void Set()
        {
            toValue.GenericValue = fromValue.GenericValue;
            finished.Send();
        }
    }
    [StoryNode("Set Int Value", "Set Resource")]
    public sealed class SetIntNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<int> fromValue = new NodeProperty<int>(0);
        [NodeMember("To", true)]
        public NodeProperty<int> toValue = new NodeProperty<int>(0);
        [NodeMember("Set", true)]
        public void Set()
        {
            toValue.GenericValue = fromValue.GenericValue;
            finished.Send();
        }
    }
    [StoryNode("Set String Value", "Set Resource")]
    public sealed class SetStringNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("Set", true)]
        public NodeProperty<string> fromValue = new NodeProperty<string>(string.Empty);
        [NodeMember("To", true)]
        public NodeProperty<string> toValue = new NodeProperty<string>(string.Empty);
        [NodeMember("Set", true)]
        public void Set()
        {
            toValue.GenericValue = fromValue.GenericValue;
            finished.Send();
        }
    }
    #endregion

    #region Dynamic
    [StoryNode("Bool Setter", "Dynamic")]
    public sealed class BoolSetterNode : StoryNode
    {
        BoolSetter setter;
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Value", true)]
        public NodeProperty<bool> value = new NodeProperty<bool>(false);

        /// <summary>
        /// Set depends on this running first. Until GetSetter fetches the BoolSetter component,
        /// setter is null. Calling GetSetter again replaces the cached reference.
        /// </summary>
        [NodeMember("GetSetter", true)]
        public void GetSetter()
        { setter = gameObject.GenericValue.GetComponent<BoolSetter>(); }
        [NodeMember("Set", true)]
        public void Set() { setter.Set(value.GenericValue); }
    }
    [StoryNode("String Setter", "Dynamic")]
    public sealed class StringSetterNode : StoryNode
    {
        StringSetter setter;
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Value", true)]
        public NodeProperty<string> value = new NodeProperty<string>("*.*");

        /// <summary>
        /// As with the bool node, Set needs this lookup of the StringSetter component to have run
        /// first.
        /// </summary>
        [NodeMember("GetSetter", true)]
        public void GetSetter()
        { setter = gameObject.GenericValue.GetComponent<StringSetter>(); }
        [NodeMember("Set", true)]
        public void Set() { setter.Set(value.GenericValue); }
    }
    [StoryNode("Transform Setter", "Dynamic")]
    public sealed class TransformSetterNode : StoryNode
    {
        TransformSetter setter;
        [NodeMember("Transform", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Value", true)]
        public NodeProperty<Transform> value = new NodeProperty<Transform>(null);

        /// <summary>
        /// As with the bool node, Set needs this lookup of the TransformSetter component to have
        /// run first.
        /// </summary>
        [NodeMember("GetSetter", true)]
        public void GetSetter()
        { setter = gameObject.GenericValue.GetComponent<TransformSetter>(); }
        [NodeMember("Set", true)]
        public void Set() { setter.Set(value.GenericValue); }
    }
    #endregion

    #region SharedEvent
    /// <summary>
    /// The list is static, so every storyboard and player in the process shares it. Delivery is
    /// synchronous and follows the order in which listeners were added.
    /// </summary>
    public class SharedEvent
    {
        public static List<Action<string, string>> listeners = new List<Action<string, string>>();

        public static void SendMessage(string name, string message)
        {
            // The null-conditional call skips null entries. Every non-null listener gets every
            // message and does its own name filtering.
            foreach (var item in listeners)
            { item?.Invoke(name, message); }
        }
    }
    [StoryNode("SharedEvent Listener", "SharedEvent")]
    public sealed class SharedEventListenerNode : StoryNode, IPlayerEventHandler
    {
        /// <summary>
        /// Stored once so the delegate added on play is the one removed on stop. List.Remove drops
        /// only one matching entry, so playing twice without a stop leaves two entries, and the
        /// node then fires twice per message.
        /// </summary>
        private Action<string, string> action;
        [NodeMember("OnEvent", true)]
        public NodeEvent onEvent = new NodeEvent();
        [NodeMember("Event Name", true)]
        public NodeProperty<string> name = new NodeProperty<string>("default");
         
        public void OnInitialized(EzStoryboardPlayer player)
        {
            action = OnSharedEvent;
        }

        /// <summary>
        /// Registration depends on OnInitialized having run. Otherwise action is null and a null
        /// entry is added, which SendMessage skips.
        /// </summary>
        public void OnStoryboardPlay() { SharedEvent.listeners.Add(action); }

        public void OnStoryboardStop() { SharedEvent.listeners.Remove(action); }

        void OnSharedEvent (string name, string msg)
        {
            // Only the event name is checked. This node ignores the message text.
            if(name.Equals(this.name.GenericValue))
            { onEvent.Send(); }
        }
    }
    [StoryNode("SharedEventParameter Listener", "SharedEvent")]
    public class SharedEventListenerParameterNode : StoryNode, IPlayerEventHandler
    {
        private Action<string, string> action;
        [NodeMember("OnEvent", true)]
        public NodeEvent onEvent = new NodeEvent();
        [NodeMember("Event Name", true)]
        public NodeProperty<string> name = new NodeProperty<string>("default");
        [NodeMember("Event Name", true)]
        public NodeResource<string> msg = new NodeResource<string>("default");

        public void OnInitialized(EzStoryboardPlayer player)
        {
            action = OnSharedEvent;
        }

        public void OnStoryboardPlay() { SharedEvent.listeners.Add(action); }

        public void OnStoryboardStop() { SharedEvent.listeners.Remove(action); }

        void OnSharedEvent (string name, string msg)
        {
            if(name.Equals(this.name.GenericValue))
            {
                // The message is stored before onEvent fires, so nodes reacting to the event read
                // this message and not the previous one.
                this.msg.GenericValue = msg;
                onEvent.Send();
            }
        }
    }
    [StoryNode("SharedEvent Sender", "SharedEvent")]
    public sealed class SharedEventSenderNode : StoryNode
    {
        [NodeMember("Event Name", true)]
        public NodeProperty<string> name = new NodeProperty<string>("default");
        [NodeMember("Send", true)]
        public void OnStoryboardStop() { SharedEvent.SendMessage(name.GenericValue, string.Empty); }
    }
    [StoryNode("SharedEventParameter Sender", "SharedEvent")]
    public class SharedEventSenderParameterNode : StoryNode
    {
        [NodeMember("Event Name", true)]
        public NodeProperty<string> name = new NodeProperty<string>("default");
        [NodeMember("Parameter", true)]
        public NodeProperty<string> parameter = new NodeProperty<string>("default");
        [NodeMember("Send", true)]
        public void OnStoryboardStop() { SharedEvent.SendMessage(name.GenericValue, parameter.GenericValue); }
    }
    #endregion

    #region String
    [StoryNode("LinkString", "String")]
    public sealed class LinkStringNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("A", true)]
        public NodeProperty<string> s1 = new NodeProperty<string>(string.Empty);
        [NodeMember("B", true)]
        public NodeProperty<string> s2 = new NodeProperty<string>(string.Empty);
        [NodeMember("C", false)]
        public NodeProperty<string> s3 = new NodeProperty<string>(string.Empty);
        [NodeMember("D", false)]
        public NodeProperty<string> s4 = new NodeProperty<string>(string.Empty);
        [NodeMember("E", false)]
        public NodeProperty<string> s5 = new NodeProperty<string>(string.Empty);
        [NodeMember("Result", true)]
        public NodeResource<string> result = new NodeResource<string>(string.Empty);
        [NodeMember("Link", true)]
        public void Link()
        {
            // Concatenates A through E in order. C, D and E default to empty strings, so unused
            // inputs add nothing; for example "ab" and "cd" give "abcd". C# concatenation also
            // treats a null part as empty.
            result.GenericValue = s1.GenericValue + s2.GenericValue + s3.GenericValue + s4.GenericValue + s5.GenericValue;
            finished.Send();
        }
    }

    [StoryNode("ParseTo Float", "String")]
    public sealed class ParseToFloatNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("Failed", true)]
        public NodeEvent failed = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<string> resource = new NodeProperty<string>(string.Empty);
        [NodeMember("Result", true)]
        public NodeResource<float> result = new NodeResource<float>(0);
        [NodeMember("Parse", true)]
        public void Do()
        {
            float f = 0;
            // Parses with the current culture's number format. On failure, result is not written
            // and only Failed fires.
            if (float.TryParse(resource.GenericValue, out f))
            {
                result.GenericValue = f;
                finished.Send();
            }
            else
            { failed.Send(); }
        }
    }
    [StoryNode("ParseTo Int", "String")]
    public sealed class ParseToIntNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("Failed", true)]
        public NodeEvent failed = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<string> resource = new NodeProperty<string>(string.Empty);
        [NodeMember("Result", true)]
        public NodeResource<int> result = new NodeResource<int>(0);
        [NodeMember("Parse", true)]
        public void Do()
        {
            int i = 0;
            // Accepts only whole numbers within int range. For example, "42" gives 42, while "4.2"
            // or "3000000000" fail and fire Failed.
            if (int.TryParse(resource.GenericValue, out i))
            {
                result.GenericValue = i;
                finished.Send();
            }
            else
            { failed.Send(); }
        }
    }
    #endregion

    #region Time
    [StoryNode("Timer", "Time")]
    public sealed class TimerNode : StoryNode, IMonoEventHandler
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("Canceled", true)]
        public NodeEvent canceled = new NodeEvent();
        [NodeMember("Time", true)]
        public NodeProperty<float> time = new NodeProperty<float>(2);
        [NodeMember("Now Time", true)]
        public NodeResource<float> nowtime = new NodeResource<float>(0);

        /// <summary>
        /// playing gates the per-frame count. now is the elapsed seconds, copied into nowtime
        /// whenever it changes.
        /// </summary>
        bool playing;
        float now;

        [NodeMember("Restart", true)]
        public void Restart()
        {
            now = 0;
            playing = true;
            nowtime.GenericValue = now;
        }
        [NodeMember("Start", true)]
        public void Start()
        {
            playing = true;
            nowtime.GenericValue = now;
        }
        [NodeMember("Pause", true)]
        public void Pause() {
            playing = false;
            nowtime.GenericValue = now;
        }
        [NodeMember("Cancel", true)]
        public void Cancel()
        {
            now = 0;
            playing = false;
            nowtime.GenericValue = now;
            // Canceled fires even when the timer was not running.
            canceled.Send();
        }
        /// <summary>
        /// The interface's Start is implemented explicitly and does nothing. This keeps the
        /// lifecycle callback apart from the public Start member that resumes the timer.
        /// </summary>
        void IMonoEventHandler.Start()
        { }
        void IMonoEventHandler.Update()
        {
            if (playing)
            {
                // Adds frame time while playing. With Time 2 and frames of 0.5 s, the fourth
                // Update reaches now = 2 and finishes.
                now += Time.deltaTime;
                nowtime.GenericValue = now;
                if (now >= time.GenericValue)
                {
                    // At the limit the timer stops and resets now to 0 before sending Finished, so
                    // any overshoot is dropped. A handler that calls Start or Restart therefore
                    // begins a fresh countdown.
                    playing = false;
                    now = 0;
                    nowtime.GenericValue = now;
                    finished.Send();
                }
            }
        }

        public void LateUpdate() { }
        public void FixedUpdate() { }
        public void OnEnable() { }
        public void OnDisable() { }
    }
    #endregion

    #region ToString
    [StoryNode("Float ToString", "ToString")]
    public sealed class FloatToStringNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<float> resource = new NodeProperty<float>(0);
        [NodeMember("Result", true)]
        public NodeResource<string> result = new NodeResource<string>(string.Empty);
        [NodeMember("ToString", true)]
        public void Do()
        {
            // Uses the current culture's default format; for example, 1.5 becomes "1,5" under a
            // culture with a comma decimal separator.
            result.GenericValue = resource.GenericValue.ToString();
            finished.Send();
        }
    }
    [StoryNode("Int ToString", "ToString")]
    public sealed class IntToStringNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();
        [NodeMember("From", true)]
        public NodeProperty<int> resource = new NodeProperty<int>(0);
        [NodeMember("Result", true)]
        public NodeResource<string> result = new NodeResource<string>(string.Empty);
        [NodeMember("ToString", true)]
        public void Do()
        {
            result.GenericValue = resource.GenericValue.ToString();
            finished.Send();
        }
    }
    #endregion

    [StoryNode("UIButton", "UnityUI")]
    public sealed class UIButtonNode : StoryNode
    {
        private Button button;
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("OnClick", true)]
        public NodeEvent onClick = new NodeEvent();

        [NodeMember("GetUI", true)]
        public void GetUI()
        {
            // Clicks are relayed only after GetUI has run. Each call adds another OnClick listener
            // to the Button, so calling it twice sends onClick twice per click.
            button = gameObject.GenericValue.GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            onClick.Send();
        }
    }
    [StoryNode("UIText", "UnityUI")]
    public sealed class UITextNode : StoryNode
    {
        private Text label;
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Text", true)]
        public NodeProperty<string> text = new NodeProperty<string>(string.Empty);

        [NodeMember("GetUI", true)]
        public void GetUI()
        {
            label = gameObject.GenericValue.GetComponent<Text>();
        }

        [NodeMember("UpdateUI", true)]
        public void UpdateUI()
        {
            // Writes the text only after GetUI has found a Text component. Otherwise UpdateUI does
            // nothing.
            if(label != null)
                label.text = text.GenericValue;
        }
    }
}
