/*
 * Draws a tile with a caption field along its bottom and an image above it. Clicking toggles
 * bSelected, which FrmMultiMedia reads when deleting.
 */
using CoreGraphics;
using AppKit;

namespace GalroVex
{
	public class SelectImage : NSView
	{
		internal NSImageView iv;
		internal NSTextField tf;
		internal int nImage;
		internal bool bSelected = false;

		public SelectImage(CGRect rect, string sCaption, NSImage im, int nVal)
		{
			this.Frame = rect;
			var rc = new CGRect(0, 0, this.Frame.Width, 24);
			tf = new NSTextField(rc)
			{
				Editable = false,
				StringValue = sCaption,
			};
			AddSubview(tf);

			//_- Initialize image ====================
			rc = new CGRect(5, 25, Frame.Width - 10, Frame.Height - 30);
			iv = new NSImageView(rc) { Image = im, ImageScaling = NSImageScale.ProportionallyUpOrDown };
			AddSubview(iv);

			nImage = nVal;
		}

		public override void MouseDown(NSEvent theEvent)
		{
			bSelected = !bSelected;

			if (bSelected)
			{
				tf.BackgroundColor = NSColor.Yellow;
			}
			else

			{
				tf.BackgroundColor = NSColor.Gray;
			}
		}

	}
}
