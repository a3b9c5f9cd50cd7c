/*
 * Invokes a named method with no argument on a GameObject's components, or on it and its children
 * with Broadcast, then fires Finished. When no GameObject is set, nothing happens and Finished
 * stays silent.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 发送一条Message给指定对象
    /// </summary>
    [StoryNode("Send Message", "Message")]
    public sealed class SendMessageNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();

        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("MethodName", true)]
        public NodeProperty<string> methodName = new NodeProperty<string>(string.Empty);


        [NodeMember("Send", true)]
        public void Send()
        {
            if (gameObject.GenericValue)
            {
                gameObject.GenericValue.SendMessage(methodName.GenericValue, SendMessageOptions.DontRequireReceiver);
                finished.Send();
            }

        }

        [NodeMember("Broadcast", true)]
        public void Broadcast()
        {
            if (gameObject.GenericValue)
            {
                // BroadcastMessage walks the whole child hierarchy, and DontRequireReceiver keeps
                // an unknown method name from raising an error.
                gameObject.GenericValue.BroadcastMessage(methodName.GenericValue, SendMessageOptions.DontRequireReceiver);
                finished.Send();
            }
        }
    }
}
