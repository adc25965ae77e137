using Foundation;
using AppKit;

namespace GalroVex {
	/// <summary>
	/// Class that shows the preference sheet for repetitive characteristics view
	/// </summary>
	public class RepChPrefSheetController : NSObject {
		#region Computed Properties
		/// <summary>
		/// Bound by the nib as its "window" outlet; stays null until LoadNib has run.
		/// </summary>
		[Export("window")]
		public RepChPrefSheet Window { get; set; }
		#endregion

		#region Constructors
		public RepChPrefSheetController () {
			// Loads the nib with this object as owner so the Window outlet gets connected.
			NSBundle.LoadNib("RepChPrefSheet", this);
		}
		#endregion

		#region Public Methods
		public void ShowSheet(NSWindow inWindow) { NSApplication.SharedApplication.BeginSheet(Window, inWindow); }
		#endregion
	}
}
