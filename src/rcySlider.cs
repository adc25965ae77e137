/*
 * Vertical scrolling adds the delta divided by four in whole steps, so 7 adds 1 and under 4 adds
 * none, then calls the FrmRepChart window's Sliderchanged.
 */
using System;
using CoreGraphics;
using AppKit;
namespace GalroVex
{
	public class RCYSlider: AppKit.NSSlider
	{
		public RCYSlider() : base()
		{

		}

		public RCYSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue += ((int)theEvent.ScrollingDeltaY / 4);
			var p = (FrmRepChart)Window;
			p.Sliderchanged(this, new EventArgs());
		}
	}
}
