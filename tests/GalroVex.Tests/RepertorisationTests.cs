/*
 * Tests that repertorise clipboard rubrics into charts and analyses and check the results. Each
 * test builds a Scene that selects a chapter in the main window's book view, highlights the named
 * rubrics and takes them to clipboard 1. It then drives the program through its menus, toolbar
 * buttons and hand-built mouse and key events, and compares rankings written as
 * "remedy:rubrics/grade sum". Windows that the code under test opens, such as the cross-reference,
 * filter and materia medica windows, are handled by actions queued on the main thread before the
 * event that opens them, so they act on that window once its run loop turns. The tests share the
 * program's ModDeclare statics and the StandIn answer queues and log, and each Scene puts them
 * back on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Xunit;

namespace GalroVex.Tests
{
	public class RepertorisationTests
	{
		/// <summary>
		/// A key-down event with only a virtual key code and modifiers, and empty characters. The
		/// view's KeyDown reads the code.
		/// </summary>
		static NSEvent Key(ushort code, NSEventModifierMask m = 0) => NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(), m, 0, 0, null, "", "", false, code);
		/// <summary>
		/// A single left mouse-up at p. The tests hand the same event to MouseDown handlers as well
		/// as to MouseUp ones.
		/// </summary>
		static NSEvent Click(CGPoint p, NSEventModifierMask m = 0) => NSEvent.MouseEvent(NSEventType.LeftMouseUp, p, m, 0, 0, null, 0, 1, 1);
		/// <summary>
		/// ItemAt(0).Menu is the main menu itself, so this is the submenu of top-level item m. The
		/// tests use 6, where item 0 repertorises clipboard 1, and 1, where item 9 prints.
		/// </summary>
		static NSMenu Menu(int m) => Gate.Main.Menu.ItemAt(0).Menu.ItemAt(m).Submenu;
		/// <summary>
		/// Keeps list order. For example, "alph:2/5" means alph is in 2 rubrics and its grades
		/// there add up to 5.
		/// </summary>
		static string Ranking(IEnumerable<RCRemedy> l) => string.Join(" ", l.Select(x => x.SRem + ":" + x.Count + "/" + x.SumGrade));

		// Puts rubrics of the main window's Mind chapter on clipboard 1 through the toolbar's
		// Take to CB; on Dispose gives back the clipboards, charts and analyses as they were.
		sealed class Scene : IDisposable
		{
			/// <summary>
			/// Keeps each clipboard's array reference. The constructor assigns new arrays rather
			/// than emptying these, so the saved ones stay as they were.
			/// </summary>
			readonly Dictionary<int, CBRubric[]> clips = ModDeclare.cClipform.ToDictionary(kv => kv.Key, kv => kv.Value.aRubric);
			/// <summary>
			/// Copies of the chart and analysis dictionaries, since the constructor clears them so
			/// this test's chart and analysis are the only ones present.
			/// </summary>
			readonly Dictionary<int, frmRepChartController> charts = new Dictionary<int, frmRepChartController>(ModDeclare.cRepertForm);
			readonly Dictionary<string, frmRepAnalyseController> analyses = new Dictionary<string, frmRepAnalyseController>(ModDeclare.cRepAnForm);
			readonly List<int> cphl = new List<int>(ModDeclare.aCPHL);
			internal readonly MainWindow w = Gate.Main;
			/// <summary>
			/// The tab selected before the scene switches to tab 0, where the book view is. Dispose
			/// returns to it.
			/// </summary>
			readonly nint tab;
			readonly int chapter = ModDeclare.nLoadedChapter;

			/// <summary>
			/// Most tests use chapter code 1201. One test passes 1203.
			/// </summary>
			internal Scene(params string[] rubrics) : this(1201, rubrics) { }

			internal Scene(int nChapter, params string[] rubrics)
			{
				ModDeclare.cRepertForm.Clear();
				ModDeclare.cRepAnForm.Clear();
				// IndexOf gives the position of the selected tab, so 0 means the book tab is
				// already showing and is not selected again.
				tab = w.TabView1.IndexOf(w.TabView1.Selected);
				if (tab != 0)
					w.TabView1.SelectAt(0);
				Open(nChapter);
				// Each clipboard gets a new empty array, so Take to CB leaves clipboard 1 with
				// only the named rubrics.
				foreach (FrmClipController c in ModDeclare.cClipform.Values)
					c.aRubric = new CBRubric[0];
				// Cleared so no entries from earlier tests reach Take to CB. The multi-clipboard
				// test adds one itself.
				ModDeclare.aCPHL.Clear();
				// Matches rubric names exactly. A name not found in the chapter is simply not
				// taken.
				foreach (Rubric r in w.lRubric)
					r.bHighlight = rubrics.Contains(r.sRubric);
				((NSButton)w.tb.Subviews[6]).PerformClick(null);
				// Highlights are dropped after the take, so later clicks and takes start with
				// none.
				foreach (Rubric r in w.lRubric)
					r.bHighlight = false;
				// Only messages from the test itself are left for its assertions.
				StandIn.Shown.Clear();
			}

			/// <summary>
			/// Sees only rows currently shown in the outline. SelectRow without extending replaces
			/// the selection, so the last matching row wins, and no match leaves the selection as
			/// it was.
			/// </summary>
			void Open(int nChapter)
			{
				for (int i = 0; i < w.vwBookView.RowCount; i++)
					if (((BookChap)w.vwBookView.ItemAtRow(i)).ChapCode == nChapter)
						w.vwBookView.SelectRow(i, false);
			}

			/// <summary>
			/// Key 0 is clipboard 1.
			/// </summary>
			internal FrmClipController Clip => ModDeclare.cClipform[0];
			/// <summary>
			/// Throws if nothing has been repertorised into chart 0 yet.
			/// </summary>
			internal frmRepChartController Chart => ModDeclare.cRepertForm[0];

			/// <summary>
			/// Windows are closed before the dictionaries are cleared, so charts and analyses made
			/// by the test are closed and then dropped. Clipboards that did not exist before are
			/// removed. The others get their saved arrays back.
			/// </summary>
			public void Dispose()
			{
				foreach (frmRepChartController c in ModDeclare.cRepertForm.Values)
					c.Window.Close();
				foreach (frmRepAnalyseController c in ModDeclare.cRepAnForm.Values)
					c.Window.Close();
				ModDeclare.cRepertForm.Clear();
				ModDeclare.cRepAnForm.Clear();
				foreach (var kv in charts) ModDeclare.cRepertForm[kv.Key] = kv.Value;
				foreach (var kv in analyses) ModDeclare.cRepAnForm[kv.Key] = kv.Value;
				foreach (int k in ModDeclare.cClipform.Keys.ToArray())
				{
					ModDeclare.cClipform[k].Window.Close();
					if (clips.TryGetValue(k, out CBRubric[] a)) ModDeclare.cClipform[k].aRubric = a;
					else ModDeclare.cClipform.Remove(k);
				}
				ModDeclare.aCPHL.Clear();
				ModDeclare.aCPHL.AddRange(cphl);
				if (w.TabView1.IndexOf(w.TabView1.Selected) != tab)
					w.TabView1.SelectAt(tab);
				// Some tests leave another book or search result loaded. The scene's chapter is
				// reselected only if it changed.
				if (ModDeclare.nLoadedChapter != chapter)
					Open(chapter);
				// An answer that a test queued but never used would otherwise answer a prompt in
				// the next test.
				StandIn.AlertAnswers.Clear();
				StandIn.MenuAnswers.Clear();
				StandIn.PanelAnswers.Clear();
			}
		}

		[Fact]
		public void RepertorisingClipboardOneFromTheToolsMenuChartsItsRubricsRankedByRubricsThenGrades()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			frmRepChartController c = s.Chart;
			Assert.True(c.Window.IsVisible);
			Assert.Equal(3, c.aRubric.Length);
			// Ranked by rubric count, then by grade sum. Alph has grade 3 in rubric 0 (checked
			// below) and no grade in rubric 2, so its 5 is 3 plus 2 in "Anxiety; evening".
			Assert.Equal("alph:2/5 cerv:2/4 echo:2/4 borf:1/2 delt:1/1 iota:1/1 kapp:1/1", Ranking(c.aRx));
			// Grades are stored as ICodeRem divided by 10000.
			Assert.Equal(3, c.arRems[0, 0].ICodeRem / 10000);
			Assert.Null(c.arRems[0, 2]);
			// One remedy column for each of the seven ranked remedies.
			Assert.Equal(7, c.Window.vwRemedies.Subviews.Length);
			Assert.Equal("Totality", c.Window.vwSettings.mnu1.Title);
		}

		[Fact]
		public void RepertorisingAnEmptyClipboardGivesTheProgramsMessage()
		{
			using Scene s = new Scene("Anxiety");
			// Emptied after the Scene's take, so the Tools menu finds no rubrics. A chart 0 may
			// exist from the take, hence the check that it is not visible.
			s.Clip.aRubric = new CBRubric[0];
			Menu(6).PerformActionForItem(0);
			Assert.Contains(StandIn.Shown, l => l.StartsWith("alert: There is no clipboard to repertorise."));
			Assert.False(ModDeclare.cRepertForm.TryGetValue(0, out frmRepChartController c) && c.Window.IsVisible);
		}

		[Fact]
		public void TheToolbarRepertoriseButtonShowsTheChartAndItsAnalysisMenuChangesTheTotals()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			// The numbers below fit each grade times its rubric weight, summed. Cerv has 1 in
			// Anxiety and 3 in Restlessness, so 1 + 3×3 = 10. Echo has 2 + 2×3 = 8. Alph is not in
			// Restlessness and stays at 5.
			s.Clip.aRubric.First(r => r.sRubric == "Restlessness").Weight = 3;
			((NSButton)s.w.tb.Subviews[10]).PerformClick(null);
			FrmRepChart f = s.Chart.Window;
			Assert.True(f.IsVisible);
			// Item 1 of the first settings menu gives Weighted. Item 1 of the second re-sorts the
			// columns.
			f.vwSettings.d1.PerformActionForItem(1);
			Assert.Equal("Weighted", f.vwSettings.mnu1.Title);
			f.vwSettings.d2.PerformActionForItem(1);
			Assert.Equal("cerv:2/10 echo:2/8 alph:2/5", Ranking(s.Chart.aRx.Take(3)));
		}

		[Fact]
		public void TheMultianalysisShowsSixRankingsAndAClickOnAColumnOpensTheChartSoRanked()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			s.Clip.aRubric.First(r => r.sRubric == "Restlessness").Weight = 3;
			((NSButton)s.w.tb.Subviews[11]).PerformClick(null);
			// The analysis is keyed by clipboard index and the user name of the first clipboard
			// set.
			FrmRepAnalyse a = ModDeclare.cRepAnForm["0:" + ModDeclare.gaCBSet[0].Username].Window;
			Assert.True(a.IsVisible);
			Assert.Equal("alph cerv echo borf delt iota kapp", string.Join(" ", a.aTot.Select(x => x.sname)));
			Assert.Equal("cerv echo alph", string.Join(" ", a.aWeight.Take(3).Select(x => x.sname)));
			// The four other rankings each cover all seven remedies.
			Assert.All(new[] { a.aTotRub, a.aIncidence, a.aExpert, a.aElim }, r => Assert.Equal(7, r.Length));
			a.Display();
			RAPanel p = a.ContentView.Subviews.OfType<RAPanel>().Single();
			// A click at 5/12 of the window's width. The chart it opens is ranked Weighted by
			// Grades, as the assertions check.
			p.MouseUp(Click(new CGPoint(a.Frame.Width * 5 / 12, 100)));
			FrmRepChart f = s.Chart.Window;
			Assert.True(f.IsVisible);
			Assert.Equal("Weighted", f.vwSettings.mnu1.Title);
			Assert.Equal("Grades", f.vwSettings.mnu2.Title);
			Assert.Equal("cerv:2/10 echo:2/8 alph:2/5", Ranking(s.Chart.aRx.Take(3)));
		}

		static IEnumerable<string> Rows(MainWindow w) => Enumerable.Range(0, (int)w.vwBookView.RowCount).Select(i => ((BookChap)w.vwBookView.ItemAtRow(i)).Name);

		/// <summary>
		/// Depth-first, each view before its own subviews. The root itself is not included.
		/// </summary>
		static IEnumerable<NSView> All(NSView v) => v.Subviews.SelectMany(x => new[] { x }.Concat(All(x)));

		/// <summary>
		/// Display makes the view draw, which fills its private list of hit rectangles. The point
		/// returned is the centre of rubric n's rectangle, and a rubric that was not drawn throws.
		/// </summary>
		static CGPoint RubricAt(FrmRepChart f, int n)
		{
			f.Display();
			var l = (System.Collections.IList)typeof(RCRubricView).GetField("l", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f.vwRubrics);
			foreach (RubricRect r in l)
				if (r.NRubric == n) return new CGPoint(r.RLocation.X + r.RLocation.Width / 2, r.RLocation.Y + r.RLocation.Height / 2);
			throw new InvalidOperationException("rubric " + n + " not drawn");
		}

		[Fact]
		public void DeletingAChartRubricAndUndoingItRecalculatesTheTotalsBothWays()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			NSButton undo = (NSButton)f.tb.Subviews[7];
			// The chart's undo button starts disabled because nothing has been deleted yet.
			Assert.False(undo.Enabled);
			f.vwRubrics.MouseUp(Click(RubricAt(f, 0)));
			Assert.True(s.Chart.aRubric[0].bHighlight);
			// Deleting the highlighted chart rubric also removes it from clipboard 1, as the
			// length check after it shows. Undo puts it back in both and disables the button
			// again.
			f.vwRubrics.KeyDown(Key(51));
			Assert.Equal(new[] { "Anxiety; evening", "Restlessness" }, s.Chart.aRubric.Select(r => r.sRubric));
			// Without Anxiety, cerv keeps only its grade 3 in Restlessness, and alph only its 2 in
			// "Anxiety; evening".
			Assert.Equal("cerv:1/3 alph:1/2 echo:1/2 delt:1/1 iota:1/1 kapp:1/1", Ranking(s.Chart.aRx));
			Assert.Equal(2, s.Clip.aRubric.Length);
			Assert.True(undo.Enabled);
			undo.PerformClick(null);
			Assert.Equal(new[] { "Anxiety", "Anxiety; evening", "Restlessness" }, s.Chart.aRubric.Select(r => r.sRubric));
			Assert.Equal("alph:2/5 cerv:2/4 echo:2/4 borf:1/2 delt:1/1 iota:1/1 kapp:1/1", Ranking(s.Chart.aRx));
			Assert.Equal(3, s.Clip.aRubric.Length);
			Assert.False(undo.Enabled);
		}

		[Fact]
		public void ControlClickAddsAChartRubricToTheHighlightedOnesAndAPlainClickKeepsOnlyItself()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			f.vwRubrics.MouseUp(Click(RubricAt(f, 0)));
			f.vwRubrics.MouseUp(Click(RubricAt(f, 2), NSEventModifierMask.ControlKeyMask));
			Assert.Equal(new[] { true, false, true }, s.Chart.aRubric.Select(r => r.bHighlight));
			f.vwRubrics.MouseUp(Click(RubricAt(f, 1)));
			Assert.Equal(new[] { false, true, false }, s.Chart.aRubric.Select(r => r.bHighlight));
		}

		[Fact]
		public void ACrossReferenceOfAChartRubricSubstitutesItInTheChartAndTheClipboard()
		{
			using Scene s = new Scene("Anxiety", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			f.Display();
			// The cross-reference marker of chart rubric 1, Restlessness. Its drawn position is
			// filled by the Display call above.
			XRefList x = s.Chart.asRepList.Single(r => r.NIndex == 1);
			List<string> rows = new List<string>();
			// Runs once the cross-reference window is key. It records the offered rubrics, picks
			// the first one (Sleeplessness) and confirms.
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				frmXRef xr = (frmXRef)NSApplication.SharedApplication.KeyWindow;
				rows.AddRange(ModDeclare.dsXRL.XRL.Select(r => r.SName));
				xr.trv.SelectRow(0, false);
				xr.Button2.PerformClick(null);
			});
			f.vwRubrics.MouseDown(Click(new CGPoint(x.RPosn.X + x.RPosn.Width / 2, x.RPosn.Y + x.RPosn.Height / 2)));
			Assert.Equal(new[] { "Sleeplessness", "Anxiety" }, rows);
			// Restlessness is replaced by Sleeplessness from the Sleep chapter, in the chart and
			// on the clipboard alike.
			Assert.Equal(new[] { "Anxiety Mind", "Sleeplessness Sleep" }, s.Chart.aRubric.Select(r => r.sRubric + " " + r.Chapter));
			Assert.Equal(new[] { "Anxiety", "Sleeplessness" }, s.Clip.aRubric.Select(r => r.sRubric));
			Assert.Equal("cerv:2/4 alph:1/3 borf:1/2 echo:1/2 fulg:1/2 kapp:1/2", Ranking(s.Chart.aRx));
			((NSButton)f.tb.Subviews[7]).PerformClick(null);
			Assert.Equal(new[] { "Anxiety", "Restlessness" }, s.Chart.aRubric.Select(r => r.sRubric));
		}

		[Fact]
		public void CommandClickingAChartRubricShowsItsPictureAndFindsItInTheMateriaMedica()
		{
			using Scene s = new Scene(1203, "Sleeplessness; after midnight");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			NSImage shown = null;
			StandIn.MenuAnswers.Enqueue("Multimedia");
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() => { FrmImage i = NSApplication.SharedApplication.Windows.OfType<FrmImage>().Last(w => w.IsVisible); shown = i.imgRemedy.Image; i.Close(); });
			// Command-click opens a pop-up menu, answered from MenuAnswers.
			f.vwRubrics.MouseDown(Click(RubricAt(f, 0), NSEventModifierMask.CommandKeyMask));
			Assert.NotNull(shown);
			StandIn.MenuAnswers.Enqueue("Find in Materia Medica");
			// The materia medica search window: the two word checkboxes are cleared before OK.
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				NSWindow mm = NSApplication.SharedApplication.KeyWindow;
				foreach (NSButton b in All(mm.ContentView).OfType<NSButton>().Where(b => b.Title == "Sleeplessness" || b.Title == "after"))
					b.IntValue = 0;
				mm.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == "OK").PerformClick(null);
			});
			f.vwRubrics.MouseDown(Click(RubricAt(f, 0), NSEventModifierMask.CommandKeyMask));
			// The Shown entry lists every item the menu offered.
			Assert.Contains("menu: Multimedia | Find in Materia Medica", StandIn.Shown);
			// The chart is minimised while the main window shows the search result.
			Assert.True(f.IsMiniaturized);
			Assert.Equal(5, ModDeclare.nTabCtlIndex);
			Assert.Equal(2, ModDeclare.srchIndex);
			Assert.Contains("Cervus imaginarius", Rows(s.w));
		}

		[Fact]
		public void TheRemedyMenuOfAChartColumnShowsTheRemedysPageAndMateriaMedica()
		{
			using Scene s = new Scene("Anxiety", "Restlessness");
			// A remedy of the user's own, which the Remedies table does not hold.
			CBRubric u = s.Clip.aRubric[1];
			// A new list with an extra remedy whose ICodeSrc is -1. By the ICodeRem / 10000 rule
			// its grade is 1.
			u.oRem = new List<Remedy>(u.oRem) { new Remedy { SRem = "Zeta", ICodeRem = 19999, ICodeSrc = -1 } };
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			RCRemVertView v = f.vwRemedies.Subviews.Cast<RCRemVertView>().Single(x => x.rRem.SRem == "cerv");
			StandIn.MenuAnswers.Enqueue("Remedy Information");
			v.MouseUp(Click(new CGPoint(), NSEventModifierMask.CommandKeyMask));
			Assert.False(s.w.rxdv.Hidden);
			// The page reads its size and state lines from the database; a failed read is logged.
			s.w.rxdv.Display();
			// FileShare.ReadWrite lets the log be opened even while the program has it open for
			// writing.
			using (StreamReader log = new StreamReader(new FileStream(ModDeclare.sDocPath + "Isislog.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				Assert.DoesNotContain("GetFieldString", log.ReadToEnd());
			StandIn.MenuAnswers.Enqueue("View materia medica");
			v.MouseUp(Click(new CGPoint(), NSEventModifierMask.CommandKeyMask));
			Assert.Contains("menu: Remedy Information | Family members | View materia medica", StandIn.Shown);
			// The materia medica for the clicked column's remedy is loaded and shown in the main
			// window.
			Assert.Equal("Cervus imaginarius", ModDeclare.lngPos[0].sLongName);
			Assert.Equal(6, ModDeclare.nTabCtlIndex);
			Assert.Equal("Sample Materia Medica", Rows(s.w).First());
			Assert.True(f.IsMiniaturized);
			StandIn.MenuAnswers.Enqueue("View materia medica");
			// The user remedy has no record, so the program only alerts.
			f.vwRemedies.Subviews.Cast<RCRemVertView>().Single(x => x.rRem.SRem == "Zeta").MouseUp(Click(new CGPoint(), NSEventModifierMask.CommandKeyMask));
			Assert.Contains(StandIn.Shown, l => l.StartsWith("alert: User remedy - no information"));
		}

		[Fact]
		public void TheChartsRemedyFinderScrollsTheChartToTheRemedy()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			// The remedy finder opens as a sheet on the chart.
			f.vwRubrics.KeyDown(Key(15, NSEventModifierMask.ControlKeyMask));
			RepChartRxSearch sheet = (RepChartRxSearch)NSApplication.SharedApplication.KeyWindow;
			Assert.Same(f, sheet.SheetParent);
			RxSearchTextField t = sheet.ContentView.Subviews.OfType<RxSearchTextField>().Single();
			t.StringValue = "IOT";
			// A Return key-up makes the finder search. Lower-case iota is found from "IOT", and
			// the chart's slider, highlight and name field move to it.
			t.KeyUp(Key(36));
			Assert.Equal(s.Chart.aRx.FindIndex(x => x.SRem == "iota"), f.sl2.IntValue);
			Assert.True(s.Chart.aRx.Single(x => x.SRem == "iota").BHighLight);
			Assert.Equal("Iota fungus; Tiny mould", f.TRxName.StringValue);
			Assert.False(sheet.IsVisible);
		}

		[Fact]
		public void AKingdomFilterKeepsOnlyTheRemediesOfThatClassAndNoneClearsIt()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			// The class window opens when the filter menu's item 1 is chosen. Animals is selected
			// in it and applied.
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				frmClass c = (frmClass)NSApplication.SharedApplication.KeyWindow;
				for (int i = 0; i < c.ov.RowCount; i++)
					if (((BookChap)c.ov.ItemAtRow(i)).Name == "Animals")
						c.ov.SelectRow(i, false);
				c.ContentView.Subviews.OfType<NSButton>().Single(b => b.Title == "Filter").PerformClick(null);
			});
			f.vwSettings.d3.PerformActionForItem(1);
			Assert.Equal("cerv:2/4 echo:2/4", Ranking(s.Chart.aRx));
			// The filter changes the chart only. The main window still lists its seven rubrics.
			Assert.Equal(7, s.w.lRubric.Length);
			Assert.Equal("Filtered", f.vwSettings.mnu3.Title);
			// Item 0, None, brings back all seven remedies.
			f.vwSettings.d3.PerformActionForItem(0);
			Assert.Equal(7, s.Chart.aRx.Count);
			Assert.Equal("None", f.vwSettings.mnu3.Title);
		}

		[Fact]
		public void WithoutTheRemedyDatabaseTheKingdomFilterOpensEmptyAndFiltersNothing()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			// The database is moved away before the filter window opens, so that window finds no
			// classes.
			string db = ModDeclare.sLibPath + "dravirio.db", away = db + ".away";
			File.Move(db, away);
			try
			{
				nint rows = -1;
				NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
				{
					// The window has looked for the database; the chart's totals read it again.
					File.Move(away, db);
					frmClass c = (frmClass)NSApplication.SharedApplication.KeyWindow;
					rows = c.ov.RowCount;
					c.ContentView.Subviews.OfType<NSButton>().Single(b => b.Title == "Filter").PerformClick(null);
				});
				f.vwSettings.d3.PerformActionForItem(1);
				Assert.Equal(0, rows);
				Assert.Equal("alph:2/5 cerv:2/4 echo:2/4 borf:1/2 delt:1/1 iota:1/1 kapp:1/1", Ranking(s.Chart.aRx));
			}
			finally
			{
				// Put back here too, with overwrite, in case the queued action never ran.
				if (File.Exists(away))
					File.Move(away, db, true);
			}
		}

		[Fact]
		public void PrintingFromTheFileMenuPrintsTheChartOrAsksForARepertorisationFirst()
		{
			using Scene s = new Scene("Anxiety", "Restlessness");
			// Print asks for a chart first. After the Tools menu makes one, StandIn records a
			// print of PrintRepChDoc.
			Menu(1).PerformActionForItem(9);
			Assert.Contains("alert: You must repertorise a clipboard first | ", StandIn.Shown);
			Menu(6).PerformActionForItem(0);
			StandIn.Shown.Clear();
			Menu(1).PerformActionForItem(9);
			Assert.Equal(new[] { "print: PrintRepChDoc" }, StandIn.Shown);
		}

		[Fact]
		public void TheMultiClipboardAnalysisRanksTheRubricsOfAllClipboardsEachOnce()
		{
			using Scene s = new Scene("Anxiety", "Restlessness");
			// With 1 in this list, the second take adds Restlessness and Cheerfulness.
			ModDeclare.aCPHL.Add(1);
			foreach (Rubric r in s.w.lRubric)
				r.bHighlight = r.sRubric == "Restlessness" || r.sRubric == "Cheerfulness";
			((NSButton)s.w.tb.Subviews[6]).PerformClick(null);
			foreach (Rubric r in s.w.lRubric)
				r.bHighlight = false;
			((NSButton)s.w.tb.Subviews[12]).PerformClick(null);
			// Button 12 makes the one analysis over all clipboards. Its clipindex is -1, and
			// Restlessness, which is on two clipboards, is listed once.
			FrmRepAnalyse a = ModDeclare.cRepAnForm.Values.Single().Window;
			Assert.Equal(-1, a.clipindex);
			Assert.Equal(new[] { "Anxiety", "Restlessness", "Cheerfulness" }, a.lRubric.Select(r => r.sRubric));
			Assert.Equal("cerv echo alph gamm borf heli iota kapp", string.Join(" ", a.aTot.Select(x => x.sname)));
		}

		[Fact]
		public void TheEliminatingAnalysisKeepsOnlyTheRemediesOfEveryEliminativeRubric()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			// With Restlessness eliminative, item 4 keeps only remedies graded in it: cerv, echo,
			// iota and kapp.
			s.Clip.aRubric.First(r => r.sRubric == "Restlessness").Elim = true;
			Menu(6).PerformActionForItem(0);
			s.Chart.Window.vwSettings.d1.PerformActionForItem(4);
			Assert.Equal("cerv:2/4 echo:2/4 iota:1/1 kapp:1/1", Ranking(s.Chart.aRx));
		}

		[Fact]
		public void AFrequencyFilterKeepsOnlyTheRemediesOfTheChosenSize()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				NSWindow w = NSApplication.SharedApplication.KeyWindow;
				// The Tiny checkbox is nested below the content view, so it is searched through
				// all descendants.
				All(w.ContentView).OfType<NSButton>().Single(b => b.Title == "Tiny").IntValue = 1;
				w.ContentView.Subviews.OfType<NSButton>().Single(b => b.Title == "Filter").PerformClick(null);
			});
			f.vwSettings.d3.PerformActionForItem(4);
			Assert.Equal("iota:1/1 kapp:1/1", Ranking(s.Chart.aRx));
			// Set back to None so the chart is left unfiltered.
			f.vwSettings.d3.PerformActionForItem(0);
		}

		[Fact]
		public void CommandCCopiesTheChartToTheSystemClipboard()
		{
			using Scene s = new Scene("Anxiety", "Restlessness");
			Menu(6).PerformActionForItem(0);
			try
			{
				// Command with key code 8 copies the chart as tab-separated text.
				s.Chart.Window.vwRubrics.KeyDown(Key(8, NSEventModifierMask.CommandKeyMask));
				string t = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text");
				Assert.Contains("Remedy\tcerv\techo\talph\tborf\tiota\tkapp", t);
				// The rubric row lists its remedy count, then a grade under each column, with
				// empty cells for iota and kapp, which the rubric lacks.
				Assert.Contains("Anxiety (4)\t1\t2\t3\t2\t\t", t);
				Assert.Contains("alert: 2 Rubrics have been copied | ", StandIn.Shown);
			}
			finally
			{
				// The general pasteboard is system-wide, so it is cleared whatever the test's
				// outcome.
				NSPasteboard.GeneralPasteboard.ClearContents();
			}
		}

		[Fact]
		public void APeriodicTableFilterKeepsTheRemediesOfTheChosenElementsFamily()
		{
			using Scene s = new Scene("Anxiety", "Anxiety; evening", "Restlessness");
			Menu(6).PerformActionForItem(0);
			FrmRepChart f = s.Chart.Window;
			int outside = -1;
			NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
			{
				NSWindow w = NSApplication.SharedApplication.KeyWindow;
				// A click right of the grid selects nothing.
				w.ContentView.Subviews.OfType<PTImage>().Single().MouseDown(Click(new CGPoint(1100, 465)));
				outside = ((FrmPT)w).lPer.Count;
				// The second click selects an element, and the filter keeps the remedies of its
				// family: borf and kapp.
				w.ContentView.Subviews.OfType<PTImage>().Single().MouseDown(Click(new CGPoint(88, 465)));
				w.ContentView.Subviews.OfType<NSButton>().Single(b => b.Title == "Filter").PerformClick(null);
			});
			f.vwSettings.d3.PerformActionForItem(3);
			Assert.Equal(0, outside);
			Assert.Equal("borf:1/2 kapp:1/1", Ranking(s.Chart.aRx));
			f.vwSettings.d3.PerformActionForItem(0);
		}
	}
}
