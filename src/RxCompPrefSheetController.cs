/*
 * Loads the RxCompPrefSheet nib with this object as its owner, which fills Window, then shows that
 * panel as a sheet on a given window and ends it.
 */
using Foundation;
using AppKit;

namespace GalroVex
{
	[Register ("RxCompPrefSheetController")]
	public class RxCompPrefSheetController : NSObject
	{
        [Export("window")]
        public RxCompPrefSheet Window { get; set; }

        public RxCompPrefSheetController ()
		{
            NSBundle.LoadNib("RxCompPrefSheet", this);
        }

		public void ShowSheet (NSWindow inWindow)
		{
            NSApplication.SharedApplication.BeginSheet(Window, inWindow);
		}

		public void CloseSheet ()
		{
            NSApplication.SharedApplication.EndSheet(Window);
            Window.Close();
        }
	}
}
