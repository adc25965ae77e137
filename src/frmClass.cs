/*
 * Lets the user choose classes, sub class 1 and sub class 2 entries as a filter for a repertory
 * chart. AwakeFromNib builds four buttons and an outline view in code, then reads three tables
 * from dravirio.db into a three-level BookChap tree held in dsClass. LoadData selects the rows
 * whose keys are already in fRep.asClass. The Filter button writes the current selection back to
 * that list using the same "Key", "SC1key" and "SC2key" prefixes. fRep must be set before LoadData
 * or any button click, and closing the window ends the application's modal session through
 * ClDelegate.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Mono.Data.Sqlite;
using System.Data;
using System.IO;
using System.Collections.Generic;

namespace GalroVex {
    public partial class frmClass : NSWindow
	{
		internal int clipindex = 0;
		private NSTextView txtFont;
		private NSButton Command3;
		private NSButton Command1;
		private NSButton Command0;
		private NSButton Command2;
		/// <summary>
		/// Chart window whose asClass list this window reads in LoadData and replaces on Filter. It
		/// must be assigned before either runs, because both dereference it.
		/// </summary>
		internal FrmRepChart fRep;
		/// <summary>
		/// Starts as an empty source, so LoadData and the Filter button just iterate nothing when
		/// the database was not loaded.
		/// </summary>
		private BookChapOutlineDataSource dsClass = new BookChapOutlineDataSource();
		internal NSOutlineView ov;
		internal NSScrollView sv1;

		#region Constructors

		// Called when created from unmanaged code
		public frmClass()
		{
		}

		// Called when created from unmanaged code
		public frmClass(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public frmClass(NSCoder coder) : base(coder)
		{
		}

		#endregion
        
        public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			// Closing the window, by button or title bar, goes through ClDelegate, which stops the
			// modal loop.
			this.Delegate = new ClDelegate();

            // All four buttons share Command1_Click, which dispatches on Tag: 0 Filter, 1 Cancel,
            // 2 Clear, 3 Select All.
            Command3 = new NSButton(new CGRect(440, 224, 120, 40)) { Tag = 3, Title = ModLocal.GetLocalString("Select All") };
            Command3.Activated += Command1_Click;
            ContentView.AddSubview(Command3);

            txtFont = new NSTextView(new CGRect(616, 16, 33, 19)) { Value = "Font", Hidden = true};
			ContentView.AddSubview(txtFont);

            Command1 = new NSButton(new CGRect(440, 304, 120, 40)) { Tag = 1, Title = ModLocal.GetLocalString("Cancel") };
            Command1.Activated += Command1_Click;
            ContentView.AddSubview(Command1);

            Command0 = new NSButton(new CGRect(440, 184, 120, 40)) { Tag = 0, Title = ModLocal.GetLocalString("Filter") };
            Command0.Activated += Command1_Click;
            ContentView.AddSubview(Command0);

            Command2 = new NSButton(new CGRect(440, 264, 120, 40)) { Tag = 2, Title = ModLocal.GetLocalString("Clear") };
            Command2.Activated += Command1_Click;
            ContentView.AddSubview(Command2);

            // Mask 20 combines HeightSizable (16) and MaxXMargin (4), so the list grows in height
            // with the window and keeps its 400-point width at the left.
            sv1 = new NSScrollView(new CGRect(0, 0, 400, Frame.Height - 28)) { AutoresizingMask = (NSViewResizingMask)20L, AutoresizesSubviews=true , HasVerticalScroller = true, HasVerticalRuler = true };
            ContentView.AddSubview(sv1);

            // Multiple selection lets several classes and sub classes be chosen at once; the
            // chosen set is what Filter records.
            ov = new NSOutlineView { AllowsMultipleSelection=true, IndentationPerLevel = 40, IndentationMarkerFollowsCell = true, SelectionHighlightStyle=NSTableViewSelectionHighlightStyle.None, AutoresizesOutlineColumn = true, ColumnAutoresizingStyle = NSTableViewColumnAutoresizingStyle.Uniform, Tag = 1, WantsLayer = true};

			var col = new NSTableColumn("Book") { Editable = false };
            col.HeaderCell.Title = ModLocal.GetLocalString("Book");
            col.Title = ModLocal.GetLocalString("Book");
            col.MinWidth = 400;
            ov.AddColumn(col);

			// Making Book the outline column puts the disclosure triangles and indentation in it.
			ov.OutlineTableColumn = col;
            ov.HeaderView.Hidden = true;

			col = new NSTableColumn("Chapter") { Editable = false };
            col.HeaderCell.Title = ModLocal.GetLocalString("Chapter");
            col.Title = ModLocal.GetLocalString("Chapter");
            col.MinWidth = 400;

			col = new NSTableColumn("Chapter") { Editable = false };
            col.HeaderCell.Title = ModLocal.GetLocalString("Chapter");
            col.Title = ModLocal.GetLocalString("Chapter");
            col.MinWidth = 400;
            ov.AddColumn(col);
			ov.HeaderView.Hidden = true;

			sv1.DocumentView = ov;

            // When dravirio.db is absent the outline gets no data source, and dsClass stays empty.
            string sSource = ModDeclare.sLibPath + "dravirio.db";
			if (File.Exists(sSource)) 
			{
                // The connection is stored in the shared ModDeclare.SQLiteConnection1 and stays
                // open after this method; FrmPT's Info button queries through the same field.
                ModDeclare.SQLiteConnection1 = new SqliteConnection("Data Source=" + sSource);
                ModDeclare.SQLiteConnection1.Open();
				dsClass = new BookChapOutlineDataSource();

                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From Classifications;", ModDeclare.SQLiteConnection1);
				DataTable dtCommon = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dtCommon);
				DataView dvClass = new DataView(dtCommon);
                // The sort column, named by ModDeclare.sClassText, sets the order of the root
                // entries. The two sub class views are sorted the same way, which orders the
                // children under each filter.
                dvClass.Sort = ModDeclare.sClassText;

                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From [Sub Class 1];", ModDeclare.SQLiteConnection1);
				dtCommon = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dtCommon);
				DataView dvSubClass1 = new DataView(dtCommon);
                dvSubClass1.Sort = ModDeclare.sSubClass1Name;


                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * From [Sub Class 2];", ModDeclare.SQLiteConnection1);
				dtCommon = new DataTable();
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(dtCommon);
				DataView dvSubClass2 = new DataView(dtCommon);
                dvSubClass2.Sort = ModDeclare.sSubClass2Name;

				string sA = "";

				BookChap bc1;
				BookChap bc2;
				BookChap bc3;

				// Builds the tree. Each class whose "Class Text" is not "NOT ASSIGNED" or "NONE"
				// (compared in upper case) becomes a root. Sub class 1 rows referring to it become
				// children, and sub class 2 rows referring to those become grandchildren.
				for (int j = 0; j < dvClass.Count; j++) {
					if (Convert.ToString(dvClass[j]["Class Text"]).ToUpper() != "NOT ASSIGNED"
                        && Convert.ToString(dvClass[j]["Class Text"]).ToUpper() != "NONE") {
						// The displayed name comes from the column named by ModDeclare.sClassText.
						// ChapCode is the "Class Code", and LoadData and Filter turn it into "Key"
						// plus the code.
						bc1 = new BookChap(dvClass[j][ModDeclare.sClassText].ToString(), Convert.ToInt32(dvClass[j]["Class Code"]));
						// Marks top-level nodes.
						bc1.Tag = (NSString)"Root";
						// The filter is replaced on each pass. For class code 5 it becomes "[Class
						// Ref]=5", leaving only that class's sub class 1 rows.
						dvSubClass1.RowFilter = "[Class Ref]=" + Convert.ToInt32(dvClass[j]["Class Code"]).ToString();
						for (int i = 0; i < dvSubClass1.Count; i++) {
							// Rows with a null name or a "NOT ASSIGNED"/"NONE" name are skipped
							// along with their own sub class 2 rows.
							if (!Convert.IsDBNull(dvSubClass1[i][ModDeclare.sSubClass1Name]) && Convert.ToString(dvSubClass1[i]["Sub Class 1 Name"]).ToUpper() != "NOT ASSIGNED"
                                && Convert.ToString(dvSubClass1[i]["Sub Class 1 Name"]).ToUpper() != "NONE") {
								bc2 = new BookChap(dvSubClass1[i][ModDeclare.sSubClass1Name].ToString(), Convert.ToInt32(dvSubClass1[i]["Sub Class 1 Ref"]));
								dvSubClass2.RowFilter = "[Sub-Class 1 Ref]=" + Convert.ToInt32(dvSubClass1[i]["Sub Class 1 Ref"]).ToString();
								// A sub class 1 node is still added below even when no sub class 2
								// rows match it.
								if (dvSubClass2.Count > 0) {
									for (int k = 0; k < dvSubClass2.Count; k++) {
										if (!Convert.IsDBNull(dvSubClass2[k][ModDeclare.sSubClass2Name]) && Convert.ToString(dvSubClass2[k]["Sub-Class 2 Name"]).ToUpper() != "NOT ASSIGNED"
                                            && Convert.ToString(dvSubClass2[k]["Sub-Class 2 Name"]).ToUpper() != "NONE")
										{
											// If the named column is blank, the third column of
											// the row (index 2) supplies the display text.
											sA = ModMain.NulltoBlank(dvSubClass2[k][ModDeclare.sSubClass2Name]);
											if (sA.Length == 0) {
												sA = dvSubClass2[k][2].ToString();
											}
											bc3 = new BookChap(sA, Convert.ToInt32(dvSubClass2[k]["Sub-Class 2 Ref"]));
											bc2.Chapters.Add(bc3);
										}
									}
								}
								bc1.Chapters.Add(bc2);
							}
						}

						dsClass.BookChaps.Add(bc1);
					}
				}

                if (dvClass != null) {
                    dvClass.Dispose();
                }
                if (dtCommon != null) {
                    dtCommon.Dispose();
                }
                if (ModDeclare.SQLiteDataAdapter1 != null)
                {
                    ModDeclare.SQLiteDataAdapter1.Dispose();
                }
                if (ModDeclare.SQLiteCommand1 != null)
                {
                    ModDeclare.SQLiteCommand1.Dispose();
                }

				// Data source and delegate are attached only when the database was read; both
				// share the same dsClass tree.
				ov.DataSource = dsClass;
				ov.Delegate = new ClassOutlineDelegate(dsClass);

			}

            ModMain.SetLocalText(this);
        }

        // select data in table that has already been selected for Repertory Chart
        internal void LoadData() 
		{
			// Matching is by key string. A root with ChapCode 7 is selected when asClass holds
			// "Key7", and children and grandchildren use "SC1key" and "SC2key". Passing true to
			// SelectRow adds to the existing selection instead of replacing it.
			foreach (var pc in dsClass.BookChaps) {
                foreach (ModDeclare.ClassArray ca in fRep.asClass) {
                    if (ca.key == "Key" + pc.ChapCode.ToString()) {
                        var row = ov.RowForItem(pc);
                        ov.SelectRow(row, true);
                    }
                }
				foreach (var c in pc.Chapters) {
                    foreach (ModDeclare.ClassArray ca in fRep.asClass) {
                        if (ca.key == "SC1key" + c.ChapCode.ToString()) {
                            var row = ov.RowForItem(c);
							// RowForItem gives -1 for an item not currently shown, for example
							// under a collapsed parent, so such entries are not selected.
							if (row > -1) ov.SelectRow(row, true);
                        }
                    }

					foreach (var i in c.Chapters) {
                        foreach (ModDeclare.ClassArray ca in fRep.asClass) {
                            if (ca.key == "SC2key" + i.ChapCode.ToString()) {
                                var row = ov.RowForItem(i);
								if (row > -1) ov.SelectRow(row, true);
                            }
                        }
					}
				}
			}

		}

		/// <summary>
		/// Depth-first search below bc for the first descendant with the given ChapCode. bc itself
		/// is not tested, and the result is null when nothing matches.
		/// </summary>
		private BookChap FindChapters(BookChap bc, int nValue) {
			foreach (BookChap subbc in bc.Chapters) {
				if (subbc.ChapCode == nValue) {
					return subbc;
				}

				if (subbc.Chapters.Count > 0) {
					BookChap bc1 = FindChapters(subbc, nValue);
					if (bc1 != null)
						return bc1;
				}
			}

			return null;
		}


		#region Events
		internal void Command1_Click(object btn, EventArgs e)
		{
			// The Tag set in AwakeFromNib picks the action.
			int nValue = (int)((NSButton)btn).Tag;

			int i;
			int j;
			int k;
			nint nInt = 0;

            switch (nValue) {
                case 0:
                    // Filter starts from a new list, so entries deselected since LoadData drop
                    // out. It then walks all three tree levels and records each selected row with
                    // its key prefix and display name.
                    fRep.asClass = new List<ModDeclare.ClassArray>();
                    for (i = 0; i < dsClass.BookChaps.Count; i++)
                    {
                        nInt = this.ov.RowForItem(this.dsClass.BookChaps[i]);
                        if (this.ov.IsRowSelected(nInt) == true)
                        {
                            ModDeclare.ClassArray ca = new ModDeclare.ClassArray();
                            ca.key = "Key" + this.dsClass.BookChaps[i].ChapCode.ToString();
                            ca.text = this.dsClass.BookChaps[i].Name;
                            fRep.asClass.Add(ca);
                        }
                        for (j = 0; j < this.dsClass.BookChaps[i].Chapters.Count; j++)
                        {
                            nInt = this.ov.RowForItem(this.dsClass.BookChaps[i].Chapters[j]);
                            if (this.ov.IsRowSelected(nInt) == true)
                            {
                                ModDeclare.ClassArray ca = new ModDeclare.ClassArray();
                                ca.key = "SC1key" + this.dsClass.BookChaps[i].Chapters[j].ChapCode.ToString();
                                ca.text = this.dsClass.BookChaps[i].Chapters[j].Name;
                                fRep.asClass.Add(ca);
                            }
                            for (k = 0; k < this.dsClass.BookChaps[i].Chapters[j].Chapters.Count; k++)
                            {
                                nInt = this.ov.RowForItem(this.dsClass.BookChaps[i].Chapters[j].Chapters[k]);
                                if (this.ov.IsRowSelected(nInt) == true)
                                {
                                    ModDeclare.ClassArray ca = new ModDeclare.ClassArray();
                                    ca.key = "SC2key" + this.dsClass.BookChaps[i].Chapters[j].Chapters[k].ChapCode.ToString();
                                    ca.text = this.dsClass.BookChaps[i].Chapters[j].Chapters[k].Name;
                                    fRep.asClass.Add(ca);
                                }
                            }
                        }
                    }

                    // Closing fires ClDelegate.WillClose, which ends the modal session.
                    Close();
                    break;
                case 1:
                    // Cancel leaves fRep.asClass as it was and only resets fRep.nRepCombo3 to 0.
                    fRep.nRepCombo3 = 0;
                    Close();
                    break;
                case 2:
                    // Deselect all
                    foreach ( nuint row in this.ov.SelectedRows.ToArray())
                    {
                        this.ov.DeselectRow((nint)row);
                    }
                    break;
                case 3:
                    // select all
                    this.ov.SelectAll(this.ov);
                    break;
            }
		}
		#endregion
	}

	// Shows the classes as the book tree shows its books; choosing one only marks it for the
	// filter and loads nothing into the main window.
	internal class ClassOutlineDelegate : BookChapOutlineDelegate
	{
		/// <summary>
		/// Hands the shared tree to the base delegate.
		/// </summary>
		internal ClassOutlineDelegate(BookChapOutlineDataSource ds) : base(ds)
		{
		}

		public override void SelectionDidChange(NSNotification notification)
		{
		}
	}

	/// <summary>
	/// Every close of this window, by button or title bar, stops the application's modal loop.
	/// </summary>
	internal class ClDelegate : NSWindowDelegate
	{
		public override void WillClose(Foundation.NSNotification notification)
		{
			NSApplication.SharedApplication.StopModal();
		}
	}
}
