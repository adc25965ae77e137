/*
 * Keeps the search window and the main window in step. Choosing a search tab selects the main
 * window's tab at the matching position, shows only the result view for that kind, and records the
 * kind in ModDeclare.srchIndex (1–4), which MainTabViewDelegate reads when the search tab is
 * shown.
 */
using System;
using Foundation;
using AppKit;

namespace GalroVex
{
	public class SearchTabViewDelegate : NSTabViewDelegate
	{
		const string CellIdentifier = "BookChapCell";

		public override bool ShouldSelectTabViewItem(NSTabView tabView, NSTabViewItem item)
		{
			return true;
		}

		public override void DidSelect(NSTabView tabView, NSTabViewItem item)
		{
			FrmSearch window = (FrmSearch)tabView.Window;
			MainWindow window2 = ModDeclare.mainWindowController.Window;
			// Labels are lowercased before matching, so case differences do not matter. A label
			// that matches no case changes nothing.
			switch(item.Label.ToLower())
			{
				case "repertories":
				case "repertorien":
				case "repertori":
					window2.TabView1.SelectAt(0);
					window.vwRep.Hidden = false;
					window.vwMM.Hidden = true;
					window.vwRx.Hidden = true;
					window.Text1.Hidden = false;
					ModDeclare.srchIndex = 1;
					break;

				case "materia medica":
					window2.TabView1.SelectAt(1);
					window.vwRep.Hidden = true;
					window.vwMM.Hidden = false;
					window.vwRx.Hidden = true;
					window.Text1.Hidden = false;
					ModDeclare.srchIndex = 2;
					break;

				case "remedies":
				case "arz:":
				case "arzneien":
				case "mittel":
				case "rimedi":
					window2.TabView1.SelectAt(2);
					window.vwRep.Hidden = true;
					window.vwMM.Hidden = true;
					window.vwRx.Hidden = false;
					// The remedies kind is the only one that hides Text1.
					window.Text1.Hidden = true;
					ModDeclare.srchIndex = 3;
					break;

				case "dictionary":
				case "wörterbuch":
				case "dizionario":
					window2.TabView1.SelectAt(3);
					window.vwRep.Hidden = true;
					window.vwMM.Hidden = true;
					window.vwRx.Hidden = true;
					window.Text1.Hidden = false;
					ModDeclare.srchIndex = 4;
					break;
			}
		}
	}
}
