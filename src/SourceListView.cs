/*
 * Declares an outline-view type that adds no members to NSOutlineView.
 */
using AppKit;

namespace MacMBoxExport
{
	public class SourceListView : NSOutlineView
	{
	}
}
