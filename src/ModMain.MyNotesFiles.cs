/*
 * Saves and loads the list of My Notes books, g_asBook, as MyNotes.dta under sDocPath: a flat run
 * of string pairs with no count or header.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GalroVex
{
	internal partial class ModMain
	{
		// MyNotes.dta: the order of the My Notes books (g_asBook), UTF-16 strings sFile, sFolder.
		internal static void SaveMyNotesFiles()
		{
			try
			{
				// FileMode.Create replaces any earlier file. Each string is written with
				// BinaryWriter's length prefix in the fEncU encoding, so the reader must use the
				// same encoding.
				using (BinaryWriter bw = new BinaryWriter(new FileStream(ModDeclare.sDocPath + "MyNotes.dta", FileMode.Create), ModDeclare.fEncU))
				{
					foreach (ModDeclare.MyNoteBooks nb in ModDeclare.g_asBook)
					{
						bw.Write(nb.sFile);
						bw.Write(nb.sFolder);
					}
				}
			}
			catch (Exception ee)
			{
				ShowMessage(ee.Message, "SaveMyNotesFiles");
			}
		}

		internal static void LoadMyNotesFiles()
		{
			// The list is replaced first, so a missing file leaves it empty.
			ModDeclare.g_asBook = new List<ModDeclare.MyNoteBooks>();
			if (!File.Exists(ModDeclare.sDocPath + "MyNotes.dta"))
				return;
			try
			{
				using (BinaryReader br = new BinaryReader(new FileStream(ModDeclare.sDocPath + "MyNotes.dta", FileMode.Open, FileAccess.Read), ModDeclare.fEncU))
				{
					// Pairs are read until the stream ends. A read failure is swallowed, and the
					// pairs read so far are kept.
					while (br.BaseStream.Position < br.BaseStream.Length)
						ModDeclare.g_asBook.Add(new ModDeclare.MyNoteBooks { sFile = br.ReadString(), sFolder = br.ReadString() });
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
