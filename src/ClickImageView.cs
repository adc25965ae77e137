/*
 * Image view that, on a mouse click, passes sImageFile to a new frmImageController and runs that
 * controller's window modally.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Chart;
using Nevron.Nov.DataFormats;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text;
using Nevron.Nov.UI;
using Nevron.Nov.Widgets;

namespace GalroVex
{
	public class ClickImageView : NSImageView
	{
		internal string sImageFile = "";
		public override void MouseDown (AppKit.NSEvent theEvent)
		{
			base.MouseDown (theEvent);

			frmImageController controller = new frmImageController() { sPicture = sImageFile };
			// Blocks until the modal session ends, so the controller is disposed only after its
			// window is done.
			NSApplication.SharedApplication.RunModalForWindow (controller.Window);
			controller.Dispose ();
		}
	}
}
