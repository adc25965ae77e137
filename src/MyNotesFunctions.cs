/*
 * Lets the user pick a file in a macOS open panel and loads it into the main window's mmdv1 rich
 * text view. The file's extension chooses the text format to use. Any other file goes through a
 * scratch view, and copies of its sections are inserted at the current selection. Load failures
 * show a localized message. The caret is then moved to the start of the document.
 */
using System;

using AppKit;
using Foundation;
using Nevron.Nov;
using Nevron.Nov.Graphics;
using Nevron.Nov.Mac;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.UI;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Printing;
using Nevron.Nov.Dom;
using Nevron.Nov.Text.Commands;
using Nevron.Nov.Editors;
using Nevron.Nov.Text.Printing.Commands;
using Nevron.Nov.Layout;

namespace GalroVex
{
	public class MyNotesFunctions
	{
		public static void ImportMyNotes()
		{
			// The panel suggests a name of "Vision" plus a yyyyMMddhhmm timestamp, opens at the
			// root of the drive holding sDocPath, and lists only the four given extensions.
			NSOpenPanel dlg = new NSOpenPanel() {
				Title = ModLocal.GetLocalString("Select file to import into My Notes"),
				NameFieldStringValue = "Vision" + DateTime.Now.ToString("yyyyMMddhhmm"),
				DirectoryUrl = new NSUrl(System.IO.Directory.GetDirectoryRoot(ModDeclare.sDocPath),true), // mac default folder
				AllowedFileTypes = new string[] { "txt", "html", "rtf", "htm" }
			};

			// RunModal returns 1 when the user confirms; on cancel nothing is loaded and the caret
			// is left alone.
			if (dlg.RunModal() == 1) {
				MainWindow mainwindow = ModDeclare.mainWindowController.Window;

				// select file name and import text
				NRichTextView dv = new NRichTextView();

				NTextLoadSettings loadSettings = new NTextLoadSettings();

				try {
					// The extension checks ignore case. ".htm" and ".html" need separate checks
					// because a name ending in ".html" does not end with ".htm".
					if (dlg.Filename.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) {
						mainwindow.mmdv1.LoadFromFile(dlg.Filename, new NTxtTextFormat(), loadSettings);
					} else if (dlg.Filename.EndsWith(".htm", StringComparison.OrdinalIgnoreCase)) {
						mainwindow.mmdv1.LoadFromFile(dlg.Filename, new NHtmlTextFormat(), loadSettings);
					} else if (dlg.Filename.EndsWith(".html", StringComparison.OrdinalIgnoreCase)) {
						mainwindow.mmdv1.LoadFromFile(dlg.Filename, new NHtmlTextFormat(), loadSettings);
					} else if (dlg.Filename.EndsWith(".rtf", StringComparison.OrdinalIgnoreCase)) {
						mainwindow.mmdv1.LoadFromFile(dlg.Filename, new NRtfTextFormat(), loadSettings);
					} else {
						// This is the fallback for any other extension: dv lets the library detect
						// the format, and its sections are then copied across.
						dv.LoadFromFile(dlg.Filename);

						NSection headerSec = new NSection();
						// Each section is deep-cloned so the inserted copy belongs to the main
						// document, not to dv. If dv has no sections, nothing is inserted.
						for (int i = 0; i <= dv.Document.Content.Sections.Count - 1; i++) {
							headerSec = (NSection)(object)dv.Document.Content.Sections[i].DeepClone();

							// insert text as new section
							mainwindow.mmdv1.Document.Content.Selection.InsertBlock(headerSec);

							NParagraph orgPara = (NParagraph)headerSec.Blocks[0];
						}
					}
				} catch (Exception e) {
					string x = e.Message;
					// Any exception from loading or inserting ends up here; the user sees only the
					// localized text and the file name.
					ModMain.ShowMessage(ModLocal.GetLocalString("Unable to import file") + Environment.NewLine + dlg.Filename);
				}
				// This runs after both success and failure. Selecting NRangeI.Zero puts the caret
				// at the document start, and the next call scrolls it into view.
				mainwindow.mmdv1.Document.Content.Selection.SelectRange(NRangeI.Zero);
				mainwindow.mmdv1.EnsureCaretVisible();
			}
		}
	}
}
