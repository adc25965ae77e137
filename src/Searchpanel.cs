/*
 * A plain NSView that, after the base drawing, strokes a black rectangle along its Frame.
 */
using CoreGraphics;
using Foundation;
using AppKit;

namespace GalroVex
{
	public class SearchPanel : NSView
	{
		public SearchPanel() 
		{

		}
		public SearchPanel(CGRect rect) : base(rect)
		{
			
		}
		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);
			NSColor.Black.SetStroke();	
			var on = new NSBezierPath();
			on.AppendPathWithRect(Frame);
			on.Stroke();
		}
	}
}
