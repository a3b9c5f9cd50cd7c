/*
 * Node that writes the Message value to the Unity console as an ordinary log entry when Log is
 * triggered.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Log", "Debug")]
    public sealed class LogNode : StoryNode {
        [NodeMember("Message", true)]
        public NodeProperty<string> message = new NodeProperty<string>(string.Empty);

        [NodeMember("Log", true)]
        public void Do() {
            Debug.Log(message.GenericValue);
        }
    }
}
