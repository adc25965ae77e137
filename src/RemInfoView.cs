/*
 * Wraps a one-column table in a scroll view that fills the view and starts hidden; both are
 * internal so that other code fills and shows them.
 */
using AppKit;
using CoreGraphics;

namespace GalroVex
{
	// The remedy pane's list of related remedies, filled by RemedyView.
	public class RemInfoView : NSView
	{
		internal NSScrollView sv;
		internal NSTableView tbView;

		public RemInfoView(CGRect rect) : base(rect)
		{
			tbView = new NSTableView { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			// The column is sized once from the starting rect, 20 points narrower: a 300-wide view
			// gives 280.
			tbView.AddColumn(new NSTableColumn("Remedy") { Title = ModLocal.GetLocalString("Remedy"), Width = rect.Width - 20 });
			sv = new NSScrollView(new CGRect(0, 0, rect.Width, rect.Height))
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				HasVerticalScroller = true,
				DocumentView = tbView,
				Hidden = true
			};
			AddSubview(sv);
		}
	}
}
