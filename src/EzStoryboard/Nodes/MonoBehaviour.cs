/*
 * Storyboard nodes that find components by type name at run time and act on them. One node
 * publishes a MonoBehaviour found on a GameObject as a resource. One calls a named method on a
 * MonoBehaviour after a delay. One destroys a component it looks up by name. Each node reads its
 * inputs only when its action member is called.
 */
using EzStoryboard.Player;
using UnityEngine;

namespace EzStoryboard.Nodes
{
    [StoryNode("GetMonoBehaviour", "MonoBehaviour")]
    public sealed class GetMonoBehaviourNode : StoryNode
    {
        [NodeMember("目标GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("MonoBehaviour Name", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);
        [NodeMember("MonoBehaviour", true)]
        public NodeResource<MonoBehaviour> monoBehaviour = new NodeResource<MonoBehaviour>(null);

        [NodeMember("获取", true)]
        public void Do()
        {
            // GetComponent(string) matches a component by its type name. The cast yields null when
            // nothing matches or when the match is not a MonoBehaviour.
            MonoBehaviour mono = gameObject.GenericValue.GetComponent(name.GenericValue) as MonoBehaviour;
            // Unity's bool conversion also rejects a destroyed object. On a miss the resource is
            // not written, so it keeps whatever value it had.
            if(mono)
            { monoBehaviour.GenericValue = mono; }
        }
    }
    [StoryNode("Invoke", "MonoBehaviour")]
    public sealed class InvokeNode : StoryNode
    {
        [NodeMember("目标MonoBehaviour", true)]
        public NodeProperty<MonoBehaviour> monoBehaviour = new NodeProperty<MonoBehaviour>(null);
        [NodeMember("函数名", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);
        [NodeMember("延时", false)]
        public NodeProperty<float> time = new NodeProperty<float>(0);

        [NodeMember("Invoke", true)]
        public void Do()
        {
            // Unity's Invoke schedules the named method on this MonoBehaviour after the given
            // number of seconds.
            monoBehaviour.GenericValue.Invoke(name.GenericValue, time.GenericValue);
        }
    }
    [StoryNode("RemoveComponent", "MonoBehaviour")]
    public sealed class RemoveComponentNode : StoryNode
    {
        [NodeMember("目标GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Component Name", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);

        [NodeMember("移除", true)]
        public void Do()
        {
            Component component = gameObject.GenericValue.GetComponent(name.GenericValue);
            // Unity defers Destroy until the end of the current frame, so the component is still
            // there for the rest of this frame.
            if (component != null)
            { GameObject.Destroy(component); }
        }
    }
}
