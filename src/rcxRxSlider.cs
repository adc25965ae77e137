/*
 * Horizontal scrolling subtracts the delta divided by four in whole steps, so 9 subtracts 2, then
 * calls the FrmRxComp window's Sliderchanged.
 */
using System;
namespace GalroVex
{
	public class RCXRxSlider: AppKit.NSSlider
	{
		public RCXRxSlider() : base()
		{

		}

		public RCXRxSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue -= ((int)theEvent.ScrollingDeltaX / 4);
			var p = (FrmRxComp)Window;
			p.Sliderchanged(this, new EventArgs());
		}
	}
}
