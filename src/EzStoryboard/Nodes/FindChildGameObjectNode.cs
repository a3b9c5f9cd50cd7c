/*
 * Node that looks up a child of the Parent GameObject by name with Transform.Find. It fires
 * Finished with the child stored in GameObject, or fires Failed when no child matches.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Find Child GameObject", "GameObject")]
    public sealed class FindChildGameObjectNode : StoryNode {
        [NodeMember("Finished", true)]
        public NodeEvent finished = new NodeEvent();

        [NodeMember("Failed", true)]
        public NodeEvent failed = new NodeEvent();

        [NodeMember("Parent GameObject", true)]
        public NodeProperty<GameObject> parent = new NodeProperty<GameObject>(null);

        [NodeMember("GameObject Name", true)]
        public NodeProperty<string> name = new NodeProperty<string>(string.Empty);

        [NodeMember("GameObject", true)]
        public NodeResource<GameObject> gameObject = new NodeResource<GameObject>(null);

        [NodeMember("Do", true)]
        public void Do() {
            // Transform.Find also accepts a slash-separated path such as Arm/Hand to reach deeper
            // descendants; a null parent throws here before either event fires.
            var child = parent.GenericValue.transform.Find(name.GenericValue);

            // On failure the GameObject resource is left unchanged, so it may still hold an
            // earlier result.
            if(child) {
                gameObject.GenericValue = child.gameObject;
                finished.Send();
            }
            else {
                failed.Send();
            }
        }
    }
}
