using Foundation;
using AppKit;

namespace GalroVex
{
	/// <summary>
	/// TabView delegate that shows the view of the sheet belonging to the selected tab
	/// </summary>
	public class RepChTabViewDelegate : NSTabViewDelegate
	{
		#region Private Constants
		private const string CellIdentifier = "BookChapCell";
		#endregion

		#region Override Methods
		public override bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item) {
			return true;
		}

		/// <summary>
		/// Casts the tab view's window to RepChPrefSheet, so the tab view must sit inside that
		/// sheet or the cast throws.
		/// </summary>
		public override void DidSelect(NSTabView tabView, NSTabViewItem item) {
			RepChPrefSheet sheet = (RepChPrefSheet)tabView.Window;

			// Matches tab labels literally; renaming a tab in the nib silently leaves both views
			// unchanged.
			switch (item.Label) {
				case "Chart":
				case "Tabelle":
					sheet.vwRep.Hidden = false;
					sheet.vwExp.Hidden = true;
					break;

				case "Expert":
					sheet.vwRep.Hidden = true;
					sheet.vwExp.Hidden = false;
					break;
			}
		}
		#endregion
	}
}
