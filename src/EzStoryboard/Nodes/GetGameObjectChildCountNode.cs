/*
 * Node that stores the number of direct children of a GameObject's transform in Count;
 * grandchildren are not counted, and a null input throws instead of writing zero.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Get GameObject Child Count", "GameObject")]
    public sealed class GetGameObjectChildCountNode : StoryNode {
        [NodeMember("GameObject", false)]
        public NodeProperty<GameObject> p = new NodeProperty<GameObject>(null);

        [NodeMember("Count", true)]
        public NodeResource<int> c = new NodeResource<int>(0);

        [NodeMember("Do", true)]
        public void Do() {
            c.GenericValue = p.GenericValue.transform.childCount;
        }
    }
}
