/*
 * Vertical scrolling adds the delta divided by four in whole steps, so 7 adds 1 and under 4 adds
 * none, then calls the frmClip window's sliderchanged.
 */
using System;
namespace GalroVex
{
	public class ClipSlider: AppKit.NSSlider
	{
		public ClipSlider() : base()
		{

		}

		public ClipSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue += ((int) theEvent.ScrollingDeltaY / 4);
			var p = (frmClip) Window;
			p.sliderchanged(this, new EventArgs());
		}
	}
}
