/*
 * Node that counts the files directly inside a folder, leaving out subfolders and their contents,
 * and stores the count; a missing folder throws and leaves Count unchanged.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("Get Files Number", "File operations")]
	public class GetFilesNumberNode : StoryNode
	{
		[NodeMember("path", true)]
		public NodeProperty<string> path = new NodeProperty<string>(string.Empty);
		
		[NodeMember("Count", true)]
		public NodeResource<int> count = new NodeResource<int>();
		
		[NodeMember("Get", true)]
		public void Get() {
			string[] paths=Directory.GetFiles(path);
			count.GenericValue=paths.Length;
		}
	}
}
