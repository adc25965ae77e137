/*
 * Builds a window for choosing remedies and repertory chapters, then opens a remedy comparison
 * window over them. AwakeFromNib loads every remedy and four category tables, lays out seven lists
 * in two rows, and wires the Compare button. Choosing a row in the category list reaches
 * AddCategory through RxClassDelegate, which puts the category in the chosen-categories list and
 * merges its remedies into the chosen remedies. Compare reads the chosen remedies and chapters.
 * dtRem is filled once in AwakeFromNib, and AddCategory filters that table, so AwakeFromNib must
 * have run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// Remedy comparison picker; lists by Tag: 0 books, 1 chapters, 2 previous, 3 categories, 4 chosen categories, 5/6 remedies.
	[Register("FrmRxSearch")]
	public class FrmRxSearch : NSWindow
	{
		/// <summary>
		/// Chosen remedies (list 6), chosen chapters (list 1) and chosen categories (list 4);
		/// Compare reads the first two.
		/// </summary>
		internal BookChapOutlineDataSource dsRemSel = new BookChapOutlineDataSource(), dsChSel = new BookChapOutlineDataSource(), dsCats = new BookChapOutlineDataSource();
		internal NSOutlineView treRemSel, treChSel, treSel;
		internal NSButton chkSort;
		BookChapOutlineDataSource dsRems = new BookChapOutlineDataSource(), dsPrev = new BookChapOutlineDataSource();
		ClassDataSource dsCatList = new ClassDataSource();
		NSOutlineView trePrev;
		DataTable dtRem;
		/// <summary>
		/// Static, so the count runs across every window of this class in the process; Compare
		/// increments it before use, so the first comparison gets 1.
		/// </summary>
		static int nComp;

		public FrmRxSearch(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmRxSearch(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Delegate = new RsSrchDelegate();
			// Read once, ordered by upper-cased abbreviation so the order ignores case;
			// AddCategory later runs its filters against this table.
			dtRem = ModGlobal.FillDataView("SELECT * FROM Remedies Order By upper(Abbreviation)", ModDeclare.SQLiteConnection1).Table;
			foreach (DataRow r in dtRem.Rows)
				dsRems.BookChaps.Add(new BookChap(r["Abbreviation"].ToString(), Convert.ToInt32(r["Remedy_Number"])));
			// Each category row carries its table in SParent, as the removal code (tag 4) reads it.
			string[,] aCat = { { "Kingdoms", "Classifications", "Class Code", "K" }, { "Sub Class 1", "Sub Class 1", "Sub Class 1 Ref", "SC1" }, { "Sub Class 2", "Sub Class 2", "Sub-Class 2 Ref", "SC2" }, { "Families", "Families", "Family Code", "F" } };
			// Gives, per row of aCat, the column with the display text; aCat's columns are the
			// label key, the table, the code column and the tag stored in SParent.
			string[] asText = { ModDeclare.sClassText, ModDeclare.sSubClass1Name, ModDeclare.sSubClass2Name, ModDeclare.sFamilyText };
			for (int i = 0; i < 4; i++)
			{
				BookChap g = new BookChap(ModLocal.GetLocalString(aCat[i, 0]), -1);
				// A missing table or column is logged, and the group keeps any rows added before
				// the failure; a group left empty is not shown (see below).
				try
				{
					DataTable dt = ModGlobal.FillDataView("SELECT * FROM [" + aCat[i, 1] + "]", ModDeclare.SQLiteConnection1).Table;
					foreach (DataRow r in dt.Rows)
						if (r[asText[i]].ToString().Length > 0)
							g.Chapters.Add(new BookChap(r[asText[i]].ToString(), Convert.ToInt32(r[aCat[i, 2]]), aCat[i, 3], g));
				}
				catch (Exception ex)
				{
					ModMain2.WriteLog(ex.Message, "FrmRxSearch");
				}
				if (g.Chapters.Count > 0)
					dsCatList.BookChaps.Add(g);
			}
			// Four columns with five 10-point gaps, and two rows above a 70-point strip for the
			// checkbox and button; e.g. an 850×570 content view gives w = 200, h = 250 and a top
			// row at y = 310, so the bottom row at y = 50 ends 10 points below it.
			nfloat w = (ContentView.Frame.Width - 50) / 4, h = (ContentView.Frame.Height - 70) / 2, y = ContentView.Frame.Height - h - 10;
			MakeTree(new CGRect(10, y, w, h), 5, "Remedies", dsRems, new RxSearchOutlineDelegate(dsRems));
			treRemSel = MakeTree(new CGRect(20 + w, y, w, h), 6, "Selected Remedies", dsRemSel, new RxSearchOutlineDelegate(dsRemSel));
			MakeTree(new CGRect(30 + 2 * w, y, w, h), 3, "Name", dsCatList, new RxClassDelegate(dsCatList));
			treSel = MakeTree(new CGRect(40 + 3 * w, y, w, h), 4, "Selected Categories", dsCats, new RxSearchOutlineDelegate(dsCats));
			// The bottom row has three columns and four gaps.
			w = (ContentView.Frame.Width - 40) / 3;
			// The book list shows the shared repertory data source ModDeclare.dsRep itself.
			MakeTree(new CGRect(10, 50, w, h), 0, "Book", ModDeclare.dsRep, new RxCompOutlineDelegate(ModDeclare.dsRep));
			treChSel = MakeTree(new CGRect(20 + w, 50, w, h), 1, "Selected Chapters", dsChSel, new RxCompOutlineDelegate(dsChSel));
			trePrev = MakeTree(new CGRect(30 + 2 * w, 50, w, h), 2, "Previous Comparisons", dsPrev, new RxSearchOutlineDelegate(dsPrev));
			// Starts from the stored "Sort RxCompare Results" value, 0 (off) when none is stored.
			chkSort = new NSButton(new CGRect(10, 12, 300, 24)) { Title = "Sort results", IntValue = ModMain.GetIntValue("Sort RxCompare Results", 0) };
			chkSort.SetButtonType(NSButtonType.Switch);
			ContentView.AddSubview(chkSort);
			NSButton btn = new NSButton(new CGRect(ContentView.Frame.Width - 130, 10, 120, 28)) { Title = "Compare", BezelStyle = NSBezelStyle.Rounded };
			btn.Activated += Compare;
			ContentView.AddSubview(btn);
			ModMain.SetLocalText(this);
		}

		/// <summary>
		/// The outline sits at the origin inside a scroll view placed at r, and its column is 20
		/// points narrower than r to leave room for the scroller; the Tag is how shared delegates
		/// tell the lists apart, and callers that need the list later keep the returned view.
		/// </summary>
		NSOutlineView MakeTree(CGRect r, nint nTag, string sTitle, NSOutlineViewDataSource ds, NSOutlineViewDelegate dg)
		{
			NSOutlineView ov = new NSOutlineView { Frame = new CGRect(0, 0, r.Width, r.Height), Tag = nTag, DataSource = ds, Delegate = dg };
			NSTableColumn col = new NSTableColumn(sTitle) { Title = sTitle, Width = r.Width - 20, Editable = false };
			ov.AddColumn(col);
			ov.OutlineTableColumn = col;
			ContentView.AddSubview(new NSScrollView(r) { DocumentView = ov, HasVerticalScroller = true, BorderType = NSBorderType.BezelBorder });
			return ov;
		}

		// The previous comparisons are read again each time, as closing (RsSrchDelegate) saves the choice among them.
		public override void BecomeMainWindow()
		{
			base.BecomeMainWindow();
			// The data source is detached while its list is rebuilt and then reattached so the
			// outline reads it again; each row's code is its index in asRxCompare (0, 1, 2, …).
			trePrev.DataSource = null;
			dsPrev.BookChaps.Clear();
			foreach (string s in ModDeclare.asRxCompare)
				dsPrev.BookChaps.Add(new BookChap(s, dsPrev.BookChaps.Count));
			trePrev.DataSource = dsPrev;
		}

		/// <summary>
		/// Walks every subview recursively and does nothing when no colour theme is chosen; outline
		/// views are table views, so they also get the tree background.
		/// </summary>
		internal void ColourWindow(NSView v)
		{
			ColourTheme ct = ModDeclare.CTChosenColourTheme;
			if (ct == null)
				return;
			foreach (NSView sv in v.Subviews)
			{
				if (sv is NSButton b)
					b.ContentTintColor = ct.Colors[ColourTheme.StatusText];
				else if (sv is NSTableView t)
					t.BackgroundColor = ct.Colors[ColourTheme.TreeBackground];
				ColourWindow(sv);
			}
		}

		// A chosen category adds its remedies not chosen yet; choosing it in list 4 takes them out.
		internal void AddCategory(BookChap bc)
		{
			// Items flagged IsProductGroup and categories already chosen are ignored, so choosing
			// one twice adds nothing.
			if (bc == null || bc.IsProductGroup || dsCats.BookChaps.Contains(bc))
				return;
			// The SParent tag picks the Remedies column: K, SC1 and SC2 map to a column; any other
			// tag (F for families) falls to the family test.
			string sCol = bc.SParent == "K" ? "Classification" : bc.SParent == "SC1" ? "[Sub-Class 1]" : bc.SParent == "SC2" ? "[Sub-Class 2]" : "";
			// A family can sit in any of six columns; e.g. code 12 gives "Family_1=12 OR
			// Family_2=12 … OR Family_6=12".
			string sFilter = sCol.Length > 0 ? sCol + "=" + bc.ChapCode : string.Join(" OR ", Enumerable.Range(1, 6).Select(i => "Family_" + i + "=" + bc.ChapCode));
			// Both lists are detached while their items change, then reattached with a new
			// delegate over the same source.
			treSel.DataSource = null;
			dsCats.BookChaps.Add(bc);
			treSel.DataSource = dsCats;
			treSel.Delegate = new RxSearchOutlineDelegate(dsCats);
			treRemSel.DataSource = null;
			// Names are compared ignoring case, so a remedy in two chosen categories is listed
			// once.
			foreach (DataRow r in dtRem.Select(sFilter))
				if (!dsRemSel.BookChaps.Exists(x => string.Compare(x.Name, r["Abbreviation"].ToString(), true) == 0))
					dsRemSel.BookChaps.Add(new BookChap(r["Abbreviation"].ToString(), Convert.ToInt32(r["Remedy_Number"])));
			treRemSel.DataSource = dsRemSel;
			treRemSel.Delegate = new RxSearchOutlineDelegate(dsRemSel);
		}

		// Compares the chosen remedies over the chosen chapters (none: every repertory chapter).
		void Compare(object sender, EventArgs e)
		{
			// Names are trimmed, blanks dropped, and repeats that differ only in case removed;
			// with none left nothing happens.
			List<string> asRem = dsRemSel.BookChaps.Select(b => b.Name.Trim()).Where(s => s.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
			if (asRem.Count == 0)
				return;
			// Only rows with ChapCode > 0 count; with no chapters chosen, every chapter of every
			// book in dsRep is used, and Distinct drops repeats by BookChap equality.
			List<BookChap> aChap = (dsChSel.BookChaps.Count > 0 ? dsChSel.BookChaps : ModDeclare.dsRep.BookChaps.SelectMany(b => b.Chapters)).Where(c => c.ChapCode > 0).Distinct().ToList();
			frmRxCompController rc = new frmRxCompController(++nComp) { CalledBy = this };
			rc.Window.LoadRx(asRem, aChap, chkSort.IntValue == 1);
			// When LoadRx finds no rubrics, the new window is closed again and only a message is
			// shown.
			if (rc.Window.l_aRSSymp.Length == 0)
			{
				rc.Close();
				ModMain.ShowMessage(ModLocal.GetLocalString("No rubrics contain these remedies"));
				return;
			}
			rc.ShowWindow(this);
		}
	}

	// The category tree of FrmRxSearch: ClassDelegate's cells, but a choice adds the category.
	class RxClassDelegate : ClassDelegate
	{
		public RxClassDelegate(ClassDataSource ds) : base(ds)
		{
		}

		/// <summary>
		/// An item that is not a BookChap reaches AddCategory as null and is ignored there; the
		/// cast assumes this delegate's outline is in a FrmRxSearch.
		/// </summary>
		public override void SelectionDidChange(NSNotification notification)
		{
			NSOutlineView ov = (NSOutlineView)notification.Object;
			((FrmRxSearch)ov.Window).AddCategory(ov.ItemAtRow(ov.SelectedRow) as BookChap);
		}
	}
}
