/*
 * Node that renames the given GameObject to the Name value; an unset GameObject is skipped
 * silently, and an empty name is applied as is.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Set GameObject Name", "GameObject")]
    public sealed class SetGameObjectNameNode : StoryNode {
        [NodeMember("GameObject", false)]
        public NodeProperty<GameObject> p = new NodeProperty<GameObject>(null);

        [NodeMember("Name", true)]
        public NodeProperty<string> n = new NodeProperty<string>(string.Empty);

        [NodeMember("Do", true)]
        public void Do() {
            if(p.GenericValue != null) {
                p.GenericValue.name = n.GenericValue;
            }
        }
    }
}
