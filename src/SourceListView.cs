using System;
using AppKit;
using Foundation;

namespace MacMBoxExport
{
	public class SourceListView : NSOutlineView
	{
		public SourceListView()
		{
		}
	}
}
