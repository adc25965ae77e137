using Foundation;
using AppKit;

namespace GalroVex
{
	// Opens the preferences sheet (LoginSheet) from its nib.
	public class LoginSheetController : NSObject
	{
		[Export("window")]
		public LoginSheet Window { get; set; }

		public LoginSheetController ()
		{
			NSBundle.LoadNib("LoginSheet", this);
		}

		public void ShowSheet(NSWindow inWindow)
		{
			NSApplication.SharedApplication.BeginSheet(Window, inWindow);
		}
	}
}
