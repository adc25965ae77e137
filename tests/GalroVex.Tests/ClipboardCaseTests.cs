/*
 * Drives the main window and its clipboard windows with synthetic key and mouse events, toolbar
 * clicks and menu items. It then checks the clipboards, the pasteboard text, saved case files, the
 * autosave file and backups that result. xUnit builds a new instance for each test. The
 * constructor resets the case and shows chapter 1201 in the book tree, and Dispose resets again
 * and returns to the chapter that was loaded before. Dialog replies are queued on StandIn before
 * the action that asks for them, and its Shown list is checked for the alerts and panels that
 * appeared. All state lives in global ModDeclare fields, so Reset must clear each one a test can
 * change.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Xunit;

namespace GalroVex.Tests
{
	/// <summary>
	/// IDisposable makes xUnit call Dispose after every test, so each test leaves the globals as it
	/// found them.
	/// </summary>
	public class ClipboardCaseTests : IDisposable
	{
		readonly MainWindow w;
		/// <summary>
		/// Field initializers run before the constructor body, so this holds the chapter loaded
		/// before Show(w, 1201) changes it.
		/// </summary>
		readonly int chapter = ModDeclare.nLoadedChapter;
		/// <summary>
		/// Static and filled only once by ??=, so every Reset restores the first SaveDir seen, even
		/// after a test has changed it.
		/// </summary>
		static string saveDir;

		// The sample repertory's chapter Mind, opened through the book tree.
		public ClipboardCaseTests()
		{
			w = Gate.Main;
			saveDir ??= ModDeclare.SaveDir;
			Reset();
			w.MakeKeyAndOrderFront(null);
			// Item 0 of menu 3 brings the program to tab 1 when another tab is active.
			if (ModDeclare.nTabCtlIndex != 1)
				Menu(3).PerformActionForItem(0);
			Show(w, 1201);
			// Cleared after setup so a test's assertions see only the entries its own actions
			// produced.
			StandIn.Shown.Clear();
		}

		public void Dispose()
		{
			// Replies a test queued but never used would otherwise be taken by the next test's
			// dialogs.
			StandIn.AlertAnswers.Clear();
			StandIn.PanelAnswers.Clear();
			StandIn.MenuAnswers.Clear();
			Reset();
			Show(Gate.Main, chapter);
		}

		static void Show(MainWindow m, int chap)
		{
			// Finds the book-tree node whose ChapterCode equals chap; when there is none, the tree
			// is left unchanged.
			BookChap bc = ModMain.TVFindvalue(ModDeclare.dsRep, chap, "ChapterCode");
			// The parent is expanded first because an outline view gives no row for an item inside
			// a collapsed parent.
			if (bc?.bcParent != null)
				m.vwBookView.ExpandItem(bc.bcParent);
			if (bc != null)
				m.vwBookView.SelectRow(m.vwBookView.RowForItem(bc), false);
		}

		// The program's own reset of the case (Delete all), and nothing highlighted, dragged or unsaved.
		void Reset()
		{
			Gate.Main.Newcase(false, false);
			foreach (Rubric r in Gate.Main.lRubric)
				r.bHighlight = false;
			ModDeclare.aCPHL.Clear();
			ModDeclare.aCombinedSymp.Clear();
			ModDeclare.LCopyRubrics = null;
			ModDeclare.dragCBRubric = null;
			ModDeclare.bChangedClipboards = ModDeclare.bSaveCheck = false;
			ModDeclare.SaveDir = saveDir;
		}

		/// <summary>
		/// A key-down event carrying only a key code and modifiers with empty characters, so the
		/// handlers must react to the code.
		/// </summary>
		static NSEvent Key(ushort code, NSEventModifierMask m = 0) => NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(0, 0), m, 0, 0, null, "", "", false, code);
		/// <summary>
		/// The same left-mouse-up event is also handed to MouseDown and MouseDragged handlers in
		/// the tests below.
		/// </summary>
		static NSEvent Click(CGPoint p, NSWindow win, NSEventModifierMask m = 0) => NSEvent.MouseEvent(NSEventType.LeftMouseUp, p, m, 0, win.WindowNumber, null, 0, 1, 1);
		/// <summary>
		/// Menu m is a submenu of the first item in the main window's menu.
		/// </summary>
		NSMenu Menu(int m) => w.Menu.ItemAt(0).Menu.ItemAt(m).Submenu;
		static string[] Names(FrmClipController c) => c.aRubric.Select(r => r.sRubric).ToArray();
		static string Case(string name) => Path.Combine(Gate.Home, name + ".cdt");

		// Highlights rubrics of the sample chapter and takes them to clipboard 1 with the toolbar.
		FrmClipController Take(params int[] rows)
		{
			// Highlights exactly the rows listed and clears all others; for example, Take(0, 4)
			// leaves only rows 0 and 4 highlighted.
			foreach (Rubric r in w.lRubric)
				r.bHighlight = rows.Contains(Array.IndexOf(w.lRubric, r));
			((NSButton)w.tb.Subviews[6]).PerformClick(null);
			// Highlights are cleared so they do not carry into the next step.
			foreach (Rubric r in w.lRubric)
				r.bHighlight = false;
			// Clipboard 1 is stored under key 0.
			return ModDeclare.cClipform[0];
		}

		// Centre of clipboard button i of a clipboard bar, where its last drawing put it.
		static CGPoint Button(ClipBdView cv, int i)
		{
			// Drawing first makes Bounds match what the bar shows now.
			cv.Display();
			// The button side is the bar width less 4, but never under 30; a bar 50 wide gives 46,
			// and a bar 20 wide gives 30.
			nfloat side = (nfloat)Math.Max(cv.Bounds.Width - 4, 30);
			// Button 0's centre lies 2 plus half a side in from the top of the bounds, and each
			// later button is offset by one side plus 4. With height 400, side 46 and i = 2, y is
			// Top + 400 − 2 − 23 − 100 = Top + 275.
			return new CGPoint(cv.Superview.Frame.Left + side / 2, cv.Superview.Frame.Top + cv.Bounds.Height - 2 - side / 2 - i * (side + 4));
		}

		FrmClipController Open(int i)
		{
			// A mouse-up on the button centre opens that clipboard's window.
			w.cv.MouseUp(Click(Button(w.cv, i), w));
			return ModDeclare.cClipform[i];
		}

		[Fact]
		public void TakeToClipboardListsTheHighlightedRubricsAndRefusesARepeat()
		{
			FrmClipController c = Take(0, 4);
			Assert.Equal(new[] { "Anxiety", "Cheerfulness" }, Names(c));
			// Anxiety carries its 4 remedies onto the clipboard.
			Assert.Equal(4, c.aRubric[0].oRem.Count);
			// Row 0 is already on the clipboard, so only Restlessness is added and three rubrics
			// are tracked.
			Take(0, 6);
			Assert.Equal(new[] { "Anxiety", "Cheerfulness", "Restlessness" }, Names(c));
			Assert.Equal(3, ModDeclare.anRubrictoClip.Count);
		}

		[Fact]
		public void DroppingRubricsOnAClipboardButtonAddsThemThereAndToClipboard1()
		{
			w.lRubric[6].bHighlight = true;
			w.rdv.Display();
			// Starts a drag from the rubric view with the highlighted Restlessness, then drops it
			// at button index 2.
			w.rdv.MouseDragged(Click(new CGPoint(0, 0), w));
			w.cv.DraggingEnded(new NSDraggingInfo { DraggingLocation = Button(w.cv, 2), DraggingSource = w.rdv });
			Assert.Equal(new[] { "Restlessness" }, Names(ModDeclare.cClipform[2]));
			// A drop on another button also appends the rubrics to clipboard 1.
			Assert.Equal(new[] { "Restlessness" }, Names(ModDeclare.cClipform[0]));
		}

		// Seven Mind rubrics and one Sleep rubric: the Sleep entry's place on the clipboard lies past
		// the end of its chapter.
		[Fact]
		public void DraggingAClipboardEntryBackToTheBookTreeOpensItsRubric()
		{
			// Rows 0 to 6 take clipboard places 0 to 6, so the next rubric taken lands at place 7.
			Take(0, 1, 2, 3, 4, 5, 6);
			Show(w, 1203);
			FrmClipController c = Take(0);
			// The Sleep rubric's name is read back from the clipboard instead of being written
			// into the test.
			string sleep = c.aRubric[7].sRubric;
			// Back in Mind, the Sleep entry belongs to a chapter that is not shown.
			Show(w, 1201);
			c.ShowWindow(w);
			CBDisplayView v = c.Window.cbdv;
			v.Display();
			c.aRubric[0].bHighlight = c.aRubric[7].bHighlight = true;
			// Two entries are highlighted, and the drag starts on entry 7.
			v.MouseDragged(Click(Centre(v.lc.First(r => r.NRubric == 7 && r.OnRubric).RLocation), c.Window));
			// The dragged entry comes first, followed by the other highlighted entry.
			Assert.Equal(new[] { sleep, "Anxiety" }, ModDeclare.dragCBRubric.Select(r => r.sRubric));
			w.vwBookView.DraggingEnded(new NSDraggingInfo { DraggingSource = v });
			// The drop loads the chapter of the Sleep entry and moves slider sl1 to its row.
			Assert.Equal(1203, ModDeclare.nLoadedChapter);
			Assert.Equal(sleep, w.lRubric[w.sl1.IntValue].sRubric);
		}

		[Fact]
		public void ClickingAClipboardButtonOpensItsWindowWithItsRubrics()
		{
			Take(0, 4);
			FrmClipController c = Open(0);
			Assert.True(c.Window.IsVisible);
			Assert.Equal("C 1", c.Window.Title);
			c.Window.cbdv.Display();
			// Only entries flagged OnRubric count, and the two rubrics sit at places 0 and 1.
			Assert.Equal(new long[] { 0, 1 }, c.Window.cbdv.lc.Where(r => r.OnRubric).Select(r => r.NRubric).ToArray());
		}

		/// <summary>
		/// For a rect at (10, 20) with size 30 × 40 the centre is (25, 40).
		/// </summary>
		static CGPoint Centre(CGRect r) => new CGPoint(r.X + r.Width / 2, r.Y + r.Height / 2);

		[Fact]
		public void DeleteAndUndoInTheClipboardWindow()
		{
			Take(0, 4, 6);
			FrmClipController c = Open(0);
			CBDisplayView v = c.Window.cbdv;
			v.Display();
			// A mouse-up on Cheerfulness at place 1 selects it for the keys that follow.
			v.MouseUp(Click(Centre(v.lc.First(r => r.NRubric == 1 && r.OnRubric).RLocation), c.Window));
			v.KeyDown(Key(51));
			// The first key removes the selected rubric and enables undo.
			Assert.Equal(new[] { "Anxiety", "Restlessness" }, Names(c));
			Assert.True(c.BUndo.Enabled);
			v.KeyDown(Key(6, NSEventModifierMask.CommandKeyMask));
			// The command key combination puts Cheerfulness back in its old place.
			Assert.Equal(new[] { "Anxiety", "Cheerfulness", "Restlessness" }, Names(c));
			v.KeyDown(Key(13, NSEventModifierMask.CommandKeyMask));
			// A second command key combination closes the clipboard window.
			Assert.False(c.Window.IsVisible);
		}

		[Fact]
		public void WeightsAndMarksGivenByKeysAreKeptInTheSavedCase()
		{
			FrmClipController c = Take(0, 4);
			c.ShowWindow(w);
			c.aRubric[0].bHighlight = true;
			// With only entry 0 highlighted, these two keys give it weight 3 and the elimination
			// mark.
			c.Window.cbdv.KeyDown(Key(20));
			c.Window.cbdv.KeyDown(Key(14));
			c.aRubric[0].bHighlight = false;
			c.aRubric[1].bHighlight = true;
			// With only entry 1 highlighted, this key sets the causal mark.
			c.Window.cbdv.KeyDown(Key(8));
			StandIn.PanelAnswers.Enqueue(Case("weights"));
			// Item 3 of menu 1 writes the case to the queued path. After Reset, item 1 opens it
			// again, so the marks must come from the file.
			Menu(1).PerformActionForItem(3);
			Reset();
			StandIn.PanelAnswers.Enqueue(Case("weights"));
			Menu(1).PerformActionForItem(1);
			CBRubric[] a = ModDeclare.cClipform[0].aRubric;
			Assert.Equal((3, true, false), (a[0].Weight, a[0].Elim, a[0].Caus));
			Assert.Equal((1, false, true), (a[1].Weight, a[1].Elim, a[1].Caus));
		}

		[Fact]
		public void CommandClickOnARemedyShowsItsInformation()
		{
			FrmClipController c = Take(0);
			c.ShowWindow(w);
			// This key makes the clipboard show its remedies. The same key at the end of the test
			// reverses it, because the setting is kept in gaCBSet and Reset leaves it alone.
			c.Window.KeyUp(Key(49));
			CBDisplayView v = c.Window.cbdv;
			v.Display();
			RemedyHotSpot h = v.rhs[1];
			v.MouseDown(Click(Centre(h.R), c.Window, NSEventModifierMask.CommandKeyMask));
			Assert.False(v.rpuv.Hidden);
			// The popup's tag must hold the long and common names joined by '#', read from the
			// remedy database by the hotspot's abbreviation.
			Assert.Contains("|" + Sql(ModDeclare.sLibPath + "dravirio.db", "SELECT Long_name || '#' || [Common name] FROM Remedies WHERE Abbreviation = @v", h.rRem.SRem), v.rpuv.sTag);
			// This key hides the popup again.
			c.Window.KeyUp(Key(53));
			Assert.True(v.rpuv.Hidden);
			c.Window.KeyUp(Key(49));
		}

		[Fact]
		public void SpaceHidesAndShowsTheRemediesOfAClipboard()
		{
			FrmClipController c = Take(0, 4);
			c.ShowWindow(w);
			CBDisplayView v = c.Window.cbdv;
			v.Display();
			Assert.Empty(v.rhs);
			c.Window.KeyUp(Key(49));
			v.Display();
			// Six remedy spots: 4 for Anxiety and 2 for Cheerfulness.
			Assert.Equal(6, v.rhs.Count);
			Assert.Equal("Hide", ((NSButton)c.Window.tb.Subviews[14]).Title);
			((NSButton)c.Window.tb.Subviews[14]).PerformClick(null);
			v.Display();
			Assert.Empty(v.rhs);
			Assert.True(ModDeclare.gaCBSet[0].bShowClipNoRem);
		}

		[Fact]
		public void CopyPutsTheHighlightedRubricsWithRemediesOnThePasteboard()
		{
			w.lRubric[0].bHighlight = true;
			w.MakeKeyAndOrderFront(null);
			Menu(2).PerformActionForItem(1);
			string text = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text");
			// The text starts with the rubric name and its remedy count. With 4 remedies,
			// splitting on commas gives 4 parts.
			Assert.StartsWith("Anxiety (4) ", text);
			Assert.Equal(4, text.Split(',').Length);
			Assert.Single(ModDeclare.LCopyRubrics);
			// With the chapter shown, each line carries its own chapter once.
			bool chap = ModDeclare.bShowChapCb;
			// The flag is global, so the finally block puts back the value saved just above.
			ModDeclare.bShowChapCb = true;
			try
			{
				w.lRubric[6].bHighlight = true;
				Menu(2).PerformActionForItem(1);
				// RemoveEmptyEntries drops the empty piece after the last line break.
				string[] lines = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text").Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(new[] { "Mind; Anxiety", "Mind; Restlessness" }, lines.Select(l => l.Substring(0, l.IndexOf(" ("))));
			}
			finally
			{
				ModDeclare.bShowChapCb = chap;
			}
		}

		[Fact]
		public void CommandCInAClipboardWindowCopiesEachHighlightedRubricOnItsOwnLineWithRemediesHidden()
		{
			FrmClipController c = Take(0, 4);
			c.ShowWindow(w);
			c.aRubric[0].bHighlight = c.aRubric[1].bHighlight = true;
			bool hide = ModDeclare.bShowNoRem;
			// With bShowNoRem set, each line ends with the remedy count in parentheses instead of
			// the remedy list.
			ModDeclare.bShowNoRem = true;
			try
			{
				c.Window.cbdv.KeyDown(Key(8, NSEventModifierMask.CommandKeyMask));
				string[] lines = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text").Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
				Assert.Equal(new[] { "Combined, Mind, Anxiety (4)", "Combined, Mind, Cheerfulness (2)" }, lines.Select(l => l.Trim()));
			}
			finally
			{
				ModDeclare.bShowNoRem = hide;
				// The pasteboard is cleared so this text does not reach later tests.
				NSPasteboard.GeneralPasteboard.ClearContents();
			}
		}

		[Fact]
		public void TakeToClipboardFromAClipboardsMenuCopiesItsRubricsToAnother()
		{
			FrmClipController c = Take(0, 4);
			c.ShowWindow(w);
			CBDisplayView v = c.Window.cbdv;
			v.Display();
			// The queued reply picks this path in the context menu that the command click opens.
			StandIn.MenuAnswers.Enqueue("Take to clipboard > Clipboard 3");
			v.MouseDown(Click(Centre(v.lc.First(r => r.NRubric == 1 && r.OnRubric).RLocation), c.Window, NSEventModifierMask.CommandKeyMask));
			Assert.Equal(new[] { "Cheerfulness" }, Names(ModDeclare.cClipform[2]));
			// The source keeps both entries, so taking copies the rubric instead of moving it.
			Assert.Equal(2, c.aRubric.Length);
		}

		[Fact]
		public void PasteAppendsTheCopiedRubricsToAClipboardAndUndoTakesThemBack()
		{
			FrmClipController c = Take(0);
			w.lRubric[6].bHighlight = true;
			w.MakeKeyAndOrderFront(null);
			// Item 1 of menu 2 copies the highlighted Restlessness. With the clipboard window
			// shown, item 5 pastes into it, and item 0 takes the paste back.
			Menu(2).PerformActionForItem(1);
			c.ShowWindow(w);
			Menu(2).PerformActionForItem(5);
			Assert.Equal(new[] { "Anxiety", "Restlessness" }, Names(c));
			Menu(2).PerformActionForItem(0);
			Assert.Equal(new[] { "Anxiety" }, Names(c));
		}

		[Fact]
		public void ClipboardPreferencesRenameTheClipboard()
		{
			FrmClipController c = Open(1);
			// The name, font and flag are kept so the finally block can restore the name and the
			// assert can show the rest unchanged.
			string name = ModDeclare.gaCBSet[1].Username, font = c.fntClipStd[0].Name;
			bool hide = c.Window.bShowClipNoRem;
			((NSButton)c.Window.tb.Subviews[8]).PerformClick(null);
			ClipLoginSheet sheet = (ClipLoginSheet)NSApplication.SharedApplication.KeyWindow;
			try
			{
				Assert.Equal(c.Window.Title, sheet.tName.StringValue);
				sheet.tName.StringValue = "Mind";
				sheet.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == "OK").PerformClick(null);
				Assert.Equal("Mind", c.Window.Title);
				Assert.Equal("Mind", ModDeclare.gaCBSet[1].Username);
				Assert.Equal((font, hide), (c.fntClipStd[0].Name, c.Window.bShowClipNoRem));
				Assert.False(sheet.IsVisible);
			}
			finally
			{
				// The original name is put back and the settings file is written again, so later
				// tests and runs still see it.
				ModDeclare.gaCBSet[1].Username = name;
				ModLoadSave.RunSaveINIFile();
				Gate.RunQueued();
			}
		}

		[Fact]
		public void PrintingAClipboardPrintsItsRubrics()
		{
			FrmClipController c = Take(0, 4);
			c.ShowWindow(w);
			((NSButton)c.Window.tb.Subviews[7]).PerformClick(null);
			// Toolbar subview 7 prints the clipboard document.
			Assert.Contains("print: PrintClipDoc", StandIn.Shown);
			// A case name of 3 characters still gives its pages.
			ModDeclare.SaveFileName = Path.Combine(Gate.Home, "abc");
			((NSButton)c.Window.tb.Subviews[7]).PerformClick(null);
			Assert.DoesNotContain(StandIn.Shown, s => s.Contains("CalculatePages"));
		}

		[Fact]
		public void SaveWritesTheCaseAndNamesTheWindowAfterIt()
		{
			Take(0, 4);
			StandIn.PanelAnswers.Enqueue(Case("saved"));
			// Item 2 of menu 1 saves to the queued path.
			Menu(1).PerformActionForItem(2);
			Assert.True(File.Exists(Case("saved")));
			Assert.Equal("Main - saved", w.Title);
			Assert.Equal(Case("saved"), ModMain.GetStringValue("Current case"));
			// A successful save also removes the autosave file.
			Assert.False(File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile));
		}

		[Fact]
		public void NewCaseOffersToSaveAndEmptiesTheClipboards()
		{
			FrmClipController c = Take(0);
			c.ShowWindow(w);
			StandIn.AlertAnswers.Enqueue(1001);
			// Item 0 of menu 1 starts a new case after the save offer, answered by the queued
			// reply.
			Menu(1).PerformActionForItem(0);
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str)));
			Assert.Empty(ModDeclare.cClipform);
			Assert.Empty(ModDeclare.anRubrictoClip);
			Assert.False(c.Window.IsVisible);
			Assert.Equal("Main", w.Title);
		}

		[Fact]
		public void CancelAtTheSaveOfferKeepsTheProgramRunningAtEachCloseAndAtQuit()
		{
			Take(0);
			// Each close attempt gets the same queued reply, and WindowShouldClose returns false
			// both times, so the window stays open.
			for (int i = 0; i < 2; i++)
			{
				StandIn.AlertAnswers.Enqueue(1002);
				Assert.False(w.Delegate.WindowShouldClose(w));
			}
			StandIn.AlertAnswers.Enqueue(1002);
			// Quit brings a third offer; with the same reply the window and clipboard 1 survive.
			w.Menu.ItemAt(0).Submenu.PerformActionForItem(0);
			Assert.Equal(3, StandIn.Shown.Count(s => s.StartsWith("alert: " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode86_str))));
			Assert.True(w.IsVisible);
			Assert.Equal(new[] { "Anxiety" }, Names(ModDeclare.cClipform[0]));
		}

		[Fact]
		public void OpeningASavedCaseGivesBackTheSameClipboards()
		{
			Take(0, 4);
			w.lRubric[6].bHighlight = true;
			// With 3 in aCPHL, the toolbar puts Restlessness on the clipboard with key 3, and, as
			// the asserts show, not on key 0.
			ModDeclare.aCPHL.Add(3);
			((NSButton)w.tb.Subviews[6]).PerformClick(null);
			StandIn.PanelAnswers.Enqueue(Case("round"));
			Menu(1).PerformActionForItem(3);
			Reset();
			StandIn.PanelAnswers.Enqueue(Case("round"));
			Menu(1).PerformActionForItem(1);
			Assert.Equal(new[] { 0, 3 }, ModDeclare.cClipform.Keys.OrderBy(k => k).ToArray());
			Assert.Equal(new[] { "Anxiety", "Cheerfulness" }, Names(ModDeclare.cClipform[0]));
			Assert.Equal(new[] { "Restlessness" }, Names(ModDeclare.cClipform[3]));
			Assert.Equal(4, ModDeclare.cClipform[3].aRubric[0].oRem.Count);
			// The count of tracked rubrics is rebuilt from the file: two on key 0 and one on key
			// 3.
			Assert.Equal(3, ModDeclare.anRubrictoClip.Count);
			Assert.Equal("Main - round", w.Title);
		}

		[Fact]
		public void ChangingAClipboardWritesTheAutosaveFile()
		{
			string tmp = ModDeclare.TempSaveDir + ModDeclare.sTempFile;
			Take(0);
			Assert.True(File.Exists(tmp));
			long before = new FileInfo(tmp).Length;
			Take(4);
			// The autosave file is rewritten at each change, so a second rubric makes it longer.
			Assert.True(new FileInfo(tmp).Length > before);
		}

		[Fact]
		public void DeleteAllEmptiesTheClipboardsWithoutAsking()
		{
			Take(0, 4);
			// Item 23 of menu 2 empties the clipboards without an alert and removes the autosave
			// file.
			Menu(2).PerformActionForItem(23);
			Assert.Empty(ModDeclare.cClipform);
			Assert.DoesNotContain(StandIn.Shown, s => s.StartsWith("alert:"));
			Assert.False(File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile));
		}

		[Fact]
		public void BackupCopiesTheUserFolder()
		{
			// The "N" format gives 32 hex digits, so each run writes to a folder of its own.
			string target = Path.Combine(Gate.Home, "backup" + Guid.NewGuid().ToString("N"));
			StandIn.PanelAnswers.Enqueue(target);
			Menu(1).PerformActionForItem(11);
			Assert.True(File.Exists(Path.Combine(target, "RepOrder.dta")));
			Assert.True(Directory.Exists(Path.Combine(target, "Data")));
			// The backup's Colour folder must hold as many files as the user's.
			Assert.Equal(Directory.GetFiles(ModDeclare.sDocPath + "Colour").Length, Directory.GetFiles(Path.Combine(target, "Colour")).Length);
		}

		// The program ends without a save and starts again with no clipboards; answer is the
		// user's reply to the offer of the autosaved case.
		void Restart(nint answer)
		{
			// The clipboards are closed and the lists cleared, so only the autosave file can bring
			// clipboards back after the restart.
			foreach (FrmClipController c in ModDeclare.cClipform.Values)
				c.Close();
			ModDeclare.cClipform.Clear();
			ModDeclare.anRubrictoClip.Clear();
			StandIn.AlertAnswers.Enqueue(answer);
			Gate.Restart();
		}

		// Runs SQL on a patients database through the program's own SQLite library.
		static object Sql(string db, string sql, string value = null)
		{
			using IDbConnection cn = (IDbConnection)Activator.CreateInstance(Type.GetType("Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite"), "Data Source=" + db + ";Version=3;");
			cn.Open();
			using IDbCommand cmd = cn.CreateCommand();
			cmd.CommandText = sql;
			IDbDataParameter p = cmd.CreateParameter();
			p.ParameterName = "@v";
			p.Value = value;
			cmd.Parameters.Add(p);
			// ExecuteScalar returns the first column of the first row.
			return cmd.ExecuteScalar();
		}

		[Fact]
		public void RestoreCopiesTheBackupBackAndFixesTheCasePaths()
		{
			// Runs before cases.db is copied below.
			w.CheckPatientsDatabase();
			string db = ModDeclare.sDocPath + "cases.db", keep = db + ".keep", backup = Path.Combine(Gate.Home, "stick" + Guid.NewGuid().ToString("N"));
			// A copy of the live database is kept so the finally block can put it back.
			File.Copy(db, keep, true);
			try
			{
				Directory.CreateDirectory(Path.Combine(backup, "Cases"));
				File.WriteAllText(Path.Combine(backup, "Cases", "visit.cdt"), "case");
				File.Copy(db, Path.Combine(backup, "cases.db"));
				// The backup's row points to the case on another volume, and the restore must
				// rewrite this path.
				Sql(Path.Combine(backup, "cases.db"), "INSERT INTO Consultation ([Repertorisation File Name]) VALUES (@v)", "/Volumes/Stick/Vision/Cases/visit.cdt");
				StandIn.PanelAnswers.Enqueue(backup);
				// Item 12 of menu 1 restores from the queued folder.
				Menu(1).PerformActionForItem(12);
				Assert.Equal("case", File.ReadAllText(ModDeclare.sDocPath + "Cases/visit.cdt"));
				// After the restore, the row's path points into the user's own Cases folder.
				Assert.Equal(ModDeclare.sDocPath + "Cases/visit.cdt", Sql(db, "SELECT [Repertorisation File Name] FROM Consultation WHERE [Repertorisation File Name] LIKE @v", "%visit.cdt"));
			}
			finally
			{
				// The database is put back and the restored case removed, even when an assert
				// fails.
				File.Copy(keep, db, true);
				File.Delete(keep);
				File.Delete(ModDeclare.sDocPath + "Cases/visit.cdt");
			}
		}

		[Fact]
		public void TheAutosavedCaseIsOfferedAndRestoredAtTheNextStart()
		{
			Take(0, 4);
			Assert.True(File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile));
			// After the restart, the queued reply accepts the offer of the autosaved case.
			Restart(1000);
			Assert.Contains("alert: " + ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode114_str) + " | ", StandIn.Shown);
			Assert.Equal(new[] { "Anxiety", "Cheerfulness" }, Names(ModDeclare.cClipform[0]));
			Assert.True(ModMain2.RubricOnClipboard(w.lRubric[4]));
			// Only rubrics restored onto a clipboard count as on a clipboard; row 6 was never
			// taken.
			Assert.False(ModMain2.RubricOnClipboard(w.lRubric[6]));
		}

		[Fact]
		public void ACancelledSaveOrOpenChangesNothing()
		{
			Take(0);
			int cases = Directory.GetFiles(Gate.Home, "*.cdt", SearchOption.AllDirectories).Length;
			// No panel reply is queued, so the save panel is cancelled; the file name stays empty
			// and the case stays marked changed.
			Menu(1).PerformActionForItem(2);
			Assert.Contains("save panel: Save file -> Cancel", StandIn.Shown);
			Assert.Equal("", ModDeclare.SaveFileName);
			Assert.True(ModDeclare.bChangedClipboards);
			// Open is cancelled in the same way and leaves the case, title and file count as they
			// were.
			Menu(1).PerformActionForItem(1);
			Assert.Equal(new[] { "Anxiety" }, Names(ModDeclare.cClipform[0]));
			Assert.Equal("Main", w.Title);
			Assert.Equal(cases, Directory.GetFiles(Gate.Home, "*.cdt", SearchOption.AllDirectories).Length);
		}

		[Fact]
		public void AShorterCaseSavedOverALongerFileOpensAsTheShorterCase()
		{
			// Seven rubrics make the first save longer than the second.
			Take(0, 1, 2, 3, 4, 5, 6);
			StandIn.PanelAnswers.Enqueue(Case("overwritten"));
			Menu(1).PerformActionForItem(2);
			long longer = new FileInfo(Case("overwritten")).Length;
			Reset();
			Take(4);
			StandIn.PanelAnswers.Enqueue(Case("overwritten"));
			Menu(1).PerformActionForItem(2);
			Assert.True(new FileInfo(Case("overwritten")).Length < longer);
			Reset();
			StandIn.PanelAnswers.Enqueue(Case("overwritten"));
			Menu(1).PerformActionForItem(1);
			// Only the one Cheerfulness clipboard comes back, so nothing from the longer file's
			// old tail is read.
			Assert.Equal(new[] { "Cheerfulness" }, Names(ModDeclare.cClipform[0]));
			Assert.Single(ModDeclare.cClipform);
		}

		[Fact]
		public void OpeningAFileThatIsNoCaseSaysSoAndKeepsTheOpenCase()
		{
			Take(0);
			// Plain text that is not a case file.
			File.WriteAllText(Case("notes"), "Anxiety, Alph");
			StandIn.PanelAnswers.Enqueue(Case("notes"));
			Menu(1).PerformActionForItem(1);
			// The alert names the file, and the open case stays loaded.
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: " + ModLocal.GetLocalString("Unable to load file:") + " " + Case("notes")));
			Assert.Equal(new[] { "Anxiety" }, Names(ModDeclare.cClipform[0]));
		}

		[Fact]
		public void AnsweringNoAtTheStartDeletesTheAutosavedCase()
		{
			Take(0);
			// After the restart, this reply removes the autosave file, and no clipboards are
			// restored.
			Restart(1001);
			Assert.False(File.Exists(ModDeclare.TempSaveDir + ModDeclare.sTempFile));
			Assert.Empty(ModDeclare.cClipform);
		}
	}
}
