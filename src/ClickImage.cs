/*
 * An image view that, on mouse release, opens the image at sFilename in a new image window with a
 * view-only title and runs that window modally.
 */
using AppKit;
using Foundation;

namespace GalroVex
{
	internal class ClickImage : NSImageView
	{
		internal string sFilename;

		public override void MouseUp(NSEvent theEvent)
		{
			base.MouseUp(theEvent);
			frmCVImgController f = new frmCVImgController();
			ModGlobal.DisplayImage(f.Window.Image1, sFilename);
			f.Window.Title = ModLocal.GetLocalString("View only of Repertorisation chart");
			NSApplication.SharedApplication.RunModalForWindow(f.Window);
		}
	}
}
