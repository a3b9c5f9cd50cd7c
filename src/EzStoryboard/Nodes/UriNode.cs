using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("UriNode", "Dynamic")]
    public sealed class UriNode : StoryNode {
        [NodeMember("Path", true)]
        public NodeProperty<string> path = new NodeProperty<string>(string.Empty);

        [NodeMember("AbsolutePath", true)]
        public NodeResource<string> absolutePath = new NodeResource<string>();

        [NodeMember("AbsoluteUri", true)]
        public NodeResource<string> absoluteUri = new NodeResource<string>();

        [NodeMember("GetUri", true)]
        public void GetUri() {
            try {
                var uri = new System.Uri(path);
                absolutePath.GenericValue = uri.AbsolutePath;
                absoluteUri.GenericValue = uri.AbsoluteUri;
            }
            catch(System.Exception e) {
                // A relative or malformed path makes the constructor throw, so only the message is
                // logged and both outputs keep their earlier values.
                Debug.LogError(e.Message);
            }
        }
    }
}
