/*
 * UI tests that drive the program's search windows on the main thread, then check the book tree,
 * rubric list, materia medica text, clipboards and alerts they leave behind. Modal windows are
 * handled by queuing an action with Later before the menu or toolbar call that opens them; the
 * action finds the window as the key window, fills it and closes it. Canned alert and popup-menu
 * answers go through StandIn, which also records each alert shown. Each test ends in Leave, which
 * puts the shared main window back on the repertory tab with Mind open so the next test starts
 * from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
using Xunit;

namespace GalroVex.Tests
{
	// The search window (repertory, materia medica, remedies, dictionary, connections,
	// themes), work with the hits, quick search, search as you type, find in the MM text, MM search
	// from a chart rubric; on the sample book Combined (1201 Mind, 1202 Head, 1203 Sleep), the theme
	// chapter 66 (book Meditative), the sample materia medica and dictionary. The synonyms sheet
	// (XrefSheet) has no opener in the program.
	public class SearchTests
	{
		/// <summary>
		/// Queues the action on the main thread instead of running it now, so it can act on a modal
		/// window opened by the call that follows.
		/// </summary>
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		/// <summary>
		/// Gets the submenu of top-level menu item m; the tests use 2 for Find, Quick Search and
		/// Add User Rubric, 5 for the search window, and 6 for the chart.
		/// </summary>
		static NSMenu Menu(MainWindow w, int m) => w.Menu.ItemAt(m).Submenu;
		static NSButton Tool(MainWindow w, int tag) => w.tb.Subviews.OfType<NSButton>().First(b => b.Tag == tag);
		/// <summary>
		/// Lists the view and all its descendants depth first, so controls nested in tabs or boxes
		/// can be found by title or type.
		/// </summary>
		static IEnumerable<NSView> All(NSView v) => new[] { v }.Concat(v.Subviews.SelectMany(All));
		/// <summary>
		/// Builds a synthetic key event from a virtual key code only, with empty characters; 36 is
		/// Return and 125 is the down arrow.
		/// </summary>
		static NSEvent Key(ushort code, NSEventModifierMask m = 0, NSEventType t = NSEventType.KeyDown) => NSEvent.KeyEvent(t, new CGPoint(), m, 0, 0, null, "", "", false, code);
		/// <summary>
		/// Throws if a row's item is not a BookChap, so it only suits outline views backed by
		/// BookChap items.
		/// </summary>
		static string[] Rows(NSOutlineView v) => Enumerable.Range(0, (int)v.RowCount).Select(i => ((BookChap)v.ItemAtRow(i)).Name).ToArray();
		static string[] Rubrics(MainWindow w) => w.lRubric.Select(r => r.sRubric).ToArray();
		/// <summary>
		/// Only paragraph blocks are read; other block kinds in the rich text are skipped.
		/// </summary>
		static string Text(NRichTextView v) => string.Join("\n", v.Content.Sections.SelectMany(s => s.Blocks).OfType<NParagraph>().Select(p => p.Text));

		static void Open(MainWindow w, int nChapter)
		{
			// Every row with a matching chapter code is selected in turn, and each selection
			// replaces the previous one, so the last match stays selected.
			for (int i = 0; i < w.vwBookView.RowCount; i++)
				if (((BookChap)w.vwBookView.ItemAtRow(i)).ChapCode == nChapter)
					w.vwBookView.SelectRow(i, false);
		}

		// Opens the search window from Search menu item nItem, lets the user fill it and click Search.
		static MainWindow Search(int nItem, Action<FrmSearch> fill)
		{
			MainWindow w = Gate.Main;
			// Cleared first so that the alerts a test checks come only from this search.
			StandIn.Shown.Clear();
			Later(() =>
			{
				FrmSearch f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
				// The window is filled and Search is clicked after it has become the key window.
				fill(f);
				f.btnOK.PerformClick(null);
			});
			// Item nItem of the Search menu: 0 opens the repertory search, 1 materia medica, 2
			// remedies, 3 dictionary.
			Menu(w, 5).PerformActionForItem(nItem);
			return w;
		}

		/// <summary>
		/// The words are set before fill runs, so fill can still change other fields or clear the
		/// words.
		/// </summary>
		static MainWindow Rep(string sWords, Action<FrmSearch> fill = null) => Search(0, f => { f.Text1.StringValue = sWords; fill?.Invoke(f); });

		// Back to where the gate leaves the program: the repertory tab with chapter Mind open.
		static void Leave(MainWindow w)
		{
			// Closes every other visible window, such as a chart or popup a test left open.
			foreach (NSWindow x in NSApplication.SharedApplication.Windows.Where(x => x.IsVisible && x != w))
				x.Close();
			w.TabView1.SelectAt(0);
			// Resets the tab and search indexes to 1 to match the repertory tab selected above.
			ModDeclare.nTabCtlIndex = 1;
			ModDeclare.srchIndex = 1;
			// Reopens Mind only if another chapter is loaded, so a test that just clears the tree
			// selection must reopen the chapter itself.
			if (ModDeclare.nLoadedChapter != 1201)
				Open(w, 1201);
			// Answers a test queued but never used would otherwise be taken by a later test's
			// alert or menu.
			StandIn.AlertAnswers.Clear();
			StandIn.MenuAnswers.Clear();
		}

		[Fact]
		public void SearchingTheRepertoryForWordsListsTheChaptersAndRubricsHoldingThemOnTheSearchTab()
		{
			MainWindow w = Rep("anxiety evening");
			try
			{
				// Index 4 is the search results tab; a successful search also closes the search
				// window.
				Assert.Equal(4, w.TabView1.IndexOf(w.TabView1.Selected));
				Assert.Equal(new[] { "Combined", "Mind" }, Rows(w.vwBookView));
				Assert.Equal(new[] { "Anxiety; evening", "Anxiety; evening; in bed" }, Rubrics(w));
				Assert.DoesNotContain(NSApplication.SharedApplication.Windows, x => x is FrmSearch && x.IsVisible);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void SearchingTheMateriaMedicaShowsThePassageWhereTheWordsMeet()
		{
			int nPart = ModDeclare.nMMSrchPart;
			// btnPara switches the materia medica search to paragraph mode, which is stored in
			// ModDeclare and outlasts the test; the finally block restores it.
			MainWindow w = Search(1, f => { f.btnPara.PerformClick(null); f.Text1.StringValue = "alert hunted"; });
			try
			{
				Assert.Equal(new[] { "Sample Materia Medica", "Cervus imaginarius" }, Rows(w.vwBookView));
				Assert.Equal("Alert and watchful, as if hunted; dreams of running.", Text(w.mmdv2).Trim());
				// Words of a chapter's last paragraph show that paragraph.
				Search(1, f => { f.btnPara.PerformClick(null); f.Text1.StringValue = "brittle winter"; });
				Assert.Equal("Dry, brittle patches that crack in winter.", Text(w.mmdv2).Trim());
			}
			finally
			{
				// Both the part and the method are set back to the saved part value.
				ModDeclare.nMMSrchPart = ModDeclare.nMMSearchMethod = nPart;
				Leave(w);
			}
		}

		[Fact]
		public void SearchingRemediesByKingdomListsThePlants()
		{
			MainWindow w = Search(2, f =>
			{
				// The remedy category list is the outline view inside the first scroll view of the
				// remedies pane.
				NSOutlineView cats = (NSOutlineView)((NSScrollView)f.vwRx.Subviews[0]).DocumentView;
				// The first row is expanded so that its children, including Plants, get rows that
				// can be selected.
				cats.ExpandItem(cats.ItemAtRow(0));
				cats.SelectRow(Array.IndexOf(Rows(cats), "Plants"), false);
			});
			try
			{
				// The hits are the plant remedies, listed in the book tree by their short names.
				Assert.Equal(new[] { "Alph", "Delt", "Gamm" }, Rows(w.vwBookView));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void SearchingTheDictionaryShowsTheEntryHoldingTheWord()
		{
			// Dictionary search sets only the words field.
			MainWindow w = Search(3, f => f.Text1.StringValue = "symptom");
			try
			{
				Assert.Equal(new[] { "Dictionary", "Keynote" }, Rows(w.vwBookView));
				Assert.Contains("A striking symptom", Text(w.mmdv2));
			}
			finally { Leave(w); }
		}

		// The repertory search by connections or by themes (sMode), for the words or themes chosen
		// (all of them when none is named).
		static MainWindow Linked(string sMode, params string[] asWords) => Rep("", f =>
		{
			// The mode button (Connections or Themes) changes which list the word outline view
			// offers.
			All(f.vwRep).OfType<NSButton>().First(b => b.Title == sMode).PerformClick(null);
			// The word list is the outline view with tag 0 whose first column is titled Themes.
			NSOutlineView words = All(f.vwRep).OfType<NSOutlineView>().First(v => v.Tag == 0 && v.TableColumns()[0].Title == "Themes");
			// Rows are looked up again for each name, since each selection goes through SelectRow
			// without extending.
			foreach (string s in asWords.Length > 0 ? asWords : Rows(words))
				words.SelectRow(Array.IndexOf(Rows(words), s), false);
		});

		[Fact]
		public void SearchingByConnectionsOrThemesListsTheRubricsLinkedToTheChosenWord()
		{
			MainWindow w = Linked("Connections", "Hunted");
			try
			{
				Assert.Equal(new[] { "Combined", "Mind", "Sleep" }, Rows(w.vwBookView));
				Assert.Equal(new[] { "Anxiety", "Restlessness" }, Rubrics(w));
				Linked("Themes", "Shore theme");
				Assert.Equal(new[] { "Meditative", "Themes" }, Rows(w.vwBookView));
				Assert.Equal(new[] { "Coming and going like waves", "Withdrawn into a shell" }, Rubrics(w));
				// With every theme chosen, a rubric carrying two of them is listed too.
				Linked("Themes");
				Assert.Contains("Withdrawn into a shell", Rubrics(w));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void RepairingADriftedConnectionLeavesTheOtherConnectionsOfTheChapterAsTheyWere()
		{
			MainWindow w = Gate.Main;
			// The chapter's connection file is read into memory so that the finally block can
			// write it back byte for byte after the test damages it.
			string sFile = ModDeclare.sLibPath + "Data/con01201.bin";
			byte[] aFile = File.ReadAllBytes(sFile);
			ModDeclare.Connection[] aConn = ModDeclare.acConnections;
			try
			{
				// Anxiety's record points at the wrong rubric; Restlessness's record holds an old name.
				ModSearch.StreamReadConnections(1201);
				// Record 0 is pointed at rubric index 1 and record 1 gets a changed name; the
				// connection search run next must repair both.
				ModDeclare.acConnections[0].nIndex = 1;
				ModDeclare.acConnections[1].strRubric = "Restless (old name)";
				ModSearch.StreamWriteConnections(1201);
				Linked("Connections", "Hunted");
				ModSearch.StreamReadConnections(1201);
				// The name is trimmed of trailing NUL and space padding that the stored record may
				// carry before comparing.
				Assert.Equal("0 Anxiety", ModDeclare.acConnections[0].nIndex + " " + ModDeclare.acConnections[0].strRubric.TrimEnd('\0', ' '));
				Assert.Equal("6 Restlessness", ModDeclare.acConnections[1].nIndex + " " + ModDeclare.acConnections[1].strRubric.TrimEnd('\0', ' '));
			}
			finally
			{
				// The file and the in-memory array are both restored, since each is shared with
				// later tests.
				File.WriteAllBytes(sFile, aFile);
				ModDeclare.acConnections = aConn;
				Leave(w);
			}
		}

		[Fact]
		public void CombiningTheHitsPutsOneRubricWithAllTheirRemediesOnClipboardOne()
		{
			using Clips c = new Clips();
			MainWindow w = Rep("sleep");
			try
			{
				// Queued before the toolbar click, because button 16 opens a modal combine dialog
				// that this action fills in.
				Later(() =>
				{
					frmCboRubric f = (frmCboRubric)NSApplication.SharedApplication.KeyWindow;
					f.txtRubric.Value = "Sleep";
					// optHigh picks the high-grade option before OK is clicked, which adds the
					// combined rubric to clipboard 1.
					f.optHigh.PerformClick(null);
					All(f.ContentView).OfType<NSButton>().First(b => b.Title == "OK").PerformClick(null);
				});
				Tool(w, 16).PerformClick(null);
				CBRubric r = ModDeclare.cClipform[0].aRubric.Last();
				Assert.Equal("Sleep", r.sRubric);
				// Integer division by 10000 keeps only the part of each remedy code above 10000,
				// so a code of 30012 reads as 3; sorting the strings makes the check independent
				// of remedy order.
				Assert.Equal("alph:1 cerv:3 fulg:3 gamm:2 heli:2 iota:3 kapp:2", string.Join(" ", r.oRem.Select(m => m.SRem.ToLower() + ":" + m.ICodeRem / 10000).OrderBy(s => s)));
			}
			finally { Leave(w); }
		}

		// Types the text in the quick search window and presses Return; gives the number of hits.
		static int QuickSearch(frmQSearch f, string sText)
		{
			// The text field is the QSEnterView in the quick search toolbar; the search runs when
			// Return is released.
			QSEnterView t = f.tb.Subviews.OfType<QSEnterView>().First();
			t.StringValue = sText;
			t.KeyUp(Key(36, 0, NSEventType.KeyUp));
			return (int)f.tv.RowCount;
		}

		[Fact]
		public void QuickSearchOpensTheRubricItFinds()
		{
			MainWindow w = Gate.Main;
			int nHits = -1;
			Later(() =>
			{
				frmQSearch f = (frmQSearch)NSApplication.SharedApplication.KeyWindow;
				nHits = QuickSearch(f, "anxiety bed");
				f.tv.SelectRow(0, false);
				// Toolbar button tag 1 opens the selected hit; tag 2 closes the window without
				// opening one.
				f.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 1).PerformClick(null);
			});
			try
			{
				// Find opens the quick search for the book selected in the tree, here Mind; the
				// queued action runs inside it.
				Menu(w, 2).PerformActionForItem(8);
				Assert.Equal(1, nHits);
				Assert.Equal(1201, ModDeclare.nLoadedChapter);
				// sl1 holds the index of the current rubric within lRubric.
				Assert.Equal("Anxiety; evening; in bed", w.lRubric[w.sl1.IntValue].sRubric);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void FindWithNoRowSelectedInTheBookTreeDoesNothing()
		{
			MainWindow w = Gate.Main;
			try
			{
				// With no book row selected, Find has nothing to search and no window appears.
				w.vwBookView.DeselectAll(null);
				Menu(w, 2).PerformActionForItem(8);
				Assert.DoesNotContain(NSApplication.SharedApplication.Windows, x => x is frmQSearch && x.IsVisible);
			}
			finally
			{
				// Deselection leaves the loaded chapter number unchanged, so Leave would not
				// reopen Mind; it is reopened here.
				Open(w, 1201);
				Leave(w);
			}
		}

		[Fact]
		public void SearchAsYouTypeNarrowsTheRubricsAndOpensTheChosenOne()
		{
			MainWindow w = Gate.Main;
			Open(w, 1202);
			try
			{
				// A shifted key press in the book tree opens the search-as-you-type window at
				// once, with no modal loop, so it is read right after.
				w.vwBookView.KeyDown(Key(11, NSEventModifierMask.ShiftKeyMask));
				FrmSAYT f = (FrmSAYT)NSApplication.SharedApplication.KeyWindow;
				NSTableView list = (NSTableView)f.ContentView.Subviews.OfType<NSScrollView>().First().DocumentView;
				string[] Shown() => Enumerable.Range(0, (int)list.RowCount).Select(i => ((NSTextField)list.GetView(0, i, false)).StringValue).ToArray();
				void Type(string s)
				{
					f.Text0.StringValue = s;
					// Setting StringValue from code posts no text-did-change notification, so the
					// delegate's Changed is called by hand to refilter the list.
					f.Text0.Delegate.Changed(NSNotification.FromName("NSControlTextDidChangeNotification", f.Text0));
				}
				Type("pain");
				Assert.Equal(new[] { "Pain", "Pain; morning", "Pain; morning; on waking", "Pain; from cold air" }, Shown());
				Type("pain morning");
				// Each word must match: "pain morning" keeps only the two rubrics holding both
				// words.
				Assert.Equal(new[] { "Pain; morning", "Pain; morning; on waking" }, Shown());
				list.SelectRow(1, false);
				// Return opens the selected row's rubric and closes the window.
				f.KeyDown(Key(36));
				Assert.False(f.IsVisible);
				Assert.Equal("Pain; morning; on waking", w.lRubric[w.sl1.IntValue].sRubric);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void FindInTheOpenMateriaMedicaTextSelectsTheWord()
		{
			MainWindow w = Gate.Main;
			try
			{
				// Tab 1 holds the materia medica books, which must be shown before one of their
				// chapters can be selected.
				w.TabView1.SelectAt(1);
				BookChap b = ((BookChapOutlineDataSource)w.vwBookView.DataSource).BookChaps.First(x => x.Name == "Sample Materia Medica");
				w.vwBookView.ExpandItem(b);
				w.vwBookView.SelectRow(w.vwBookView.RowForItem(b.Chapters.First(c => c.Name == "Cervus imaginarius")), false);
				// For a materia medica chapter, Find opens MMPopup, which is read from the key
				// window right after, with no modal loop.
				Menu(w, 2).PerformActionForItem(8);
				MMPopup p = (MMPopup)NSApplication.SharedApplication.KeyWindow;
				p.ContentView.Subviews.OfType<NSTextField>().First(t => t.Editable).StringValue = "hunted";
				p.ContentView.Subviews.OfType<NSButton>().First(x => x.Title == "Find").PerformClick(null);
				Assert.Equal("hunted", w.mmdv2.Selection.GetSelectedText());
				// Find next goes on from the last match: "slightest", then "midnight".
				p.ContentView.Subviews.OfType<NSTextField>().First(t => t.Editable).StringValue = "ight";
				NSButton next = p.ContentView.Subviews.OfType<NSButton>().First(x => x.Title == "Find next");
				next.PerformClick(null);
				// The first "Find next" position is kept to show that the second click moves on
				// rather than finding the same match again.
				nint nFirst = w.mmdv2.Selection.Position;
				next.PerformClick(null);
				Assert.True(w.mmdv2.Selection.Position > nFirst);
				p.ContentView.Subviews.OfType<NSButton>().First(x => x.Title == "Close").PerformClick(null);
				Assert.False(p.IsVisible);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void FindingAChartRubricInTheMateriaMedicaAsksAgainUntilItsWordsMeet()
		{
			using Clips c = new Clips();
			MainWindow w = Gate.Main;
			string sFilter = ModDeclare.sMMFilter;
			try
			{
				Open(w, 1203);
				foreach (FrmClipController cb in ModDeclare.cClipform.Values)
					cb.aRubric = new CBRubric[0];
				foreach (Rubric r in w.lRubric)
					r.bHighlight = r.sRubric == "Sleeplessness; after midnight";
				// Toolbar button 6 copies the highlighted rubric, here only "Sleeplessness; after
				// midnight", to the clipboard; the highlight is then cleared.
				Tool(w, 6).PerformClick(null);
				foreach (Rubric r in w.lRubric)
					r.bHighlight = false;
				Menu(w, 6).PerformActionForItem(0);
				FrmRepChart f = ModDeclare.cRepertForm[0].Window;
				// Display lays the chart out so that its private list l holds the rubric
				// rectangles read next by reflection.
				f.vwRubrics.Display();
				RubricRect rr = ((System.Collections.IList)typeof(RCRubricView).GetField("l", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f.vwRubrics)).Cast<RubricRect>().First();
				StandIn.Shown.Clear();
				// The queued answer picks this entry from the popup menu the Command-click opens.
				StandIn.MenuAnswers.Enqueue("Find in Materia Medica");
				NSButton OK(NSWindow mm) => mm.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == "OK");
				Later(() =>
				{
					NSWindow mm = NSApplication.SharedApplication.KeyWindow;
					// The first search dialog runs with the selected materia medica books; its
					// words match nothing, so an alert follows and the dialog comes back.
					All(mm.ContentView).OfType<NSButton>().First(b => b.Title == "Use selected MM Books").PerformClick(null);
					OK(mm).PerformClick(null);
				});
				Later(() =>
				{
					NSWindow mm = NSApplication.SharedApplication.KeyWindow;
					// In the second dialog the word Sleeplessness is unchecked, so only "after
					// midnight" is searched and a passage is found.
					All(mm.ContentView).OfType<NSButton>().First(b => b.Title == "Sleeplessness").IntValue = 0;
					OK(mm).PerformClick(null);
				});
				// A Command-click 5 points inside the first rubric's rectangle opens the menu
				// answered above.
				f.vwRubrics.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, new CGPoint(rr.RLocation.X + 5, rr.RLocation.Y + 5), NSEventModifierMask.CommandKeyMask, 0, 0, null, 0, 1, 1));
				Assert.Single(StandIn.Shown, l => l.StartsWith("alert: No matches were found."));
				// The chart window is minimized so that the materia medica text it found is
				// visible.
				Assert.True(f.IsMiniaturized);
				Assert.Equal(new[] { "Sample Materia Medica", "Cervus imaginarius" }, Rows(w.vwBookView));
				Assert.Contains("after midnight", Text(w.mmdv2));
			}
			finally
			{
				ModDeclare.sMMFilter = sFilter;
				Leave(w);
			}
		}

		[Fact]
		public void ClearingTheSelectionInTheKingdomsAndFamiliesListKeepsWhatWasChosen()
		{
			MainWindow w = Gate.Main;
			string[] chosen = null;
			Later(() =>
			{
				FrmSearch f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
				// btnKingdoms switches the repertory pane to its kingdoms and families list.
				f.btnKingdoms.PerformClick(null);
				NSOutlineView kf = All(f.vwRep).OfType<NSOutlineView>().First(v => v.TableColumns()[0].Title == "Kingdoms / Families");
				kf.ExpandItem(kf.ItemAtRow(0));
				kf.SelectRow(Array.IndexOf(Rows(kf), "Plants"), false);
				// Clearing the list selection must leave Plants in the chosen list lstRepSearch.
				kf.DeselectAll(null);
				chosen = Rows(f.lstRepSearch);
				// Closing the window without searching is enough, since only the chosen list is
				// checked.
				f.Close();
			});
			try
			{
				Menu(w, 5).PerformActionForItem(0);
				Assert.Equal(new[] { "Plants" }, chosen);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ClearingTheSelectionInTheMateriaMedicaKingdomsListKeepsWhatWasChosen()
		{
			MainWindow w = Gate.Main;
			string[] chosen = null;
			int nKFR = ModDeclare.nMMKFR;
			string sKFR = ModDeclare.sMMKFR;
			Later(() =>
			{
				FrmSearch f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
				f.btnKing.PerformClick(null);
				// The kingdom list is found as the outline view backed by kngData; what was picked
				// is kept in kngSelData.
				NSOutlineView kings = All(f.vwMM).OfType<NSOutlineView>().First(v => v.DataSource == f.kngData);
				kings.SelectRow(Array.IndexOf(Rows(kings), "Plants"), false);
				kings.DeselectAll(null);
				// The null-conditional keeps a null entry in the chosen data from throwing while
				// its names are read.
				chosen = f.kngSelData.BookChaps.Select(b => b?.Name).ToArray();
				f.Close();
			});
			try
			{
				Menu(w, 5).PerformActionForItem(1);
				Assert.Equal(new[] { "Plants" }, chosen);
			}
			finally
			{
				// The kingdom choice is stored in ModDeclare, so both fields are restored for
				// later tests.
				ModDeclare.nMMKFR = nKFR;
				ModDeclare.sMMKFR = sKFR;
				Leave(w);
			}
		}

		// Rules the repertory search rests on.

		// The noise words of the program's Noisewords.dat, here one word, for the time of `a`.
		static void WithNoise(string sWord, Action a)
		{
			string sFile = ModDeclare.sResPath + "Noisewords.dat";
			// The noise word file holds one word per line; it exists only while the action runs
			// and is deleted even if the action throws.
			File.WriteAllText(sFile, sWord + "\n");
			try { a(); }
			finally { File.Delete(sFile); }
		}

		[Fact]
		public void ANoiseWordTypedInTheRepertorySearchIsNotSearchedFor()
		{
			MainWindow w = Gate.Main;
			try
			{
				WithNoise("from", () => Rep("pain from"));
				// The result equals that of "pain" alone: all four Pain rubrics are listed, and
				// not just the one holding "from".
				Assert.Equal(new[] { "Pain", "Pain; morning", "Pain; morning; on waking", "Pain; from cold air" }, Rubrics(w));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ANoiseWordTypedInTheQuickSearchIsNotSearchedFor()
		{
			MainWindow w = Gate.Main;
			int nHits = -1;
			Later(() =>
			{
				frmQSearch f = (frmQSearch)NSApplication.SharedApplication.KeyWindow;
				nHits = QuickSearch(f, "pain from");
				f.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 2).PerformClick(null);
			});
			try
			{
				// The menu call is wrapped rather than the queued action, because the quick search
				// runs inside the modal loop the call starts, while the file still exists.
				WithNoise("from", () => Menu(w, 2).PerformActionForItem(8));
				Assert.Equal(4, nHits);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void AWordNoRubricHoldsIsReportedAndTheSearchWindowStaysOpen()
		{
			MainWindow w = Gate.Main;
			bool bOpen = false;
			Later(() =>
			{
				FrmSearch f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
				f.Text1.StringValue = "zebra";
				f.btnOK.PerformClick(null);
				// After a failed search the window is still visible; Cancel then closes it.
				bOpen = f.IsVisible;
				All(f.ContentView).OfType<NSButton>().First(b => b.Title == "Cancel").PerformClick(null);
			});
			StandIn.Shown.Clear();
			try
			{
				Menu(w, 5).PerformActionForItem(0);
				// StandIn records an alert as "alert: " followed by its message, " | " and its
				// informative text, which is empty here.
				Assert.Contains("alert: No matches were found. | ", StandIn.Shown);
				Assert.True(bOpen);
				// The repertory tab and Mind's rubrics are left as they were.
				Assert.Equal(0, w.TabView1.IndexOf(w.TabView1.Selected));
				Assert.Contains("Anxiety", Rubrics(w));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ASynonymFromTheCrossReferenceListFindsTheRubricsOfItsWord()
		{
			// "ache" is not in any rubric name; it is found through the cross-reference list as a
			// synonym of pain.
			MainWindow w = Rep("ache");
			try
			{
				Assert.Equal(new[] { "Combined", "Head" }, Rows(w.vwBookView));
				Assert.Equal(new[] { "Pain", "Pain; morning", "Pain; morning; on waking", "Pain; from cold air" }, Rubrics(w));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ExcludedWordsAndAMinimumNumberOfRemediesDropHits()
		{
			// Excluded words drop every rubric holding them, here "Anxiety; evening; in bed".
			MainWindow w = Rep("anxiety", f => f.txtExclude.StringValue = "bed");
			string sExc = ModDeclare.sSearchExcWords;
			try
			{
				Assert.Equal(new[] { "Anxiety", "Anxiety; evening", "Anxiety; morning" }, Rubrics(w));
				Rep("anxiety", f =>
				{
					f.txtExclude.StringValue = "";
					// btnRemCount enables the minimum remedy count and the stepper sets it to 3,
					// leaving only Anxiety.
					f.btnRemCount.PerformClick(null);
					f.stepper.IntValue = 3;
				});
				Assert.Equal(new[] { "Anxiety" }, Rubrics(w));
			}
			finally
			{
				// The excluded words are stored in ModDeclare and would filter later searches, so
				// they are cleared.
				ModDeclare.sSearchExcWords = "";
				Leave(w);
			}
		}

		[Fact]
		public void AUserRubricHoldingOnlyTheFirstOfTwoSearchWordsIsNotListed()
		{
			MainWindow w = Gate.Main;
			// The user rubric is saved to this file, which the finally block deletes so later
			// tests see the chapter unchanged.
			string sUser = ModDeclare.sDocPath + "USER/UserSym01201.bin";
			try
			{
				// Edit > Add User Rubric after Anxiety, confirmed, saved as "Anxiety; at noon".
				w.rdv.Display();
				RubricRect c = w.rdv.lc.First(x => w.lRubric[x.NRubric].sRubric == "Anxiety");
				// A click at the left edge, halfway down Anxiety's rectangle, converted to window
				// coordinates, selects that rubric.
				w.rdv.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, w.rdv.ConvertPointToView(new CGPoint(c.RLocation.X + 2, c.RLocation.Y + c.RLocation.Height / 2), null), 0, 0, w.WindowNumber, null, 0, 1, 1));
				// Confirms the alert that adding a user rubric shows.
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
				Later(() =>
				{
					FrmUserRubric f = (FrmUserRubric)NSApplication.SharedApplication.KeyWindow;
					f.TextBox1.StringValue = "Anxiety; at noon";
					f.btnSaveRubric.PerformClick(null);
				});
				Menu(w, 2).PerformActionForItem(17);
				// Stemming takes "anx" as "anx" and "anxiety": the new rubric holds both, and not "evening".
				Rep("anx evening");
				Assert.Equal(new[] { "Anxiety; evening", "Anxiety; evening; in bed" }, Rubrics(w));
			}
			finally
			{
				File.Delete(sUser);
				Leave(w);
			}
		}

		[Fact]
		public void OrJoinsTheHitsOfTheWordsAroundIt()
		{
			MainWindow w = Rep("pain or sleepiness");
			try
			{
				Assert.Equal(new[] { "Combined", "Head", "Sleep" }, Rows(w.vwBookView));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void TheWordsFieldSuggestsIndexWordsAndReturnTakesOneThenSearches()
		{
			MainWindow w = Gate.Main;
			List<string> seen = new List<string>();
			Later(() =>
			{
				FrmSearch f = (FrmSearch)NSApplication.SharedApplication.KeyWindow;
				f.Text1.StringValue = "pain mor";
				f.Text1.KeyUp(Key(31, 0, NSEventType.KeyUp));
				seen.Add(f.PnlWords.Hidden + " " + string.Join(",", ((WordSource)f.LstWords.DataSource).Wd));
				f.Text1.KeyUp(Key(125, 0, NSEventType.KeyUp));
				f.Text1.KeyUp(Key(36, 0, NSEventType.KeyUp));
				seen.Add(f.PnlWords.Hidden + " " + f.Text1.StringValue);
				f.Text1.KeyUp(Key(36, 0, NSEventType.KeyUp));
			});
			try
			{
				Menu(w, 5).PerformActionForItem(0);
				// "mor" shows the word panel offering "morning"; the down arrow picks it, Return
				// puts it in place of "mor" and hides the panel, and the second Return searches.
				Assert.Equal(new[] { "False morning", "True pain morning" }, seen);
				Assert.Equal(new[] { "Pain; morning", "Pain; morning; on waking" }, Rubrics(w));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void QuickSearchOpenWithoutAChosenHitAsksForOne()
		{
			MainWindow w = Gate.Main;
			bool bOpen = false;
			StandIn.Shown.Clear();
			Later(() =>
			{
				frmQSearch f = (frmQSearch)NSApplication.SharedApplication.KeyWindow;
				// Opening with no hit selected raises an alert and leaves the window open; tag 2
				// then closes it.
				f.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 1).PerformClick(null);
				bOpen = f.IsVisible;
				f.tb.Subviews.OfType<NSButton>().First(b => b.Tag == 2).PerformClick(null);
			});
			try
			{
				Menu(w, 2).PerformActionForItem(8);
				Assert.Contains("alert: Select a rubric | ", StandIn.Shown);
				Assert.True(bOpen);
				// No rubric was handed back by the quick search.
				Assert.Null(ModDeclare.qsRubric);
			}
			finally { Leave(w); }
		}
	}
}
