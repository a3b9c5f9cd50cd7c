/*
 * Node that writes Content as a single line to RootPath/FileName, creating the folder first if
 * needed. It then publishes the written path in Files and fires Finished, and any existing file of
 * that name is overwritten.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("Create Files", "File operations")]
	public class CreateFilesNode : StoryNode
	{
		[NodeMember("RootPath", true)]
		public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);

		[NodeMember("FileName", true)]
		public NodeProperty<string> FileName = new NodeProperty<string>(string.Empty);

		[NodeMember("Content", true)]
		public NodeProperty<string> Content = new NodeProperty<string>("0");
		
		[NodeMember("Files", true)]
		public NodeResource<string> files = new NodeResource<string>();

		[NodeMember("Finished", true)]
		public NodeEvent finished = new NodeEvent();
		
		[NodeMember("Create", true)]
		public void Create() {           
			//Writing a file
			StreamWriter writet;
			FileInfo t = new FileInfo(rootPath + "/" + FileName);
			
			// 检查文件夹是否存在
			if (!Directory.Exists(rootPath))
			{
				Directory.CreateDirectory(rootPath);
			}
			
			// CreateText truncates an existing file, so both branches start from empty content.
			if (!t.Exists)
			{
				writet = t.CreateText();
			}
			else
			{
				writet = t.CreateText();
			}
			
			
			// Force a line to be written on the individual lines
			writet.WriteLine(Content);
			// Close flushes the buffered line to disk before the path is published to later nodes.
			writet.Close();
			writet.Dispose();
			
			// Files holds the same joined path used for writing, e.g. RootPath C:/data and
			// FileName a.txt give C:/data/a.txt.
			files.GenericValue = rootPath + "/" + FileName;
			finished.Send();
		}
	}
}
