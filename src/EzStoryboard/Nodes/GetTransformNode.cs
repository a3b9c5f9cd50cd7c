/*
 * Node that exposes a GameObject's Transform as a resource for nodes that need it; it sends no
 * event and throws when the input GameObject is null.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Get Transform", "GameObject")]
    public sealed class GetTransformNode : StoryNode {
        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("Transform", true)]
        public NodeResource<Transform> transform = new NodeResource<Transform>(null);

        [NodeMember("Get", true)]
        public void Get() {
            transform.GenericValue = gameObject.GenericValue.transform;
        }
    }
}
