/*
 * Node that checks whether any file directly inside a folder has a given name, ignoring its
 * extension. It stores the answer in the result resource and fires one of two events depending on
 * it.
 */
using UnityEngine;
using EzStoryboard;
using QuickUtils;
using System.IO;

namespace EzStoryboard.Nodes {
	[StoryNode("Files Name分支", "File operations")]
	public class CompareFilesNameNode : StoryNode
	{
		[NodeMember("path", true)]
		public NodeProperty<string> path = new NodeProperty<string>(string.Empty);
		
		[NodeMember("name", true)]
		public NodeProperty<string> name = new NodeProperty<string>(string.Empty);
		
		[NodeMember("结果", false)]
		public NodeResource<bool> r = new NodeResource<bool>(false);
		
		[NodeMember("相等时", true)]
		public NodeEvent e1 = new NodeEvent();


		[NodeMember("不相等时", true)]
		public NodeEvent e2 = new NodeEvent();
		
		[NodeMember("Do", true)]
		public void Do() {
			// Reset first so that a match from an earlier run does not carry over into this one.
			r.GenericValue=false;
			string[] paths=Directory.GetFiles(path);
			foreach(string p in paths) {
				// The extension is dropped before comparing, so a file report.txt matches a name
				// of report; the loop keeps going after a match.
				if(Path.GetFileNameWithoutExtension(p).Equals(name)) {
					r.GenericValue=true;
				}
			}

			// e1 fires when a match was found and e2 otherwise, so exactly one of them fires per
			// call.
			if(r.GenericValue) {
				e1.Send();
			} else {
				e2.Send();
			}
		}
	}
}
