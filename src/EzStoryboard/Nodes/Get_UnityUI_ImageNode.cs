/*
 * Holds two component lookup nodes: one finds a component by a type name string, the other finds
 * the RawImage on a GameObject, and both write what they find to their component resource.
 */
using UnityEngine;
using QuickUtils;
using UnityEngine.UI;

namespace EzStoryboard.Nodes
{
    [StoryNode("Get Component", "GetComponent")]
    public sealed class GetComponentNode : StoryNode
    {
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("Component Name", true)]
        public NodeProperty<string>  name = new NodeProperty<string>(string.Empty);
        [NodeMember("Component", true)]
        public NodeResource<Component> component = new NodeResource<Component>(null);

        [NodeMember("Get Component", true)]
        public void GetComponent()
        {
            // The name property is converted through QuickVar<string> to a string before the
            // lookup. GameObject.GetComponent(string) matches a type name and returns null when
            // nothing matches.
            component.GenericValue = gameObject.GenericValue.GetComponent((string)(QuickVar<string>)name);
        }


    }
    [StoryNode("Get UnityUI RawImage", "GetComponent")]
    public sealed class GetUnityUIRawImage : StoryNode
    {
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("UnityUI RayImage", true)]
        public NodeResource<RawImage> component = new NodeResource<RawImage>(null);

        [NodeMember("Get Component", true)]
        public void GetComponent()
        {
            // Stores null when no RawImage is attached.
            component.GenericValue = gameObject.GenericValue.GetComponent<RawImage>();
        }


    }
}
