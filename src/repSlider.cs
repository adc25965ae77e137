/*
 * Vertical scrolling adds the delta divided by 100 in whole steps, so 250 adds 2 and under 100
 * adds none. The MainWindow's Sliderchanged is called either way.
 */
using System;
namespace GalroVex
{
	public class RepSlider: AppKit.NSSlider
	{
		public RepSlider() : base()
		{

		}

		public RepSlider(CoreGraphics.CGRect rect) : base(rect)
		{
		}

		public override void ScrollWheel(AppKit.NSEvent theEvent)
		{
			this.IntValue += ((int) theEvent.ScrollingDeltaY / 100);
			var p = (MainWindow) Window;
			p.Sliderchanged(this, new EventArgs());
		}
	}
}
