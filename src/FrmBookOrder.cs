/*
 * Builds a window where the user orders and excludes books in three lists: repertories, materia
 * medica for browsing, and materia medica for searching. AwakeFromNib lays out a three-tab view,
 * six tables in two columns, three "original order" switches and six action buttons, then calls
 * LoadData. LoadData reads the Books table once and fills six AuthorDataSource lists from
 * ModDeclare settings. Each left table shows an ordered list and each right table shows that
 * list's exclusions. The button handlers pick the pair by the selected tab's label, edit the XRL
 * lists in place and reload the table, while the switches write straight back to ModDeclare flags.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Foundation;
using AppKit;
using CoreGraphics;
using Mono.Data.Sqlite;

namespace GalroVex
{
	public partial class FrmBookOrder : NSWindow
	{
		/// <summary>
		/// Ordered repertory list behind tvBO1; each XRefList entry carries the book name in SName
		/// and the Book Code in NIndex.
		/// </summary>
		internal AuthorDataSource dsBk;
		/// <summary>
		/// Excluded repertories behind tvBO2; Exclude copies entries into it from dsBk and Include
		/// removes them.
		/// </summary>
		internal AuthorDataSource dsBkEx;
		/// <summary>
		/// Materia medica browse order behind tvBO3, filtered by file prefix rather than by name.
		/// </summary>
		internal AuthorDataSource dsMM;
		/// <summary>
		/// Browse exclusions behind tvBO4, filled from ModDeclare.asMMExcl.
		/// </summary>
		internal AuthorDataSource dsMMEx;
		/// <summary>
		/// Materia medica search order behind tvBO5; built like dsMM but from the search settings.
		/// </summary>
		internal AuthorDataSource dsMMS;
		/// <summary>
		/// Search exclusions behind tvBO6, filled from ModDeclare.asMMSrchExcl.
		/// </summary>
		internal AuthorDataSource dsMMSEx;

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();
			this.Delegate = new OrderWindowDelegate ();
            // The tab view is inset 10 on each side and 40 in total height; for an 800 by 600
            // window it is 10,10,780,560.
            CGRect rc = new CGRect ( 10, 10, Frame.Width - 20, Frame.Height - 40);

            tbBO = new NSTabView (rc) {
				AutoresizingMask = 0,
				Delegate = new OrderTabDelegate (),
                Hidden = false,
			};
			NSTabViewItem tv = new NSTabViewItem {
				Label = ModLocal.GetLocalString ("Repertories"),
			};
			tbBO.Add (tv);
			tv = new NSTabViewItem {
				Label = ModLocal.GetLocalString ("Materia Medica (browse)"),
			};
			tbBO.Add (tv);
			tv = new NSTabViewItem {
				Label = ModLocal.GetLocalString ("Materia Medica (search)"),
			};
			tbBO.Add (tv);

			// Left column rect: x is 10 past the tab's left and width is half the tab width less
			// 60, minus 40. With a 780-wide tab that gives x 20, width 320 and height 600 - 104 =
			// 496.
			rc = new CGRect (tbBO.Frame.Left + 10, tbBO.Frame.Top + 16, (tbBO.Frame.Width - 60) / 2 - 40, Frame.Height - 104);
			// The three left scroll views share one rect and are stacked; only svBO1, the first
			// tab's list, starts visible.
			this.svBO1 = new NSScrollView ( rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
	            Hidden = false,
			};
			this.svBO3 = new NSScrollView ( rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
                Hidden = true,
			};
			this.svBO5 = new NSScrollView ( rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
                Hidden = true,
			};

			this.tvBO1 = new NSTableView(rc);
			// Column "1" is kept hidden at zero width, so only the "Book" column is seen.
			NSTableColumn column = new NSTableColumn ("1") {
                Hidden = true,
				Title = ModLocal.GetLocalString ("Number"),
				Width = 0,
			};
			this.tvBO1.AddColumn (column);
			column = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO1.AddColumn (column);
			this.svBO1.DocumentView = this.tvBO1;
			// The visible column is sized after the table is placed, to the table width less 8;
			// with the 320 example it becomes 312.
			column.Width = this.tvBO1.Frame.Width - 8;
			tbBO.AddSubview (this.svBO1);

			this.tvBO3 = new NSTableView(rc);
			column = new NSTableColumn ("1") {
				Hidden = true,
				Title = "Number",
				Width = 0,
			};
			this.tvBO3.AddColumn (column);
			column = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO3.AddColumn (column);
			this.svBO3.DocumentView = this.tvBO3;
			column.Width = this.tvBO3.Frame.Width - 8;
			tbBO.AddSubview (this.svBO3);

			this.tvBO5 = new NSTableView (rc);
            column = new NSTableColumn("1")
            {
                Hidden = true,
                Title = "Number",
                Width = 0,
			};
			this.tvBO5.AddColumn (column);
			column = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO5.AddColumn (column);
			this.svBO5.DocumentView = this.tvBO5;
			column.Width = this.tvBO5.Frame.Width - 8;
			tbBO.AddSubview (this.svBO5);

			
			// Right column rect: same width as the left one, but starts 74 plus half of (tab width
			// - 60) right of the tab's left. In the example that is 10 + 74 + 360 = 444, which
			// leaves the 340..444 gap for the buttons.
			rc = new CGRect(tbBO.Frame.Left + 74 + (tbBO.Frame.Width - 60) / 2, tbBO.Frame.Top + 16, (tbBO.Frame.Width - 60) / 2 - 40, Frame.Height - 104);
			this.svBO2 = new NSScrollView ( rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
                Hidden = false,
			};
			// As on the left, only svBO2 starts visible; svBO4 and svBO6 sit hidden at the same
			// rect.
			this.svBO4 = new NSScrollView ( rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
                Hidden = true,
			};
			this.svBO6 = new NSScrollView (rc) {
				AutoresizingMask = (NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable),
				HasVerticalScroller = true,
                Hidden = true,
			};

			this.tvBO2 = new NSTableView (rc);
			column = new NSTableColumn ("1") {
                Hidden = true,
				Title = "Number",
				Width = 0,
			};
			this.tvBO2.AddColumn (column);
			column = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO2.AddColumn (column);
			this.svBO2.DocumentView = this.tvBO2;
			column.Width = this.tvBO2.Frame.Width - 8;
			tbBO.AddSubview (this.svBO2);

			this.tvBO4 = new NSTableView (rc);
			column = new NSTableColumn ("1") {
				Hidden = true,
				Title = "Number",
				Width = 0,
			};
			this.tvBO4.AddColumn (column);
			NSTableColumn column2 = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column2.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO4.AddColumn (column2);
			this.svBO4.DocumentView = this.tvBO4;
			column2.Width = this.tvBO4.Frame.Width - 8;
			tbBO.AddSubview (this.svBO4);

			this.tvBO6 = new NSTableView (rc);
			column2 = new NSTableColumn ("1") {
                Hidden = true,
				Title = ModLocal.GetLocalString ("Number"),
				Width = 0,
			};
			this.tvBO6.AddColumn (column2);
			column2 = new NSTableColumn ("2") {
				Title = ModLocal.GetLocalString ("Book"),
			};
			column2.HeaderCell.Alignment = NSTextAlignment.Center;
			this.tvBO6.AddColumn (column2);
			this.svBO6.DocumentView = this.tvBO6;
			column2.Width = this.tvBO6.Frame.Width - 8;
			tbBO.AddSubview (this.svBO6);

			// All three switches share one rect; only chb1 starts visible, matching svBO1 and
			// svBO2.
			this.chb1 = new NSButton (new CGRect (tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24)) {
				Hidden = false,
				Title = ModLocal.GetLocalString ("Use original order"),
            };
			this.chb1.SetButtonType (NSButtonType.Switch);
			this.chb1.Activated += Chb1_Activated;

			// The switch starts from the stored flag, so it reflects the setting that LoadData
			// will use.
			if (ModDeclare.bRepOrder) {
				this.chb1.IntValue = 1;
			} else {
				this.chb1.IntValue = 0;
			}
			tbBO.AddSubview (this.chb1);

			this.chb2 = new NSButton (new CGRect (tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24)) {
				Hidden = true,
				Title = ModLocal.GetLocalString ("Use original order"),
            };
			this.chb2.SetButtonType (NSButtonType.Switch);
			this.chb2.Activated += Chb2_Activated;

			if (ModDeclare.bMMOrder) {
				this.chb2.IntValue = 1;
			} else {
				this.chb2.IntValue = 0;
			}
			tbBO.AddSubview (this.chb2);

			this.chb3 = new NSButton (new CGRect (tbBO.Frame.Left + 20, tbBO.Frame.Bottom - 44, 200, 24)) {
				Hidden = true,
				Title = ModLocal.GetLocalString ("Use original order"),
            };
			this.chb3.SetButtonType (NSButtonType.Switch);
			this.chb3.Activated += Chb3_Activated;

			if (ModDeclare.bMMSrchOrder) {
				this.chb3.IntValue = 1;
			} else {
				this.chb3.IntValue = 0;
			}
			tbBO.AddSubview (this.chb3);

			// Buttons are centred between the two columns: x = 10 + (780 - 20) / 2 - 50 = 340 in
			// the example. They are 100 wide and stacked at 30-point steps from Bottom - 260 to
			// Bottom - 110.
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 260, 100, 24);
			NSButton b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Top"),
			};
			b.Activated += BTop_Activated;
			tbBO.AddSubview (b);
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 230, 100, 24);
			b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Exclude"),
			};
			b.Activated += BExc_Activated;
			tbBO.AddSubview (b);
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 200, 100, 24);
			b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Include"),
			};
			b.Activated += BInc_Activated;
			tbBO.AddSubview (b);
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 170, 100, 24);
			b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Up"),
			};
			b.Activated += BUp_Activated;
			tbBO.AddSubview (b);
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 140, 100, 24);
			b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Down"),
			};
			b.Activated += BDn_Activated;
			tbBO.AddSubview (b);
			rc = new CGRect (tbBO.Frame.Left + (tbBO.Frame.Width - 20) / 2 - 50, tbBO.Frame.Bottom - 110, 100, 24);
			b = new NSButton ( rc) {
				BezelStyle = NSBezelStyle.RoundRect,
				Title = ModLocal.GetLocalString ("Bottom"),
			};
			b.Activated += BBm_Activated;
			tbBO.AddSubview (b);
			ContentView.AddSubview (tbBO);
			// LoadData assigns DataSource and Delegate to all six tables, so it must run after
			// they are created above.
			LoadData ();
			ModMain.SetLocalText (this);
			// The window controller must be a frmBookOrderController, otherwise this cast throws;
			// nTab chooses which tab is shown first.
			tbBO.SelectAt (((frmBookOrderController)this.WindowController).nTab);
		}
		/// <summary>
		/// Only stores the flag; the lists on screen stay as they are until LoadData runs again and
		/// reads it.
		/// </summary>
		void Chb1_Activated (object sender, EventArgs e)
		{
			ModDeclare.bRepOrder = this.chb1.IntValue == 1;
		}
		void Chb2_Activated (object sender, EventArgs e)
		{
			ModDeclare.bMMOrder = this.chb2.IntValue == 1;
		}
		void Chb3_Activated (object sender, EventArgs e)
		{
			ModDeclare.bMMSrchOrder = this.chb3.IntValue == 1;
		}
		/// <summary>
		/// Moves the selected row of the active tab's ordered list one place down and keeps it
		/// selected.
		/// </summary>
		void BDn_Activated (object sender, EventArgs e)
		{
			XRefList xRef;
            int i;
            // The label is lowercased and matched against both its English and German forms, so an
            // unmatched label falls through and nothing happens.
            string s = this.tbBO.Selected.Label.ToLower();
			switch (s) {
			case "repertories":
			case "repertorien":
				if (this.tvBO1.SelectedRow > -1) {
					i = (int)(this.tvBO1.SelectedRow);
					// The last row cannot move down, and SelectedRow is -1 when nothing is
					// selected, so both cases are skipped.
					if (i != dsBk.XRL.Count - 1) {
						xRef = dsBk.XRL [i];
						dsBk.XRL.Remove(xRef);
						// After Remove the list is one shorter, so inserting at i + 1 lands the
						// item just past its old neighbour. For example [A,B,C] with B at 1
						// becomes [A,C,B], and row 2 is reselected.
						dsBk.XRL.Insert(i + 1, xRef);
						this.tvBO1.ReloadData();
						this.tvBO1.SelectRow(i + 1, true);
					}
				}
				break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO3.SelectedRow > -1) {
					i = (int)(this.tvBO3.SelectedRow);
					if (i != dsMM.XRL.Count - 1) {
						xRef = dsMM.XRL [i];
						dsMM.XRL.Remove(xRef);
						dsMM.XRL.Insert(i + 1, xRef);
						this.tvBO3.ReloadData();
						this.tvBO3.SelectRow(i + 1, true);
					}
				}
				break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO5.SelectedRow > -1) {
					i = (int)(this.tvBO5.SelectedRow);
					if (i != dsMMS.XRL.Count - 1) {
						xRef = dsMMS.XRL [i];
						dsMMS.XRL.Remove(xRef);
						dsMMS.XRL.Insert(i + 1, xRef);
						this.tvBO5.ReloadData();
						this.tvBO5.SelectRow(i + 1, true);
					}
				}
				break;
			}
		}
		/// <summary>
		/// Mirror of BDn_Activated: moves the selected row one place up, skipping row 0 and an
		/// empty selection.
		/// </summary>
		void BUp_Activated (object sender, EventArgs e)
		{
			XRefList xRef;
            int i;
            string s = this.tbBO.Selected.Label.ToLower();
            switch (s)
            {
			case "repertories":
			case "repertorien":
				if (this.tvBO1.SelectedRow > -1) {
					i = (int)(this.tvBO1.SelectedRow);
					if (i != 0) {
						xRef = dsBk.XRL [i];
						dsBk.XRL.Remove(xRef);
						// With [A,B,C] and C at 2, removing C and inserting at 1 gives [A,C,B].
						dsBk.XRL.Insert(i - 1, xRef);
						this.tvBO1.ReloadData();
						this.tvBO1.SelectRow(i - 1, true);
					}
				}
				break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO3.SelectedRow > -1) {
					i = (int)(this.tvBO3.SelectedRow);
					if (i != 0) {
						xRef = dsMM.XRL [i];
						dsMM.XRL.Remove(xRef);
						dsMM.XRL.Insert(i - 1, xRef);
						this.tvBO3.ReloadData();
						this.tvBO3.SelectRow(i - 1, true);
					}
				}
				break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO5.SelectedRow > -1) {
					i = (int)(this.tvBO5.SelectedRow);
					if (i != 0) {
						xRef = dsMMS.XRL [i];
						dsMMS.XRL.Remove(xRef);
						dsMMS.XRL.Insert(i - 1, xRef);
						this.tvBO5.ReloadData();
						this.tvBO5.SelectRow(i - 1, true);
					}
				}
				break;
			}

		}
		/// <summary>
		/// Moves the selected row to the end of the active tab's ordered list.
		/// </summary>
		void BBm_Activated (object sender, EventArgs e)
		{
			XRefList xRef;
            int i;
            string s = this.tbBO.Selected.Label.ToLower();
            switch (s)
            {
			case "repertories":
			case "repertorien":
				if (this.tvBO1.SelectedRow > -1) {
					i = (int)(this.tvBO1.SelectedRow);
					if (i != dsBk.XRL.Count - 1) {
						xRef = dsBk.XRL [i];
						dsBk.XRL.Remove(xRef);
						// Insert at Count after the Remove appends the item. For [A,B,C] with A
						// selected, the list becomes [B,C] and then [B,C,A], and the new last row
						// is selected.
						dsBk.XRL.Insert(dsBk.XRL.Count, xRef);
						this.tvBO1.ReloadData();
						this.tvBO1.SelectRow(dsBk.XRL.Count - 1, true);
					}
				}
				break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO3.SelectedRow > -1) {
					i = (int)(this.tvBO3.SelectedRow);
					if (i != dsMM.XRL.Count - 1) {
						xRef = dsMM.XRL [i];
						dsMM.XRL.Remove(xRef);
						dsMM.XRL.Insert(dsMM.XRL.Count, xRef);
						this.tvBO3.ReloadData();
						this.tvBO3.SelectRow(dsMM.XRL.Count - 1, true);
					}
				}
				break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO5.SelectedRow > -1) {
					i = (int)(this.tvBO5.SelectedRow);
					if (i != dsMMS.XRL.Count - 1) {
						xRef = dsMMS.XRL [i];
						dsMMS.XRL.Remove(xRef);
						dsMMS.XRL.Insert(dsMMS.XRL.Count, xRef);
						this.tvBO5.ReloadData();
						this.tvBO5.SelectRow(dsMMS.XRL.Count - 1, true);
					}
				}
				break;
			}

		}
		/// <summary>
		/// Moves the selected row to position 0 and selects it; row 0 itself is left alone.
		/// </summary>
		void BTop_Activated (object sender, EventArgs e)
		{
			XRefList xRef;
            int i;
            string s = this.tbBO.Selected.Label.ToLower();
            switch (s)
            {
			case "repertories":
			case "repertorien":
				if (this.tvBO1.SelectedRow > -1) {
					i = (int)(this.tvBO1.SelectedRow);
					if (i != 0) {
						xRef = dsBk.XRL [i];
						dsBk.XRL.Remove(xRef);
						dsBk.XRL.Insert( 0, xRef);
						this.tvBO1.ReloadData();
						this.tvBO1.SelectRow(0, true);
					}
				}
				break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO3.SelectedRow > -1) {
					i = (int)(this.tvBO3.SelectedRow);
					if (i != 0) {
						xRef = dsMM.XRL [i];
						dsMM.XRL.Remove(xRef);
						dsMM.XRL.Insert ( 0, xRef);
						this.tvBO3.ReloadData();
						this.tvBO3.SelectRow(0, true);
					}
				}
				break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO5.SelectedRow > -1) {
					i = (int)(this.tvBO5.SelectedRow);
					if (i != 0) {
						xRef = dsMMS.XRL [i];
						dsMMS.XRL.Remove(xRef);
						dsMMS.XRL.Insert ( 0, xRef);
						this.tvBO5.ReloadData();
						this.tvBO5.SelectRow(0, true);
					}
				}
				break;
			}
		}
		/// <summary>
		/// Include only deletes the selected row from the right-hand exclusion list. The book was
		/// never removed from the left list, so it needs no re-adding.
		/// </summary>
		void BInc_Activated (object sender, EventArgs e)
		{
            string s = this.tbBO.Selected.Label.ToLower();
            switch (s)
            {
			case "repertories":
			case "repertorien":
				if (this.tvBO2.SelectedRow > -1) {
					dsBkEx.XRL.RemoveAt ((int)(this.tvBO2.SelectedRow));
					this.tvBO2.ReloadData();
					// Marks the whole table frame for redraw after the reload.
					this.tvBO2.SetNeedsDisplayInRect(this.tvBO2.Frame);
				}
			break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO4.SelectedRow > -1) {
					dsMMEx.XRL.RemoveAt ((int)(this.tvBO4.SelectedRow));
					this.tvBO4.ReloadData();
					this.tvBO4.SetNeedsDisplayInRect(this.tvBO4.Frame);
			}
			break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO6.SelectedRow > -1) {
					dsMMSEx.XRL.RemoveAt ((int)(this.tvBO6.SelectedRow));
					this.tvBO6.ReloadData();
					this.tvBO6.SetNeedsDisplayInRect(this.tvBO6.Frame);
				}
			
			break;
			}
		}
		/// <summary>
		/// Exclude copies the selected left-hand entry into the matching exclusion list and
		/// refreshes the right table; the left list is not changed.
		/// </summary>
		void BExc_Activated (object sender, EventArgs e)
		{
			XRefList xRef;
            string s = this.tbBO.Selected.Label.ToLower();
            switch (s)
            {
			case "repertories":
			case "repertorien":
				if (this.tvBO1.SelectedRow > -1) {
					xRef = dsBk.XRL [(int)(this.tvBO1.SelectedRow)];
					dsBkEx.XRL.Add (xRef);
					this.tvBO2.ReloadData();
					this.tvBO2.SetNeedsDisplayInRect(this.tvBO2.Frame);
				}
			break;
			case "materia medica (browse)":
			case "materia medica (ansehen)":
				if (this.tvBO3.SelectedRow > -1) {
					xRef = dsMM.XRL [(int)(this.tvBO3.SelectedRow)];
					dsMMEx.XRL.Add (xRef);
					this.tvBO4.ReloadData();
					this.tvBO4.SetNeedsDisplayInRect(this.tvBO4.Frame);
			}
			break;
			case "materia medica (search)":
			case "materia medica (suche)":
				if (this.tvBO5.SelectedRow > -1) {
					xRef = dsMMS.XRL [(int)(this.tvBO5.SelectedRow)];
					dsMMSEx.XRL.Add (xRef);
					this.tvBO6.ReloadData();
					this.tvBO6.SetNeedsDisplayInRect(this.tvBO6.Frame);
				}
			break;
			}
		}
		/// <summary>
		/// Builds all six lists from one query. Ordered lists come either from the table's display
		/// order or from the saved ModDeclare order, then are topped up with any enabled books
		/// still missing. Exclusion lists come from the saved exclusion names.
		/// </summary>
		void LoadData ()
		{
			// Rows arrive ordered by [Book Screen Display Order], which the "original order"
			// branches rely on. The command and adapter are kept in shared ModDeclare fields.
			ModDeclare.SQLiteCommand1 = new SqliteCommand ("select [Book Code], [Book Name], [Book Type], [MatMedFilePrefix], [Book Screen Display Order] from [Books] order by [Book Screen Display Order]", ModDeclare.SQLiteConnection1);
			DataTable dt1 = new DataTable ();
			ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter (ModDeclare.SQLiteCommand1);
			ModDeclare.SQLiteDataAdapter1.Fill (dt1);
			DataView dv1 = new DataView (dt1) {
				RowFilter = "[Book Type]='Repertory'"
			};
			dsBk = new AuthorDataSource ();
			dsBkEx = new AuthorDataSource ();
			XRefList xRef;
            int k;
            // No Sort has been set on dv1 yet, so iterating it visits repertory rows in the
            // query's display order.
            if (ModDeclare.bRepOrder) {
				if (dv1.Count > 0) {
					for (int i = 0; i < dv1.Count; i++) {
						// gsRepType holds enabled repertory names; a book is listed only if its
						// name is in it.
						if (ModDeclare.gsRepType.Contains (dv1 [i] ["Book Name"].ToString ())) {
							xRef = new XRefList {
								SName = dv1 [i] ["Book Name"].ToString (),
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [i] ["Book Code"])
							};
							dsBk.XRL.Add (xRef);
						}
					}
				}
			} else {
				// DataView.Find searches the current Sort key, so the view is sorted by name
				// before names from asRepBook are looked up; a name with no row gives -1 and is
				// skipped.
				dv1.Sort = "[Book Name]";//BOOK Code Lookup
				foreach (string bk in ModDeclare.asRepBook) {
					if (ModDeclare.gsRepType.Contains (bk)) {
						k = dv1.Find (bk);
						if (k > -1) {
							xRef = new XRefList {
								SName = bk,
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsBk.XRL.Add (xRef);
						}
					}
				}
			}
			// A top-up pass appends enabled repertories that the first pass missed. For example,
			// if gsRepType is A,B,C and asRepBook gives [C,A], B is added to give [C,A,B]. Only
			// the counts are compared before it runs.
			if (dsBk.XRL.Count < ModDeclare.gsRepType.Count) {
				dv1.Sort = "[Book Name]";
				foreach (string s in ModDeclare.gsRepType) {
					if (!DSContains (dsBk, s)) {
						k = dv1.Find (s);
						if (k > -1) {
							xRef = new XRefList {
								SName = s,
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsBk.XRL.Add (xRef);
						}
					}
				}
			}
			tvBO1.DataSource = dsBk;
			tvBO1.Delegate = new OrderDataDelegate (dsBk);
			tvBO1.SetNeedsDisplayInRect (tvBO1.Frame);
			// Re-applies the repertory filter and name sort so Find can look up each saved
			// exclusion name.
			dv1.RowFilter = "[Book Type]='Repertory'";
			dv1.Sort = "[Book Name]";//BOOK Code Lookup
			foreach (string s in ModDeclare.asRepExcl) {
				k = dv1.Find (s);
				if (k > -1) {
					xRef = new XRefList {
						SName = s,
						NCount = 1,
						LOrdRef = 0,
						NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
					};
					dsBkEx.XRL.Add (xRef);
				}
			}
			tvBO2.DataSource = dsBkEx;
			tvBO2.Delegate = new OrderDataDelegate (dsBkEx);
			tvBO2.SetNeedsDisplayInRect (tvBO2.Frame);

			// From here the view holds materia medica rows; gsMMType holds file prefixes, so these
			// books are enabled by MatMedFilePrefix, not by name.
			dv1.RowFilter = "[Book Type]='Materia Medica'";
			dv1.Sort = "[Book Screen Display Order]";

			dsMM = new AuthorDataSource ();
			dsMMEx = new AuthorDataSource ();
			// With the original order, rows are walked in display order, set by the Sort just
			// above.
			if (ModDeclare.bMMOrder) {
				if (dv1.Count > 0) {
					for (int i = 0; i < dv1.Count; i++) {
						if (ModDeclare.gsMMType.Contains (dv1 [i] ["MatMedFilePrefix"].ToString ())) {
							xRef = new XRefList {
								SName = dv1 [i] ["Book Name"].ToString (),
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [i] ["Book Code"])
							};
							dsMM.XRL.Add (xRef);
						}
					}
				}
			} else {
				dv1.Sort = "[Book Name]";//BOOK Code Lookup
				// Saved browse order: each name in asMMBook is found by name, and then its prefix
				// must be enabled.
				foreach (string s in ModDeclare.asMMBook) {
					k = dv1.Find (s);
					if (k > -1) {
						if (ModDeclare.gsMMType.Contains (dv1 [k] ["MatMedFilePrefix"].ToString ())) {
							xRef = new XRefList {
								SName = s,
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsMM.XRL.Add (xRef);
						}
					}
				}
			}
			// Top-up by prefix: the view is sorted on MatMedFilePrefix so each enabled prefix can
			// be found. Its book is appended when its name is not already in dsMM.
			if (dsMM.XRL.Count < ModDeclare.gsMMType.Count) {
				dv1.Sort = "[MatMedFilePrefix]";
				foreach (string sFile in ModDeclare.gsMMType) {
					if ((k = dv1.Find (sFile)) > -1 && !DSContains (dsMM, dv1 [k] ["Book Name"].ToString ())) {
						k = dv1.Find (sFile);
						if (k > -1) {
							xRef = new XRefList {
								SName = (dv1 [k] ["Book Name"].ToString ()),
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsMM.XRL.Add (xRef);
						}
					}
				}
			}
			tvBO3.DataSource = dsMM;
			tvBO3.Delegate = new OrderDataDelegate (dsMM);
			tvBO3.SetNeedsDisplayInRect (tvBO3.Frame);
			// The view is sorted by name again so Find looks up the excluded book names.
			dv1.Sort = "[Book Name]";//BOOK Code Lookup
			foreach (string s in ModDeclare.asMMExcl) {
				k = dv1.Find (s);
				if (k > -1) {
					xRef = new XRefList {
						SName = s,
						NCount = 1,
						LOrdRef = 0,
						NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
					};
					dsMMEx.XRL.Add (xRef);
				}
			}
			tvBO4.DataSource = dsMMEx;
			tvBO4.Delegate = new OrderDataDelegate (dsMMEx);
			tvBO4.SetNeedsDisplayInRect (tvBO4.Frame);

			dsMMS = new AuthorDataSource ();
			dsMMSEx = new AuthorDataSource ();
			// Search order is built the same way as the browse order, into dsMMS from
			// asMMSrchBook.
			if (ModDeclare.bMMSrchOrder) {
				if (dv1.Count > 0) {
					// The view was left sorted by Book Name by the exclusion lookup, so display
					// order must be restored before walking rows in original order.
					dv1.Sort = "[Book Screen Display Order]";
					for (int i = 0; i < dv1.Count; i++) {
						if (ModDeclare.gsMMType.Contains (dv1 [i] ["MatMedFilePrefix"].ToString ())) {
							xRef = new XRefList {
								SName = dv1 [i] ["Book Name"].ToString (),
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [i] ["Book Code"])
							};
							dsMMS.XRL.Add (xRef);
						}
					}
				}
			} else {
				// Not strictly needed after the name sort above, but it keeps this lookup
				// independent of the earlier steps.
				dv1.Sort = "[Book Name]";//BOOK Code Lookup
                foreach (string s in ModDeclare.asMMSrchBook) {
					k = dv1.Find (s);
					if (k > -1) {
						if (ModDeclare.gsMMType.Contains (dv1 [k] ["MatMedFilePrefix"].ToString ())) {
							xRef = new XRefList {
								SName = s,
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsMMS.XRL.Add (xRef);
						}
					}
				}
			}
			// Same prefix-based top-up as for dsMM, checking names against dsMMS.
			if (dsMMS.XRL.Count < ModDeclare.gsMMType.Count) {
				dv1.Sort = "[MatMedFilePrefix]";
				foreach (string sFile in ModDeclare.gsMMType) {
					if ((k = dv1.Find (sFile)) > -1 && !DSContains (dsMMS, dv1 [k] ["Book Name"].ToString ())) {
						k = dv1.Find (sFile);
						if (k > -1) {
							xRef = new XRefList {
								SName = (dv1 [k] ["Book Name"].ToString ()),
								NCount = 1,
								LOrdRef = 0,
								NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
							};
							dsMMS.XRL.Add (xRef);
						}
					}
				}
			}
			tvBO5.DataSource = dsMMS;
			tvBO5.Delegate = new OrderDataDelegate (dsMMS);
			tvBO5.SetNeedsDisplayInRect (tvBO5.Frame);
			// The top-up may have left the view sorted by prefix, so it is re-sorted by name
			// before the exclusion names are found.
			dv1.Sort = "[Book Name]";//BOOK Code Lookup
			foreach (string s in ModDeclare.asMMSrchExcl) {
				k = dv1.Find (s);
				if (k > -1) {
					xRef = new XRefList {
						SName = s,
						NCount = 1,
						LOrdRef = 0,
						NIndex = Convert.ToInt32 (dv1 [k] ["Book Code"])
					};
					dsMMSEx.XRL.Add (xRef);
				}
			}
			tvBO6.DataSource = dsMMSEx;
			tvBO6.Delegate = new OrderDataDelegate (dsMMSEx);
			tvBO6.SetNeedsDisplayInRect (tvBO6.Frame);
		}
		/// <summary>
		/// Linear scan for an entry whose SName equals s exactly, using case-sensitive string ==;
		/// an empty list returns false. LoadData uses it to keep the top-up passes from adding a
		/// book twice.
		/// </summary>
		bool DSContains (AuthorDataSource ds, string s)
		{
			bool b = false;
			foreach (XRefList xRef in ds.XRL) {
				if (xRef.SName == s) {
					b = true;
					break;
				}
			}

			return b;
		}
	}
}
