/*
 * Node that searches the scene by name with GameObject.Find. It stores the match in GameObject and
 * fires Finished, or fires Failed when none is found.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Find GameObject", "GameObject")]
    public sealed class FindGameObjectNode : StoryNode {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();

        [NodeMember("Failed", true)]
        public NodeEvent failed = new NodeEvent();

        [NodeMember("GameObject Name", false)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);

        [NodeMember("GameObject", true)]
        public NodeResource<GameObject> gameObject = new NodeResource<GameObject>(null);

        [NodeMember("Do", true)]
        public void Do() {
            // GameObject.Find skips inactive objects and returns a single object, so with
            // duplicate names only one of them is reported.
            var obj = GameObject.Find(name.GenericValue);

            if(obj) {
                gameObject.GenericValue = obj;
                finished.Send();
            }
            else {
                // The previous GameObject value is kept on failure.
                failed.Send();
            }
        }
    }
}
