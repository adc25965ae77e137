/*
 * Keeps the My Notes part of the MM book tree in step with the note files on disk, and handles its
 * new, chapter, delete, rename and sort commands, plus Redo for cross-reference jumps. Every
 * command changes the disk and ModDeclare.g_asBook first, then calls ShowNotes, which rebuilds the
 * tree through LoadMyNotes and reselects a node by path. Tree nodes tell notes from folders by
 * ChapCode: -1 marks a note file, and a folder gets its index. SParent holds the full path, with a
 * trailing separator for folders. ModDeclare.MyFile, the note open in the editor, is saved before
 * a move and repointed after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Nevron.Nov.Text.Formats;

namespace GalroVex
{
	public static partial class ModMain2
	{
		// My Notes: sDocPath/My Notes holds the notes; a top-level file is a book, a subfolder a book
		// whose files are its chapters. g_asBook keeps their order (sFolder "" for top level).
		static string NotesDir => ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar;

		/// <summary>
		/// Null when dsMM is not built or has no book with the localized My Notes name; LoadMyNotes
		/// and ShowNotes then do nothing.
		/// </summary>
		static BookChap NotesRoot() => ModDeclare.dsMM?.BookChaps.Find(b => b.Name == ModLocal.GetLocalString("My Notes"));

		// Fills the My Notes book of the MM tree: the saved order first, notes new on disk after it.
		internal static void LoadMyNotes()
		{
			BookChap root = NotesRoot();
			if (root == null)
				return;
			Directory.CreateDirectory(NotesDir);
			// A saved-order entry survives only while its file still exists and GetMyNotesIndex,
			// run against the list being rebuilt, returns -1.
			List<ModDeclare.MyNoteBooks> aOld = ModDeclare.g_asBook;
			ModDeclare.g_asBook = new List<ModDeclare.MyNoteBooks>();
			List<string> aFile = new List<string>();
			foreach (ModDeclare.MyNoteBooks nb in aOld)
			{
				// Matching ignores case and extension: entry Diet in folder Skin finds My
				// Notes/Skin/diet.rtf.
				string f = NoteFile(NotesDir + nb.sFolder, nb.sFile);
				if (f != null && GetMyNotesIndex(nb) < 0)
				{
					ModDeclare.g_asBook.Add(nb);
					aFile.Add(f);
				}
			}
			// Only one level is scanned: the top folder, marked "", and each direct subfolder;
			// files in deeper folders are never read.
			List<string> aDir = new List<string> { "" };
			foreach (string d in Directory.GetDirectories(NotesDir))
				aDir.Add(Path.GetFileName(d));
			foreach (string d in aDir)
				foreach (string f in Directory.GetFiles(NotesDir + d))
				{
					var nb = new ModDeclare.MyNoteBooks { sFile = Path.GetFileNameWithoutExtension(f), sFolder = d };
					// Names starting with a dot are skipped, so hidden files never show as notes.
					if (!Path.GetFileName(f).StartsWith(".") && GetMyNotesIndex(nb) < 0)
					{
						ModDeclare.g_asBook.Add(nb);
						aFile.Add(f);
					}
				}
			// aFile[i] pairs with g_asBook[i], because both lists grew together above.
			root.Chapters.Clear();
			for (int i = 0; i < aFile.Count; i++)
			{
				BookChap bc = root;
				// A folder node is made the first time one of its notes comes up, so a folder sits
				// among the top-level notes at the place of its first note.
				if (ModDeclare.g_asBook[i].sFolder.Length > 0)
					bc = NoteFolder(root, ModDeclare.g_asBook[i].sFolder);
				bc.Chapters.Add(new BookChap(ModDeclare.g_asBook[i].sFile, -1, aFile[i], bc));
			}
			// Folders with no note file still get a node, added after everything else.
			foreach (string d in aDir)
				if (d.Length > 0)
					NoteFolder(root, d);
		}

		/// <summary>
		/// Null when the folder is missing or holds no file whose name, without extension, equals
		/// sName ignoring case.
		/// </summary>
		static string NoteFile(string sDir, string sName) => Directory.Exists(sDir) ? Array.Find(Directory.GetFiles(sDir), f => string.Compare(Path.GetFileNameWithoutExtension(f), sName, true) == 0) : null;

		/// <summary>
		/// Gives the folder part of a g_asBook entry: "" for a file directly in NotesDir, else its
		/// parent folder's name (My Notes/Skin/Acne.rtf gives Skin).
		/// </summary>
		static string NoteFolderOf(string sPath) => Path.GetDirectoryName(sPath) + Path.DirectorySeparatorChar == NotesDir ? "" : Path.GetFileName(Path.GetDirectoryName(sPath));

		static BookChap NoteFolder(BookChap root, string sFolder)
		{
			// Because notes carry ChapCode -1, a top-level note and a folder of the same name stay
			// distinct. A new folder gets the current chapter count as its code and a path ending
			// in the separator.
			BookChap bc = root.Chapters.Find(b => b.ChapCode != -1 && b.Name == sFolder);
			if (bc == null)
				root.Chapters.Add(bc = new BookChap(sFolder, root.Chapters.Count, NotesDir + sFolder + Path.DirectorySeparatorChar, root));
			return bc;
		}

		// The note or note folder selected in the book tree, else null (with a message).
		static BookChap SelectedNote()
		{
			BookListView ov = ModDeclare.mainWindowController.Window.vwBookView;
			var bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
			// The MD null test and the NotesDir path prefix limit this to My Notes nodes; a node
			// of any other book gives the message.
			if (bc != null && bc.MD == null && bc.SParent.StartsWith(NotesDir))
				return bc;
			ModMain.ShowMessage(ModLocal.GetLocalString("Select a book or chapter"));
			return null;
		}

		static void SaveOpenNote()
		{
			// Only an edited note with a path is written, as RTF from mmdv1; the edit flag is
			// cleared either way.
			if (ModDeclare.MyFile != null && ModDeclare.MyFile.Length > 0 && ModDeclare.bRTBEdit)
				ModDeclare.mainWindowController.Window.mmdv1.SaveToFile(ModDeclare.MyFile, new NRtfTextFormat());
			ModDeclare.bRTBEdit = false;
		}

		// Keeps the open note's path (MyFile) right when a note or folder moves; "" = deleted.
		static void NoteMoved(string sOld, string sNew)
		{
			// This is a prefix swap: MyFile .../My Notes/Skin/Acne.rtf, with sOld .../My
			// Notes/Skin/ and sNew .../My Notes/Derm/, becomes .../My Notes/Derm/Acne.rtf.
			if (ModDeclare.MyFile != null && ModDeclare.MyFile.StartsWith(sOld))
				ModDeclare.MyFile = sNew.Length > 0 ? sNew + ModDeclare.MyFile.Substring(sOld.Length) : "";
		}

		// Asks for a name; the characters CleanMyNotes removes, and path separators, become spaces.
		static string AskNoteName(string sTitle, string sName)
		{
			// Cancel gives "", which every caller treats as stop.
			if (!ShowInputDialog(ModLocal.GetLocalString(sTitle), ref sName))
				return "";
			foreach (char c in "?<>:\"*'/\\")
				sName = sName.Replace(c, ' ');
			// A name made only of these characters trims to "" and so counts as a cancel.
			return sName.Trim();
		}

		/// <summary>
		/// Returns true, after telling the user, when a file or folder already has that path.
		/// </summary>
		static bool NoteExists(string sPath)
		{
			if (!File.Exists(sPath) && !Directory.Exists(sPath))
				return false;
			ModMain.ShowMessage(ModLocal.GetLocalString("This name is already in use") + Environment.NewLine + Path.GetFileName(sPath));
			return true;
		}

		static string NewNote(string sDir, string sName)
		{
			string sFile = sDir + sName + ".rtf";
			// && binds before ||, so this stops on an empty name, or when a file of that name
			// already exists with any extension; NoteExists then only shows the message.
			if (sName.Length == 0 || NoteFile(sDir, sName) != null && NoteExists(NoteFile(sDir, sName)))
				return "";
			// The new note is a minimal empty RTF document.
			File.WriteAllText(sFile, "{\\rtf1\\ansi\\deff0\\par}");
			// The new entry is appended to the saved order, so a new note shows after its siblings
			// until the notes are sorted.
			ModDeclare.g_asBook.Add(new ModDeclare.MyNoteBooks { sFile = sName, sFolder = NoteFolderOf(sFile) });
			return sFile;
		}

		// Rebuilds the My Notes tree and selects the node of path sSelect (the book when not found).
		static void ShowNotes(string sSelect)
		{
			// LoadMyNotes runs even when the tree shows another data source, so g_asBook is
			// brought up to date either way.
			LoadMyNotes();
			BookListView ov = ModDeclare.mainWindowController.Window.vwBookView;
			BookChap root = NotesRoot(), sel = root;
			if (root == null || (object)ov.DataSource != ModDeclare.dsMM)
				return;
			ov.ReloadData();
			ov.ExpandItem(root);
			// Only two levels are searched, matching what LoadMyNotes builds. A folder matches by
			// its path with the trailing separator, and a match inside a folder expands that
			// folder.
			foreach (BookChap b in root.Chapters)
			{
				if (b.SParent == sSelect)
					sel = b;
				foreach (BookChap c in b.Chapters)
					if (c.SParent == sSelect)
					{
						ov.ExpandItem(b);
						sel = c;
					}
			}
			// With no match, sel stays on the My Notes node itself.
			ov.DeselectRow(ov.SelectedRow);
			ov.SelectRow(ov.RowForItem(sel), false);
			ov.ScrollRowToVisible(ov.SelectedRow);
		}

		internal static void AddNewMyNotes(object sender, EventArgs e)
		{
			Directory.CreateDirectory(NotesDir);
			string sFile = NewNote(NotesDir, AskNoteName("New book", ""));
			if (sFile.Length > 0)
				ShowNotes(sFile);
		}

		// A chapter goes into the selected note's folder; a top-level note first becomes a folder
		// holding it as its first chapter.
		internal static void AddNewMyNChap(object sender, EventArgs e)
		{
			BookChap bc = SelectedNote();
			if (bc == null)
				return;
			// A folder node adds the chapter into itself; a note adds it beside itself, in the
			// note's own directory.
			string sDir = bc.ChapCode != -1 ? bc.SParent : Path.GetDirectoryName(bc.SParent) + Path.DirectorySeparatorChar;
			string sName = AskNoteName("New chapter", "");
			if (sName.Length == 0)
				return;
			// For a top-level note, a folder named after it is created and the note is moved in as
			// its first chapter, so Diet.rtf becomes Diet/Diet.rtf. The name is asked first, so
			// Cancel changes nothing.
			if (sDir == NotesDir)
			{
				sDir = NotesDir + bc.Name + Path.DirectorySeparatorChar;
				if (NoteExists(sDir.TrimEnd(Path.DirectorySeparatorChar)))
					return;
				// Saving before the move puts pending edits into the file being moved; NoteMoved
				// then repoints MyFile.
				SaveOpenNote();
				Directory.CreateDirectory(sDir);
				File.Move(bc.SParent, sDir + Path.GetFileName(bc.SParent));
				NoteMoved(bc.SParent, sDir + Path.GetFileName(bc.SParent));
				// The note's saved-order entry keeps its place but now points into the new folder.
				int n = GetMyNotesIndex(new ModDeclare.MyNoteBooks { sFile = bc.Name, sFolder = "" });
				if (n > -1)
					ModDeclare.g_asBook[n] = new ModDeclare.MyNoteBooks { sFile = bc.Name, sFolder = bc.Name };
			}
			string sFile = NewNote(sDir, sName);
			ShowNotes(sFile.Length > 0 ? sFile : bc.SParent);
		}

		internal static void DeleteMyNotes(object sender, EventArgs e)
		{
			BookChap bc = SelectedNote();
			if (bc == null || ModMain.AskYN(ModLocal.GetLocalString("Are you sure you want to delete ") + bc.Name + "?", ModLocal.GetLocalString("My Notes")) != (int)NSAlertButtonReturn.First)
				return;
			// NoteMoved first blanks MyFile when the open note is the one deleted, or lies inside
			// it, so SaveOpenNote then writes nothing back to the removed path.
			NoteMoved(bc.SParent, "");
			SaveOpenNote();
			// ChapCode -1 means a note file; a folder is deleted with all its notes. Stale
			// g_asBook entries drop out at the next LoadMyNotes.
			if (bc.ChapCode == -1)
				File.Delete(bc.SParent);
			else
				Directory.Delete(bc.SParent, true);
			// Reselects the parent node by its path; when no node has that path, the My Notes node
			// is selected.
			ShowNotes(bc.bcParent == null ? "" : bc.bcParent.SParent);
		}

		internal static void RenameMyNotes(object sender, EventArgs e)
		{
			BookChap bc = SelectedNote();
			if (bc == null)
				return;
			string sName = AskNoteName("Rename", bc.Name);
			if (sName.Length == 0 || sName == bc.Name)
				return;
			SaveOpenNote();
			string sNew;
			if (bc.ChapCode == -1)
			{
				// The renamed note keeps the same directory and extension and gets the new base
				// name.
				sNew = Path.GetDirectoryName(bc.SParent) + Path.DirectorySeparatorChar + sName + Path.GetExtension(bc.SParent);
				if (NoteExists(sNew))
					return;
				File.Move(bc.SParent, sNew);
				// The entry is found by the old name and replaced in place, so the note keeps its
				// position.
				int n = GetMyNotesIndex(new ModDeclare.MyNoteBooks { sFile = bc.Name, sFolder = NoteFolderOf(sNew) });
				if (n > -1)
					ModDeclare.g_asBook[n] = new ModDeclare.MyNoteBooks { sFile = sName, sFolder = NoteFolderOf(sNew) };
			}
			else
			{
				// Folders exist only at the top level, so the new path sits directly under
				// NotesDir.
				sNew = NotesDir + sName + Path.DirectorySeparatorChar;
				if (NoteExists(sNew.TrimEnd(Path.DirectorySeparatorChar)))
					return;
				// Directory.Move is given both paths without the trailing separator.
				Directory.Move(bc.SParent.TrimEnd(Path.DirectorySeparatorChar), sNew.TrimEnd(Path.DirectorySeparatorChar));
				// Every entry of the old folder is repointed to the new name, keeping their order.
				for (int i = 0; i < ModDeclare.g_asBook.Count; i++)
					if (ModDeclare.g_asBook[i].sFolder == bc.Name)
						ModDeclare.g_asBook[i] = new ModDeclare.MyNoteBooks { sFile = ModDeclare.g_asBook[i].sFile, sFolder = sName };
			}
			// For a folder, both paths end with the separator, so an open note inside it is
			// repointed too.
			NoteMoved(bc.SParent, sNew);
			ShowNotes(sNew);
		}

		// The Sort button: books and chapters in alphabetical order.
		internal static void ReloadMyNotes(object sender, EventArgs e)
		{
			BookListView ov = ModDeclare.mainWindowController.Window.vwBookView;
			var bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
			ModDeclare.g_asBook.Sort((x, y) => string.Compare(x.sFolder + "\u0001" + x.sFile, y.sFolder + "\u0001" + y.sFile, StringComparison.CurrentCultureIgnoreCase));
			ShowNotes(bc == null ? "" : bc.SParent);
		}

		// Where the main window was when Undo last went back along the cross-reference history;
		// MainWindow.Undo keeps it, Redo goes there again; a new jump (MoveXRef) clears it.
		internal static readonly List<ModDeclare.OldHLink> aRedo = new List<ModDeclare.OldHLink>();

		/// <summary>
		/// Takes a snapshot of the current place: slider value, selected tree node and one rubric.
		/// The rubric is the cross-reference target nXRRub when it is loaded and the hierarchy view
		/// is shown. Otherwise it is the rubric at the slider position, clamped to the array: 120
		/// rubrics with the slider at 130 give index 119. With no rubrics loaded, rub stays null
		/// and sText stays empty.
		/// </summary>
		static ModDeclare.OldHLink HyperPlace(MainWindow w)
		{
			var h = new ModDeclare.OldHLink { topMarker = w.sl1.IntValue, bcPos = (BookChap)w.vwBookView.ItemAtRow(w.vwBookView.SelectedRow), sText = "" };
			if (w.lRubric != null && w.lRubric.Length > 0)
			{
				int n = Array.FindIndex(w.lRubric, r => r.lOrdRef == ModDeclare.nXRRub);
				h.rub = w.lRubric[n > -1 && w.rhv.Hidden == false ? n : Math.Clamp(h.topMarker, 0, w.lRubric.Length - 1)];
				h.sText = h.rub.sRubric;
			}
			return h;
		}

		internal static void KeepRedo(MainWindow w)
		{
			// A place is kept only when oldHyperC[0] holds a rubric.
			if (ModDeclare.oldHyperC[0].rub != null)
				aRedo.Add(HyperPlace(w));
		}

		internal static void Redo(object sender, EventArgs e)
		{
			NSWindow window = NSApplication.SharedApplication.KeyWindow;
			// Redo works only from the main window, not on tab 2, and only with something to redo.
			if (window == null || window.GetType().ToString() != "GalroVex.MainWindow" || ModDeclare.nTabCtlIndex == 2 || aRedo.Count == 0)
				return;
			MainWindow w = (MainWindow)window;
			ModDeclare.OldHLink h = aRedo[aRedo.Count - 1];
			aRedo.RemoveAt(aRedo.Count - 1);
			// An entry without a rubric is discarded and nothing moves.
			if (h.rub == null)
				return;
			// the place left goes back on the history, so Undo returns to it
			for (int i = 3; i >= 1; i--)
				ModDeclare.oldHyperC[i] = ModDeclare.oldHyperC[i - 1];
			// The four-slot history shifts down one slot, losing slot 3, and the current place
			// fills slot 0.
			ModDeclare.oldHyperC[0] = HyperPlace(w);
			// Chapter and book come from the code: lOrdRef 1203000045 gives chapter 1203 and book
			// 12.
			int nChap = (int)(h.rub.lOrdRef / 1000000L);
			// Cross-references and the display are reloaded only when the book or chapter differs,
			// and the cached number is updated after each load.
			if (ModDeclare.nLoadedBook != nChap / 100)
			{
				ModMain.LoadXRef(nChap / 100, ref ModDeclare.tXRefData);
				ModDeclare.nLoadedBook = nChap / 100;
			}
			// The tree selection moves only while the tree shows the repertory.
			BookChap bc = ModMain.TVFindvalue(ModDeclare.dsRep, nChap, "ChapterCode");
			if (bc != null && (object)w.vwBookView.DataSource == ModDeclare.dsRep)
			{
				if (bc.bcParent != null)
					w.vwBookView.ExpandItem(bc.bcParent);
				w.vwBookView.SelectRow(w.vwBookView.RowForItem(bc), false);
				w.vwBookView.ScrollRowToVisible(w.vwBookView.SelectedRow);
			}
			if (ModDeclare.nLoadedChapter != nChap)
			{
				ModMain.LoadDisplay(nChap, w);
				ModDeclare.nLoadedChapter = nChap;
			}
			// A null lRubric becomes an empty array, so n is -1.
			int n = Array.FindIndex(w.lRubric ?? new Rubric[0], r => r.lOrdRef == h.rub.lOrdRef);
			// With the hierarchy view shown, the rubric is located there. With it hidden, the
			// saved slider position is restored and Sliderchanged redraws from it. If the view is
			// shown but the rubric is not found, nothing more moves.
			if (!w.rhv.Hidden && n > -1)
			{
				w.FindRubricinHierarchXRef(w.lRubric[n]);
				w.rhv.SetNeedsDisplayInRect(w.rhv.Frame);
			}
			else if (w.rhv.Hidden)
			{
				w.sl1.IntValue = h.topMarker;
				ModDeclare.intFirst = h.topMarker;
				w.Sliderchanged(w.sl1, new EventArgs());
			}
		}
	}
}
