/*
 * Horizontal scrolling subtracts the delta divided by four in whole steps, so 9 subtracts 2, then
 * calls the FrmRepChart window's Sliderchanged.
 */
using System;
using CoreGraphics;
using AppKit;
namespace GalroVex
{
	public class RCXSlider: AppKit.NSSlider
	{
		public RCXSlider() : base()
		{

		}

		public RCXSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue -= ((int)theEvent.ScrollingDeltaX / 4);
			var p = (FrmRepChart)Window;
			p.Sliderchanged(this, new EventArgs());
		}
	}
}
