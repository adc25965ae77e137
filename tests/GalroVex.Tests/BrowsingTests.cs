/*
 * Tests that drive the shared main window from Gate.Main the way a user would: menu items by
 * position, toolbar buttons by tag, key events by code, and mouse-downs placed at a view's hot
 * spots. They then check ModDeclare's global state and the panes' layouts. A dialog the code under
 * test opens is answered by an action queued with Later before the call that opens it; that action
 * reads the dialog from KeyWindow. StandIn's queues answer popped-up menus, alerts and panels.
 * Every test shares one window and ModDeclare's statics, so each one restores what it changed and
 * calls Home in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
using Nevron.Nov.UI;
using Xunit;

namespace GalroVex.Tests
{
	// Browsing the repertory (book tree, rubric pane, hierarchy,
	// cross references), the remedy pages and their family and kingdom texts, on the sample book
	// Combined (chapters 1201 Mind, 1202 Head, 1203 Sleep) and the quick repertory Sherr Qrep (1701).
	public class BrowsingTests
	{
		/// <summary>
		/// The action is queued, not run here. The tests depend on it running only once the next
		/// call has opened its dialog and is waiting in it, which is why each Later comes before
		/// the menu item or click that opens the window it reads.
		/// </summary>
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		/// <summary>
		/// Item m of the window's menu, by position. In menu 3, item 0 gives the repertory tab,
		/// item 1 the materia medica, item 2 the Rx tab and item 3 a further tree.
		/// </summary>
		static NSMenu Menu(MainWindow w, int m) => w.Menu.ItemAt(0).Menu.ItemAt(m).Submenu;
		/// <summary>
		/// The event carries only the virtual key code and the modifiers; its characters are empty.
		/// Handlers are therefore reached through the code, such as 36 for Return and 53 for
		/// Escape.
		/// </summary>
		static NSEvent Key(ushort code, NSEventModifierMask m = 0) => NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(0, 0), m, 0, 0, null, "", "", false, code);
		/// <summary>
		/// First throws when no button has that tag, so a wrong tag fails the test here rather than
		/// later.
		/// </summary>
		static NSButton Tool(MainWindow w, int tag) => w.tb.Subviews.OfType<NSButton>().First(b => b.Tag == tag);
		/// <summary>
		/// Reflection reaches buttons the window does not expose, private ones included. A misspelt
		/// name gives a null FieldInfo and so a NullReferenceException.
		/// </summary>
		static NSButton Field(object o, string name) => (NSButton)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
		/// <summary>
		/// Joins the text of every paragraph in all sections, one per line; blocks that are not
		/// paragraphs are skipped.
		/// </summary>
		static string Text(NRichTextView v) => string.Join("\n", v.Content.Sections.SelectMany(s => s.Blocks).OfType<NParagraph>().Select(p => p.Text));
		static BookChap Row(MainWindow w) => (BookChap)w.vwBookView.ItemAtRow(w.vwBookView.SelectedRow);

		/// <summary>
		/// Builds a mouse-down at the centre of r, which is given in v's coordinates.
		/// </summary>
		static NSEvent Mouse(NSView v, CGRect r, nint clicks = 1, NSEventModifierMask m = 0)
		{
			// Converting to null gives window coordinates, the form a mouse event carries; the
			// view converts the point back when it handles the event.
			CGPoint p = v.ConvertPointToView(new CGPoint(r.X + r.Width / 2, r.Y + r.Height / 2), null);
			return NSEvent.MouseEvent(NSEventType.LeftMouseDown, p, m, 0, v.Window.WindowNumber, null, 0, clicks, 1);
		}

		/// <summary>
		/// Sends only the mouse-down, with no mouse-up. A test whose view acts on the release sends
		/// MouseUp itself.
		/// </summary>
		static void Click(NSView v, CGRect r, nint clicks = 1, NSEventModifierMask m = 0) => v.MouseDown(Mouse(v, r, clicks, m));

		// Selects item in the tree as a click does (a click on the selected row selects it anew).
		static void Select(MainWindow w, BookChap item)
		{
			// Without the deselect, selecting the row that is already selected would not change
			// the selection, and the chapter or remedy would not be loaded again.
			w.vwBookView.DeselectRow(w.vwBookView.SelectedRow);
			w.vwBookView.SelectRow(w.vwBookView.RowForItem(item), false);
		}

		// The main window, key, on the repertory tab with chapter chap loaded through the tree.
		static MainWindow Open(int chap)
		{
			// Every test works on this one window, so whatever a test leaves behind is seen by the
			// next.
			MainWindow w = Gate.Main;
			// Made key because dialogs and the code under test find their target through
			// KeyWindow.
			w.MakeKeyAndOrderFront(null);
			// Tab index 1 is the repertory; the tab is switched only when another one is showing.
			if (ModDeclare.nTabCtlIndex != 1)
				Menu(w, 3).PerformActionForItem(0);
			BookChap bc = ModMain.TVFindvalue(ModDeclare.dsRep, chap, "ChapterCode");
			// A chapter row exists in the outline only once its book is expanded. Otherwise
			// RowForItem finds no row and nothing would be selected.
			w.vwBookView.ExpandItem(bc.bcParent);
			Select(w, bc);
			// Confirms that the selection really loaded the chapter before the test goes on.
			Assert.Equal(chap, ModDeclare.nLoadedChapter);
			return w;
		}

		static MainWindow Remedy(string abbr)
		{
			MainWindow w = Gate.Main;
			w.MakeKeyAndOrderFront(null);
			// Tab index 3 is the Rx tab, reached through item 2 of menu 3.
			if (ModDeclare.nTabCtlIndex != 3)
				Menu(w, 3).PerformActionForItem(2);
			// The remedy is looked up by the abbreviation shown in the tree; First throws if there
			// is none.
			Select(w, ModDeclare.dsRx.BookChaps.First(b => b.Name == abbr));
			return w;
		}

		// Back to where the gate leaves the program: chapter 1201 on the repertory tab, nothing highlighted.
		static void Home()
		{
			MainWindow w = Open(1201);
			// Tests highlight rubrics to pick them for commands. Clearing the flags keeps the next
			// test's commands from acting on rubrics it did not choose.
			foreach (Rubric r in w.lRubric)
				r.bHighlight = false;
		}

		/// <summary>
		/// Returns null when the remedy was not laid out for that rubric; the excluded-author test
		/// relies on this.
		/// </summary>
		static RemedyHotSpot Rem(RepDisplayView v, int rubric, string abbr) => v.rhs.FirstOrDefault(h => h.nCtr == rubric && h.rRem.SRem == abbr);

		[Fact]
		public void TheBrowseMenuSwitchesAreasAndBackOnTheLastChapter()
		{
			MainWindow w = Open(1202);
			try
			{
				// Item 2 opens the Rx tab, whose tree starts with the remedy Alph.
				Menu(w, 3).PerformActionForItem(2);
				Assert.Equal("Rx", w.TabView1.Selected.Label);
				Assert.Equal("Alph", ((BookChap)w.vwBookView.ItemAtRow(0)).Name);
				Assert.False(w.rxdv.Hidden);
				Menu(w, 3).PerformActionForItem(1);
				Assert.Contains(ModDeclare.dsMM.BookChaps, b => b.Name == "Sample Materia Medica");
				// Item 3 shows a tree whose selected row is Aggravation.
				Menu(w, 3).PerformActionForItem(3);
				Assert.Equal("Aggravation", Row(w).Name);
				// Coming back to the repertory keeps the last chapter, Head, and shows the classic
				// pane and its slider again while the remedy pane is hidden.
				Menu(w, 3).PerformActionForItem(0);
				Assert.Equal("Head", Row(w).Name);
				Assert.Equal("Pain", w.lRubric[0].sRubric);
				Assert.False(w.rdv.Hidden);
				Assert.False(w.sl1.Hidden);
				Assert.True(w.rxdv.Hidden);
			}
			finally { Home(); }
		}

		[Fact]
		public void SelectingAChapterPutsItsRubricsWithGradedRemediesIntoTheRubricPane()
		{
			MainWindow w = Open(1202);
			try
			{
				// Display lays the pane out; lc and rhs are filled only by drawing.
				w.rdv.Display();
				Assert.Equal(6, w.lRubric.Length);
				// All six rubrics of Head fit, laid out in order from 0 to 5.
				Assert.Equal(Enumerable.Range(0, 6), w.rdv.lc.Select(c => (int)c.NRubric));
				// The ten-thousands digit of ICodeRem is what the combine test reads out per
				// remedy: 2 for alph and 3 for borf here.
				Assert.Equal(20001, Rem(w.rdv, 0, "alph").rRem.ICodeRem);
				Assert.Equal(30002, Rem(w.rdv, 0, "borf").rRem.ICodeRem);
				Assert.Equal(4, w.rdv.rhs.Count(h => h.nCtr == 0));
				Assert.Equal(16, (int)w.sl1.MaxValue);
				// The last repertory is recorded as book:chapter.
				Assert.Equal("Combined:Head", ModDeclare.sLastRep);
			}
			finally { Home(); }
		}

		[Fact]
		public void KeysInTheTreeScrollTheRubricPane()
		{
			MainWindow w = Open(1202);
			try
			{
				// One step down moves the slider to 1, so laying out starts at rubric 1.
				w.vwBookView.KeyDown(Key(125));
				w.rdv.Display();
				Assert.Equal(1, w.sl1.IntValue);
				Assert.Equal(1, (int)w.rdv.lc[0].NRubric);
				// This key jumps to the last position, 5, after which only rubric 5 is laid out.
				w.vwBookView.KeyDown(Key(119));
				w.rdv.Display();
				Assert.Equal(5, w.sl1.IntValue);
				Assert.Equal(new long[] { 5 }, w.rdv.lc.Select(c => c.NRubric));
				w.vwBookView.KeyDown(Key(115));
				Assert.Equal(0, w.sl1.IntValue);
				// The slider's up-step button stops at the last position.
				NSButton up = w.sl1.Subviews.OfType<SliderButton>().Single(b => b.Tag == 2);
				// Clicked twice to check that it goes no further than MaxValue.
				up.PerformClick(null);
				up.PerformClick(null);
				Assert.Equal(w.sl1.MaxValue, w.sl1.IntValue);
			}
			finally { Home(); }
		}

		[Fact]
		public void TheHierarchyViewShowsSubRubricsUnderTheirParent()
		{
			MainWindow w = Open(1202);
			try
			{
				// Tag 9 toggles between the hierarchy view and the classic view.
				Tool(w, 9).PerformClick(null);
				Assert.True(ModDeclare.bShowHier);
				Assert.True(w.rdv.Hidden);
				Assert.False(w.rhv.Hidden);
				w.rhv.Display();
				// Only the top-level rubrics, 0 and 4, are shown.
				Assert.Equal(new long[] { 0, 4 }, w.rhv.lc.Select(c => c.NRubric));
				// A click on the drill area of the first top-level rubric shows its children 1 and
				// 3. ddTag records the path taken, "Pain".
				Click(w.rhv, w.rhv.alHier[0].rDrill);
				w.rhv.Display();
				Assert.Equal(new long[] { 1, 3 }, w.rhv.lc.Select(c => c.NRubric));
				Assert.Equal("Pain", w.rhv.ddTag.sNode[0]);
				// This key goes back up one level.
				w.rhv.KeyDown(Key(123));
				w.rhv.Display();
				Assert.Equal(new long[] { 0, 4 }, w.rhv.lc.Select(c => c.NRubric));
				// The hierarchy pane and its slider are hidden off the repertory. bShowHier stays
				// set, so coming back shows the hierarchy and not the classic pane.
				Menu(w, 3).PerformActionForItem(2);
				Assert.True(w.rhv.Hidden);
				Assert.True(w.sl2.Hidden);
				Menu(w, 3).PerformActionForItem(0);
				Assert.False(w.rhv.Hidden);
				Assert.False(w.sl2.Hidden);
				Assert.True(w.rdv.Hidden);
				Tool(w, 9).PerformClick(null);
				Assert.False(ModDeclare.bShowHier);
				Assert.False(w.rdv.Hidden);
				Assert.True(w.rhv.Hidden);
			}
			finally
			{
				// The button is a toggle, so it is clicked only if the hierarchy is still on; an
				// unconditional click would turn it back on.
				if (ModDeclare.bShowHier)
					Tool(Gate.Main, 9).PerformClick(null);
				Home();
			}
		}

		[Fact]
		public void FindingABookRubricTheUserRenamedInTheHierarchyStopsAtItsTopLevelWithThatLevelsRange()
		{
			MainWindow w = Open(1201);
			try
			{
				// "Anxiety; morning" becomes "Anxiety; at dawn"; the find window still lists the book's text,
				// whose second level is no longer under Anxiety.
				w.lRubric[3].bHighlight = true;
				// Answers the user-rubric window that menu 2, item 18, opens for the highlighted
				// rubric 3.
				Later(() =>
				{
					var f = (FrmUserRubric)NSApplication.SharedApplication.KeyWindow;
					f.TextBox1.StringValue = "Anxiety; at dawn";
					f.btnSaveRubric.PerformClick(null);
				});
				Menu(w, 2).PerformActionForItem(18);
				Tool(w, 9).PerformClick(null);
				// Opens the find window for the book; the queued answer is not involved.
				w.vwBookView.KeyDown(Key(11, NSEventModifierMask.ShiftKeyMask));
				var s = (FrmSAYT)NSApplication.SharedApplication.KeyWindow;
				s.Text0.StringValue = "morning";
				// Setting StringValue does not notify the delegate, so the change notification is
				// sent by hand to start the search.
				s.Text0.Delegate.Changed(NSNotification.FromName("NSControlTextDidChangeNotification", s.Text0));
				s.KeyDown(Key(36));
				// The match leaves the hierarchy at its top level, with the slider spanning that
				// level's rubrics.
				Assert.Equal(0, w.rhv.ddTag.nNode);
				Assert.Equal(0, w.sl1.IntValue);
				Assert.Equal(ModDeclare.aHD.Count, (int)w.sl1.MaxValue);
			}
			finally
			{
				if (ModDeclare.bShowHier)
					Tool(Gate.Main, 9).PerformClick(null);
				// Removes the user-rubric file that the rename wrote for chapter 1201, so the
				// renamed rubric does not carry over into later tests.
				File.Delete(ModDeclare.sDocPath + "USER/UserSym01201.bin");
				Home();
			}
		}

		[Fact]
		public void TheRubricPanesMenuSwitchesToTheHierarchyAndBackAndTheSliderGoesWithTheClassicView()
		{
			MainWindow w = Open(1202);
			try
			{
				w.rdv.Display();
				// A command-click pops up the pane's menu, which takes its answer from this queue
				// by item title.
				StandIn.MenuAnswers.Enqueue("Hierarchical/Classic View");
				Click(w.rdv, w.rdv.lc[0].RLocation, 1, NSEventModifierMask.CommandKeyMask);
				Assert.True(ModDeclare.bShowHier);
				Assert.True(w.sl1.Hidden);
				w.rhv.Display();
				// Each pane's menu is answered with the title of that pane's own item, written as
				// it appears there.
				StandIn.MenuAnswers.Enqueue("Hierarchical/classic view");
				Click(w.rhv, w.rhv.lc[0].RLocation, 1, NSEventModifierMask.CommandKeyMask);
				Assert.False(ModDeclare.bShowHier);
				Assert.False(w.sl1.Hidden);
			}
			finally
			{
				StandIn.MenuAnswers.Clear();
				if (ModDeclare.bShowHier)
					Tool(Gate.Main, 9).PerformClick(null);
				Home();
			}
		}

		[Fact]
		public void ShowHideRemediesFlipsWhatTheRubricPaneLaysOut()
		{
			MainWindow w = Open(1202);
			bool was = ModDeclare.bShowNoRem;
			// The toolbar button stores its state in the ini file, which a later restart reads.
			string ini = File.Exists(ModDeclare.sIniFile) ? File.ReadAllText(ModDeclare.sIniFile) : null;
			try
			{
				Assert.False(was);
				// Tag 8 hides the remedies; the button then offers "Show".
				Tool(w, 8).PerformClick(null);
				w.rdv.Display();
				Assert.True(ModDeclare.bShowNoRem);
				Assert.Equal("Show", Tool(w, 8).Title);
				// With remedies hidden, no remedy hot spots are made, yet all six rubrics are
				// still laid out.
				Assert.Empty(w.rdv.rhs);
				Assert.Equal(6, w.rdv.lc.Count);
				// Menu 4, item 8, is the same toggle, and turns the remedies back on.
				Menu(w, 4).PerformActionForItem(8);
				w.rdv.Display();
				Assert.False(ModDeclare.bShowNoRem);
				Assert.Equal("Hide", Tool(w, 8).Title);
				Assert.Equal(12, w.rdv.rhs.Count);
			}
			finally
			{
				// The toggle is clicked only if the state still differs from the start, since a
				// click always flips it.
				if (ModDeclare.bShowNoRem != was)
					Tool(Gate.Main, 8).PerformClick(null);
				if (ini == null) File.Delete(ModDeclare.sIniFile); else File.WriteAllText(ModDeclare.sIniFile, ini);
				Home();
			}
		}

		[Fact]
		public void ColumnsAndGradeOrderChangeTheLayout()
		{
			MainWindow w = Open(1202);
			int cols = ModDeclare.nRepColumns;
			bool order = ModDeclare.bRemOrder;
			try
			{
				w.Btn1Col.PerformClick(null);
				w.rdv.Display();
				Assert.Equal(1, ModDeclare.nRepColumns);
				// In one column alph and kapp share a line.
				Assert.Equal(Rem(w.rdv, 0, "alph").R.Y, Rem(w.rdv, 0, "kapp").R.Y);
				w.Btn2Col.PerformClick(null);
				w.rdv.Display();
				Assert.Equal(2, ModDeclare.nRepColumns);
				// In two columns kapp moves to another line, and every hot spot stays in the left
				// half.
				Assert.True(Rem(w.rdv, 0, "kapp").R.Y < Rem(w.rdv, 0, "alph").R.Y);
				Assert.True(w.rdv.rhs.Max(h => h.R.Right) <= w.rdv.Frame.Width / 2);
				// Given a known starting value so the order button's effect can be checked.
				ModDeclare.bRemOrder = false;
				Field(w, "BtnOrderByGrade").PerformClick(null);
				w.rdv.Display();
				// Rubric 0's remedies come out in grade order, borf first.
				Assert.Equal(new[] { "borf", "alph", "fulg", "kapp" }, w.rdv.rhs.Where(h => h.nCtr == 0).Select(h => h.rRem.SRem));
			}
			finally
			{
				ModDeclare.nRepColumns = cols;
				ModDeclare.bRemOrder = order;
				Home();
			}
		}

		[Fact]
		public void CollapseTheTreeAndMoveToTheNextBook()
		{
			MainWindow w = Open(1202);
			try
			{
				// Menu 4, item 4, collapses the tree down to its three books.
				Menu(w, 4).PerformActionForItem(4);
				Assert.Equal(new[] { "Combined", "Sherr Qrep", "Meditative" }, Enumerable.Range(0, (int)w.vwBookView.RowCount).Select(i => ((BookChap)w.vwBookView.ItemAtRow(i)).Name));
				// Selecting a book row loads the first chapter of that book.
				Select(w, ModDeclare.dsRep.BookChaps[0]);
				Assert.Equal(ModDeclare.dsRep.BookChaps[0].Chapters[0].ChapCode, ModDeclare.nLoadedChapter);
				// This key with Option moves to the next book and loads its chapter 1701,
				// selecting that chapter's row.
				w.vwBookView.KeyDown(Key(45, NSEventModifierMask.AlternateKeyMask));
				Assert.Equal(1701, ModDeclare.nLoadedChapter);
				Assert.Equal("Quick repertory", Row(w).Name);
			}
			finally { Home(); }
		}

		[Fact]
		public void ExcludingABookInTheBookOrderTakesItOutOfTheTree()
		{
			MainWindow w = Open(1202);
			var books = ModDeclare.asRepBook.ToList();
			// The table and its data source are chosen to match the list, the row is selected by
			// book name and the button is found by title. The search covers the content view's
			// subviews and one level below them.
			static void Order(MainWindow w, string button, Func<FrmBookOrder, NSScrollView> list, string book)
			{
				Later(() =>
				{
					var f = (FrmBookOrder)NSApplication.SharedApplication.KeyWindow;
					var t = (NSTableView)list(f).DocumentView;
					var ds = t == f.svBO1.DocumentView ? f.dsBk : f.dsBkEx;
					t.SelectRow(ds.XRL.FindIndex(x => x.SName == book), false);
					f.ContentView.Subviews.SelectMany(v => new[] { v }.Concat(v.Subviews)).OfType<NSButton>().First(b => b.Title == button).PerformClick(null);
					f.Close();
				});
				// Menu 4, item 11, opens the book order window answered above.
				Menu(w, 4).PerformActionForItem(11);
			}
			try
			{
				Order(w, "Exclude", f => f.svBO1, "Sherr Qrep");
				Assert.Equal(new[] { "Sherr Qrep" }, ModDeclare.asRepExcl);
				// Excluding the book rebuilds the repertory tree without it.
				Assert.DoesNotContain(ModDeclare.dsRep.BookChaps, b => b.Name == "Sherr Qrep");
				Order(w, "Include", f => f.svBO2, "Sherr Qrep");
				Assert.Empty(ModDeclare.asRepExcl);
				Assert.Contains(ModDeclare.dsRep.BookChaps, b => b.Name == "Sherr Qrep");
			}
			finally
			{
				// Exclusion changes asRepBook as well, so the copy taken before the test is put
				// back.
				ModDeclare.asRepExcl.Clear();
				ModDeclare.asRepBook.Clear();
				ModDeclare.asRepBook.AddRange(books);
				Home();
			}
		}

		[Fact]
		public void TheBookOrderListsTheExcludedMateriaMedicaAlsoInItsOriginalOrder()
		{
			MainWindow w = Open(1202);
			bool order = ModDeclare.bMMOrder, search = ModDeclare.bMMSrchOrder;
			string[] excluded = null;
			try
			{
				// Original order (the default) and the one materia medica excluded on both tabs.
				ModDeclare.bMMOrder = ModDeclare.bMMSrchOrder = true;
				ModDeclare.asMMExcl.Add("Sample Materia Medica");
				ModDeclare.asMMSrchExcl.Add("Sample Materia Medica");
				Later(() =>
				{
					var f = (FrmBookOrder)NSApplication.SharedApplication.KeyWindow;
					excluded = f.dsMMEx.XRL.Concat(f.dsMMSEx.XRL).Select(x => x.SName).ToArray();
					// Included again before the window closes and saves its lists.
					f.dsMMEx.XRL.Clear();
					f.dsMMSEx.XRL.Clear();
					f.Close();
				});
				// Menu 4, item 11, is the book order window; its excluded lists for both tabs are
				// read before it closes.
				Menu(w, 4).PerformActionForItem(11);
				Assert.Equal(new[] { "Sample Materia Medica", "Sample Materia Medica" }, excluded);
			}
			finally
			{
				ModDeclare.bMMOrder = order;
				ModDeclare.bMMSrchOrder = search;
				ModDeclare.asMMExcl.Clear();
				ModDeclare.asMMSrchExcl.Clear();
				Home();
			}
		}

		[Fact]
		public void TheChapterGridJumpsToATypedChapter()
		{
			MainWindow w = Open(1203);
			try
			{
				Later(() =>
				{
					var f = (FrmBCFind)NSApplication.SharedApplication.KeyWindow;
					// The grid shows one tile for each chapter of the first book, in order.
					Assert.Equal(ModDeclare.dsRep.BookChaps[0].Chapters.Select(c => c.Name), f.lstFind.Subviews.Cast<ImgView>().Select(i => i.sValue));
					// Typing H picks Head, and Return loads it.
					f.KeyDown(Key((ushort)NSKey.H));
					f.KeyDown(Key((ushort)NSKey.Return));
				});
				w.vwBookView.KeyDown(Key(14, NSEventModifierMask.ShiftKeyMask));
				Assert.Equal(1202, ModDeclare.nLoadedChapter);
				Assert.Equal("Head", Row(w).Name);
				// Right and Down stop at the last tile of the grid.
				Later(() =>
				{
					var f = (FrmBCFind)NSApplication.SharedApplication.KeyWindow;
					// Right is pressed once per tile, more than the grid needs, so the selection
					// runs into the last tile.
					foreach (ImgView i in f.lstFind.Subviews)
						f.KeyDown(Key((ushort)NSKey.Right));
					f.KeyDown(Key((ushort)NSKey.Down));
					f.KeyDown(Key((ushort)NSKey.Return));
				});
				w.vwBookView.KeyDown(Key(14, NSEventModifierMask.ShiftKeyMask));
				Assert.Equal(ModDeclare.dsRep.BookChaps[0].Chapters.Last().Name, Row(w).Name);
			}
			finally { Home(); }
		}

		[Fact]
		public void ShiftAInTheTreeHighlightsEveryRubric()
		{
			MainWindow w = Open(1202);
			try
			{
				// Shift with key 9 highlights all of the chapter's rubrics.
				w.vwBookView.KeyDown(Key(9, NSEventModifierMask.ShiftKeyMask));
				Assert.All(w.lRubric, r => Assert.True(r.bHighlight));
			}
			finally { Home(); }
		}

		[Fact]
		public void TheRemediesOfTheHighlightedRubricOpenInTheirOwnWindow()
		{
			MainWindow w = Open(1202);
			try
			{
				w.lRubric[0].bHighlight = true;
				// With exactly one rubric highlighted, the button opens that rubric's remedies,
				// with their count after the name.
				Field(w, "BtnDisplayRx").PerformClick(null);
				var f = (FrmRubric)NSApplication.SharedApplication.KeyWindow;
				Assert.StartsWith("Pain (4)", f.RichTextView.Value);
				Assert.Contains("BORF", f.RichTextView.Value);
				f.Close();
				// The main window is made key again so the menu item acts on it and not on the
				// closed rubric window.
				w.MakeKeyAndOrderFront(null);
				string title = null;
				int rems = 0;
				Later(() =>
				{
					var r = (frmRemedies)NSApplication.SharedApplication.KeyWindow;
					title = r.Title;
					// The remedies window reads its rubric from its controller, here the rubric
					// with four remedies.
					rems = ((frmRemediesController)r.WindowController).r.oRem.Count;
					r.ContentView.Display();
					r.Close();
				});
				Menu(w, 4).PerformActionForItem(9);
				Assert.Equal("Remedies for Pain", title);
				Assert.Equal(4, rems);
			}
			finally { Home(); }
		}

		[Fact]
		public void ARemedyShowsItsNamesAndSourcesInAPopup()
		{
			MainWindow w = Open(1202);
			try
			{
				w.rdv.Display();
				// A click on the remedy shows the popup for that remedy under the rubric's name.
				Click(w.rdv, Rem(w.rdv, 0, "borf").R);
				Assert.False(w.rdv.rpuv.Hidden);
				Assert.Equal("0|Boraxium fictum#Sample borax", w.rdv.rpuv.sTag);
				Assert.Equal("Pain", w.rdv.rpuv.sTitle);
				// A click on the close mark at the top left hides the pop-up and selects nothing.
				string rx = ModDeclare.sRemedy;
				// The close mark is the 10-by-10 area at the top left in view coordinates; the
				// origin is at the bottom, so its Y is the height less 10.
				NSEvent close = Mouse(w.rdv.rpuv, new CGRect(0, w.rdv.rpuv.Frame.Height - 10, 10, 10));
				w.rdv.rpuv.MouseDown(close);
				w.rdv.rpuv.MouseUp(close);
				Assert.True(w.rdv.rpuv.Hidden);
				Assert.Equal(rx, ModDeclare.sRemedy);
				// Cleared so the next check shows that the menu item set the tag again, and not
				// that it was left over.
				w.rdv.rpuv.sTag = "";
				// Menu 2, item 12, shows the popup again for the same remedy.
				Menu(w, 2).PerformActionForItem(12);
				Assert.False(w.rdv.rpuv.Hidden);
				Assert.Equal("borf", w.rdv.rpuv.Rx.SRem);
				Assert.Equal("0|Boraxium fictum#Sample borax", w.rdv.rpuv.sTag);
			}
			finally
			{
				// The popup belongs to the shared window, so it is hidden for later tests.
				Gate.Main.rdv.rpuv.Hidden = true;
				Home();
			}
		}

		[Fact]
		public void RemediesOfAnExcludedAuthorAreNoLongerShown()
		{
			MainWindow w = Open(1202);
			// Selects the author "A. Sample" in the included or the excluded list, presses the
			// named button and closes. Menu 4, item 14, opens that window.
			static void Authors(MainWindow w, string button, bool left)
			{
				Later(() =>
				{
					var f = (frmAuthor)NSApplication.SharedApplication.KeyWindow;
					var t = (NSTableView)(left ? f.svAu1 : f.svAu2).DocumentView;
					t.SelectRow((left ? f.dsAu : f.dsAuEx).XRL.FindIndex(x => x.SName == "A. Sample"), false);
					f.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == button).PerformClick(null);
					f.Close();
				});
				Menu(w, 4).PerformActionForItem(14);
			}
			try
			{
				Authors(w, "Exclude", true);
				Assert.Equal(new[] { 1 }, ModDeclare.asAuthEx);
				w.rdv.Display();
				// Once the author is excluded alph no longer appears, while borf does.
				Assert.Null(Rem(w.rdv, 0, "alph"));
				Assert.NotNull(Rem(w.rdv, 0, "borf"));
				Authors(w, "Include", false);
				w.rdv.Display();
				Assert.NotNull(Rem(w.rdv, 0, "alph"));
			}
			finally
			{
				ModDeclare.asAuthEx.Clear();
				Home();
			}
		}

		[Fact]
		public void FollowingACrossReferenceAndGoingBackReturnsToTheFirstRubric()
		{
			MainWindow w = Open(1202);
			try
			{
				w.rdv.Display();
				Later(() =>
				{
					var f = (frmXRef)NSApplication.SharedApplication.KeyWindow;
					Assert.Equal(1, f.trv.RowCount);
					f.trv.SelectRow(0, false);
					f.Button3.PerformClick(null);
				});
				// A click on rubric 2's cross-reference mark opens the window answered above.
				Click(w.rdv, w.lRubric[2].rXRef);
				Assert.Equal(1203, ModDeclare.nLoadedChapter);
				Assert.Equal("Sleep", Row(w).Name);
				Assert.Equal("Sleepiness; daytime", w.lRubric[w.sl1.IntValue].sRubric);
				// Tag 18 goes back to the rubric the jump started from.
				Tool(w, 18).PerformClick(null);
				Assert.Equal(1202, ModDeclare.nLoadedChapter);
				Assert.Equal("Head", Row(w).Name);
				Assert.Equal(0, w.sl1.IntValue);
				// Shift with key 15 follows the jump again, to position 3 in Sleep.
				w.vwBookView.KeyDown(Key(15, NSEventModifierMask.ShiftKeyMask));
				Assert.Equal(1203, ModDeclare.nLoadedChapter);
				Assert.Equal(3, w.sl1.IntValue);
			}
			finally { Home(); }
		}

		[Fact]
		public void CombiningACrossReferencePutsOneRubricNamedInTheCombineDialogOnClipboardOne()
		{
			MainWindow w = Open(1202);
			// The clipboard array and the count of combined rubrics are saved so finally can undo
			// the combine.
			CBRubric[] clip = ModDeclare.cClipform[0].aRubric;
			int nCombined = ModDeclare.aCombinedSymp.Count;
			try
			{
				w.rdv.Display();
				// Button1 combines the cross reference; the second queued action names the result.
				Later(() => ((frmXRef)NSApplication.SharedApplication.KeyWindow).Button1.PerformClick(null));
				Later(() =>
				{
					frmCboRubric f = (frmCboRubric)NSApplication.SharedApplication.KeyWindow;
					f.txtRubric.Value = "Head and sleep";
					f.ContentView.Subviews.SelectMany(v => v.Subviews).OfType<NSButton>().First(b => b.Title == "OK").PerformClick(null);
				});
				Click(w.rdv, w.lRubric[2].rXRef);
				CBRubric r = ModDeclare.cClipform[0].aRubric.Last();
				Assert.Equal("Head and sleep", r.sRubric);
				// Each remedy of the combined rubric is read as abbreviation and ten-thousands
				// digit, sorted so the order does not matter.
				Assert.Equal("alph:1 heli:1 iota:1", string.Join(" ", r.oRem.Select(m => m.SRem.ToLower() + ":" + m.ICodeRem / 10000).OrderBy(x => x)));
			}
			finally
			{
				ModDeclare.cClipform[0].aRubric = clip;
				// Removes only the combined rubrics this test added.
				ModDeclare.aCombinedSymp.RemoveRange(nCombined, ModDeclare.aCombinedSymp.Count - nCombined);
				Home();
			}
		}

		[Fact]
		public void ADoubleClickedQuickRepertoryTileGoesOnAndOffTheClipboardAndItsInfoButtonShowsItsNote()
		{
			MainWindow w = Open(1701);
			bool changed = ModDeclare.bChangedClipboards, check = ModDeclare.bSaveCheck;
			try
			{
				// The quick repertory shows its tile panel in place of the rubric pane, here with
				// four tiles.
				Assert.False(w.pnlQRep.Hidden);
				Assert.True(w.rdv.Hidden);
				Assert.Equal(4, w.pnlQRep.Subviews.Length);
				QRep q = ModDeclare.qItem[2];
				Assert.Equal("Irritability", q.Rub.sRubric);
				// A double-click adds the tile's rubric to clipboard one; a second double-click
				// takes it off again.
				Click(q, new CGRect(0, 0, 10, 10), 2);
				Assert.True(q.Selected);
				Assert.Contains(ModDeclare.cClipform[0].aRubric, r => r.sRubric == "Irritability");
				Click(q, new CGRect(0, 0, 10, 10), 2);
				Assert.False(q.Selected);
				Assert.DoesNotContain(ModDeclare.cClipform[0].aRubric, r => r.sRubric == "Irritability");
				NSButton info = q.Subviews.OfType<NSButton>().Single(b => b.Title == "i");
				// The "i" button toggles the tile's note panel.
				info.PerformClick(null);
				Assert.False(w.pnlQRep.nhMyNote.Hidden);
				Assert.Contains("Made-up sample note", Text(w.pnlQRep.rtf));
				info.PerformClick(null);
				Assert.True(w.pnlQRep.nhMyNote.Hidden);
			}
			finally
			{
				// Copying to a clipboard sets these flags, so they are put back.
				ModDeclare.bChangedClipboards = changed;
				ModDeclare.bSaveCheck = check;
				Home();
				// Loading chapter 1201 hides the quick repertory panel again.
				Assert.True(Gate.Main.pnlQRep.Hidden);
			}
		}

		[Fact]
		public void ACopyOfAQuickRepertoryTileThatFailsWithNoRowSelectedInTheTreeShowsTheError()
		{
			MainWindow w = Open(1701);
			bool changed = ModDeclare.bChangedClipboards, check = ModDeclare.bSaveCheck;
			QRep q = ModDeclare.qItem[2];
			try
			{
				StandIn.Shown.Clear();
				// With no row selected the copy fails; the rubric is not queued and an alert is
				// shown.
				w.vwBookView.DeselectAll(null);
				Assert.False(w.pnlQRep.Hidden);
				Click(q, new CGRect(0, 0, 10, 10), 2);
				Assert.DoesNotContain(ModDeclare.anRubrictoClip, c => c.lOrdRef == q.Rub.lOrdRef);
				Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: "));
			}
			finally
			{
				// The failed copy may still have marked the tile, so it is cleared for later
				// tests.
				q.Selected = false;
				ModDeclare.bChangedClipboards = changed;
				ModDeclare.bSaveCheck = check;
				Home();
			}
		}

		[Fact]
		public void GoToRubricBringsAClipboardRubricBackInItsChapter()
		{
			MainWindow w = Open(1202);
			FrmClipController c = null;
			bool changed = ModDeclare.bChangedClipboards, check = ModDeclare.bSaveCheck;
			try
			{
				w.lRubric[4].bHighlight = true;
				// Tag 6 copies the highlighted Heaviness rubric to clipboard one.
				Tool(w, 6).PerformClick(null);
				c = ModDeclare.cClipform[0];
				// Moving to another chapter shows that the later jump really loads 1202 again.
				Open(1203);
				c.ShowWindow(w);
				foreach (CBRubric r in c.aRubric)
					r.bHighlight = r.sRubric == "Heaviness";
				// Menu 4, item 13, goes to the highlighted clipboard rubric, loading its chapter
				// with the slider on it.
				Menu(w, 4).PerformActionForItem(13);
				Assert.Equal(1202, ModDeclare.nLoadedChapter);
				Assert.Equal("Heaviness", w.lRubric[w.sl1.IntValue].sRubric);
			}
			finally
			{
				if (c != null)
				{
					// Only the copy is highlighted, so the delete removes just the rubric this
					// test added.
					foreach (CBRubric r in c.aRubric)
						r.bHighlight = r.sRubric == "Heaviness";
					c.DeleteRubric();
					c.Close();
				}
				ModDeclare.bChangedClipboards = changed;
				ModDeclare.bSaveCheck = check;
				Home();
			}
		}

		[Fact]
		public void TheRemedyPageShowsKeynotesRelationshipsAndClassificationLinksWithEveryFamily()
		{
			MainWindow w = Remedy("Cerv");
			try
			{
				Assert.Contains("Invented keynote: hunted and alert.", Text(w.rxdv.tvKey));
				Assert.Contains("Compare: Delt (Delta radix).", Text(w.rxdv.tvRel));
				w.rxdv.Display();
				// The first links are the remedy's names, then its classification from kingdom
				// down, then its family.
				Assert.Equal(new[] { "Cervus imaginarius", "Dream deer", "Animals", "Land animals", "Deer", "Shore family" }, ModDeclare.arrRemedy.Take(6).Select(h => h.hypertext));
				Remedy("Iota");
				w.rxdv.Display();
				// Iota belongs to two families, and each one gets a link.
				Assert.Equal(new[] { "Meadow family", "Shore family" }, ModDeclare.arrRemedy.Select(h => h.hypertext).Where(s => s.EndsWith(" family")));
				Assert.Contains("Worse from cold", ModDeclare.arrRemedy.Select(h => h.hypertext));
				Remedy("Alph");
				// Alph is the remedy with a picture.
				Assert.NotNull(w.rxdv.imView.Image);
				// The picture takes the right half; the video player lies inside it.
				Assert.Equal(w.rxdv.Frame.Width / 2, w.rxdv.imView.Frame.X);
				Assert.Equal(0, (double)w.rxdv.avPlayer.Frame.X);
			}
			finally { Home(); }
		}

		[Fact]
		public void APersonalKeynoteIsKeptWhenAnotherRemedyIsSelected()
		{
			MainWindow w = Remedy("Alph");
			string file = ModDeclare.sDocPath + "My Keynotes/Alph.user.rtfd";
			try
			{
				w.rxdv.tvKey.Content.Sections[0].Blocks.Add(new NParagraph("My own note"));
				// Nothing types into the view, so its KeyUp handler is taken by reflection and
				// called to mark the keynote as edited.
				var keyUp = (Nevron.Nov.Function<NKeyEventArgs>)typeof(NWidget).GetField("KeyUp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(w.rxdv.tvKey);
				keyUp(new NKeyEventArgs(default));
				// Selecting another remedy saves the personal keynote to its own file and clears
				// the view.
				Remedy("Borf");
				Assert.True(File.Exists(file));
				Assert.DoesNotContain("My own note", Text(w.rxdv.tvKey));
				Remedy("Alph");
				// Coming back shows the book's keynote together with the saved personal note.
				Assert.Contains("Invented keynote: stretched and pulled.", Text(w.rxdv.tvKey));
				Assert.Contains("My own note", Text(w.rxdv.tvKey));
			}
			finally
			{
				File.Delete(file);
				// Reset so the deleted note is not saved again when the next remedy is selected.
				ModDeclare.dirty1 = false;
				Home();
			}
		}

		[Fact]
		public void TheImagesFilterListsOnlyRemediesWithPictures()
		{
			MainWindow w = Remedy("Cerv");
			try
			{
				Field(w, "BtnRxImages").PerformClick(null);
				// The filter leaves only Alph, the remedy with a picture.
				Assert.Equal(1, (int)w.vwBookView.RowCount);
				Assert.Equal("Alph", Row(w).Name);
				Field(w, "BtnAllRx").PerformClick(null);
				Assert.Equal(10, (int)w.vwBookView.RowCount);
			}
			finally { Home(); }
		}

		[Fact]
		public void ThePictureChosenFromTheImagesMenuIsShown()
		{
			MainWindow w = Remedy("Alph");
			try
			{
				// Cleared so the assertion shows the menu choice loaded the picture.
				w.rxdv.imView.Image = null;
				StandIn.MenuAnswers.Enqueue("p0000001");
				((NSButton)w.rxdv.Subviews[2].Subviews[0]).PerformClick(null);
				Assert.NotNull(w.rxdv.imView.Image);
			}
			finally { Home(); }
		}

		[Fact]
		public void OwnMediaForARemedyAreAddedAndRemoved()
		{
			MainWindow w = Remedy("Cerv");
			// The picked file is copied into the documents media folder under a new name, which
			// the test checks and removes.
			string pic = Path.Combine(Gate.Home, "own.png"), added = ModDeclare.sDocPath + "media/p0000003_user.png";
			NSButton addRemove = (NSButton)w.rxdv.Subviews[2].Subviews[3];
			try
			{
				File.Copy(ModDeclare.sLibPath + "media/p0000001.png", pic, true);
				// Answers the open panel with the copied picture; the menu answer picks Add.
				StandIn.PanelAnswers.Enqueue(pic);
				StandIn.MenuAnswers.Enqueue("Add");
				addRemove.PerformClick(null);
				Assert.True(File.Exists(added));
				Assert.NotNull(w.rxdv.imView.Image);
				// Queued for an alert raised while removing the medium.
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
				Later(() =>
				{
					var f = (FrmMultiMedia)NSApplication.SharedApplication.KeyWindow;
					NSView tile = f.ContentView.Subviews[2].Subviews.Single();
					// Selects the single tile of the medium that was added before pressing the
					// window's buttons.
					Click(tile, new CGRect(0, 0, 10, 10));
					((NSButton)f.ContentView.Subviews[0]).PerformClick(null);
					((NSButton)f.ContentView.Subviews[1]).PerformClick(null);
				});
				StandIn.MenuAnswers.Enqueue("Remove");
				addRemove.PerformClick(null);
				Assert.False(File.Exists(added));
				Assert.Null(w.rxdv.imView.Image);
			}
			finally
			{
				// Deleted here as well in case removing it failed.
				if (File.Exists(added))
					File.Delete(added);
				Home();
			}
		}

		[Fact]
		public void AFamilyLinkListsTheRelatedRemediesAndItsDescription()
		{
			MainWindow w = Remedy("Cerv");
			try
			{
				StandIn.Shown.Clear();
				w.rxdv.Display();
				// The family link's rectangle comes from the laid-out links, so the pane is
				// displayed first.
				int n = Array.FindIndex(ModDeclare.arrRemedy, h => h.hypertext == "Shore family");
				Click(w.rxdv, ModDeclare.arrRemedy[n].Rect);
				Assert.False(w.RIView.sv.Hidden);
				var ds = (XRefTableViewDataSource)w.RIView.tbView.DataSource;
				// The family lists its four remedies, and its description opens in a window of its
				// own.
				Assert.Equal(new[] { "Cerv", "Echo", "Heli", "Iota" }, ds.XRL.Select(x => x.SName));
				Assert.Contains("window: Shore family", StandIn.Shown);
				NSApplication.SharedApplication.KeyWindow.Close();
				// Selecting a remedy in the family list selects it in the tree and makes it the
				// current remedy.
				w.RIView.tbView.SelectRow(1, false);
				Assert.Equal("Echo", Row(w).Name);
				Assert.Equal("Echo", ModDeclare.sRemedy);
			}
			finally
			{
				// The family list belongs to the shared window, so it is hidden again.
				Gate.Main.RIView.sv.Hidden = true;
				Home();
			}
		}

		[Fact]
		public void AKingdomLinkOpensItsDescription()
		{
			MainWindow w = Remedy("Cerv");
			try
			{
				StandIn.Shown.Clear();
				w.rxdv.Display();
				// A kingdom link opens only its description window.
				Click(w.rxdv, ModDeclare.arrRemedy.First(h => h.hypertext == "Animals").Rect);
				Assert.Contains("window: Animals", StandIn.Shown);
				NSApplication.SharedApplication.KeyWindow.Close();
			}
			finally
			{
				Gate.Main.RIView.sv.Hidden = true;
				Home();
			}
		}

		// Rules the jobs rest on.

		[Fact]
		public void ASeeReferenceStaysARubricLevelOfItsOwn()
		{
			foreach (int chapter in new[] { 1701, 601 })
			{
				// Both a quick repertory chapter and chapter 601 keep a "see" reference as a
				// second level.
				string[] s = ModMain.BreakRubric("Fear (see Anxiety)", 0, chapter);
				Assert.Equal("Fear", s[0]);
				Assert.Equal("(see Anxiety)", s[1]);
			}
		}

		[Fact]
		public void DisplayRxWithoutExactlyOneHighlightedRubricSaysSo()
		{
			MainWindow w = Open(1202);
			try
			{
				StandIn.Shown.Clear();
				// The first click has no rubric highlighted and the second has two; each must give
				// the same alert.
				Field(w, "BtnDisplayRx").PerformClick(null);
				w.lRubric[0].bHighlight = w.lRubric[1].bHighlight = true;
				Field(w, "BtnDisplayRx").PerformClick(null);
				Assert.Equal(2, StandIn.Shown.Count(s => s.StartsWith("alert: You must select one rubric to view")));
				Assert.DoesNotContain(StandIn.Shown, s => s.Contains("Display all rx"));
			}
			finally { Home(); }
		}

		[Fact]
		public void CancellingTheCrossReferenceWindowStaysOnTheRubric()
		{
			MainWindow w = Open(1202);
			try
			{
				// The first history entry is kept so the test can show that cancelling added
				// nothing to it.
				var before = ModDeclare.oldHyperC[0].rub;
				w.rdv.Display();
				// Escape closes the cross-reference window without following the reference.
				Later(() => ((frmXRef)NSApplication.SharedApplication.KeyWindow).KeyDown(Key(53)));
				Click(w.rdv, w.lRubric[2].rXRef);
				Assert.Equal(1202, ModDeclare.nLoadedChapter);
				Assert.Same(before, ModDeclare.oldHyperC[0].rub);
			}
			finally { Home(); }
		}
	}
}
