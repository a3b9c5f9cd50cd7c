/*
 * Node that clones Prefab into the scene and stores the new copy in GameObject. Each call makes
 * another copy, and a null Prefab leaves the resource unchanged.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Instantiate GameObject", "Dynamic")]
    public sealed class InstantiateGameObjectNode : StoryNode {
        [NodeMember("Prefab", true)]
        public NodeProperty<GameObject> prefab = new NodeProperty<GameObject>(null);

        [NodeMember("GameObject", true)]
        public NodeResource<GameObject> gameobject = new NodeResource<GameObject>(null);

        [NodeMember("Instantiate", true)]
        public void Find() {
            if(prefab.GenericValue != null) {
                gameobject.GenericValue = Object.Instantiate(prefab.GenericValue);
            }
        }
    }
}
