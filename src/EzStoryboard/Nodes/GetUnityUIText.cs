/*
 * Looks up the UnityUI Text component on a GameObject and publishes it through the component
 * resource.
 */
using UnityEngine;
using QuickUtils;
using UnityEngine.UI;

namespace EzStoryboard.Nodes
{
    [StoryNode("Get UnityUI Text", "GetComponent")]
    public sealed class GetUnityUIText : StoryNode
    {
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);
        [NodeMember("UnityUI Text", true)]
        public NodeResource<Text> component = new NodeResource<Text>(null);

        [NodeMember("Get Component", true)]
        public void GetComponent()
        {
            // Stores null when no Text is attached; an unset GameObject throws here.
            component.GenericValue = gameObject.GenericValue.GetComponent<Text>();
        }
    }
}
