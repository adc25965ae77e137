/*
 * Vertical scrolling adds the delta divided by four in whole steps, so 7 adds 1 and under 4 adds
 * none, then calls the FrmRxComp window's Sliderchanged.
 */
using System;
namespace GalroVex
{
	public class RCYRxSlider: AppKit.NSSlider
	{
		public RCYRxSlider() : base()
		{

		}

		public RCYRxSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue += ((int)theEvent.ScrollingDeltaY / 4);
			var p = (FrmRxComp)Window;
			p.Sliderchanged(this, new EventArgs());
		}
	}
}
