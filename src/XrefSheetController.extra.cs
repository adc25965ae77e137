/*
 * Loads the XrefSheet nib with itself as owner, then shows Window as a sheet on a given window or
 * ends the sheet and closes it.
 */
using AppKit;
using Foundation;

namespace GalroVex
{
	public class XrefSheetController : NSObject
	{
		[Export ("window")]
		public XrefSheet Window { get; set; }

		#region Constructors

        public XrefSheetController()
		{
            NSBundle.LoadNib("XrefSheet", this);
		}

		#endregion

		public void ShowSheet(NSWindow inWindow)
		{
            NSApplication.SharedApplication.BeginSheet(this.Window as NSWindow,inWindow);
        }

        public void CloseSheet()
        {
            NSApplication.SharedApplication.EndSheet(this.Window);
            (this.Window).Close();
        }
	}
}
