/*
 * Delivers a float argument to a named method through Unity messaging. Send reaches the components
 * on the GameObject, and Broadcast reaches those on it and on its descendants. Finished fires once
 * the message has gone out.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EzStoryboard.Nodes
{
    /// <summary>
    /// 发送一条Message给指定对象
    /// </summary>
    [StoryNode("Send Float Message", "Message")]
    public sealed class SendFloatMessageNode : StoryNode
    {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();

        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("MethodName", true)]
        public NodeProperty<string> methodName = new NodeProperty<string>(string.Empty);

        [NodeMember("Parameter", true)]
        public NodeProperty<float> parameter = new NodeProperty<float>(0f);

        [NodeMember("Send", true)]
        public void Send()
        {
            // An unset or destroyed GameObject converts to false, which skips both the message and
            // Finished.
            if (gameObject.GenericValue)
            {
                gameObject.GenericValue.SendMessage(methodName.GenericValue, parameter.GenericValue, SendMessageOptions.DontRequireReceiver);
                finished.Send();
            }

        }

        [NodeMember("Broadcast", true)]
        public void Broadcast()
        {
            if (gameObject.GenericValue)
            {
                // With DontRequireReceiver, a method name that no component defines is silently
                // ignored, and Finished still fires.
                gameObject.GenericValue.BroadcastMessage(methodName.GenericValue, parameter.GenericValue,
                    SendMessageOptions.DontRequireReceiver);
                finished.Send();
            }
        }
    }
}
