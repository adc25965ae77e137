/*
 * Loads the UserRemEdit nib with this object as owner so the "window" outlet fills Window, then
 * shows that panel as a sheet on a given window or ends and closes it.
 */
using Foundation;
using AppKit;

namespace GalroVex
{
	public class UserRemEditController : NSObject
	{
		#region Computed Properties
		[Export("window")]
		public UserRemEdit Window { get; set; }
		#endregion
		#region Constructors
		public UserRemEditController()
		{
			NSBundle.LoadNib("UserRemEdit", this);
		}
		
		#endregion
		
		public void ShowSheet(NSWindow inWindow) {
			NSApplication.SharedApplication.BeginSheet(this.Window, inWindow);
		}
		public void CloseSheet()
		{
			NSApplication.SharedApplication.EndSheet(this.Window);
			this.Window.Close();
		}
	}
}
