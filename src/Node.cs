using System;
using System.Collections.Generic;
using Foundation;

namespace MacMBoxExport
{
	/// <summary>
	/// Outline item. It derives from NSObject so NSOutlineView can hand it back as an item.
	/// </summary>
	public class Node : NSObject
	{
		public string Name;
		public string FullName;
		public string root;
		public int fileCount;
		public int State;
		public Node Parent;
		public List<Node> NodeList = new List<Node>();

		public bool HasChildren
		{
			get { return NodeList.Count > 0; }
		}

		public Node()
		{
		}

		/// <summary>
		/// Only text, name, path and count are kept. An empty path makes root fall back to name.
		/// </summary>
		public Node(string text, string name, string path, long id, long parentId, int nodeType, int nodeLevel, int count)
		{
			Name = text;
			FullName = name;
			root = string.IsNullOrEmpty(path) ? name : path;
			fileCount = count;
		}
	}
}
