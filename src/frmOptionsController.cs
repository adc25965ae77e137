/*
 * Runs the options window. OptionsDelegate shows the panels that match the selected tab. When the
 * window closes, ODelegate ends its modal session and copies three exclusion lists from the
 * window's data sources into ModDeclare. Each main tab shows at most one of pnlDisplay, tbBO,
 * pnlExpert or the pair of author tables, and hides the rest. The Repertories and Mat Med tabs
 * switch pairs of scroll views and check boxes instead. frmOptionsController only loads the window
 * from the frmOptions nib.
 */
using System;
using AppKit;
using Foundation;
using GalroVex;

namespace GalroVex
{
	#region TabViewDelegate

	public class OptionsDelegate : NSTabViewDelegate
	{
		private const string CellIdentifier = "Cell";

		public override bool ShouldSelectTabViewItem (NSTabView tabView, NSTabViewItem item)
		{
			return true;
		}

		public override void DidSelect (NSTabView tabView, NSTabViewItem item)
		{
			FrmOptions f = (FrmOptions)tabView.Window;

			// tabView.Window is null while the tab view is not in a window, and nothing is toggled
			// then.
			if (f == null) {
				return;
			}

			// The tab's label is matched in English, whatever language it is shown in.
			switch (ModLocal.GetLocalString(item.Label, 1)) {
			case ("Display"):
				f.pnlExpert.Hidden= true;
				f.pnlDisplay.Hidden = false;
				f.tbBO.Hidden = true;
				f.svAu1.Hidden = true;
				f.svAu2.Hidden = true;
				break;
			// Font and Noise hide all five panels.
			case ("Font"):
				f.pnlExpert.Hidden = true;
				f.pnlDisplay.Hidden = true;
				f.tbBO.Hidden = true;
				f.svAu1.Hidden = true;
				f.svAu2.Hidden = true;
				break;
			case ("Book order"):
				f.pnlExpert.Hidden= true;
				f.pnlDisplay.Hidden = true;
				f.tbBO.Hidden = false;
				f.svAu1.Hidden = true;
				f.svAu2.Hidden = true;
				break;
			case ("Authors"):
				f.pnlExpert.Hidden= true;
				f.pnlDisplay.Hidden = true;
				f.tbBO.Hidden = true;
				f.svAu1.Hidden = false;
				f.svAu2.Hidden = false;
				break;
			case ("Expert"):
				f.pnlExpert.Hidden = false;
				f.pnlDisplay.Hidden = true;
				f.tbBO.Hidden = true;
				f.svAu1.Hidden = true;
				f.svAu2.Hidden = true;
				break;
			case ("Noise"):
				f.pnlExpert.Hidden= true;
				f.pnlDisplay.Hidden = true;
				f.tbBO.Hidden = true;
				f.svAu1.Hidden = true;
				f.svAu2.Hidden = true;
				break;
			// These three tabs leave the five panels untouched. svBO1-2 and chb1 belong to
			// Repertories, svBO3-4 and chb2 to Mat Med (browse), and svBO5-6 and chb3 to Mat Med
			// (search).
			case ("Repertories"):
				f.svBO1.Hidden = false;
				f.svBO2.Hidden = false;
				f.svBO3.Hidden = true;
				f.svBO4.Hidden = true;
				f.svBO5.Hidden = true;
				f.svBO6.Hidden = true;
				f.chb1.Hidden = false;
				f.chb2.Hidden = true;
				f.chb3.Hidden = true;
				break;
			case ("Mat Med (browse)"):
				f.svBO1.Hidden = true;
				f.svBO2.Hidden = true;
				f.svBO3.Hidden = false;
				f.svBO4.Hidden = false;
				f.svBO5.Hidden = true;
				f.svBO6.Hidden = true;
				f.chb1.Hidden = true;
				f.chb2.Hidden = false;
				f.chb3.Hidden = true;
				break;
			case ("Mat Med (search)"):
				f.svBO1.Hidden = true;
				f.svBO2.Hidden = true;
				f.svBO3.Hidden = true;
				f.svBO4.Hidden = true;
				f.svBO5.Hidden = false;
				f.svBO6.Hidden = false;
				f.chb1.Hidden = true;
				f.chb2.Hidden = true;
				f.chb3.Hidden = false;
				break;
			}
		}

	}
	#endregion
	
	#region WindowController

	public class frmOptionsController : NSWindowController
	{
		#region Constructors

		// Called when created from unmanaged code
		public frmOptionsController (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmOptionsController (NSCoder coder) : base (coder)
		{
		}
		
		// Call to load from the XIB/NIB file
		public frmOptionsController () : base ("frmOptions")
		{
		}
		#endregion

		//strongly typed window accessor
		public new FrmOptions Window
		{
			get { return (FrmOptions)base.Window; }
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
		}

	}

	internal class ODelegate : NSWindowDelegate
	{
		public override void WillClose (Foundation.NSNotification notification)
		{
			
			NSApplication.SharedApplication.StopModal ();
			
			FrmOptions f = (FrmOptions)notification.Object;

			// Each list is cleared before refilling. It ends up holding exactly the names in its
			// data source, in list order and including duplicates.
			ModDeclare.asRepExcl.Clear ();
			foreach (XRefList X in f.dsBkEx.XRL) {
				ModDeclare.asRepExcl.Add (X.SName);
			}
			ModDeclare.asMMExcl.Clear ();
			foreach (XRefList X in f.dsMMEx.XRL) {
				ModDeclare.asMMExcl.Add (X.SName);
			}
			ModDeclare.asMMSrchExcl.Clear ();
			foreach (XRefList X in f.dsMMSEx.XRL) {
				ModDeclare.asMMSrchExcl.Add (X.SName);
			}
		}
	}

	#endregion
}
