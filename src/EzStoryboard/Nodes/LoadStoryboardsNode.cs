/*
 * Node that starts one storyboard player for each path in the list, each on a new GameObject named
 * after its file and set to load and play automatically.
 */
using UnityEngine;
using QuickUtils;
using EzStoryboard.Player;

namespace EzStoryboard.Nodes {
    [StoryNode("Load Storyboards", "Dynamic")]
    public sealed class LoadStoryboardsNode : StoryNode {
        [NodeMember("StoryboardsPath", true)]
        public NodeProperty<string[]> storyboardsPath = new NodeProperty<string[]>(null);

        [NodeMember("Load", true)]
        public void Load() {
            // A null list is a no-op, and an empty list creates nothing.
            if(storyboardsPath.GenericValue == null) {
                return;
            }

            foreach(var path in storyboardsPath.GenericValue) { 
                var go = new GameObject(QuickPath.GetFileName(path));
                // The object stays inactive while the player is configured, so the component's
                // startup callbacks run only on activation, after Path and the auto flags are set.
                go.SetActive(false);

                var player = go.AddComponent<EzStoryboardPlayer>();
                player.Path = path;
                player.AutoLoad = true;
                player.AutoPlay = true;

                go.SetActive(true);
            }
        }
    }
}
