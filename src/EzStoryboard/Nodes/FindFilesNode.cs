/*
 * Node that collects the paths of files under RootPath matching Pattern into the Files array. It
 * sends no event, so later nodes read Files only after Find has run.
 */
using UnityEngine;
using QuickUtils;

namespace EzStoryboard.Nodes {
    [StoryNode("Find Files", "Dynamic")]
    public sealed class FindFilesNode : StoryNode {
        [NodeMember("RootPath", true)]
        public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);

        [NodeMember("Pattern", true)]
        public NodeProperty<string> pattern = new NodeProperty<string>("*.*");

        /// <summary>
        /// Starts as an empty array rather than null, so readers can iterate it before Find runs.
        /// </summary>
        [NodeMember("Files", true)]
        public NodeResource<string[]> files = new NodeResource<string[]>(new string[0]);

        [NodeMember("Find", true)]
        public void Find() {
            files.GenericValue = QuickPath.SearchFiles(rootPath, true, pattern);
        }
    }
}
