/*
 * Drives the main window through its menus, toolbar, context menus and dialog windows, and checks
 * what the insights, charts, family, options, themes, help, media and password features produce.
 * Menu items are reached by index through Perform. Every choice a window, alert, panel or context
 * menu would ask the user for is either queued on StandIn beforehand or made by an action queued
 * with Later. A Later action runs only once the main loop turns, so it is always queued before the
 * call that opens its window. All tests share the one window held by Gate.Main, so Keep and the
 * finally blocks put back whatever tab, chapter, highlight, ini value or colour a test changes.
 */
using System;
using System.IO;
using System.Linq;
using AppKit;
using CoreGraphics;
using Nevron.Nov.Mac;
using Nevron.Nov.UI;
using Xunit;

namespace GalroVex.Tests
{
	public class InsightsOptionsTests
	{
		static NSApplication App => NSApplication.SharedApplication;
		/// <summary>
		/// Runs item i of the submenu under top-level menu item m. Both indexes count from zero, so
		/// Perform(8, 12) is the thirteenth item of the ninth menu.
		/// </summary>
		static void Perform(int m, int i) => Gate.Main.Menu.ItemAt(m).Submenu.PerformActionForItem(i);
		/// <summary>
		/// Queues the action on the main thread instead of running it now. Callers queue it before
		/// the menu item or click that opens a window, so the action finds that window open, acts
		/// in it and closes it. The test then asserts on what the action captured.
		/// </summary>
		static void Later(Action a) => App.BeginInvokeOnMainThread(a);
		/// <summary>
		/// Returns the last visible window of type T in the application's window list. Last throws
		/// when no such window is visible, which fails the test at that point.
		/// </summary>
		static T Win<T>() where T : NSWindow => App.Windows.OfType<T>().Last(w => w.IsVisible);
		/// <summary>
		/// Returns the entries recorded on StandIn.Shown after the first n. A test counts the list
		/// before acting, so it sees only what its own actions added.
		/// </summary>
		static string[] ShownSince(int n) => StandIn.Shown.Skip(n).ToArray();

		/// <summary>
		/// Collects v and all its descendant views of type T, depth-first with v first. Views of
		/// other types are dropped by the null check, but their subviews are still searched.
		/// </summary>
		static T[] All<T>(NSView v) where T : NSView => v.Subviews.SelectMany(s => All<T>(s)).Prepend(v as T).Where(x => x != null).ToArray();
		/// <summary>
		/// Returns the first button anywhere in the window whose title matches exactly, and throws
		/// if there is none.
		/// </summary>
		static NSButton Button(NSWindow w, string title) => All<NSButton>(w.ContentView).First(b => b.Title == title);
		/// <summary>
		/// Clicks the button with the given title among the direct subviews of tb, and throws if
		/// none matches.
		/// </summary>
		static void Toolbar(string title) => Gate.Main.tb.Subviews.OfType<NSButton>().First(b => b.Title == title).PerformClick(null);

		/// <summary>
		/// Returns every widget host placed directly in the content view, cast to NListBox in
		/// subview order. So l[0], l[1] and l[2] are the first, second and third lists.
		/// </summary>
		static NListBox[] Lists(NSWindow w) => w.ContentView.Subviews.OfType<NNovWidgetHost>().Select(h => (NListBox)h.Widget).ToArray();
		static void Select(NListBox l, string text) => l.Selection.SingleSelect(l.Items.First(i => i.Text == text));

		// Command-click on a rubric of the browsed chapter opens its context menu; answer chooses the item.
		static void RubricMenu(int nRubric, string answer)
		{
			MainWindow w = Gate.Main;
			// The view is drawn first so that lc holds the rectangles of the current layout before
			// one is looked up.
			w.rdv.Display();
			RubricRect r = w.rdv.lc.First(c => c.NRubric == nRubric);
			// Aims 2 units in from the rubric's left edge at half its height, converted from view
			// to window coordinates (null target), which is how an NSEvent location is given.
			CGPoint p = w.rdv.ConvertPointToView(new CGPoint(r.RLocation.X + 2, r.RLocation.Y + r.RLocation.Height / 2), null);
			// The answer is queued before the click so that the context menu the click opens takes
			// it.
			StandIn.MenuAnswers.Enqueue(answer);
			w.rdv.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, p, NSEventModifierMask.CommandKeyMask, 0, w.WindowNumber, null, 0, 1, 1));
		}

		// Selects a chapter of the sample repertory in the book tree.
		static void Chapter(string name)
		{
			NSOutlineView t = Gate.Main.vwBookView;
			t.SelectRow(Enumerable.Range(0, (int)t.RowCount).First(i => ((BookChap)t.ItemAtRow(i)).Name == name), false);
		}

		// Gives back the main window's tab and browsed chapter as they were.
		sealed class Keep : IDisposable
		{
			/// <summary>
			/// These fields are captured when the using statement creates the object, before the
			/// test changes anything.
			/// </summary>
			readonly MainWindow w = Gate.Main;
			readonly nint tab;
			readonly int chapter = ModDeclare.nLoadedChapter, srch = ModDeclare.srchIndex;
			internal Keep() { tab = w.TabView1.IndexOf(w.TabView1.Selected); }
			public void Dispose()
			{
				// Only switches tab or reloads the chapter when the test left a different one, so
				// an unchanged window is not reloaded.
				if (w.TabView1.IndexOf(w.TabView1.Selected) != tab) w.TabView1.SelectAt(tab);
				if (ModDeclare.nLoadedChapter != chapter) w.LoadData(chapter);
				ModDeclare.srchIndex = srch;
				// Clears the highlight of every rubric of the loaded chapter, including ones a
				// test set to drive toolbar actions.
				foreach (Rubric r in w.lRubric) r.bHighlight = false;
				// Empties the answer queues so that an answer a test queued but never used is not
				// taken by a window in a later test.
				StandIn.MenuAnswers.Clear();
				StandIn.AlertAnswers.Clear();
				StandIn.PanelAnswers.Clear();
			}
		}

		[Fact]
		public void InsightsListTheRemediesOfAStateAndAFamilyAndOpenTheMateriaMedica()
		{
			using Keep keep = new Keep();
			// Filled by the queued action, which runs while the insights window opened by
			// Perform(6, 1) is shown.
			string[] remedies = null;
			Later(() =>
			{
				FrmInsight w = Win<FrmInsight>();
				NListBox[] l = Lists(w);
				// Choosing a state in the first list and a family in the second fills the third
				// list with their remedies. The list is read before a remedy is chosen.
				Select(l[0], "Acute");
				Select(l[1], "Meadow theme");
				remedies = l[2].Items.Select(i => i.Text).ToArray();
				// Choosing a remedy opens it in the materia medica; the assertions below check
				// this through the tab index and the book tree's first row.
				Select(l[2], "Alph");
				w.Close();
			});
			Perform(6, 1);
			Assert.Equal(new[] { "Alph", "Gamm", "Iota" }, remedies);
			Assert.Equal(6, ModDeclare.nTabCtlIndex);
			Assert.Equal("Sample Materia Medica", ((BookChap)Gate.Main.vwBookView.ItemAtRow(0)).Name);
		}

		[Fact]
		public void KingdomsChartOfAChapterHasOnePointPerKingdomPresent()
		{
			using Keep keep = new Keep();
			Chapter("Mind");
			Toolbar("Kingdoms");
			FrmChart c = Win<FrmChart>();
			try
			{
				var points = c.chartView.Surface.Charts[0].Series[0].DataPoints;
				Assert.Equal("Kingdoms: Mind", c.Title);
				// Labels are sorted before comparing, so only the set of kingdoms is fixed, not
				// the chart's order.
				Assert.Equal(new[] { "Animals", "Fungi", "Minerals", "Plants", "Viruses" }, points.Select(p => p.Label).OrderBy(s => s));
				// The point values add up to the number of remedy entries over all rubrics of the
				// chapter, so the chart counts each entry once in total.
				Assert.Equal(Gate.Main.lRubric.Sum(r => r.oRem.Count), points.Sum(p => p.Value));
			}
			finally { c.Close(); }
		}

		[Fact]
		public void TheChartsFamilyMembersListAFamilyAndADoubleClickOpensAMembersPage()
		{
			MainWindow w = Gate.Main;
			using Keep keep = new Keep();
			Chapter("Mind");
			using Clips kept = new Clips();
			string[] groups = null, members = null;
			// Empties every clipboard's rubrics so that the repertorisation holds only the rubric
			// taken below.
			foreach (FrmClipController c in ModDeclare.cClipform.Values) c.aRubric = new CBRubric[0];
			// Only the Anxiety rubric is highlighted, so Take to CB moves just that one. The
			// highlights are cleared again before Repertorise.
			foreach (Rubric r in w.lRubric) r.bHighlight = r.sRubric == "Anxiety";
			Toolbar("Take to CB");
			foreach (Rubric r in w.lRubric) r.bHighlight = false;
			Toolbar("Repertorise");
			FrmRepChart chart = ModDeclare.cRepertForm[0].Window;
			Later(() =>
			{
				frmFamily f = Win<frmFamily>();
				// The visible buttons other than Close name the groups the remedy belongs to, in
				// their order on the window.
				groups = All<NSButton>(f.ContentView).Where(b => !b.Hidden && b.Title != "Close").Select(b => b.Title).ToArray();
				All<NSButton>(f.ContentView).First(b => b.Title == "Meadow family").PerformClick(null);
				FamButton[] m = All<FamButton>(f.ContentView);
				members = m.Select(b => b.Title).ToArray();
				// MouseEvent's last three arguments are event number 0, click count 2 and pressure
				// 1, so this is a double-click on the member.
				m.First(b => b.Title == "Gamm").MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, new CGPoint(), 0, 0, f.WindowNumber, null, 0, 2, 1));
			});
			// Queued before the Command mouse-up on the Alph column. That mouse-up opens the
			// chart's context menu, and through it the family window handled by the queued action
			// above.
			StandIn.MenuAnswers.Enqueue("Family members");
			chart.vwRemedies.Subviews.OfType<RCRemVertView>().First(v => v.rRem.SRem.ToLower() == "alph").MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, new CGPoint(), NSEventModifierMask.CommandKeyMask, 0, chart.WindowNumber, null, 0, 1, 1));
			Assert.Equal(new[] { "Meadow herbs", "Meadow family", "Worse from cold", "Worse in the evening" }, groups);
			Assert.Equal(new[] { "Alph", "Delt", "Gamm", "Iota" }, members);
			// The double-click moved the main window to tab 3 with Gamm selected, and hid the
			// repertorisation chart.
			Assert.Equal(3, ModDeclare.nTabCtlIndex);
			Assert.Equal("Gamm", ((BookChap)w.vwBookView.ItemAtRow(w.vwBookView.SelectedRow)).Name);
			Assert.False(chart.IsVisible);
		}

		[Fact]
		public void TheFamilyLinkOfARemedyPageShowsTheFamilysDescription()
		{
			MainWindow w = Gate.Main;
			using Keep keep = new Keep();
			FrmTxtView v = null;
			try
			{
				Perform(3, 2);
				// Cerv is looked up in the book tree as it stands after Perform(3, 2); First
				// throws if no row has that name.
				w.vwBookView.SelectRow(Enumerable.Range(0, (int)w.vwBookView.RowCount).First(i => ((BookChap)w.vwBookView.ItemAtRow(i)).Name == "Cerv"), false);
				// Drawn first so that arrRemedy holds the hyperlink rectangles of the page on
				// show.
				w.rxdv.Display();
				CGRect r = ModDeclare.arrRemedy.First(h => h.hypertext == "Shore family").Rect;
				// Clicks the centre of the link's rectangle, converted to window coordinates.
				CGPoint p = w.rxdv.ConvertPointToView(new CGPoint(r.X + r.Width / 2, r.Y + r.Height / 2), null);
				w.rxdv.MouseDown(NSEvent.MouseEvent(NSEventType.LeftMouseDown, p, 0, 0, w.WindowNumber, null, 0, 1, 1));
				v = Win<FrmTxtView>();
				// The description sits in the first rich text view of the stack panel hosted by
				// the window's first widget host.
				var text = ((Nevron.Nov.Layout.NStackPanel)v.ContentView.Subviews.OfType<NNovWidgetHost>().First().Widget).Children.OfType<Nevron.Nov.Text.NRichTextView>().First();
				Assert.Equal("Shore family", v.Title);
				Assert.Contains("creatures of the shore", string.Join("\n", text.Content.Sections.SelectMany(s => s.Blocks).OfType<Nevron.Nov.Text.NParagraph>().Select(q => q.Text)));
			}
			finally { v?.Close(); }
		}

		[Fact]
		public void TheFamiliesChartCountsARemedyInEachOfItsFamilies()
		{
			using Keep keep = new Keep();
			Chapter("Mind");
			Toolbar("Families");
			FrmChart c = Win<FrmChart>();
			try
			{
				var points = c.chartView.Surface.Charts[0].Series[0].DataPoints;
				// Unlike the kingdoms chart, the labels are compared in the chart's own order. A
				// remedy in two families adds to both totals.
				Assert.Equal(new[] { "Meadow family:8", "Shore family:6", "Stone family:4" }, points.Select(p => p.Label + ":" + p.Value));
			}
			finally { c.Close(); }
		}

		[Fact]
		public void TheKingdomsChartOfSearchHitsCountsTheRemediesOfTheHits()
		{
			using Keep keep = new Keep();
			string[] rep = null, mm = null;
			int nPart = ModDeclare.nMMSrchPart;
			try
			{
				// Pass 0 runs item 0 and pass 1 runs item 1 of the sixth menu. Each pass queues
				// its dialog input before Perform opens the dialog, then charts the hits.
				foreach (int item in new[] { 0, 1 })
				{
					// foreach gives each pass its own item variable, so the queued action sees the
					// value of its own pass.
					Later(() =>
					{
						FrmSearch f = (FrmSearch)App.KeyWindow;
						// Only the second pass presses btnPara before the text is entered.
						if (item == 1) f.btnPara.PerformClick(null);
						f.Text1.StringValue = item == 0 ? "anxiety evening" : "alert hunted";
						f.btnOK.PerformClick(null);
					});
					Perform(5, item);
					Toolbar("Kingdoms");
					FrmChart c = Win<FrmChart>();
					string[] points = c.chartView.Surface.Charts[0].Series[0].DataPoints.Select(p => p.Label + ":" + p.Value).ToArray();
					c.Close();
					if (item == 0) rep = points; else mm = points;
				}
				// The repertory hits fall under plants only, and the single materia medica hit
				// falls under animals.
				Assert.Equal(new[] { "Plants:4" }, rep);
				Assert.Equal(new[] { "Animals:1" }, mm);
			}
			finally { ModDeclare.nMMSrchPart = ModDeclare.nMMSearchMethod = nPart; }
		}

		/// <summary>
		/// Selects the entry whose attributed string reads font. The combo box items are attributed
		/// strings, and First throws for a font that is not listed.
		/// </summary>
		static void Choose(NSComboBox c, string font) => c.SelectItem(Enumerable.Range(0, (int)c.Count).First(i => ((Foundation.NSAttributedString)c.GetItemObject(i)).Value == font));

		[Fact]
		public void PreferencesChangeAFontThatIsSavedToVisionIniAndReadBackAtTheNextStart()
		{
			using Keep keep = new Keep();
			// Perform(6, 3) opens the LoginSheet window with the font pickers.
			Perform(6, 3);
			LoginSheet s = Win<LoginSheet>();
			// The three font names and the size are kept so that the finally block can put them
			// back.
			string[] fonts = { s.fp1.StringValue, s.fp2.StringValue, s.fp3.StringValue };
			double size = s.fs1.DoubleValue;
			try
			{
				Assert.Equal("Helvetica-Bold", fonts[0]);
				Choose(s.fp1, "Verdana");
				// Choosing the first font also sets the third picker to the same font.
				Assert.Equal("Verdana", s.fp3.StringValue);
				s.fs1.DoubleValue = size + 2;
				// Clicking the size field after setting it passes the value on, here to ft1.
				s.fs1.PerformClick(null);
				Assert.Equal(size + 2, s.ft1.DoubleValue);
				Button(s, "OK").PerformClick(null);
				Assert.False(s.IsVisible);
				// RunQueued runs the work that OK left queued before the ini is read back.
				Gate.RunQueued();
				// The entry starts with a style, the font name and the size, separated by
				// semicolons. With a size of 12 it starts Name;Verdana;14;.
				Assert.StartsWith("Name;Verdana;" + (size + 2) + ";", new IniFileReader(ModDeclare.sIniFile).GetIniValue("Settings", "Primary Font"));

				// Reloading the ini and reopening the sheet shows the saved values, as a new start
				// would.
				ModMain.LoadIniFile(ModDeclare.sIniFile);
				Perform(6, 3);
				s = Win<LoginSheet>();
				Assert.Equal("Verdana", s.fp1.StringValue);
				Assert.Equal(size + 2, s.fs1.DoubleValue);
			}
			finally
			{
				// By now s refers to the reopened sheet. All three fonts and the size go back, and
				// are saved and reloaded the same way.
				Choose(s.fp1, fonts[0]);
				Choose(s.fp2, fonts[1]);
				Choose(s.fp3, fonts[2]);
				s.fs1.DoubleValue = size;
				Button(s, "OK").PerformClick(null);
				Gate.RunQueued();
				ModMain.LoadIniFile(ModDeclare.sIniFile);
			}
		}

		[Fact]
		public void AColourThemeRecoloursTheMainWindow()
		{
			MainWindow w = Gate.Main;
			// Every file in the colour folder is kept by path with its bytes, and the colour
			// globals are kept as one tuple, since choosing a theme changes both.
			var files = Directory.GetFiles(ModDeclare.sColPath).ToDictionary(f => f, File.ReadAllBytes);
			var colours = (ModDeclare.CTChosenColourTheme, ModDeclare.cRepBackCol, ModDeclare.cMMBackCol, ModDeclare.cRemBackCol, ModDeclare.cTreeBackCol, ModDeclare.cTreeForeCol, ModDeclare.cRepForeCol,
				ModDeclare.cMMForeCol, ModDeclare.cForeColorLeft, ModDeclare.cForeColorRight, ModDeclare.cBackColorLeft, ModDeclare.cBackColorRight, ModDeclare.cDictBackCol);
			try
			{
				Perform(6, 2);
				ThemesSheet s = Win<ThemesSheet>();
				ColourSelector[] rows = All<ColourSelector>(s.ContentView);
				Assert.Equal(ModDeclare.MyColourThemes.Count, rows.Length);
				// MyColourThemes[1] is the theme whose selector row has nTag 2, which is the row
				// clicked next.
				ColourTheme evening = ModDeclare.MyColourThemes[1];
				rows.First(r => r.nTag == 2).MouseDown(null);
				Button(s, "OK").PerformClick(null);
				Assert.False(s.IsVisible);
				// Assert.Same checks that the theme's own colour objects are stored, not equal
				// copies: index 4 for the repertory background, 11 for the title text and 0 for
				// every tab.
				Assert.Same(evening.Colors[4], ModDeclare.cRepBackCol);
				Assert.Same(evening.Colors[11], w.BVTitle.TextColor);
				Assert.All(w.TabView1.Items, t => Assert.Same(evening.Colors[0], t.Color));
			}
			finally
			{
				// Old files get their bytes back, and files created by the theme change are
				// deleted.
				foreach (var f in files) File.WriteAllBytes(f.Key, f.Value);
				foreach (string f in Directory.GetFiles(ModDeclare.sColPath).Except(files.Keys)) File.Delete(f);
				(ModDeclare.CTChosenColourTheme, ModDeclare.cRepBackCol, ModDeclare.cMMBackCol, ModDeclare.cRemBackCol, ModDeclare.cTreeBackCol, ModDeclare.cTreeForeCol, ModDeclare.cRepForeCol,
					ModDeclare.cMMForeCol, ModDeclare.cForeColorLeft, ModDeclare.cForeColorRight, ModDeclare.cBackColorLeft, ModDeclare.cBackColorRight, ModDeclare.cDictBackCol) = colours;
			}
		}

		[Fact]
		public void HelpItemsOpenTheSupportShortcutsAndNewsPages()
		{
			// Reading Gate.Main makes sure the main window exists before its menu is used.
			_ = Gate.Main;
			int n = StandIn.Shown.Count;
			Perform(8, 1);
			Perform(8, 2);
			Perform(8, 5);
			string[] urls = ShownSince(n);
			// Items 1, 2 and 5 of the ninth menu each record one address to open, in that order.
			Assert.Equal(3, urls.Length);
			Assert.Equal("open url: https://support.galrovex.example/", urls[0]);
			Assert.EndsWith("/macshortcuts.html", urls[1]);
			Assert.Equal("open url: https://news.galrovex.example/latest.html", urls[2]);
		}

		[Fact]
		public void BuyAndRegisterOpenTheShopAndRegistrationPages()
		{
			_ = Gate.Main;
			int n = StandIn.Shown.Count;
			Perform(8, 3);
			Perform(8, 4);
			Assert.Equal(new[] { "open url: https://shop.galrovex.example/", "open url: https://register.galrovex.example/" }, ShownSince(n));
		}

		[Fact]
		public void AboutShowsTheVersionAndCopiesTheDetails()
		{
			_ = Gate.Main;
			string[] texts = null;
			// Captured in the queued action, which copies the details to the general pasteboard
			// before closing the window.
			Later(() =>
			{
				frmAbout w = Win<frmAbout>();
				texts = All<NSTextField>(w.ContentView).Select(t => t.StringValue).ToArray();
				Button(w, "Copy").PerformClick(null);
				Button(w, "Close").PerformClick(null);
			});
			Perform(8, 12);
			try
			{
				Assert.Contains(texts, t => t.StartsWith("Version "));
				// The details are read back as plain UTF-8 text; they hold the version and this
				// machine's processor count.
				string copied = NSPasteboard.GeneralPasteboard.GetStringForType("public.utf8-plain-text");
				Assert.StartsWith("Version ", copied);
				Assert.Contains("Processors: " + Environment.ProcessorCount, copied);
			}
			finally { NSPasteboard.GeneralPasteboard.ClearContents(); }
		}

		[Fact]
		public void AMediaFileAttachedToARubricIsShownAndRemoved()
		{
			using Keep keep = new Keep();
			Chapter("Mind");
			MainWindow w = Gate.Main;
			Rubric r = w.lRubric[1];
			// The media file is named after the rubric's lOrdRef padded to nine digits. For
			// example, lOrdRef 1203005 gives Media/r001203005.png under sDocPath.
			string media = ModDeclare.sDocPath + "Media/r" + r.lOrdRef.ToString().PadLeft(9, '0') + ".png";
			string picture = Path.Combine(Gate.Home, "picture.png");
			// A copy of a sample picture outside the program's folders serves as the file the user
			// picks.
			File.Copy(ModDeclare.sLibPath + "media/p0000001.png", picture, true);
			// The ini text is kept, or an empty string when there is no ini, because Add stores
			// the panel's folder in it.
			string ini = File.Exists(ModDeclare.sIniFile) ? File.ReadAllText(ModDeclare.sIniFile) : "";
			try
			{
				// The panel answer is queued before the first Add, which copies the picture to the
				// media path.
				StandIn.PanelAnswers.Enqueue(picture);
				RubricMenu(1, "Multimedia > Add");
				Assert.True(File.Exists(media));
				// The panel's folder is stored; the next Add's panel starts there and, cancelled, stores it again.
				RubricMenu(1, "Multimedia > Add");
				Assert.Equal(Path.GetDirectoryName(picture), new IniFileReader(ModDeclare.sIniFile).GetIniValue("Settings", "MM Folder"));

				NSImage shown = null;
				// The queued action reads the image window and closes it once Show opens it.
				Later(() => { FrmImage f = Win<FrmImage>(); shown = f.imgRemedy.Image; f.Close(); });
				RubricMenu(1, "Multimedia > Show");
				Assert.NotNull(shown);

				// 1000 is NSAlert's first-button return, which answers the delete confirmation.
				StandIn.AlertAnswers.Enqueue(1000);
				RubricMenu(1, "Multimedia > Delete");
				Assert.False(File.Exists(media));
			}
			finally
			{
				if (File.Exists(media)) File.Delete(media);
				// Puts back the ini text and reloads it, undoing the stored folder.
				File.WriteAllText(ModDeclare.sIniFile, ini);
				ModMain.LoadIniFile(ModDeclare.sIniFile);
			}
		}

		[Fact]
		public void TheAuthorsItemOpensTheOptionsWhoseExpertWeightingIsSaved()
		{
			using Keep keep = new Keep();
			Chapter("Mind");
			double old = ModDeclare.g_sngExpWt;
			string[] authors = null;
			bool authorsShown = false;
			Later(() =>
			{
				FrmOptions f = Win<FrmOptions>();
				// The Authors item opens the options window already on its Authors page, with
				// svAu1 shown.
				authorsShown = !f.svAu1.Hidden && f.tb.Selected.Label == "Authors";
				var t = (NSTableView)f.svAu1.DocumentView;
				// Author names come from the first text field in column 1 of each table row.
				authors = Enumerable.Range(0, (int)t.RowCount).Select(i => All<NSTextField>(t.GetView(1, i, false))[0].StringValue).ToArray();
				// Setting the first stepper of pnlExpert to 2.5 and pressing OK stores 2.5 in
				// g_sngExpWt and under Expert/Weighting in the ini.
				All<NSStepper>(f.pnlExpert)[0].FloatValue = 2.5f;
				Button(f, "OK").PerformClick(null);
			});
			try
			{
				RubricMenu(1, "Authors");
				Assert.True(authorsShown);
				Assert.Equal(new[] { "A. Sample", "B. Example", "C. Placeholder" }, authors);
				// Compared to three decimal places because the stored weight is a float.
				Assert.Equal(2.5, ModDeclare.g_sngExpWt, 3);
				Assert.Equal("2.5", new IniFileReader(ModDeclare.sIniFile).GetIniValue("Expert", "Weighting"));
			}
			finally
			{
				ModDeclare.g_sngExpWt = (nfloat)old;
				ModMain.SetFloatValue("Expert", "Weighting", (float)old, ModDeclare.sIniFile);
			}
		}

		[Fact]
		public void RestoreInTheOptionsBringsBackTheDefaultSettings()
		{
			using Keep keep = new Keep();
			Chapter("Mind");
			string def = ModDeclare.sDocPath + "VisionDefault.ini";
			// The current ini is copied to VisionDefault.ini, which Restore reads. File.Copy
			// throws if that file already exists.
			if (File.Exists(ModDeclare.sIniFile)) File.Copy(ModDeclare.sIniFile, def);
			// Only the copy has the repertory order switched off, so a false bRepOrder can come
			// only from Restore.
			ModMain.SetBoolValue("Settings", "Use Repertories Original Book Order", "False", def);
			Later(() =>
			{
				FrmOptions f = Win<FrmOptions>();
				Button(f, "Restore").PerformClick(null);
				// Cancel after Restore still leaves the restored setting in place, as the
				// assertion below shows.
				Button(f, "Cancel").PerformClick(null);
			});
			try
			{
				RubricMenu(1, "Authors");
				Assert.False(ModDeclare.bRepOrder);
			}
			finally
			{
				File.Delete(def);
				ModMain.LoadIniFile(ModDeclare.sIniFile);
				// The real ini and the settings derived from it are loaded again.
				ModMain.LoadSettings();
			}
		}

		[Fact]
		public void RefreshingTheLicenceIsRefusedWithTheProgramsMessage()
		{
			_ = Gate.Main;
			int n = StandIn.Shown.Count;
			Perform(8, 8);
			// Exactly one entry is recorded, and it holds the refusal text.
			Assert.Contains("the license cannot be refreshed", Assert.Single(ShownSince(n)));
		}

		[Fact]
		public void DeactivatingANeverActivatedLicenceDoesNothing()
		{
			_ = Gate.Main;
			int n = StandIn.Shown.Count;
			Perform(8, 9);
			// Nothing is recorded when the licence was never activated.
			Assert.Empty(ShownSince(n));
		}

		/// <summary>
		/// Appends one character at a time and calls TextDidChange after each one, as a keystroke
		/// would, so a handler that reacts to every change sees each letter.
		/// </summary>
		static void Type(NSTextField f, string s)
		{
			foreach (char c in s)
			{
				f.StringValue += c;
				f.TextDidChange(null);
			}
		}

		[Fact]
		public void AStartUpPasswordIsAskedForAtTheNextStartWhichAWrongOneDoesNotPassAndTheRightOneOpens()
		{
			// SetPassword writes the password to the ini before the restart, and the finally block
			// clears it again.
			StartTests.SetPassword("open sesame");
			try
			{
				// The password is kept under the Standard font style key and never as plain text.
				string stored = new IniFileReader(ModDeclare.sIniFile).GetIniValue("Settings", "Standard font style");
				Assert.False(string.IsNullOrEmpty(stored));
				Assert.DoesNotContain("sesame", stored);

				int n = StandIn.Shown.Count;
				bool refused = false;
				string masked = null;
				// Restart hands the login window to this action. The main window is only checked
				// after the right password has been entered.
				StartTests.Restart(l =>
				{
					// Backspace in the still empty field.
					l.label1.TextDidChange(null);
					Type(l.label1, "open sesam");
					l.bOK.PerformClick(null);
					// A wrong password leaves the login window open with boolOK false.
					refused = l.IsVisible && !l.boolOK;
					l.label1.StringValue = "";
					l.label1.TextDidChange(null);
					// The missing letter typed in the middle, after the sixth star.
					Type(l.label1, "open ssame");
					// The field holds one star for each of the ten letters typed. Setting a
					// visible e after six stars stands for an e typed between open s and same,
					// giving open sesame in eleven characters.
					l.label1.StringValue = "●●●●●●e●●●●";
					l.label1.TextDidChange(null);
					masked = l.label1.StringValue;
					l.bOK.PerformClick(null);
				});
				Assert.True(refused);
				Assert.True(Gate.Main.IsVisible);
				Assert.True(Gate.Main.vwBookView.RowCount > 0);
				// Once the inserted letter is taken in, the field again shows only stars, one per
				// character.
				Assert.Equal(new string('●', 11), masked);
				// The wrong attempt recorded the incorrect-password alert.
				Assert.Contains("alert: Incorrect password | ", ShownSince(n));
			}
			finally
			{
				StartTests.SetPassword("");
				ModMain.LoadIniFile(ModDeclare.sIniFile);
			}
		}

		[Fact]
		public void APasswordWhoseRetypeDiffersIsRefusedAndNotStored()
		{
			_ = Gate.Main;
			int n = StandIn.Shown.Count;
			bool open = false;
			Later(() =>
			{
				frmPassword p = Win<frmPassword>();
				p.label1.StringValue = "one";
				// The retype differs only in case, which counts as a mismatch.
				p.label3.StringValue = "One";
				p.bOK.PerformClick(null);
				// After the mismatch the password window stays open until Cancel is pressed.
				open = p.IsVisible;
				p.bCancel.PerformClick(null);
			});
			Perform(8, 10);
			Assert.True(open);
			// Only the password window and the mismatch alert are recorded, in that order.
			Assert.Equal(new[] { "window: Password", "alert: Incorrect password | " }, ShownSince(n));
			// Nothing is stored under the ini key that holds the password.
			Assert.True(string.IsNullOrEmpty(new IniFileReader(ModDeclare.sIniFile).GetIniValue("Settings", "Standard font style")));
		}
	}
}
