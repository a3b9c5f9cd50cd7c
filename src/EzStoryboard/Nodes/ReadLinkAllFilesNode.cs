/*
 * Node that joins the first line of every file directly in RootPath, with no separator, into
 * Content and then fires Finished.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("ReadLink AllFiles", "File operations")]
	public class ReadLinkAllFilesNode : StoryNode
	{
		[NodeMember("RootPath", true)]
		public NodeProperty<string> rootPath = new NodeProperty<string>(string.Empty);
		
		[NodeMember("Content", true)]
		public NodeResource<string> Content = new NodeResource<string>();
		
		[NodeMember("Finished", true)]
		public NodeEvent finished = new NodeEvent();

		[NodeMember("Read", true)]
		public void Read() {     
			DirectoryInfo folder=new DirectoryInfo(rootPath);
			string mString=string.Empty;
			foreach(FileInfo files in folder.GetFiles()) {
				using(StreamReader reader=new StreamReader(files.FullName)) {
					// ReadLine returns null for an empty file, and adding null to a string adds
					// nothing; files whose first lines are ab and cd give abcd, in the order
					// GetFiles returns them.
					mString+= reader.ReadLine();
				}
				
			}
			
			Content.GenericValue=mString.ToString();
			finished.Send();
		}
	}
}
