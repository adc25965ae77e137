using AppKit;
using CoreGraphics;

namespace GalroVex
{
	/// <summary>
	/// The remedy pane's list of related remedies: RemedyView fills tbView (through
	/// RemInfoDelegate) and shows sv; choosing a row opens that remedy.
	/// </summary>
	public class RemInfoView : NSView
	{
		internal NSScrollView sv;
		internal NSTableView tbView;

		public RemInfoView(CGRect rect) : base(rect)
		{
			tbView = new NSTableView { AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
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
