/*
 * Node that writes and reads the user root path kept on the shared EzStoryboardManager instance,
 * so a value set by one storyboard can be read by any other storyboard that calls GetPath.
 */
using UnityEngine;
using QuickUtils;
using EzStoryboard.Player;

namespace EzStoryboard.Nodes {
    [StoryNode("Storyboard RootPath", "Dynamic")]
    public sealed class StoryboardRootPathNode : StoryNode {
        [NodeMember("SetPath", true)]
        public NodeProperty<string> path = new NodeProperty<string>(string.Empty);

        [NodeMember("Path", true)]
        public NodeResource<string> rootPath = new NodeResource<string>(string.Empty);

        [NodeMember("SetPath", true)]
        public void SetPath() {
            EzStoryboardManager.Instance.UserRootPath = path.GenericValue;
        }

        [NodeMember("GetPath", true)]
        public void GetPath() {
            // Copies the value current at call time; later changes need another GetPath call.
            rootPath.GenericValue = EzStoryboardManager.Instance.UserRootPath;
        }
    }
}
