/*
 * Shows one of two views in a preference sheet window based on the selected tab, and presents that
 * window as a sheet. The controller's nib load sets Window through its "window" export, which
 * ShowSheet and CloseSheet then use.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace GalroVex
{
	public class RepChartTabViewDelegate : NSTabViewDelegate
	{
		const string CellIdentifier = "BookChapCell";

		public override bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item)
		{
			return true;
		}

		/// <summary>
		/// The tab view must sit in a RepChartPrefSheet window, or the cast throws. "Chart" and
		/// "Tabelle" both show vwRep, and any other label leaves both views unchanged.
		/// </summary>
		public override void DidSelect(NSTabView tabView, NSTabViewItem item) //ausgewählt
		{
			RepChartPrefSheet ptrWindow = (RepChartPrefSheet)tabView.Window;
			switch (item.Label)
			{
				case "Chart":
					ptrWindow.vwRep.Hidden = false;
					ptrWindow.vwExp.Hidden = true;
					break;
				case "Tabelle":
					ptrWindow.vwRep.Hidden = false;
					ptrWindow.vwExp.Hidden = true;
					break;
				case "Expert":
					ptrWindow.vwRep.Hidden = true;
					ptrWindow.vwExp.Hidden = false;
					break;
			}
		}
	}

	#region "RepChartPrefSheet Window Controller"
	
	public class RepChartPrefSheetController : NSObject
	{
		[Export("window")]
		public RepChartPrefSheet Window { get; set; }

		public RepChartPrefSheetController ()
		{
			NSBundle.LoadNib("RepChartPrefSheet", this);
		}

		public void ShowSheet(NSWindow inWindow)
		{
			NSApplication.SharedApplication.BeginSheet(this.Window, inWindow);
		}

		public void CloseSheet()
		{
			// The sheet is ended before the window is closed.
			NSApplication.SharedApplication.EndSheet(this.Window);
			Window.Close();
		}
	}

	#endregion
}
