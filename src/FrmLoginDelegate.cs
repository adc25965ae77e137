/*
 * Stops the application's current modal session when the window it delegates for closes.
 */
using AppKit;

using Foundation;

namespace GalroVex
{
	internal class FrmLoginDelegate : NSWindowDelegate
	{
		public override void WillClose(NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}
	}


}
