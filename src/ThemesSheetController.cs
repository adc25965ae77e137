/*
 * Loads the ThemesSheet nib with itself as owner, which fills Window through the exported window
 * outlet. It then shows that panel as a sheet on a MainWindow and ends it on request.
 */
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	public class ThemesSheetController : NSObject
	{
		[Export("window")]
		public ThemesSheet Window { get; set; }

		public bool Canceled { get; set; }

		internal MainWindow MW;

		public ThemesSheetController()
		{
			NSBundle.LoadNib("ThemesSheet", this);
		}

		public void ShowSheet(NSWindow inWindow)
		{
			MW = (MainWindow)inWindow;
			NSApplication.SharedApplication.BeginSheet(Window, inWindow);
		}

		public void CloseSheet()
		{
			NSApplication.SharedApplication.EndSheet(Window);
			Window.Close();
		}
	} 
}
