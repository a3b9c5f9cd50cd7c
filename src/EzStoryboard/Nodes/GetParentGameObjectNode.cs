/*
 * Node that resolves the parent of a GameObject. It stores the parent and fires Finished, or fires
 * Failed when the input is missing or the object sits at the scene root.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Get Parent GameObject", "GameObject")]
    public sealed class GetParentGameObjectNode : StoryNode {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();

        [NodeMember("Failed", true)]
        public NodeEvent failed = new NodeEvent();

        [NodeMember("GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("Parent GameObject", true)]
        public NodeResource<GameObject> parent = new NodeResource<GameObject>(null);

        [NodeMember("Do", true)]
        public void Do() {
            // Unity's bool conversion also treats destroyed objects as missing, so they take the
            // Failed path.
            if(gameObject.GenericValue) {
                if(gameObject.GenericValue.transform.parent) {
                    parent.GenericValue = gameObject.GenericValue.transform.parent.gameObject;
                    finished.Send();
                }
                else {
                    // A root object has no parent; the Parent resource keeps any earlier value.
                    failed.Send();
                }
            }
            else {
                failed.Send();
            }
        }
    }
}
