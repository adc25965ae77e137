/*
 * Tests user rubrics, user remedies and authors, and My Repertory by driving the main window's
 * menus, rubric view and dialogs on chapter 1201. The constructor opens a book and loads that
 * chapter, and Dispose deletes the files the tests write, restores the ModUser arrays and reloads
 * the chapter, so each test starts from the book's own data. A dialog opened by a menu call is
 * scripted by scheduling an action with Later before that call, so the action runs once the dialog
 * is the key window. Alert answers are queued in StandIn.AlertAnswers before the step that raises
 * the alert, and the alert texts are read back from StandIn.Shown.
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
	// User rubrics, user remedies and authors, My Repertory, on the sample chapter Mind (1201).
	public class UserRubricTests : IDisposable
	{
		readonly MainWindow w;
		/// <summary>
		/// Field initializers run before the constructor, so these hold the user remedy and author
		/// arrays as they were before the test; Dispose puts them back.
		/// </summary>
		readonly ModUser.UserRemedy[] uRem = ModUser.aURem;
		readonly ModUser.UserAuthor[] uAuth = ModUser.aUAuth;
		/// <summary>
		/// Return codes for an alert's first and second buttons, as nint, in the form that is
		/// queued as an alert answer.
		/// </summary>
		static readonly nint Yes = (nint)(long)NSAlertButtonReturn.First, No = (nint)(long)NSAlertButtonReturn.Second;

		public UserRubricTests()
		{
			w = Gate.Main;
			// Performs the first item of the submenu at menu index 3, before the chapter is
			// chosen.
			w.Menu.ItemAt(3).Submenu.PerformActionForItem(0);
			BookListView bv = w.vwBookView;
			// First throws if no row's BookChap has ChapCode 1201, so a missing sample chapter
			// fails here.
			bv.SelectRow(Enumerable.Range(0, (int)bv.RowCount).First(r => ((BookChap)bv.ItemAtRow(r)).ChapCode == 1201), false);
			w.LoadOVData(bv);
			// Emptied so each test's assertions see only the alerts that test raised.
			StandIn.Shown.Clear();
		}

		public void Dispose()
		{
			// Drops answers a test queued but did not use, so they cannot answer the next test's
			// alerts.
			StandIn.AlertAnswers.Clear();
			string doc = ModDeclare.sDocPath;
			// The files these tests can write, deleted before the reload below so the chapter
			// comes back as the book has it.
			foreach (string f in new[] { "USER/UserSym01201.bin", "Remedies.dat", "Author.dat", "Data/SYM00038.bin", "Data/SDL00038.bin" })
				if (File.Exists(doc + f))
					File.Delete(doc + f);
			ModUser.aURem = uRem;
			ModUser.aUAuth = uAuth;
			w.LoadOVData(w.vwBookView);
			// Click with Control adds to the highlighted rubrics, so highlights left here would
			// carry into the next test.
			foreach (Rubric r in w.lRubric)
				r.bHighlight = false;
		}

		/// <summary>
		/// The action runs on the main thread only after the current code yields to the run loop,
		/// which is why it is scheduled before the call that opens a modal window.
		/// </summary>
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		/// <summary>
		/// The cast throws if a different window is key, so this also checks which window opened.
		/// </summary>
		static T Key<T>() where T : NSWindow => (T)NSApplication.SharedApplication.KeyWindow;
		/// <summary>
		/// Searches only the direct subviews of the content view and takes the first button with
		/// that title.
		/// </summary>
		static void Press(NSWindow win, string title) => win.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == title).PerformClick(null);
		void Menu(int item) => w.Menu.ItemAt(2).Submenu.PerformActionForItem(item);
		/// <summary>
		/// Returns null when no rubric has this text; Row returns -1 in that case.
		/// </summary>
		Rubric Shown(string text) => w.lRubric.FirstOrDefault(r => r.sRubric == text);
		int Row(string text) => Array.FindIndex(w.lRubric, r => r.sRubric == text);

		// A click on the rubric's line in the rubric view (Control adds it to the highlighted ones).
		void Click(string rubric, NSEventModifierMask keys = 0)
		{
			// Drawing fills rdv.lc with the current rectangle of each rubric, which the lookup
			// below needs.
			w.rdv.Display();
			RubricRect c = w.rdv.lc.First(x => x.NRubric == Row(rubric));
			// A point 2 points inside the rectangle's left edge at half its height, converted to
			// window coordinates (null target).
			CGPoint p = w.rdv.ConvertPointToView(new CGPoint(c.RLocation.X + 2, c.RLocation.Y + c.RLocation.Height / 2), null);
			// Only a mouse-up event is sent.
			w.rdv.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, p, keys, 0, w.WindowNumber, null, 0, 1, 1));
		}

		// Edit > Edit User Rubric on the highlighted rubric, doing `act` in the rubric window, then Save rubric.
		void EditRubric(string rubric, Action<FrmUserRubric> act)
		{
			Click(rubric);
			// Scheduled before Menu(18) so the rubric window already exists and is key when the
			// action runs.
			Later(() =>
			{
				FrmUserRubric f = Key<FrmUserRubric>();
				act(f);
				f.btnSaveRubric.PerformClick(null);
			});
			Menu(18);
		}

		static Rubric[] MyRepertory()
		{
			Rubric[] a = new Rubric[0];
			// My Repertory is book 38 (its files are SYM00038 and SDL00038); RepReader fills the
			// empty array it gets by reference.
			ModMain.RepReader(38, ref a);
			return a;
		}

		// Edit > Add User Rubric after the highlighted rubric, confirmed, with the new text saved.
		void Insert(string after, string text)
		{
			Click(after);
			// Answers the alert that confirms inserting a new rubric.
			StandIn.AlertAnswers.Enqueue(Yes);
			Later(() =>
			{
				FrmUserRubric f = Key<FrmUserRubric>();
				f.TextBox1.StringValue = text;
				f.btnSaveRubric.PerformClick(null);
			});
			Menu(17);
		}

		[Fact]
		public void ANewUserRubricIsInsertedAfterTheHighlightedOne()
		{
			Insert("Anxiety; evening", "Anxiety; evening; alone");
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: You are about to insert a new rubric") && s.Contains("Anxiety; evening"));
			// The new rubric must follow the highlighted one directly.
			Assert.Equal(Row("Anxiety; evening") + 1, Row("Anxiety; evening; alone"));
			Assert.Equal(8, w.lRubric.Length);
			Assert.True(File.Exists(ModDeclare.sDocPath + "USER/UserSym01201.bin"));

			// Closing the changed rubric window with its close button asks to save; Yes stores it.
			Click("Anxiety; evening; alone");
			Later(() =>
			{
				FrmUserRubric f = Key<FrmUserRubric>();
				// Adds book remedies 7 and 9 from the remedies list, saving each in its edit
				// window.
				foreach (int n in new[] { 7, 9 })
				{
					f.LBRemedies.SelectRow(f.lb1.Rx.FindIndex(r => r.ICodeRem == n), false);
					f.Button5.PerformClick(null);
					Press(Key<UserRemEdit>(), "Save");
				}
				// Codes in the rubric's own list carry the grade above 10000, so % 10000 finds
				// remedy 7 at any grade.
				f.ListView1.SelectRow(f.lv.Rx.FindIndex(r => r.ICodeRem % 10000 == 7), false);
				// The first Yes confirms removing remedy 7; the second answers the save question
				// asked on closing.
				StandIn.AlertAnswers.Enqueue(Yes);
				f.Button7.PerformClick(null);
				StandIn.AlertAnswers.Enqueue(Yes);
				f.PerformClose(null);
			});
			Menu(18);
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: Do you want to save your changes?"));
			// Of the two added remedies only 9 is left once 7 is removed.
			Assert.Equal(new[] { 9 }, Shown("Anxiety; evening; alone").oRem.Select(r => r.ICodeRem % 10000));
		}

		[Fact]
		public void AnEditedRubricReplacesTheBooksAndResettingTheChapterBringsItBack()
		{
			EditRubric("Cheerfulness; in company", f => f.TextBox1.StringValue = "Cheerfulness; in good company");
			// The edited text stays at row 5, in place of the old one.
			Assert.Equal(5, Row("Cheerfulness; in good company"));
			Assert.Null(Shown("Cheerfulness; in company"));

			Click("Cheerfulness; in good company");
			// Yes confirms the reset done by Button13.
			StandIn.AlertAnswers.Enqueue(Yes);
			Later(() => Key<FrmUserRubric>().Button13.PerformClick(null));
			Menu(18);
			Assert.Equal(5, Row("Cheerfulness; in company"));
			// The reset deletes the chapter's user rubric file.
			Assert.False(File.Exists(ModDeclare.sDocPath + "USER/UserSym01201.bin"));
		}

		[Fact]
		public void AUserRemedyAddedInTheRubricWindowCanBeGivenToTheRubric()
		{
			EditRubric("Cheerfulness", f =>
			{
				// Button3 opens the dialog for a new user remedy; its OK puts the remedy in lb2.
				f.Button3.PerformClick(null);
				UserRemedy u = Key<UserRemedy>();
				u.TextBox1.StringValue = "Zeta";
				u.TextBox2.StringValue = "Zeta longa";
				u.TextBox3.StringValue = "Zeta plant";
				Press(u, "OK");
				Assert.Equal("Zeta", Assert.Single(f.lb2.Rx).SRem);
				f.LBUserRem.SelectRow(0, false);
				f.Button5.PerformClick(null);
				UserRemEdit e = Key<UserRemEdit>();
				Assert.Equal("Zeta", e.Label1.StringValue);
				Press(e, "Save");
			});
			Remedy z = Shown("Cheerfulness").oRem.Single(r => r.SRem == "Zeta");
			// 19000 splits as 1 × 10000 + 9000 under the same grade-times-10000 coding as 30002
			// below.
			Assert.Equal(19000, z.ICodeRem);
			Assert.True(File.Exists(ModDeclare.sDocPath + "Remedies.dat"));

			// On the chart, the family window of the user remedy (no row in Remedies) opens empty.
			using Clips kept = new Clips();
			// Emptying every clipboard leaves the one highlighted rubric as the only one taken to
			// the chart.
			foreach (FrmClipController c in ModDeclare.cClipform.Values) c.aRubric = new CBRubric[0];
			Shown("Cheerfulness").bHighlight = true;
			w.tb.Subviews.OfType<NSButton>().First(b => b.Title == "Take to CB").PerformClick(null);
			w.tb.Subviews.OfType<NSButton>().First(b => b.Title == "Repertorise").PerformClick(null);
			FrmRepChart chart = ModDeclare.cRepertForm[0].Window;
			string[] groups = null;
			Later(() =>
			{
				NSWindow f = Key<frmFamily>();
				groups = f.ContentView.Subviews.OfType<NSButton>().Where(b => !b.Hidden).Select(b => b.Title).ToArray();
				Press(f, "Close");
			});
			// The entry picked from the menu that the Command-click below raises.
			StandIn.MenuAnswers.Enqueue("Family members");
			chart.vwRemedies.Subviews.OfType<RCRemVertView>().First(v => v.rRem.SRem == "Zeta").MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, new CGPoint(), NSEventModifierMask.CommandKeyMask, 0, chart.WindowNumber, null, 0, 1, 1));
			// Only Close is visible, so the window shows no family group for this remedy.
			Assert.Equal(new[] { "Close" }, groups);
		}

		[Fact]
		public void AUserAuthorAddedInTheRubricWindowIsTheSourceOfAnAddedRemedy()
		{
			EditRubric("Cheerfulness", f =>
			{
				// With no remedy selected the add button does nothing.
				f.Button5.PerformClick(null);
				// The key window is still the rubric window, so no edit window opened.
				Assert.Same(f, Key<NSWindow>());
				f.Button4.PerformClick(null);
				UserAuthor a = Key<UserAuthor>();
				a.TextBox1.StringValue = "D. Mine";
				Press(a, "OK");
				Assert.Equal("D. Mine", Assert.Single(f.lb3.Rx).SRem);
				f.LBUserAuth.SelectRow(0, false);
				// Both an author and a remedy are selected; the edit window then proposes that
				// author.
				f.LBRemedies.SelectRow(f.lb1.Rx.FindIndex(r => r.ICodeRem == 9), false);
				f.Button5.PerformClick(null);
				UserRemEdit e = Key<UserRemEdit>();
				Assert.Equal("D. Mine", e.CbAuthor.StringValue);
				Press(e, "Save");
				// A new author sorting after the user author is offered for the authors list.
				f.LBRemedies.SelectRow(f.lb1.Rx.FindIndex(r => r.ICodeRem == 7), false);
				f.Button5.PerformClick(null);
				e = Key<UserRemEdit>();
				e.CbAuthor.StringValue = "E. Newcomer";
				// No declines adding the new author name.
				StandIn.AlertAnswers.Enqueue(No);
				Press(e, "Save");
			});
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: E. Newcomer") && s.Contains("Do you want to add this name to the Authors list?"));
			Remedy iota = Shown("Cheerfulness").oRem.Single(r => r.ICodeRem % 10000 == 9);
			// The remedy added with the user author selected has 9000 as its source code.
			Assert.Equal(9000, iota.ICodeSrc);
			Assert.True(File.Exists(ModDeclare.sDocPath + "Author.dat"));
		}

		[Fact]
		public void GradeAndAuthorOfARemedyChangeInTheRubric()
		{
			EditRubric("Anxiety", f =>
			{
				f.ListView1.SelectRow(f.lv.Rx.FindIndex(r => r.ICodeRem % 10000 == 2), false);
				// Button6 edits the selected remedy of the rubric, starting from its stored grade
				// and author.
				f.Button6.PerformClick(null);
				UserRemEdit e = Key<UserRemEdit>();
				Assert.Equal(2, e.NUD1.IntValue);
				Assert.Equal("B. Example", e.CbAuthor.StringValue);
				// Revert brings back the stored grade and author.
				e.NUD1.IntValue = 1;
				e.CbAuthor.StringValue = "A. Sample";
				Press(e, "Revert");
				Assert.Equal(2, e.NUD1.IntValue);
				Assert.Equal("B. Example", e.CbAuthor.StringValue);
				e.NUD1.IntValue = 3;
				// Clicking the grade control copies its value into tfGrade.
				e.NUD1.PerformClick(null);
				Assert.Equal(3, e.tfGrade.IntValue);
				e.CbAuthor.StringValue = "C. Placeholder";
				Press(e, "Save");
			});
			Remedy borf = Shown("Anxiety").oRem.Single(r => r.ICodeRem % 10000 == 2);
			// 30002 is grade 3 × 10000 plus remedy 2.
			Assert.Equal(30002, borf.ICodeRem);
			Assert.Equal(3, borf.ICodeSrc);
			// Editing changes the remedy in place; the count stays 4.
			Assert.Equal(4, Shown("Anxiety").oRem.Count);
		}

		[Fact]
		public void TwoHighlightedRubricsAreCopiedToMyRepertoryWithTheirRemedies()
		{
			Click("Anxiety; evening");
			// Control adds Restlessness to the highlighted rubrics, so both are copied at once.
			Click("Restlessness", NSEventModifierMask.ControlKeyMask);
			// Yes answers the alert raised for several highlighted rubrics.
			StandIn.AlertAnswers.Enqueue(Yes);
			Menu(13);
			Assert.Contains("alert: You have highlighted several rubrics. Do you really want to copy all of them to My Repertory? | ", StandIn.Shown);
			Rubric[] a = MyRepertory();
			Remedy[] x = new Remedy[0];
			ModMain.RemReader(38, ref x, true);
			// The two copies come after a[0].
			Assert.Equal(3, a.Length);
			Assert.StartsWith("MIND Anxiety; evening", a[1].sRubric);
			Assert.StartsWith("MIND Restlessness", a[2].sRubric);
			// iNumRem / 8 is the rubric's first index in the remedy array and lCrossRef its remedy
			// count; 20001 and 10004 are remedy 1 at grade 2 and remedy 4 at grade 1.
			Assert.Equal(new[] { 20001, 10004 }, x.Skip(a[1].iNumRem / 8).Take(a[1].lCrossRef).Select(r => r.ICodeRem));
			Assert.Equal(new[] { 30003, 20005, 10009, 10010 }, x.Skip(a[2].iNumRem / 8).Take(a[2].lCrossRef).Select(r => r.ICodeRem));
			Assert.True(File.Exists(ModDeclare.sDocPath + "Data/SYM00038.bin"));
		}

		// Two My Repertory rubrics on a clipboard; two more copied at once sort between them.
		[Fact]
		public void MyRepertoryRubricsOnAClipboardStayOnItWhenMoreRubricsAreCopiedBetweenThem()
		{
			// The clipboard entries present before the test, restored in the finally block.
			List<CBNums> onClip = new List<CBNums>(ModDeclare.anRubrictoClip);
			using Clips kept = new Clips();
			try
			{
				Click("Anxiety; evening");
				Click("Restlessness", NSEventModifierMask.ControlKeyMask);
				StandIn.AlertAnswers.Enqueue(Yes);
				Menu(13);
				// My Repertory has no row in the sample book tree; it is shown as its row would show it.
				w.LoadData(38);
				foreach (Rubric r in w.lRubric)
					r.bHighlight = r.sRubric.Length > 0;
				w.tb.Subviews.OfType<NSButton>().First(b => b.Title == "Take to CB").PerformClick(null);
				w.LoadOVData(w.vwBookView);
				Click("Anxiety");
				Click("Cheerfulness", NSEventModifierMask.ControlKeyMask);
				StandIn.AlertAnswers.Enqueue(Yes);
				Menu(13);
				Rubric[] a = MyRepertory();
				Assert.Equal(5, a.Length);
				// The entries appended to the clipboard list must still find, by lOrdRef, the
				// first two rubrics, now at a[2] and a[4] after Anxiety and Cheerfulness sorted in
				// before them.
				Assert.Equal(new[] { a[2].sRubric, a[4].sRubric }, ModDeclare.anRubrictoClip.Skip(onClip.Count).Select(c => a.FirstOrDefault(r => r.lOrdRef == c.lOrdRef)?.sRubric));
				Assert.StartsWith("MIND Anxiety; evening", a[2].sRubric);
				Assert.StartsWith("MIND Restlessness", a[4].sRubric);
			}
			finally
			{
				ModDeclare.anRubrictoClip.Clear();
				ModDeclare.anRubrictoClip.AddRange(onClip);
			}
		}

		[Fact]
		public void OneHighlightedRubricOpensTheMyRepertoryWindowWhereGradesAndTextAreSet()
		{
			Click("Restlessness");
			Later(() =>
			{
				frmMyRepertory f = Key<frmMyRepertory>();
				Assert.StartsWith("MIND Restlessness", f.txtRubric.StringValue);
				// Each selected remedy as lower-case name and grade.
				Assert.Equal(new[] { "cerv:3", "echo:2", "iota:1", "kapp:1" }, f.dsSelRemedy.XRL.Select(r => r.SName.ToLower() + ":" + r.NCount));
				f.lstSelRemedy.SelectRow(1, false);
				// Changes the grade of row 1, echo, from 2 to 4.
				f.stGrade.IntValue = 4;
				f.stGrade.PerformClick(null);
				f.txtRubric.StringValue = "Restlessness; mine";
				Press(f, "Save");
			});
			Menu(14);
			Rubric r = MyRepertory()[1];
			Remedy[] x = new Remedy[0];
			ModMain.RemReader(38, ref x, true);
			Assert.Equal("Restlessness; mine", r.sRubric);
			// 40005 is remedy 5, the earlier 20005, at the new grade 4.
			Assert.Contains(40005, x.Skip(r.iNumRem / 8).Take(r.lCrossRef).Select(m => m.ICodeRem));
		}

		[Fact]
		public void MyRepertoryRefusesNoHighlightedRubricAnEmptyTextAndACancelledCopy()
		{
			Menu(13);
			Assert.Contains("alert: No rubric selected. | ", StandIn.Shown);

			Click("Anxiety");
			Later(() =>
			{
				frmMyRepertory f = Key<frmMyRepertory>();
				// Text of only a space is refused: Save leaves the window open.
				f.txtRubric.StringValue = " ";
				Press(f, "Save");
				Assert.True(f.IsVisible);
				Press(f, "Cancel");
			});
			Menu(14);
			// By the end of this step the alert for no selected rubric has been shown twice.
			Assert.Equal(2, StandIn.Shown.Count(s => s == "alert: No rubric selected. | "));

			Click("Anxiety");
			Click("Cheerfulness", NSEventModifierMask.ControlKeyMask);
			// No cancels copying several rubrics, so My Repertory stays empty.
			StandIn.AlertAnswers.Enqueue(No);
			Menu(13);
			Assert.Empty(MyRepertory());
		}

		// With a user rubric inserted above, the rubric's own book record still decides what is preexisting.
		[Fact]
		public void ARemedyOfTheBookCannotBeRemovedButOneTheUserAddedCan()
		{
			Insert("Anxiety", "Anxiety; alone");
			EditRubric("Anxiety; evening", f =>
			{
				f.LBRemedies.SelectRow(f.lb1.Rx.FindIndex(r => r.ICodeRem == 7), false);
				f.Button5.PerformClick(null);
				Press(Key<UserRemEdit>(), "Save");
				// The rubric's two book remedies plus the added remedy 7.
				Assert.Equal(3, f.lv.Rx.Count);
				f.ListView1.SelectRow(f.lv.Rx.FindIndex(r => r.ICodeRem % 10000 == 1), false);
				f.Button7.PerformClick(null);
				// Remedy 1 comes from the book record and is refused.
				Assert.Contains("alert: You can't remove a preexisting remedy from this rubric. | Remove remedy", StandIn.Shown);
				StandIn.AlertAnswers.Enqueue(Yes);
				f.ListView1.SelectRow(f.lv.Rx.FindIndex(r => r.ICodeRem % 10000 == 7), false);
				f.Button7.PerformClick(null);
			});
			// Only the user-added remedy 7 is gone.
			Assert.Equal(new[] { 1, 4 }, Shown("Anxiety; evening").oRem.Select(r => r.ICodeRem % 10000).OrderBy(n => n));
		}

		// An old Windows user chapter: a rubric added after "Anxiety; evening" (old UserSym layout)
		// with two drugs in short records (UserSDL).
		void OldUserChapter(long ordRef)
		{
			string user = ModDeclare.sDocPath + "USER/";
			Directory.CreateDirectory(user);
			// Old rubric record: the rubric's lOrdRef as a uint, the text as a length-prefixed
			// string in ModDeclare.fEncU, then 16 zero ints.
			using (BinaryWriter b = new BinaryWriter(File.Create(user + "UserSym01201.bin"), ModDeclare.fEncU))
			{
				b.Write((uint)ordRef);
				b.Write("Anxiety; evening; in bed");
				for (int i = 0; i < 16; i++)
					b.Write(0);
			}
			// Old remedy records: a long lOrdRef, the remedy code and the int 1, 16 bytes each.
			using (BinaryWriter b = new BinaryWriter(File.Create(user + "UserSDL01201.bin")))
				foreach (int rem in new[] { 20007, 10009 })
				{
					b.Write(ordRef);
					b.Write(rem);
					b.Write(1);
				}
		}

		[Fact]
		public void AnOldWindowsUserChapterIsConvertedWithItsRemediesOnceItsFilesCanBeKeptInUserWin()
		{
			string doc = ModDeclare.sDocPath, sym = doc + "USER/UserSym01201.bin", sdl = doc + "USER/UserSDL01201.bin";
			try
			{
				OldUserChapter(Shown("Anxiety; evening").lOrdRef);
				byte[] oldSym = File.ReadAllBytes(sym), oldSdl = File.ReadAllBytes(sdl);
				// A file named UserWin stands where the folder for the old files would go.
				File.WriteAllText(doc + "UserWin", "");
				w.LoadOVData(w.vwBookView);
				Assert.Equal(oldSym, File.ReadAllBytes(sym));
				Assert.Equal(oldSdl, File.ReadAllBytes(sdl));

				File.Delete(doc + "UserWin");
				// With the file gone the reload converts the chapter: the rubric and its two
				// remedies appear, the old remedy file is removed and both files are copied into
				// UserWin.
				w.LoadOVData(w.vwBookView);
				Assert.Equal(new[] { 20007, 10009 }, Shown("Anxiety; evening; in bed").oRem.Select(r => r.ICodeRem));
				Assert.Equal(Row("Anxiety; evening") + 1, Row("Anxiety; evening; in bed"));
				Assert.False(File.Exists(sdl));
				Assert.Equal(oldSym, File.ReadAllBytes(doc + "UserWin/UserSym01201.bin"));
				Assert.Equal(oldSdl, File.ReadAllBytes(doc + "UserWin/UserSDL01201.bin"));
			}
			finally
			{
				// File.Delete does not throw when the file is absent.
				File.Delete(sdl);
				// UserWin may be left as the file or as the folder, depending on where the test
				// stopped.
				if (File.Exists(doc + "UserWin"))
					File.Delete(doc + "UserWin");
				else if (Directory.Exists(doc + "UserWin"))
					Directory.Delete(doc + "UserWin", true);
			}
		}

		[Fact]
		public void DiscardRubricDeletesAnInsertedRubric()
		{
			Insert("Anxiety; morning", "Anxiety; morning; waking");
			// Inserted after the first user rubric, which both depend on.
			Insert("Anxiety; morning; waking", "Anxiety; morning; rising");
			Assert.NotNull(Shown("Anxiety; morning; waking"));

			Click("Anxiety; morning; waking");
			StandIn.AlertAnswers.Enqueue(Yes);
			// Button12 discards the highlighted user rubric after the queued Yes.
			Later(() => Key<FrmUserRubric>().Button12.PerformClick(null));
			Menu(18);
			Assert.Null(Shown("Anxiety; morning; waking"));
			// Another rubric added after the same one of the book stays.
			Assert.Equal(Row("Anxiety; morning") + 1, Row("Anxiety; morning; rising"));
			Assert.Equal(8, w.lRubric.Length);
		}

		[Fact]
		public void KnownRemediesAndAuthorsAndAnEmptyAbbreviationAreRefused()
		{
			Click("Anxiety");
			Later(() =>
			{
				FrmUserRubric f = Key<FrmUserRubric>();
				f.Button3.PerformClick(null);
				UserRemedy u = Key<UserRemedy>();
				// OK with an empty abbreviation raises the alert checked below; the dialog stays
				// open for the next try.
				Press(u, "OK");
				// An abbreviation that already exists is refused.
				u.TextBox1.StringValue = "Gamm";
				Press(u, "OK");
				f.Button4.PerformClick(null);
				UserAuthor a = Key<UserAuthor>();
				// An author already in the list is refused too.
				a.TextBox1.StringValue = "A. Sample";
				Press(a, "OK");
				Assert.Empty(f.lb2.Rx);
				Assert.Empty(f.lb3.Rx);
				f.Button2.PerformClick(null);
			});
			Menu(18);
			Assert.Contains("alert: You must type an abbreviation for this remedy | ", StandIn.Shown);
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: Remedy already exists.Gamm"));
			Assert.Contains(StandIn.Shown, s => s.StartsWith("alert: Author already exists.1; A. Sample"));
			// Nothing was accepted, so neither data file is written.
			Assert.False(File.Exists(ModDeclare.sDocPath + "Remedies.dat") || File.Exists(ModDeclare.sDocPath + "Author.dat"));
		}
	}
}
