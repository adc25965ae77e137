/*
 * Loads the MMPopup nib with this object as owner, which fills Window, then presents that panel as
 * a sheet over a MainWindow.
 */
using Foundation;
using AppKit;
using GalroVex;

namespace GalroVex
{
	public class MMPopupController : NSObject
	{
		internal MainWindow MW;

		[Export("window")]
		public MMPopup Window
		{
			get;
			set;
		}

		public bool Canceled { get; set; }

		public MMPopupController () 
		{
			NSBundle.LoadNib("MMPopup", this);
		}

		public void ShowSheet(NSWindow inWindow)
		{
			MW = (MainWindow)inWindow;
			NSApplication.SharedApplication.BeginSheet (this.Window, inWindow);
		}
	}
}
