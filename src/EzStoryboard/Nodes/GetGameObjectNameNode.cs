/*
 * Node that copies a GameObject's name into the Name resource when Do runs; it makes no null
 * check, so an unset input throws and Name stays unchanged.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Get GameObject Name", "GameObject")]
    public sealed class GetGameObjectNameNode : StoryNode {
        [NodeMember("GameObject", false)]
        public NodeProperty<GameObject> p = new NodeProperty<GameObject>(null);

        [NodeMember("Name", true)]
        public NodeResource<string> n = new NodeResource<string>(string.Empty);

        [NodeMember("Do", true)]
        public void Do() {
            n.GenericValue = p.GenericValue.name;
        }
    }
}
