/*
 * Node that reports the folder containing the storyboard file of the player running it. The player
 * reference arrives through the initialization callback, and GetPath reads it on demand.
 */
using System.IO;
using QuickUtils;
using EzStoryboard.Player;

namespace EzStoryboard.Nodes {
    [StoryNode("Current Storyboard RootPath", "Dynamic")]
    public sealed class CurrentStoryboardRootPathNode : StoryNode, IPlayerEventHandler {
        EzStoryboardPlayer player;

        [NodeMember("Path", true)]
        public NodeResource<string> rootPath = new NodeResource<string>(string.Empty);

        [NodeMember("GetPath", true)]
        public void GetPath() {
            // Before OnInitialized runs, or once the player has been destroyed, this Unity check
            // fails and Path keeps its previous value.
            if(player) {
                rootPath.GenericValue = QuickPath.GetDirectoryName(player.Path);
            }
        }

        /// <summary>
        /// Only the initialization callback keeps state; the play and stop callbacks do nothing.
        /// </summary>
        void IPlayerEventHandler.OnInitialized(EzStoryboardPlayer player) {
            this.player = player;
        }

        void IPlayerEventHandler.OnStoryboardPlay() {
        }

        void IPlayerEventHandler.OnStoryboardStop() {
        }
    }
}
