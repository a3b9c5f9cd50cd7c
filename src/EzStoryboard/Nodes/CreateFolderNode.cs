/*
 * Node that makes sure the folder RootPath/FolderName exists, creating any missing parent folders
 * along the way. It then publishes that path in Folder and fires Finished.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("Create Folder", "File operations")]
	public class CreateFolderNode : StoryNode
	{
		[NodeMember("RootPath", true)]
		public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);
		
		[NodeMember("FolderName", true)]
		public NodeProperty<string> FolderName = new NodeProperty<string>(string.Empty);
		
		[NodeMember("Folder", true)]
		public NodeResource<string> Folder = new NodeResource<string>();

		[NodeMember("Finished", true)]
		public NodeEvent finished = new NodeEvent();
		
		[NodeMember("Create", true)]
		public void Create() {
			
			// 检查文件夹是否存在
			if (!Directory.Exists(rootPath + "/" + FolderName))
			{
				Directory.CreateDirectory(rootPath + "/" + FolderName);
			}
			
			// The path is published whether the folder was just created or already existed, e.g.
			// RootPath C:/data and FolderName out give C:/data/out.
			Folder.GenericValue = rootPath + "/" + FolderName;
			finished.Send();
		}
	}
}
