/*
 * Builds the search window's tab strip and three option panes in code, restores their state from
 * ModDeclare, and routes every button through Btn to ButtonClick. ButtonClick refills the source
 * lists when a mode radio or switch changes, and runs Search for OK. Search writes the options
 * back into ModDeclare and picks an engine from ModDeclare.srchIndex: themes, connections,
 * SearchRep, SearchRemedies or SearchMM. On success it sets nTabCtlIndex and sSelectedSearch
 * before bringing up the main window's Search tab. Category rows come from Node and ClassTree,
 * which add a base to each table's row code so rows from different tables can share one list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	// The search window (nib frmSearch, opened modally by MainWindow.OpenSearch): a tab for each
	// kind of book, the search words, and per tab the options the search engine (ModSearch) reads.
	// Search runs the search of the chosen tab, shows the hits in the main window's Search tab and
	// closes the window; SrchDelegate then keeps the options.
	[Register("frmSearch")]
	public class FrmSearch : NSWindow
	{
		internal NSTabView tv;
		internal NSTextField Text1, txtExclude;
		internal NSTableView LstWords;
		internal NSView PnlWords, vwRep, vwMM, vwRx;
		internal NSOutlineView tvSelThemes, ov2, lstRepSearch, lstMMKingSel;
		internal BookChapOutlineDataSource dsSelThemes = new BookChapOutlineDataSource(), dsData2 = new BookChapOutlineDataSource(), dsRepSearch = new BookChapOutlineDataSource();
		internal ClassDataSource kngSelData = new ClassDataSource(), kngData = new ClassDataSource();
		internal NSButton btnOK, btnRemCount, btnRem, btnFam, btnKing, btnKingdoms, btnFamilies, btnBook, btnSect, btnPara, btnSent, btnExp, btnWithin, btnMMSyn, btnMMStem, btnMMDispBook;
		internal NSStepper stepper;
		internal NSSlider sldWord;
		NSButton btnCancel, optWords, optThemes, optConn, optMMAll;
		NSTextField lblCount, lblWithin;
		NSOutlineView ovThemes, ovRepSrc, ovKing;
		/// <summary>
		/// readonly fixes these data source objects, but their BookChaps lists are still replaced
		/// by AwakeFromNib, LoadThemes and ButtonClick.
		/// </summary>
		readonly BookChapOutlineDataSource dsThemes = new BookChapOutlineDataSource(), dsRepSrc = new BookChapOutlineDataSource(), dsRxSrc = new BookChapOutlineDataSource();

		public FrmSearch(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public FrmSearch(NSCoder coder) : base(coder)
		{
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			Delegate = new SrchDelegate();
			Title = ModLocal.GetLocalString("Search");
			NSView cv = ContentView;
			nfloat w = cv.Frame.Width - 20, h = cv.Frame.Height;
			// Only 34 points high, so just the tab strip shows; the panes below are separate
			// views.
			tv = new NSTabView(new CGRect(10, h - 40, w, 34));
			foreach (string s in new[] { "Repertories", "Materia Medica", "Remedies", "Dictionary" })
				tv.Add(new NSTabViewItem { Label = ModLocal.GetLocalString(s) });
			cv.AddSubview(tv);
			Text1 = new EnterTextField(new CGRect(10, h - 70, w, 24)) { Tag = 0, PlaceholderString = ModLocal.GetLocalString("Search words") };
			cv.AddSubview(Text1);
			CGRect rc = new CGRect(10, 50, w, h - 130);
			vwRep = new NSView(rc);
			vwMM = new NSView(rc) { Hidden = true };
			// The three panes share one frame and are stacked; only vwRep starts visible.
			vwRx = new NSView(rc) { Hidden = true };
			cv.AddSubview(vwRep);
			cv.AddSubview(vwMM);
			cv.AddSubview(vwRx);
			// Two columns with a 20-point gap; e.g. w = 600 gives hw = 290, with the second column
			// starting at 310.
			nfloat hw = (w - 20) / 2, vh = rc.Height;

			// Repertories: exclusions, words, themes or connections, remedy count, kingdom and family filter.
			vwRep.AddSubview(Label(ModLocal.GetLocalString("Exclude words"), new CGRect(0, vh - 24, 120, 20)));
			// Restored from sSearchExcWords, which Search writes back trimmed.
			txtExclude = new EnterTextField(new CGRect(125, vh - 26, w - 125, 24)) { Tag = 1, StringValue = ModDeclare.sSearchExcWords };
			vwRep.AddSubview(txtExclude);
			NSView vMode = Group(vwRep, new CGRect(0, vh - 56, w, 26));
			optWords = Btn(vMode, "Words", NSButtonType.Radio, 0, 0, 150);
			optThemes = Btn(vMode, "Themes", NSButtonType.Radio, 160, 0, 150);
			optConn = Btn(vMode, "Connections", NSButtonType.Radio, 320, 0, 150);
			// Words is chosen on every opening, and the theme lists stay empty until a Themes or
			// Connections click runs LoadThemes.
			optWords.State = NSCellStateValue.On;
			btnRemCount = Btn(vwRep, "Minimum number of remedies", NSButtonType.Switch, 0, vh - 86, 260);
			// The minimum runs from 1 to 99, starts at 1 each time, and its label follows every
			// change.
			stepper = new NSStepper(new CGRect(265, vh - 86, 20, 24)) { MinValue = 1, MaxValue = 99, IntValue = 1 };
			lblCount = Label("1", new CGRect(290, vh - 84, 40, 20));
			stepper.Activated += (s, e) => lblCount.StringValue = stepper.IntValue.ToString();
			vwRep.AddSubview(stepper);
			vwRep.AddSubview(lblCount);
			// Both switches start off and dsRepSrc starts empty; toggling either one rebuilds that
			// list through ClassTree.
			btnKingdoms = Btn(vwRep, "Kingdoms", NSButtonType.Switch, 0, vh - 116, 140);
			btnFamilies = Btn(vwRep, "Families", NSButtonType.Switch, 150, vh - 116, 140);
			// The height below the switches is split into two stacked lists with a 6-point gap.
			nfloat oh = (vh - 126) / 2;
			// Source lists get tag 0 and chosen lists tag 1, the same pattern in every pane.
			ovRepSrc = Outline(vwRep, new CGRect(0, oh + 6, hw, oh), "Kingdoms / Families", 0, dsRepSrc, new RepSrchKFOutlineDelegate(dsRepSrc));
			lstRepSearch = Outline(vwRep, new CGRect(0, 0, hw, oh), ModLocal.GetLocalString("Selected"), 1, dsRepSearch, new RepSrchKFOutlineDelegate(dsRepSearch));
			ovThemes = Outline(vwRep, new CGRect(hw + 20, oh + 6, hw, oh), "Themes", 0, dsThemes, new ThemeConnDelegate(dsThemes));
			tvSelThemes = Outline(vwRep, new CGRect(hw + 20, 0, hw, oh), ModLocal.GetLocalString("Selected"), 1, dsSelThemes, new ThemeConnDelegate(dsSelThemes));

			// Materia medica and dictionary: where the words must meet, synonyms, stemming, books, display,
			// and the remedies searched.
			NSView vPart = Group(vwMM, new CGRect(0, vh - 26, w, 26));
			btnSect = Btn(vPart, "Section", NSButtonType.Radio, 0, 0, 110);
			btnPara = Btn(vPart, "Paragraph", NSButtonType.Radio, 115, 0, 110);
			btnSent = Btn(vPart, "Sentence", NSButtonType.Radio, 230, 0, 110);
			btnExp = Btn(vPart, "Expert", NSButtonType.Radio, 345, 0, 110);
			btnWithin = Btn(vPart, "Within words", NSButtonType.Radio, 460, 0, 130);
			// The stored part index is clamped to 0–4; e.g. -1 picks Section and 7 picks Within
			// words.
			new[] { btnSect, btnPara, btnSent, btnExp, btnWithin }[Math.Min(Math.Max(ModDeclare.nMMSrchPart, 0), 4)].State = NSCellStateValue.On;
			// The range is 1–20, but the start value is at least 5: a stored 3 shows as 5.
			sldWord = new NSSlider(new CGRect(0, vh - 56, 200, 24)) { MinValue = 1, MaxValue = 20, IntValue = Math.Max(ModDeclare.nMMSrchWithin, 5) };
			lblWithin = Label(sldWord.IntValue.ToString(), new CGRect(205, vh - 54, 40, 20));
			sldWord.Activated += (s, e) => lblWithin.StringValue = sldWord.IntValue.ToString();
			vwMM.AddSubview(sldWord);
			vwMM.AddSubview(lblWithin);
			btnMMSyn = Btn(vwMM, "Synonyms", NSButtonType.Switch, 0, vh - 86, 140);
			btnMMStem = Btn(vwMM, "Stemming", NSButtonType.Switch, 150, vh - 86, 140);
			btnBook = Btn(vwMM, "All books", NSButtonType.Switch, 300, vh - 86, 140);
			btnMMDispBook = Btn(vwMM, "Display by book", NSButtonType.Switch, 450, vh - 86, 150);
			btnMMSyn.State = ModDeclare.bSynMM ? NSCellStateValue.On : NSCellStateValue.Off;
			btnMMStem.State = ModDeclare.bStemMM ? NSCellStateValue.On : NSCellStateValue.Off;
			// In both stored values 0 means checked: nMMBooks 0 is All books, and nMMByBook 0 is
			// Display by book.
			btnBook.State = ModDeclare.nMMBooks == 0 ? NSCellStateValue.On : NSCellStateValue.Off;
			btnMMDispBook.State = ModDeclare.nMMByBook == 0 ? NSCellStateValue.On : NSCellStateValue.Off;
			NSView vKFR = Group(vwMM, new CGRect(0, vh - 116, w, 26));
			optMMAll = Btn(vKFR, "All remedies", NSButtonType.Radio, 0, 0, 140);
			btnKing = Btn(vKFR, "Kingdoms", NSButtonType.Radio, 150, 0, 140);
			btnFam = Btn(vKFR, "Families", NSButtonType.Radio, 300, 0, 140);
			btnRem = Btn(vKFR, "Remedies", NSButtonType.Radio, 450, 0, 140);
			// A stored 1, 2 or 3 picks Kingdoms, Families or Remedies; any other value picks All
			// remedies.
			new[] { optMMAll, btnKing, btnFam, btnRem }[ModDeclare.nMMKFR >= 1 && ModDeclare.nMMKFR <= 3 ? ModDeclare.nMMKFR : 0].State = NSCellStateValue.On;
			ovKing = Outline(vwMM, new CGRect(0, 0, hw, vh - 126), "Name", 0, kngData, new ClassDelegate(kngData));
			lstMMKingSel = Outline(vwMM, new CGRect(hw + 20, 0, hw, vh - 126), "Name", 1, kngSelData, new ClassDelegate(kngSelData));
			// Runs after the radio state is restored so the source list matches it; false keeps
			// the chosen list, which the loop below fills.
			LoadKFR(false);
			// Saved entries are "name:code" joined by '|', e.g. "Sulph:42|Calc:7"; splitting at
			// the last colon keeps colons inside a name, and entries with no colon, a leading
			// colon or a non-numeric code are skipped.
			foreach (string s in (ModDeclare.sMMKFR ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries))
			{
				int n = s.LastIndexOf(':');
				if (n > 0 && int.TryParse(s.Substring(n + 1), out int nCode))
					kngSelData.BookChaps.Add(new BookChap(s.Substring(0, n), nCode));
			}

			// Remedies: the kingdoms, families, miasms and states whose remedies are wanted.
			dsRxSrc.BookChaps = ClassTree(true, true, true);
			Outline(vwRx, new CGRect(0, 0, hw, vh), "Categories", 0, dsRxSrc, new RxSearchOutlineDelegate(dsRxSrc));
			ov2 = Outline(vwRx, new CGRect(hw + 20, 0, hw, vh), "Selected categories", 1, dsData2, new RxSrchKFOutlineDelegate(dsData2));

			btnCancel = Btn(cv, "Cancel", NSButtonType.MomentaryPushIn, w - 210, 10, 100);
			// Until ModDeclare.bSearchLoaded is set, the OK button reads "Loading..." and is
			// disabled; Return triggers it through the key equivalent.
			btnOK = Btn(cv, ModDeclare.bSearchLoaded ? "Search" : "Loading...", NSButtonType.MomentaryPushIn, w - 100, 10, 110);
			btnOK.Enabled = ModDeclare.bSearchLoaded;
			btnOK.KeyEquivalent = "\r";

			// Suggestions for the word being typed (EnterTextField fills and places the list).
			PnlWords = new NSView(new CGRect(10, h - 270, 200, 200)) { Hidden = true };
			NSScrollView sv = new NSScrollView(new CGRect(0, 0, 200, 200)) { HasVerticalScroller = true, AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable };
			LstWords = new NSTableView(sv.Bounds);
			LstWords.AddColumn(new NSTableColumn("1") { Title = ModLocal.GetLocalString("Suggestion"), Width = 190 });
			sv.DocumentView = LstWords;
			PnlWords.AddSubview(sv);
			cv.AddSubview(PnlWords);
			// Set last, once every pane exists.
			tv.Delegate = new SearchTabViewDelegate();
		}

		static NSTextField Label(string sText, CGRect rc)
		{
			return new NSTextField(rc) { StringValue = sText, Editable = false, Bordered = false, DrawsBackground = false };
		}

		// A view of its own keeps each group of radio buttons apart.
		static NSView Group(NSView vParent, CGRect rc)
		{
			NSView v = new NSView(rc);
			vParent.AddSubview(v);
			return v;
		}

		/// <summary>
		/// Each button made here sends its clicks to ButtonClick with itself as sender.
		/// </summary>
		NSButton Btn(NSView vParent, string sTitle, NSButtonType t, nfloat x, nfloat y, nfloat w)
		{
			NSButton b = new NSButton(new CGRect(x, y, w, 24)) { Title = ModLocal.GetLocalString(sTitle) };
			b.SetButtonType(t);
			b.Activated += (s, e) => ButtonClick(b, e);
			vParent.AddSubview(b);
			return b;
		}

		/// <summary>
		/// The column is 20 points narrower than the rect to leave room for the scroller.
		/// </summary>
		static NSOutlineView Outline(NSView vParent, CGRect rc, string sColumn, int nTag, NSOutlineViewDataSource ds, NSOutlineViewDelegate d)
		{
			NSScrollView sv = new NSScrollView(rc) { HasVerticalScroller = true };
			NSOutlineView ov = new NSOutlineView { Frame = sv.Bounds, Tag = nTag };
			NSTableColumn col = new NSTableColumn("1") { Title = sColumn, Width = rc.Width - 20 };
			ov.AddColumn(col);
			ov.OutlineTableColumn = col;
			ov.DataSource = ds;
			ov.Delegate = d;
			sv.DocumentView = ov;
			vParent.AddSubview(sv);
			return ov;
		}

		static bool On(NSButton b)
		{
			return b.State == NSCellStateValue.On;
		}

		// Rows of a table: the code (first column, plus nBase) and the text in column sCol (else nCol).
		static BookChap Node(string sName, int nCode, string sTable, string sCol, int nCol, int nBase)
		{
			BookChap g = new BookChap(ModLocal.GetLocalString(sName), nCode);
			DataTable dt = ModGlobal.FillDataView("SELECT * FROM " + sTable + ";", ModDeclare.SQLiteConnection1).Table;
			// Uses sCol when the table has that column, otherwise column nCol clamped to the last
			// one; e.g. a three-column table with nCol 6 uses column 2.
			string s = sCol != null && dt.Columns.Contains(sCol) ? sCol : dt.Columns[Math.Min(nCol, dt.Columns.Count - 1)].ColumnName;
			foreach (DataRow r in dt.Rows)
				g.Chapters.Add(new BookChap(r[s].ToString(), nBase + Convert.ToInt32(r[0]), g.Name, g));
			return g;
		}

		// Kingdoms (5000+), sub-classes (10000+, 20000+), families, miasms (50000+) and states (100000+),
		// coded as ModSearch.ScanDataList reads them, under group rows (150000+) that add no filter.
		static List<BookChap> ClassTree(bool bKing, bool bFam, bool bMore)
		{
			List<BookChap> l = new List<BookChap>();
			// Fallback column index when the named text column is missing: 2 when nLangNum is 2,
			// else 1; States use n * 2 - 1, so 3 or 1.
			int n = ModDeclare.nLangNum == 2 ? 2 : 1;
			if (bKing)
			{
				l.Add(Node("Kingdoms", 150001, "Classifications", ModDeclare.sClassText, n, 5000));
				BookChap g = Node("Sub-classes", 150002, "[Sub Class 1]", ModDeclare.sSubClass1Name, n + 1, 10000);
				// Sub Class 2 rows are added under the same Sub-classes group as Sub Class 1 and
				// are told apart by their 20000 base.
				g.Chapters.AddRange(Node("", 0, "[Sub Class 2]", ModDeclare.sSubClass2Name, n + 1, 20000).Chapters);
				l.Add(g);
			}
			if (bFam)
				l.Add(Node("Families", 150003, "Families", ModDeclare.sFamilyText, n, 0));
			if (bMore)
			{
				l.Add(Node("Miasms", 150004, "[Miasm Types]", ModDeclare.sMiasmTypeText, n, 50000));
				l.Add(Node("States", 150005, "States", ModDeclare.sStateTypeText, n * 2 - 1, 100000));
			}
			return l;
		}

		/// <summary>
		/// Clearing and resetting the data source makes the outline read its data again.
		/// </summary>
		static void Reload(NSOutlineView ov, NSOutlineViewDataSource ds)
		{
			ov.DataSource = null;
			ov.DataSource = ds;
		}

		// The choices of the materia medica remedy filter: kingdoms, families or remedies.
		void LoadKFR(bool bClear)
		{
			// The filter radios share one group, so at most one is on; All remedies leaves the
			// source list empty, and remedy rows use Remedy_Number as their code.
			kngData.BookChaps = On(btnKing) ? Node("", 0, "Classifications", ModDeclare.sClassText, 1, 5000).Chapters
				: On(btnFam) ? Node("", 0, "Families", ModDeclare.sFamilyText, 1, 0).Chapters
				: On(btnRem) ? ModGlobal.FillDataView("SELECT Abbreviation, Remedy_Number FROM Remedies ORDER BY upper(Abbreviation);", ModDeclare.SQLiteConnection1).Table.Rows.Cast<DataRow>().Select(r => new BookChap(r[0].ToString(), Convert.ToInt32(r[1]))).ToList()
				: new List<BookChap>();
			// True when the user changes the filter kind, so chosen items of one kind are not kept
			// under another.
			if (bClear)
				kngSelData.BookChaps.Clear();
			Reload(ovKing, kngData);
			Reload(lstMMKingSel, kngSelData);
		}

		// The choices of the theme list: the family themes, or the connection words.
		void LoadThemes()
		{
			// Connection words are coded by their index in aConnWords; with Words chosen the list
			// is empty, and the chosen themes are cleared in every case.
			dsThemes.BookChaps = On(optThemes) ? Node("", 0, "FamilyThemes", ModDeclare.sFamilyName, ModDeclare.nLangNum == 2 ? 6 : 1, 0).Chapters
				: On(optConn) ? ModDeclare.aConnWords.Select((s, i) => new BookChap(s, i)).ToList() : new List<BookChap>();
			dsSelThemes.BookChaps.Clear();
			Reload(ovThemes, dsThemes);
			Reload(tvSelThemes, dsSelThemes);
		}

		/// <summary>
		/// Switches and radios not named here (minimum count, part, synonyms, stemming, books,
		/// display) do nothing on click; Search reads their state.
		/// </summary>
		internal void ButtonClick(NSButton sender, EventArgs e)
		{
			if (sender == btnOK)
				Search();
			else if (sender == btnCancel)
				Close();
			else if (sender == optWords || sender == optThemes || sender == optConn)
				LoadThemes();
			else if (sender == btnKingdoms || sender == btnFamilies)
			{
				dsRepSrc.BookChaps = ClassTree(On(btnKingdoms), On(btnFamilies), false);
				Reload(ovRepSrc, dsRepSrc);
			}
			else if (sender == optMMAll || sender == btnKing || sender == btnFam || sender == btnRem)
				LoadKFR(true);
		}

		// Runs the search of the chosen tab; with hits, shows them on the main window's Search tab and closes.
		void Search()
		{
			ModDeclare.sSearchExcWords = txtExclude.StringValue.Trim();
			// Themes and connections apply only when srchIndex is 1, so a Themes choice left on
			// has no effect for other values.
			ModDeclare.bThemes = ModDeclare.srchIndex == 1 && On(optThemes);
			ModDeclare.bConnections = ModDeclare.srchIndex == 1 && On(optConn);
			bool bFound;
			if (ModDeclare.bThemes || ModDeclare.bConnections)
			{
				// Both searches tell the user themselves when nothing is found.
				if (dsSelThemes.BookChaps.Count == 0)
					return;
				// When either search returns false, Search stops and the window stays open.
				if (ModDeclare.bThemes ? !ModSearch.SearchTheme(this, ModDeclare.bSyn) : !ModSearch.SearchConnections(this, Text1.StringValue, txtExclude.StringValue, ModDeclare.bSyn))
					return;
			}
			else
			{
				// Empty search text stops the search unless srchIndex is 3, whose search needs
				// only the chosen categories.
				if (ModDeclare.srchIndex != 3 && Text1.StringValue.Trim().Length == 0)
					return;
				switch (ModDeclare.srchIndex)
				{
					case 1:
						bFound = ModSearch.SearchRep(this);
						break;
					case 3:
						bFound = SearchRemedies();
						break;
					default:
						ModDeclare.bSynMM = On(btnMMSyn);
						ModDeclare.bStemMM = On(btnMMStem);
						// With the Remedies filter the chosen rows are passed by name, otherwise
						// by code as text; e.g. a kingdom coded 5007 is passed as "5007".
						List<string> asSel = kngSelData.BookChaps.Select(b => On(btnRem) ? b.Name : b.ChapCode.ToString()).ToList();
						// The part is the index of the first radio that is on, or -1 when none is.
						ModSearch.SearchMM(Text1.StringValue, On(btnKing), On(btnFam), On(btnRem), asSel, Array.FindIndex(new[] { btnSect, btnPara, btnSent, btnExp, btnWithin }, On),
							On(btnBook) ? 0 : 1, sldWord.IntValue, On(btnMMDispBook), new List<string>(), txtExclude.StringValue);
						// A hit is judged by whether SearchMM left any rows in dsSrch.
						bFound = ModDeclare.dsSrch.BookChaps.Count > 0;
						break;
				}
				if (!bFound)
				{
					// With no hits the message is shown and the window stays open.
					ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
					return;
				}
			}
			MainWindow mw = ModDeclare.mainWindowController.Window;
			ModDeclare.nTabCtlIndex = 5;
			// The Search tab opens the first hit ("book:chapter"), as it restores a chosen one.
			BookChap b0 = ModDeclare.dsSrch.BookChaps.FirstOrDefault(b => b.Chapters.Count > 0 || ModDeclare.srchIndex == 3);
			// E.g. a first book "B" whose first hit chapter is "C" gives "B:C"; remedy rows from
			// srchIndex 3 have no chapters and give just the name, and no such row gives "".
			ModDeclare.sSelectedSearch = b0 == null ? "" : b0.Chapters.Count > 0 ? b0.Name + ":" + b0.Chapters[0].Name : b0.Name;
			// Selecting a tab that is already selected changes nothing, so the delegate's
			// DidSelect is called directly to show the new hits.
			if (mw.TabView1.Selected == mw.TabView1.Item(4))
				mw.TabView1.Delegate.DidSelect(mw.TabView1, mw.TabView1.Selected);
			else
				mw.TabView1.SelectAt(4);
			Close();
		}

		// The remedies of the chosen categories, listed like the remedy tree.
		bool SearchRemedies()
		{
			// With no chosen categories this returns false, so Search shows its "not found"
			// message.
			if (dsData2.BookChaps.Count == 0)
				return false;
			// Both lists are replaced, so earlier hits are dropped; each remedy added below gets a
			// lookup entry at the same position.
			ModDeclare.dsSrch = new BookChapOutlineDataSource();
			ModDeclare.srchLookup = new ArrayList();
			DataView dv = ModSearch.RemedyFilter(new List<BookChap>(dsData2.BookChaps));
			dv.Sort = "Abbreviation";
			foreach (DataRowView r in dv)
			{
				// A remedy row carries its abbreviation, its Remedy_Number and its long name,
				// under a new empty BookChap as parent.
				ModDeclare.dsSrch.BookChaps.Add(new BookChap(r["Abbreviation"].ToString(), Convert.ToInt32(r["Remedy_Number"]), r["Long_Name"].ToString(), new BookChap()));
				ModDeclare.srchLookup.Add(new SearchValue(0, 0, Convert.ToInt32(r["Remedy_Number"]), r["Abbreviation"].ToString()));
			}
			return ModDeclare.dsSrch.BookChaps.Count > 0;
		}
	}
}
