/*
 * Builds the context menu for a repertory chart window, held in owner, offering information,
 * family members and materia medica for the highlighted remedy. Each handler scans
 * owner.vwRemedies for the first RCRemVertView whose rRem has BHighLight set; when none is
 * highlighted it shows the no-information message and stops. Remedy information and materia medica
 * drive the main window's book outline to the remedy and then miniaturize every repertory chart
 * and clipboard window. Family members looks up the remedy's Sub-Class 2 and runs a modal family
 * window. Each handler that queries the database replaces the shared ModDeclare command and
 * adapter with new ones on ModDeclare.SQLiteConnection1.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Data;

using EventArgs = System.EventArgs;

namespace GalroVex
{
	public class RightClickRepChMenu : NSMenu
	{
		// constructor

		internal FrmRepChart owner;

		public RightClickRepChMenu() : base()
		{
			var A = new NSMenuItem(ModLocal.GetLocalString("Remedy Information"));
			A.Activated += A_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("Family members"));
			A.Activated += B_Activated;
			AddItem(A);

			A = new NSMenuItem(ModLocal.GetLocalString("View materia medica"));
			A.Activated += C_Activated;
			AddItem(A);
		}

		void Initialize()
		{
		}

		// methods

		void A_Activated(object sender, EventArgs e)
		{
			// Only the first highlighted remedy view is used; the loop stops there.
			RCRemedy aRem = null;
			foreach (RCRemVertView v in owner.vwRemedies.Subviews)
			{
				if (v.rRem.BHighLight)
				{
					aRem = v.rRem;
					break;
				}
			}

			if (aRem == null)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("User remedy - no information"), ModLocal.GetLocalString("Vision"));
				return;
			}

			MainWindow window = ModDeclare.mainWindowController.Window;

			// switch to book tab

			if (ModDeclare.nTabCtlIndex != 3)
			{
				// Unless nTabCtlIndex is already 3, tab item 2 is selected, the outline is bound
				// to dsRx and nTabCtlIndex is set to 3. rdv, rhv, sl1, nhMyNote and nhMM are then
				// hidden and rxdv is shown.
				window.TabView1.SelectAt(2);
				window.vwBookView.DataSource = ModDeclare.dsRx;
				window.vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRx);
				ModDeclare.nTabCtlIndex = 3;
				window.rdv.Hidden = true;
				window.rhv.Hidden = true;
				window.sl1.Hidden = true;
				window.sl1.Hidden = true;
				window.nhMyNote.Hidden = true;
				window.nhMM.Hidden = true;
				window.rxdv.Hidden = false;
			}

			// finds selected remedy

			var nRow = ModMain.DSFindvalue(ModDeclare.dsRx, aRem.SRem, "Abbrev");
			// DSFindvalue looks for the remedy's SRem in the Abbrev column of dsRx. On -1 nothing
			// is selected and no window is miniaturized.
			if (nRow != -1)
			{

				// minimise repertory and ClipForm windows

				window.vwBookView.SelectRow(nRow, true);
				window.vwBookView.ScrollRowToVisible(nRow);
				window.Display();

				try
				{
					// Each window loop has its own try, so an exception while miniaturizing
					// repertory charts ends only that loop, and the clipboard windows are still
					// processed.
					foreach (KeyValuePair<int, frmRepChartController> k in ModDeclare.cRepertForm)
					{
						k.Value.Window.Miniaturize(this);
					}
				}
				catch (Exception fe)
				{
					var wm = fe.Message;
				}

				try
				{
					foreach (KeyValuePair<int, FrmClipController> k in ModDeclare.cClipform)
					{
						k.Value.Window.Miniaturize(this);
					}
				}
				catch (Exception fe)
				{
					var wm = fe.Message;
				}
			}
		}

		void B_Activated(object sender, EventArgs e)
		{
			// The chart's controller supplies the remedy count and clipboard Index handed to the
			// family window.
			var controller = (frmRepChartController)owner.WindowController;
			RCRemedy rem = null;
			foreach (RCRemVertView v in owner.vwRemedies.Subviews)
			{
				if (v.rRem.BHighLight)
				{
					rem = v.rRem;
					break;
				}
			}

			if (rem == null)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("User remedy - no information"), ModLocal.GetLocalString("Vision"));
				return;
			}

			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand();
			// Classifications is LEFT joined, but both Sub Class tables are INNER joined, so a
			// remedy missing either sub-class row yields no match. The column names come from
			// sClassText, sSubClass1Name and sSubClass2Name.
			ModDeclare.SQLiteCommand1.CommandText = "SELECT Remedies.*, Remedies.[Sub-Class 2] AS SCN2, Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "] , Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "], [Sub Class 2].[" + ModDeclare.sSubClass2Name + "] FROM ((Remedies LEFT JOIN Classifications ON Remedies.Classification = Classifications.[Class Code]) INNER JOIN [Sub Class 1] ON Remedies.[Sub-Class 1] = [Sub Class 1].[Sub Class 1 Ref]) INNER JOIN [Sub Class 2] ON Remedies.[Sub-Class 2] = [Sub Class 2].[Sub-Class 2 Ref]";

			ModDeclare.SQLiteCommand1.Connection = ModDeclare.SQLiteConnection1;
			var dt = new DataTable("R");

			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dt);
			var dv = new DataView(dt)
			{
				RowFilter = "Abbreviation='" + rem.SRem + "'"
			};

			// Stays 0 when no row has the remedy's abbreviation.
			var intSCN2 = 0;
			if (dv.Count > 0)
			{
				intSCN2 = Convert.ToInt16(dv[0]["SCN2"]);
			}

			// The remedy, the chart's remedy count, its clipboard Index and intSCN2 are all
			// assigned before FrmFamilyLoad runs.
			var fam = new frmFamilyController();

			fam.Window.rRemedy = rem;
			fam.Window.nRemCount = Convert.ToInt16(controller.aRx.Count);
			fam.Window.clipindex = controller.Index;
			fam.Window.fPrevRepert = this;
			fam.Window.intSCN2 = intSCN2;
			fam.Window.FrmFamilyLoad();

			// RunModalForWindow blocks until the modal session ends, so StopModal and the two
			// Close calls run only after the family window is dismissed.
			NSApplication.SharedApplication.RunModalForWindow(fam.Window);
			NSApplication.SharedApplication.StopModal();

			fam.Window.Close();
			fam.Close();
		}

		void C_Activated(object sender, EventArgs e)
		{
			RCRemedy aRem = null;
			foreach (RCRemVertView v in owner.vwRemedies.Subviews)
			{
				if (v.rRem.BHighLight)
				{
					aRem = v.rRem;
					break;
				}
			}

			if (aRem == null)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("User remedy - no information"), ModLocal.GetLocalString("Vision"));
				return;
			}

			// sRemedy and a lngPos list holding a single RxHyperLink for the remedy are prepared
			// before MatMedLink(true) is called.
			ModDeclare.sRemedy = aRem.SRem;

			if ((ModDeclare.lngPos == null))
			{
				ModDeclare.lngPos = new List<RxHyperLink>();
			}
			else
			{
				ModDeclare.lngPos.Clear();
			}

			ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand();

			ModDeclare.SQLiteCommand1.CommandText = "SELECT Remedies.*, Classifications.*, [Sub Class 1].*, [Sub Class 2].*" + " FROM ((Remedies left join [Sub Class 2] ON [Sub Class 2].[Sub-Class 2 Ref] = Remedies.[Sub-Class 2]) left JOIN [Sub Class 1] ON [Sub Class 1].[Sub Class 1 Ref] = Remedies.[Sub-Class 1]) left JOIN Classifications ON Classifications.[Class Code] = Remedies.Classification";
			ModDeclare.SQLiteCommand1.Connection = ModDeclare.SQLiteConnection1;

			var dt = new DataTable("Class");

			ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill(dt);
			var dv = new DataView(dt)
			{
				RowFilter = "Abbreviation='" + aRem.SRem + "'"
			};

			// A remedy absent from Remedies ends here with the same message as above. The
			// LEFT JOINs keep remedies that lack classification data.
			if (dv.Count == 0)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("User remedy - no information"), ModLocal.GetLocalString("Vision"));
				return;
			}
			// The link has an empty rectangle and zero numeric fields. The long and common names
			// pass through NulltoBlank, and the abbreviation through UpperLower.
			ModDeclare.lngPos.Add(new RxHyperLink(new CGRect(0f, 0f, 0f, 0f), 0, ModMain.NulltoBlank(dv[0]["Long_Name"]), ModMain.NulltoBlank(dv[0]["Common Name"]), 0, 0, ModMain.UpperLower(dv[0]["Abbreviation"].ToString())));

			// switch to book outline tab

			var window = ModDeclare.mainWindowController.Window;

			ModMain.MatMedLink(true);

			// The outline is scanned from the top for the first expandable row. That row is
			// expanded, the row after it is selected and scrolled to, the other windows are
			// miniaturized, and the loop stops. If no row is expandable, nothing is selected or
			// miniaturized.
			for (var i = 0; i < window.vwBookView.RowCount; i++)
			{
				var bc = (BookChap)window.vwBookView.ItemAtRow(i);
				if (window.vwBookView.IsExpandable(bc))
				{
					window.vwBookView.ExpandItem(bc);
					bc = (BookChap)window.vwBookView.ItemAtRow(i + 1);
					window.vwBookView.SelectRow(window.vwBookView.RowForItem(bc), true);
					window.vwBookView.ScrollRowToVisible(window.vwBookView.RowForItem(bc));
					// When the selected item has a parent, the parent's row is scrolled to last;
					// otherwise the selected row is scrolled to again.
					if (bc.bcParent != null)
					{
						window.vwBookView.ScrollRowToVisible(window.vwBookView.RowForItem(bc.bcParent));
					}
					else
					{
						window.vwBookView.ScrollRowToVisible(window.vwBookView.RowForItem(bc));
					}

					try
					{
						foreach (KeyValuePair<int, frmRepChartController> k in ModDeclare.cRepertForm)
						{
							k.Value.Window.Miniaturize(this);
						}
					}
					catch (Exception fe)
					{
						string wm = fe.Message;
					}
					try
					{
						foreach (KeyValuePair<int, FrmClipController> k in ModDeclare.cClipform)
						{
							k.Value.Window.Miniaturize(this);
						}
					}
					catch (Exception fe)
					{
						string wm = fe.Message;
					}

					break;
				}
			}
		}

	}
}
