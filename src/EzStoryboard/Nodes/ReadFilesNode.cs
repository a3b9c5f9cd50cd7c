/*
 * Node that reads the file at RootPath//FileName, publishes only its first line as Content, and
 * then fires Finished. A missing file returns early with no event sent and Content unchanged.
 */
using UnityEngine;
using System.Collections;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("Read Files", "File operations")]
	public class ReadFilesNode : StoryNode
	{
		[NodeMember("RootPath", true)]
		public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);
		
		[NodeMember("FileName", true)]
		public NodeProperty<string> FileName = new NodeProperty<string>(string.Empty);
		
		[NodeMember("Content", true)]
		public NodeResource<string> Content = new NodeResource<string>(string.Empty);

		[NodeMember("Finished", true)]
		public NodeEvent finished = new NodeEvent();

		[NodeMember("Read", true)]
		public void Read() {     
			
			StreamReader scriptReader = null;
			// 检查路径是否存在
			if (!File.Exists(rootPath + "//" + FileName))
			{
				return;
			}
			
			
			// 读取文件
			scriptReader = File.OpenText(rootPath + "//" + FileName);
			string _line;
			System.Collections.ArrayList _al = new System.Collections.ArrayList();
			// Every line is read into the list, but only the first is used below.
			while ((_line = scriptReader.ReadLine()) != null)
			{
				_al.Add(_line);
			}
			
			scriptReader.Close();
			scriptReader.Dispose();

			
			// An empty file yields an empty string rather than null; a file whose first line is
			// hello gives hello.
			Content.GenericValue = _al.Count > 0 ? _al[0].ToString() : string.Empty;
			finished.Send();
		}
	}
}
