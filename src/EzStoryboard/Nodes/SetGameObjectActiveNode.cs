/*
 * Node with two triggers that switch the target GameObject on or off with SetActive. Both ignore a
 * null target, and children stay inactive in the hierarchy while their parent is off.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("SetGameObjectActiveNode", "GameObject")]
    public sealed class SetGameObjectActiveNode : StoryNode {
        [NodeMember("Target GameObject", true)]
        public NodeProperty<GameObject> gameObject = new NodeProperty<GameObject>(null);

        [NodeMember("Active", true)]
        public void Active() {
            if(gameObject.GenericValue != null) {
                gameObject.GenericValue.SetActive(true);
            }
        }

        [NodeMember("Deactive", true)]
        public void Deactive() {
            if(gameObject.GenericValue != null) {
                gameObject.GenericValue.SetActive(false);
            }
        }
    }
}
