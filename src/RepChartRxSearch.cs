/*
 * A sheet panel takes a remedy abbreviation prefix, finds the first matching entry in the owner
 * chart's remedy list, highlights it and moves the owner's slider to that index. On a match it
 * reads the Families, Generals and Remedies tables through the shared SQLite connection. It stores
 * the remedy's names in ModDeclare.lngPos and shows them in the owner's TRxName field. A search
 * runs from the Search button or from keys in the panel or its text field, and ends the sheet
 * afterwards. RepChartRxSearchController loads the nib and begins or ends the sheet.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Data;
using GalroVex;
using Mono.Data.Sqlite;

namespace GalroVex
{
	[Register ("RepChartRxSearch")]
	public class RepChartRxSearch : NSPanel
	{
		/// <summary>
		/// Must be assigned before any search or close, since RemedySearchPart and
		/// BtnClose_Activated both call into it.
		/// </summary>
		internal FrmRepChart owner;
		RxSearchTextField txtRem;

		#region Constructors

		// Called when created from unmanaged code
		public RepChartRxSearch (nint handle) : base (handle)
		{
			Initialize ();
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public RepChartRxSearch (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		// Shared initialization code
		void Initialize ()
		{
		}

		#endregion

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			// The input field is built in code, so the nib needs no outlet for it.
			txtRem = new RxSearchTextField (new CGRect (40, 60, 240, 32));
			ContentView.AddSubview (txtRem);

			var BtnClose = new NSButton (new CGRect (200, 0, 100, 32)) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Close")
			};
			BtnClose.Activated += BtnClose_Activated;
			ContentView.AddSubview (BtnClose);

			var btnApply = new NSButton (new CGRect (100, 0, 100, 32)) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Search")
			};
			btnApply.Activated += BtnApply_Activated;
			ContentView.AddSubview (btnApply);

			ModMain.SetLocalText (this);
		}

		public override void KeyDown (NSEvent theEvent)
		{
			// Escape (53), or Command with key code 13, closes the panel; keypad Enter (76) runs
			// the search and keeps the sheet logic in BtnApply_Activated.
			if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13)) {
				BtnClose_Activated (new object (), new EventArgs ());
				return;
			}

			if (theEvent.KeyCode == 76) {
				BtnApply_Activated (new object (), new EventArgs ());
			}
		}


		private void RemedySearchPart (string sRxName)
		{
			int i;
			int j;
			int totSymFound;
			int newval;

			// With no remedy list the method returns early and leaves the slider and highlights
			// untouched.
			var aRx = ((frmRepChartController)owner.WindowController).aRx;
			if (aRx == null) {
				return;
			}

			var targetLen = sRxName.Length;
			newval = 0;

			// All highlights are cleared first, so at most one entry stays highlighted after the
			// search.
			for (j = 0; j < aRx.Count; j++) {
				aRx [j].BHighLight = false;
			}
			owner.TRxName.StringValue = "";
			for (i = 0; i < aRx.Count; i++) {
				// Matching is a case-insensitive prefix test, so "ars" matches "Ars-i". An empty
				// search string matches the first entry.
				if (aRx [i].SRem.Length > targetLen - 1 && aRx [i].SRem.StartsWith (sRxName, StringComparison.OrdinalIgnoreCase)) {

					// The index is clamped to the slider's range: a match at 120 with MaxValue 100
					// gives 100.
					if (owner.sl2.MaxValue >= i) {
						newval = i;
					} else {
						newval = (int)owner.sl2.MaxValue;
					}

					ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT * FROM Families", ModDeclare.SQLiteConnection1);
					string frstr, genstr;

					DataTable dt1 = new DataTable ();
					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill (dt1);
					DataView ordDV1 = new DataView (dt1);
					// Sorting by code lets Find look a code up in this view.
					ordDV1.Sort = "Family Code";

					ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT * FROM Generals", ModDeclare.SQLiteConnection1);
					DataTable dt2 = new DataTable ();
					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill (dt2);
					DataView ordDV2 = new DataView (dt2);
					ordDV2.Sort = "Generals Code";

					genstr = "";
					aRx [i].BHighLight = true;
					frstr = aRx [i].SRem;
					ModDeclare.SQLiteCommand1 = new SqliteCommand ("SELECT Remedies.*, Remedies.[Sub-Class 2] AS SCN2, " + "Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "] , " + "Classifications.[" + ModDeclare.sClassText + "], [Sub Class 1].[" + ModDeclare.sSubClass1Name + "], [Sub Class 2].[" + ModDeclare.sSubClass2Name + "] FROM ((Remedies LEFT JOIN Classifications ON Remedies.Classification = Classifications.[Class Code]) INNER JOIN [Sub Class 1] ON Remedies.[Sub-Class 1] = [Sub Class 1].[Sub Class 1 Ref]) INNER JOIN [Sub Class 2] ON Remedies.[Sub-Class 2] = [Sub Class 2].[Sub-Class 2 Ref]", ModDeclare.SQLiteConnection1);

					DataTable dt3 = new DataTable ();
					ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill (dt3);
					DataView ordDV3 = new DataView (dt3);
					// Single quotes are doubled so an abbreviation containing one stays a valid
					// filter literal.
					ordDV3.RowFilter = "Abbreviation='" + frstr.Replace ("'", "''") + "'";
					if (ordDV3.Count > 0) {
						var buf1 = new List<RxHyperLink> {
							new RxHyperLink (
								new CGRect (0, 0, 0, 0), 
								0, 
								ModMain.NulltoBlank (ordDV3 [0] ["Long_Name"]), 
								ModMain.NulltoBlank (ordDV3 [0] ["Common Name"]), 
								0, 
								0, 
								ModMain.UpperLower (ordDV3 [0] ["Abbreviation"].ToString ())
							)
						};
						ModDeclare.lngPos = buf1;
						var tmpval = (long)ordDV3 [0] ["Remedy_Number"];

						// The text starts from the sub-class 2 column when it is not null,
						// otherwise from column 2 of the row.
						if (!Convert.IsDBNull (ordDV3 [0] [ModDeclare.sSubClass2Name])) {
							genstr = ordDV3 [0] [ModDeclare.sSubClass2Name].ToString ();
						} else {
							genstr = ordDV3 [0] [2].ToString ();
						}

						int idx;
						int dbline;
						for (dbline = 0; dbline < ordDV3.Count; dbline++) {
							// This loop reuses i. The outer search breaks right after this block,
							// so its index is no longer needed, and newval already holds it.
							for (i = 1; i <= ModDeclare.nCntGenerals; i++) {
								if (!Convert.IsDBNull (ordDV3 [dbline] ["General_" + i.ToString ()])) {
									// Only codes greater than 1 are looked up. Codes not found in
									// the sorted view (Find returns -1) are skipped.
									if ((long)ordDV3 [dbline] ["General_" + i.ToString ()] > 1) {
										idx = ordDV2.Find (ordDV3 [dbline] ["General_" + i.ToString ()]);
										if (idx > -1) {
											genstr = genstr + ", " + ordDV2 [idx] [ModDeclare.sGeneralsText].ToString ();
										}
									}
								}
							}

							for (i = 1; i <= ModDeclare.nCntFamilies; i++) {
								if (!Convert.IsDBNull (ordDV3 [dbline] ["Family_" + i.ToString ()])) {
									if ((long)ordDV3 [dbline] ["Family_" + i.ToString ()] > 1) {
										idx = ordDV1.Find (ordDV3 [dbline] ["Family_" + i.ToString ()]);
										if (idx > -1) {
											genstr = genstr + ", " + ordDV1 [idx] [ModDeclare.sFamilyText].ToString ();
										}
									}
								}
							}
						}

						owner.TRxName.StringValue = ModDeclare.lngPos [0].sLongName + "; " + ModDeclare.lngPos [0].sCommonName;
					} else { // empty
						// Without a database row, the shared lngPos list is emptied and the name
						// field is left blank.
						ModDeclare.lngPos.Clear ();
						genstr = "";
						owner.TRxName.StringValue = "";
					}

					totSymFound = 0;
					for (j = 0; j < aRx.Count; j++) {
						if (aRx [j].BHighLight) {
							totSymFound++;
						}
					}

					// Only the first match is used.
					break;
				}
			}

			if (newval < 0) {
				newval = 0;
			}

			// If nothing matched, newval is still 0 and the slider moves to the start.
			owner.sl2.IntValue = newval;
			owner.Sliderchanged (owner.sl2, new EventArgs ());
		}

		/// <summary>
		/// Search then close: the owner's Sliderchanged runs twice, once from the search and once
		/// from the close.
		/// </summary>
		internal void BtnApply_Activated (object sender, EventArgs e)
		{
			RemedySearchPart (txtRem.StringValue);
			BtnClose_Activated (sender, e);
		}

		internal void BtnClose_Activated (object sender, EventArgs e)
		{
			// The sheet is ended before the panel is closed, and the owner is then told to
			// refresh.
			NSApplication.SharedApplication.EndSheet (this);
			Close ();

			owner.Sliderchanged (new NSSlider (), new EventArgs ());
		}

		[Outlet]
		private RepChartRxSearch window { get; set; }
	}

	public class RxSearchTextField : NSTextField
	{
		public RxSearchTextField () : base ()
		{
		}
		public RxSearchTextField (CGRect rect) : base (rect)
		{
			// Accepts file-name drags as well as typed text.
			RegisterForDraggedTypes (new string [] { "NSFilenamesPboardType" });
		}

		public override void KeyUp (NSEvent theEvent)
		{
			// Assumes the field sits inside a RepChartRxSearch panel. The cast throws if it does
			// not.
			var mainWindow = (RepChartRxSearch)Window;

			if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag (NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13)) {
				mainWindow.BtnClose_Activated (new object (), new EventArgs ());
				return;
			}

			// Return (36) or keypad Enter (76) runs the search.
			if (theEvent.KeyCode == 76 || theEvent.KeyCode == 36) {
				mainWindow.BtnApply_Activated (new object (), new EventArgs ());
			}
		}
	}

	public class RepChartRxSearchController : NSObject
	{
		#region Constructors
		public RepChartRxSearchController () : base ()
		{
			// Loading the nib with this object as owner fills Window through the exported "window"
			// outlet.
			NSBundle.LoadNib ("RepChartRxSearch", this);
		}
		#endregion
		#region Strongly typed window accessor
		[Export ("window")]
		public RepChartRxSearch Window { get; set; }
		#endregion

		public void ShowSheet (NSWindow inWindow)
		{
			// Window must already be set by the nib load, and inWindow is the parent the sheet
			// attaches to.
			NSApplication.SharedApplication.BeginSheet (Window, inWindow);
		}

		public void CloseSheet ()
		{
			NSApplication.SharedApplication.EndSheet (Window);
			Window.Close ();
		}
	}
}
