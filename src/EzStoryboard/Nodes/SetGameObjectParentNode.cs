/*
 * Node that reparents the target GameObject under the chosen parent's transform, and does nothing
 * if either object is null. SetParent with one argument keeps the world position, so the local
 * offset is recalculated.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("SetGameObjectParentNode", "GameObject")]
    public sealed class SetGameObjectParentNode : StoryNode {
        [NodeMember("Target Parent GameObject", true)]
        public NodeProperty<GameObject> parent = new NodeProperty<GameObject>(null);

        [NodeMember("Target GameObject", false)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("Do", true)]
        public void Do() {
            if(gameObject.GenericValue != null && parent.GenericValue != null) {
                gameObject.GenericValue.transform.SetParent(parent.GenericValue.transform);
            }
        }
    }
}
