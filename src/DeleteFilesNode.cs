/*
 * Storyboard node that deletes every file in the RootPath folder whose name matches Pattern, then
 * fires Finished.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

[StoryNode("Delete Files","File operations")]
public sealed class DeleteFilesNode : StoryNode {
	
	[NodeMember("RootPath", true)]
	public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);
	
	[NodeMember("Pattern", true)]
	public NodeProperty<string> extension = new NodeProperty<string>("*.*");
	
	[NodeMember("Finished", true)]
	public NodeEvent finished = new NodeEvent();
	
	[NodeMember("Delete", true)]
	public void Delete() {
		DirectoryInfo folder=new DirectoryInfo(rootPath);
		// GetFiles with only a pattern lists the top folder alone, so subfolders are left
		// untouched; with the default *.* every file there is removed, and a missing folder throws
		// before Finished is sent.
		foreach(FileInfo files in folder.GetFiles(extension)) {
			files.Delete();
		}
		
		finished.Send();
	}
}
