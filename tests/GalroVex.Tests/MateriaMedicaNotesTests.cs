/*
 * Exercises the materia medica side of the main window: showing sample chapters, the MM font, the
 * letter search on tab 3, the tree's context menus, user note books and their files, printing,
 * reindexing and rubric notes. Each tab test starts with OpenMM and ends with Leave, used as a
 * pair. OpenMM saves sLastMM and srchIndex in static fields and clears the recorded output; Leave
 * restores them and deletes the notes folder. Input windows are answered by actions queued with
 * Later, and alerts and panels by answers queued on StandIn, always before the click that opens
 * them.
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
	public class MateriaMedicaNotesTests
	{
		static string NotesDir => ModDeclare.sDocPath + "My Notes/";
		static void Later(Action a) => NSApplication.SharedApplication.BeginInvokeOnMainThread(a);
		static string Text(NRichTextView v) => string.Join("\n", v.Content.Sections.SelectMany(s => s.Blocks).OfType<NParagraph>().Select(p => p.Text));
		static BookChap Selected(MainWindow w) => (BookChap)w.vwBookView.ItemAtRow(w.vwBookView.SelectedRow);
		/// <summary>
		/// Reads the named instance field of MainWindow by reflection, public or not, and clicks
		/// the button it holds. A wrong name gives a null field, so the call throws.
		/// </summary>
		static void Click(MainWindow w, string button) => ((NSButton)typeof(MainWindow).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(w)).PerformClick(null);
		/// <summary>
		/// Runs the command's action from the rich text view's commander directly, as its toolbar
		/// button would.
		/// </summary>
		static void Tool(NRichTextView v, NCommand c) => v.Commander.GetCommandAction(c).Execute(v, null);

		// The name the user types into the input window, then OK.
		static void Type(string name) => Later(() =>
		{
			// The queued action finds the input window as the key window once it is open, so Type
			// must be called before the click that opens it.
			NSWindow f = NSApplication.SharedApplication.KeyWindow;
			f.ContentView.Subviews.OfType<NSTextField>().First().StringValue = name;
			f.ContentView.Subviews.OfType<NSButton>().First(b => b.Title == "OK").PerformClick(null);
		});

		/// <summary>
		/// Saved by OpenMM and put back by Leave. There is only one pair of fields, so OpenMM calls
		/// must not nest.
		/// </summary>
		static string lastMM;
		static int srchIndex;

		static MainWindow OpenMM()
		{
			MainWindow w = Gate.Main;
			StandIn.Shown.Clear();
			lastMM = ModDeclare.sLastMM;
			srchIndex = ModDeclare.srchIndex;
			w.MakeKeyAndOrderFront(null);
			// Each test starts on tab 1.
			w.TabView1.SelectAt(1);
			return w;
		}

		static void Leave(MainWindow w)
		{
			w.TabView1.SelectAt(0);
			ModDeclare.sLastMM = lastMM;
			ModDeclare.srchIndex = srchIndex;
			ModDeclare.MyFile = "";
			ModDeclare.bRTBEdit = false;
			// The notes folder is deleted with all test books, and the notes list is rebuilt from
			// an empty g_asBook, so no book made by a test stays in the tree.
			if (Directory.Exists(NotesDir)) Directory.Delete(NotesDir, true);
			ModDeclare.g_asBook.Clear();
			ModMain2.LoadMyNotes();
		}

		static void SelectChapter(MainWindow w, string book, string chapter)
		{
			BookChap b = ((BookChapOutlineDataSource)w.vwBookView.DataSource).BookChaps.First(x => x.Name == book);
			// The book is expanded first because a collapsed book's chapters have no row, and
			// RowForItem gives -1 for them.
			w.vwBookView.ExpandItem(b);
			w.vwBookView.SelectRow(w.vwBookView.RowForItem(b.Chapters.First(c => c.Name == chapter)), false);
		}

		static BookChap NewBook(MainWindow w, string name)
		{
			Type(name);
			// Type is queued before the add button opens the input window. The new book ends up
			// selected, and Selected returns it.
			Click(w, "BtnAddBook");
			return Selected(w);
		}

		[Fact]
		public void SelectingAChapterOfTheSampleBookPutsItsTextIntoTheMMPane()
		{
			MainWindow w = OpenMM();
			try
			{
				SelectChapter(w, "Sample Materia Medica", "Boraxium fictum");
				string text = Text(w.mmdv2);
				Assert.Contains("Boraxium fictum", text);
				Assert.Contains("Startles at small noises", text);
				// The other chapter's text must not appear, so only the chosen chapter is shown.
				Assert.DoesNotContain("Alpha herba", text);
				Assert.False(w.nhMM.Hidden);
				Assert.Equal("Sample Materia Medica", w.BVTitle.StringValue);
				// sLastMM records the book and the chapter joined by a colon.
				Assert.Equal("Sample Materia Medica:Boraxium fictum", ModDeclare.sLastMM);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ChoosingTheMMFontReLaysTheChapterInItAndKeepsIt()
		{
			MainWindow w = OpenMM();
			ModDeclare.MatMedFont old = ModDeclare.MMFont;
			try
			{
				SelectChapter(w, "Sample Materia Medica", "Alpha herba");
				Later(() =>
				{
					// The font window is the key window once BtnMMFont opens it. Closing the
					// window applies the font name and the size 18.
					var f = (FrmMMFont)NSApplication.SharedApplication.KeyWindow;
					f.fpSelect.FontName = "Georgia";
					f.cbMMFont.SelectItem(f.cbMMFont.IndexOf(new NSString("18")));
					f.Close();
				});
				Click(w, "BtnMMFont");
				var inlines = w.mmdv2.Content.Sections.SelectMany(s => s.Blocks).OfType<NParagraph>().SelectMany(p => p.Inlines).ToList();
				Assert.NotEmpty(inlines);
				// Every inline of every paragraph takes the chosen font and size, not just a
				// selection.
				Assert.All(inlines, i => { Assert.Equal("Georgia", i.FontName); Assert.Equal(18, i.FontSize); });
				Assert.Contains("Feels stretched", Text(w.mmdv2));
				Assert.Equal("Georgia", new IniFileReader(ModDeclare.sIniFile).GetIniValue("Settings", "MM Font"));
			}
			finally
			{
				// The old font goes back both in memory and in the ini.
				ModDeclare.MMFont = old;
				ModMain.SetStringValue("Settings", "MM Font", old.Name, ModDeclare.sIniFile);
				ModMain.SetFloatValue("Settings", "MM Font Size", (float)old.Size, ModDeclare.sIniFile);
				Leave(w);
			}
		}

		[Fact]
		public void TypingLettersOnTheDictTabJumpsToTheEntryAndShowsIt()
		{
			MainWindow w = OpenMM();
			try
			{
				// Switching to tab 3 selects its first entry.
				w.TabView1.SelectAt(3);
				Assert.Equal("Aggravation", Selected(w).Name);
				// A k key-down, with characters k and key code 40, jumps to the first entry
				// beginning with k and shows its text.
				w.vwBookView.KeyDown(NSEvent.KeyEvent(NSEventType.KeyDown, new CGPoint(0, 0), 0, 0, w.WindowNumber, null, "k", "k", false, 40));
				Assert.Equal("Keynote", Selected(w).Name);
				Assert.Contains("A striking symptom that points to one remedy", Text(w.mmdv2));
				Assert.DoesNotContain("worsening", Text(w.mmdv2));
			}
			finally
			{
				// The typed letters are kept in BookListView's private stvSearch field, which is
				// emptied so that later tests start a new search.
				typeof(BookListView).GetField("stvSearch", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w.vwBookView, "");
				Leave(w);
			}
		}

		[Fact]
		public void CommandClickOnTheTreeOpensTheNotesOrTheBookMenu()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Menus");
				// A Command-click at (5, 5) of the tree, used twice: first with the new note book
				// selected, then with a sample book selected.
				NSEvent click = NSEvent.MouseEvent(NSEventType.LeftMouseDown, new CGPoint(5, 5), NSEventModifierMask.CommandKeyMask, 0, w.WindowNumber, null, 0, 1, 1);
				// No answer is queued here; the first menu is checked only by the items it
				// records.
				w.vwBookView.MouseDown(click);
				SelectChapter(w, "Sample Materia Medica", "Alpha herba");
				// The answer is queued before the second click so that Close book collapses the
				// sample book.
				StandIn.MenuAnswers.Enqueue("Close book");
				w.vwBookView.MouseDown(click);
				Assert.False(w.vwBookView.IsItemExpanded(ModDeclare.dsMM.BookChaps.First(b => b.Name == "Sample Materia Medica")));
				var menus = StandIn.Shown.Where(s => s.StartsWith("menu: ")).ToList();
				Assert.Equal(2, menus.Count);
				// A notes book gets the editing menu, and a sample book gets only closing and
				// ordering.
				Assert.Equal("menu: New book | New chapter | Rename | Sort | Delete book | Delete chapter", menus[0]);
				Assert.Equal("menu: Close book | Order books", menus[1]);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void AddBookMakesAnEmptyNoteBookInTheFolderAndTree()
		{
			MainWindow w = OpenMM();
			try
			{
				BookChap b = NewBook(w, "Ideas");
				Assert.Equal("Ideas", b.Name);
				// A new book has ChapCode -1 and its own rtf file in the notes folder, and that
				// file becomes the open file.
				Assert.Equal(-1, b.ChapCode);
				Assert.Equal(NotesDir + "Ideas.rtf", b.SParent);
				Assert.True(File.Exists(NotesDir + "Ideas.rtf"));
				Assert.Equal("My Notes", b.bcParent.Name);
				Assert.False(w.nhMyNote.Hidden);
				Assert.Equal(NotesDir + "Ideas.rtf", ModDeclare.MyFile);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void NewChapterTurnsTheBookIntoAFolderHoldingBothNotes()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Herbs");
				Type("Roots");
				// Roots is queued before the new-chapter command asks for the name.
				Tool(w.mmdv1, MyNotesToolBarBuilder.NewChapCommand);
				BookChap c = Selected(w);
				Assert.Equal("Roots", c.Name);
				Assert.Equal(NotesDir + "Herbs/Roots.rtf", c.SParent);
				Assert.Equal(new[] { "Herbs", "Roots" }, c.bcParent.Chapters.Select(x => x.Name));
				Assert.Equal("Herbs", c.bcParent.Name);
				// The book's note moves from Herbs.rtf into a Herbs folder beside the new chapter,
				// and the book lists both as chapters, its own note first.
				Assert.True(File.Exists(NotesDir + "Herbs/Herbs.rtf"));
				Assert.False(File.Exists(NotesDir + "Herbs.rtf"));
			}
			finally { Leave(w); }
		}

		[Fact]
		public void RenameThenDeleteANoteBook()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Draft");
				Type("Final");
				// Final is queued for BtnRename's input window. The file is renamed and MyFile
				// follows it.
				Click(w, "BtnRename");
				Assert.Equal("Final", Selected(w).Name);
				Assert.True(File.Exists(NotesDir + "Final.rtf"));
				Assert.False(File.Exists(NotesDir + "Draft.rtf"));
				Assert.Equal(NotesDir + "Final.rtf", ModDeclare.MyFile);

				// The first alert button confirms the delete.
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
				Click(w, "BtnRemoveBook");
				Assert.False(File.Exists(NotesDir + "Final.rtf"));
				Assert.Empty(ModDeclare.dsMM.BookChaps.First(b => b.Name == "My Notes").Chapters);
				Assert.Contains("alert: Are you sure you want to delete Final? | My Notes", StandIn.Shown);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void ImportLoadsTheChosenFileIntoTheOpenNote()
		{
			MainWindow w = OpenMM();
			string file = Path.Combine(Gate.Home, "import.txt");
			try
			{
				File.WriteAllText(file, "Imported line one\nImported line two\n");
				NewBook(w, "Inbox");
				StandIn.PanelAnswers.Enqueue(file);
				Tool(w.mmdv1, MyNotesToolBarBuilder.ImportCommand);
				// The two lines become two paragraphs, and the trailing newline adds no empty
				// third one.
				Assert.Equal("Imported line one\nImported line two", Text(w.mmdv1));
			}
			finally { File.Delete(file); Leave(w); }
		}

		[Fact]
		public void ANoteTypedIntoIsSavedOnLeavingReadBackAndPrinted()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Diary");
				NSPasteboard.GeneralPasteboard.ClearContents();
				NSPasteboard.GeneralPasteboard.WriteObjects(new NSObject[] { (NSString)"Met a patient who loves thunder" });
				// Item 5 of the third menu puts the pasteboard text into the open note, which
				// marks the note as edited (bRTBEdit).
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(5);
				NSPasteboard.GeneralPasteboard.ClearContents();
				Assert.True(ModDeclare.bRTBEdit);
				// Selecting another chapter saves the edited note to Diary.rtf.
				SelectChapter(w, "Sample Materia Medica", "Alpha herba");
				Assert.Contains("Met a patient who loves thunder", File.ReadAllText(NotesDir + "Diary.rtf"));
				// The view is emptied so that the text seen after reselecting the diary can only
				// have come from the file.
				w.mmdv1.LoadNewDocument();
				BookChap diary = ModDeclare.dsMM.BookChaps.First(b => b.Name == "My Notes").Chapters.First(c => c.Name == "Diary");
				w.vwBookView.SelectRow(w.vwBookView.RowForItem(diary), false);
				Assert.Equal("Met a patient who loves thunder", Text(w.mmdv1));
				Tool(w.mmdv1, NRichTextView.PrintCommand);
				Assert.Contains("print: NRichTextView", StandIn.Shown);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void SearchingAfterEditingANoteReindexesMyNotes()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Journal");
				NSPasteboard.GeneralPasteboard.ClearContents();
				NSPasteboard.GeneralPasteboard.WriteObjects(new NSObject[] { (NSString)"Zebra dreams" });
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(5);
				NSPasteboard.GeneralPasteboard.ClearContents();
				// The confirm alert is answered with the first button. The queued action closes
				// the key window and ends its modal session.
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.First);
				Later(() => { NSApplication.SharedApplication.KeyWindow.Close(); NSApplication.SharedApplication.StopModal(); });
				((NSButton)w.tb.Subviews[4]).PerformClick(null);
				// The index file holds the book name and the note's words in lower case.
				Assert.Contains("alert: Reindexing complete | ", StandIn.Shown);
				string db = File.ReadAllText(ModDeclare.sDocPath + "Index/MyNotes.db");
				Assert.Contains("Journal", db);
				Assert.Contains("zebra", db);
				Assert.Contains("dreams", db);
			}
			finally { File.Delete(ModDeclare.sDocPath + "Index/MyNotes.db"); Leave(w); }
		}

		// Clicks the first rubric the display shows and gives it back.
		static Rubric RubricClick(MainWindow w)
		{
			// The view is drawn first so that lc holds rectangles. The mouse-up on the first
			// rectangle highlights that rubric, which callers assert.
			w.rdv.Display();
			RubricRect c = w.rdv.lc.First();
			CGPoint p = w.rdv.ConvertPointToView(new CGPoint(c.RLocation.X + 2, c.RLocation.Y + c.RLocation.Height / 2), null);
			w.rdv.MouseUp(NSEvent.MouseEvent(NSEventType.LeftMouseUp, p, 0, 0, w.WindowNumber, null, 0, 1, 1));
			// NRubric is the rubric's index in lRubric.
			return w.lRubric[c.NRubric];
		}

		/// <summary>
		/// Searches depth-first: v itself, then each subview's tree in order. Returns null when
		/// nothing matches.
		/// </summary>
		static NSView Find(NSView v, Func<NSView, bool> f) => f(v) ? v : v.Subviews.Select(s => Find(s, f)).FirstOrDefault(s => s != null);

		// In the rubric note window: type the note (null leaves it) and press a button.
		static void NoteWindow(string note, string button, Action<string> seen = null) => Later(() =>
		{
			NSWindow f = NSApplication.SharedApplication.KeyWindow;
			// The note box is the first editable text field, and seen receives its text before any
			// change.
			var box = (NSTextField)Find(f.ContentView, v => v is NSTextField t && t.Editable);
			seen?.Invoke(box.StringValue);
			if (note != null) box.StringValue = note;
			((NSButton)Find(f.ContentView, v => v is NSButton b && b.Title == button)).PerformClick(null);
		});

		[Fact]
		public void ARubricNoteIsStoredAndShownAgainForTheRubric()
		{
			MainWindow w = Gate.Main;
			Rubric r = RubricClick(w);
			// Notes go to one file per chapter, the chapter being lOrdRef / 1000000 in five
			// digits. For example, lOrdRef 1203005 gives SYN01203.brn.
			string brn = ModDeclare.sDocPath + "Data/Notes/SYN" + (r.lOrdRef / 1000000).ToString("00000") + ".brn";
			try
			{
				Assert.True(r.bHighlight);
				// Queued before item 21 of the third menu opens the note window for the
				// highlighted rubric.
				NoteWindow("Seen twice this winter", "Save");
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				Assert.True(File.Exists(brn));
				// Reloading from the file before opening the window again shows the note was
				// stored, not just kept in memory.
				ModRepNotes.LoadRepNotes((int)(r.lOrdRef / 1000000));
				string shown = null;
				NoteWindow(null, "Cancel", s => shown = s);
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				Assert.Equal("Seen twice this winter", shown);
			}
			finally
			{
				r.bHighlight = false;
				File.Delete(brn);
				ModDeclare.aRNList.Clear();
			}
		}

		[Fact]
		public void PrintReachesThePrintOfTheMMTextAndRefusesABookNotPrintable()
		{
			MainWindow w = OpenMM();
			try
			{
				SelectChapter(w, "Sample Materia Medica", "Cervus imaginarius");
				((NSButton)w.tb.Subviews[3]).PerformClick(null);
				Assert.Contains("print: NRichTextView", StandIn.Shown);
				StandIn.Shown.Clear();
				// Tab 3's book cannot be printed, so printing gives an alert instead.
				w.TabView1.SelectAt(3);
				((NSButton)w.tb.Subviews[3]).PerformClick(null);
				Assert.DoesNotContain("print: NRichTextView", StandIn.Shown);
				Assert.Contains("alert: This book cannot be printed. | ", StandIn.Shown);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void NoteNamesInUseAndActionsWithoutANoteGiveTheProgramsMessages()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Same");
				// The lower-case same clashes with Same, so names compare without case, and no
				// second file is made.
				Type("same");
				Click(w, "BtnAddBook");
				Assert.Contains("alert: This name is already in use" + Environment.NewLine + "Same.rtf | ", StandIn.Shown);
				Assert.Single(Directory.GetFiles(NotesDir));

				// The second alert button declines the delete, so the file stays.
				StandIn.AlertAnswers.Enqueue((nint)(long)NSAlertButtonReturn.Second);
				Click(w, "BtnRemoveBook");
				Assert.True(File.Exists(NotesDir + "Same.rtf"));

				SelectChapter(w, "Sample Materia Medica", "Alpha herba");
				// With a sample chapter selected there is no note to rename.
				Click(w, "BtnRename");
				Assert.Contains("alert: Select a book or chapter | ", StandIn.Shown);
			}
			finally { Leave(w); }
		}

		[Fact]
		public void SortOrdersTheNoteBooksAndTheSavedOrderIsReadBack()
		{
			MainWindow w = OpenMM();
			try
			{
				NewBook(w, "Beta");
				BookChap root = NewBook(w, "alpha").bcParent;
				// New books are appended in the order they were made.
				Assert.Equal(new[] { "Beta", "alpha" }, root.Chapters.Select(c => c.Name));
				Click(w, "BtnSort");
				// Sort orders without case: alpha comes before Beta, whereas ordinal order would
				// put the upper-case B first.
				Assert.Equal(new[] { "alpha", "Beta" }, root.Chapters.Select(c => c.Name));
				// Saving to MyNotes.dta and rebuilding the notes lists keeps the sorted order.
				ModMain.SaveMyNotesFiles();
				ModDeclare.g_asBook.Clear();
				ModMain.LoadMyNotesFiles();
				ModMain2.LoadMyNotes();
				Assert.Equal(new[] { "alpha", "Beta" }, root.Chapters.Select(c => c.Name));
			}
			finally { File.Delete(ModDeclare.sDocPath + "MyNotes.dta"); Leave(w); }
		}

		[Fact]
		public void RubricNotesNeedOneHighlightedRubricAndDeleteTakesTheNoteOut()
		{
			MainWindow w = Gate.Main;
			Rubric a = w.lRubric[0], b = w.lRubric[1];
			string brn = ModDeclare.sDocPath + "Data/Notes/SYN" + (a.lOrdRef / 1000000).ToString("00000") + ".brn";
			// A chapter other than a's: 1203, or 1201 when a is itself in chapter 1203.
			int chapter = a.lOrdRef / 1000000 == 1203 ? 1201 : 1203;
			string other = ModDeclare.sDocPath + "Data/Notes/SYN" + chapter.ToString("00000") + ".brn";
			try
			{
				StandIn.Shown.Clear();
				// With two rubrics highlighted, the note command refuses with an alert.
				a.bHighlight = b.bHighlight = true;
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				Assert.Contains("alert: You have selected more than one rubric.  Please select just one rubric to edit | ", StandIn.Shown);

				b.bHighlight = false;
				NoteWindow("First", "Save");
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				a.bHighlight = false;
				b.bHighlight = true;
				NoteWindow("Second", "Save");
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				// Delete with only b highlighted takes b's note out, leaving only a's note in
				// aRNList and in the file.
				NoteWindow(null, "Delete");
				w.Menu.ItemAt(2).Submenu.PerformActionForItem(21);
				Assert.Equal(new[] { a.lOrdRef }, ModDeclare.aRNList.Cast<ModDeclare.RepNotes>().Select(n => n.nRubNumber));
				// Each entry is the rubric's lOrdRef as a 64-bit integer followed by the note as a
				// length-prefixed string. The stream must end right after a's entry.
				using var r = new BinaryReader(File.OpenRead(brn), ModDeclare.fEncU);
				Assert.Equal(a.lOrdRef, r.ReadInt64());
				Assert.Equal("First", r.ReadString());
				Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);

				// A note for a rubric of another chapter goes to that chapter's file alone.
				Rubric[] rubrics = new Rubric[0];
				// RepReader fills rubrics with the other chapter's rubrics, and the first one with
				// a positive lOrdRef is used.
				ModMain.RepReader(chapter, ref rubrics);
				Rubric c = rubrics.First(x => x != null && x.lOrdRef > 0);
				NoteWindow("Other chapter", "Save");
				// The queued Save is answered when AddEditDelete opens the note window for that
				// rubric.
				ModMain2.AddEditDelete(c);
				using var o = new BinaryReader(File.OpenRead(other), ModDeclare.fEncU);
				Assert.Equal(c.lOrdRef, o.ReadInt64());
				Assert.Equal("Other chapter", o.ReadString());
				Assert.Equal(o.BaseStream.Length, o.BaseStream.Position);
			}
			finally
			{
				a.bHighlight = b.bHighlight = false;
				File.Delete(brn);
				File.Delete(other);
				ModDeclare.aRNList.Clear();
			}
		}
	}
}
