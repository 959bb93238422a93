/*
 * Feeds an outline view from a tree of Node objects held in RootNode. At the top level the root
 * itself is the single item, and it appears only when it has children. Below that, each Node's
 * NodeList gives its children in order. Any exception, such as a null item or one that is not a
 * Node, is logged and answered with zero, null or false.
 */
using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	public class Tab2TableDataSource : NSOutlineViewDataSource
	{
		public Node RootNode;

		public Tab2TableDataSource(Node rootNode)
		{
			RootNode = rootNode;
		}

		public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
		{
			try
			{
				if (item == null)
				{
					return (RootNode != null && RootNode.HasChildren) ? 1 : 0;
				}
				return ((Node)item).NodeList.Count;
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TDS.GetChildrenCount");
				return 0;
			}
		}

		public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
		{
			try
			{
				if (item == null)
				{
					return RootNode;
				}
				return ((Node)item).NodeList[(int)childIndex];
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TDS.GetChild");
				return null;
			}
		}

		public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
		{
			try
			{
				return ((Node)item).HasChildren;
			}
			catch (Exception exp)
			{
				string exceptError = string.Format("{0} exception caught", exp);
				Log.WriteErrorLog(" " + exceptError + " in T2TDS.ItemExpandable");
				return false;
			}
		}
	}
}
