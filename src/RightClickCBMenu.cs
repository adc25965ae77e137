/*
 * Builds a context menu with one item that opens a ten-entry submenu, one entry per clipboard, and
 * copies the rubrics held in rb into the chosen clipboard. Each entry's Tag holds its zero-based
 * clipboard index. CopyReptoClipboard reads that index, calls AddRubricToClipboard, and then asks
 * the owning clip window and the main window's cv to redraw. AddRubricToClipboard finds or
 * registers the clipboard's controller in ModDeclare.cClipform and appends each rubric that
 * ModMain.NewRubric accepts. For each added rubric it fills in the book and chapter names from the
 * database, saves the temp file and records the rubric in anRubrictoClip.
 */
using AppKit;
using CoreGraphics;
using System;
using System.Collections.Generic;
using System.Data;

using EventArgs = System.EventArgs;

namespace GalroVex
{
	public class RightClickCBMenu : NSMenu
	{
		// constructor

		internal CBRubric[] rb;
		/// <summary>
		/// CopyReptoClipboard casts this window's window to frmClip, so the menu must be shown from
		/// a clip window's display view.
		/// </summary>
		internal CBDisplayView owner;

		public RightClickCBMenu()
		{
			var A = new NSMenuItem(ModLocal.GetLocalString("Take to clipboard"));
			A.Submenu = new NSMenu(A.Title);
			{
				for (long i = 0; i < 10; i++)
				{
					// Entry i is labelled i + 1, so Tag 0 appears as clipboard 1.
					var B = new NSMenuItem(ModLocal.GetLocalString("Clipboard") + " " + (i + 1).ToString())
					{
						Tag = (nint)i
					};
					B.Activated += CopyReptoClipboard;
					A.Submenu.AddItem(B);
				}
			}
			AddItem(A);
		}

		internal void CopyReptoClipboard(object sender, EventArgs e)
		{
			nint index = ((NSMenuItem)sender).Tag;

			// The cast gives access to the clip window's cv and cbdv views, which are redrawn
			// after the copy.
			var c = (frmClip)owner.Window.WindowController.Window;

			AddRubricToClipboard(rb, (int)index);

			c.cv.SetNeedsDisplayInRect(c.cv.Frame);
			c.cbdv.SetNeedsDisplayInRect(c.cbdv.Frame);
			ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
		}

		/// <summary>
		/// The controller built on the first line is kept only when cClipform has no entry for
		/// Index; otherwise the registered one is used.
		/// </summary>
		internal void AddRubricToClipboard(CBRubric[] rList, int Index)
		{
			var cfClip = new FrmClipController(Index);

			if (ModDeclare.cClipform.ContainsKey(Index))
			{
				cfClip = ModDeclare.cClipform[Index];
			}
			else
			{
				ModDeclare.cClipform.Add(Index, cfClip);
			}
			// A new clipboard starts with an empty array so the resize below can grow it one slot
			// per accepted rubric.
			if (cfClip.aRubric == null)
			{
				cfClip.aRubric = new CBRubric[0];
			}

			foreach (Rubric objrubric in rList)
			{
				var rTemp = objrubric;
				var r = cfClip.aRubric;
				// NewRubric checks rTemp against the clipboard's current rubrics; only on true is
				// the array grown and its new last slot filled.
				if (ModMain.NewRubric(rTemp, r))
				{
					Array.Resize(ref cfClip.aRubric, cfClip.aRubric.GetLength(0) + 1);
					// The second argument is the array's new length, so the first rubric on an
					// empty clipboard gets 1.
					cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)] = new CBRubric(objrubric, cfClip.aRubric.GetLength(0));

					ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand();

					ModDeclare.SQLiteCommand1.CommandText = "SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]";
					ModDeclare.SQLiteCommand1.Connection = ModDeclare.SQLiteConnection1;
					var dTable = new DataTable("Chapters");

					ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
					ModDeclare.SQLiteDataAdapter1.Fill(dTable);

					// The filter keeps the chapter whose code equals lOrdRef divided by 1000000
					// with integer division; lOrdRef 12003456 gives chapter 12. When no row
					// matches, Book and Chapter keep whatever the constructor set.
					var dv = new DataView(dTable)
					{
						Sort = "[Chapter Code]",
						RowFilter = "[Chapter Code]=" + (objrubric.lOrdRef / 1000000L).ToString()
					};

					if (dv.Count > 0)
					{
						cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].Book = dv[0]["Book Name"].ToString();
						cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].Chapter = dv[0]["Chapter Name"].ToString();
					}

					cfClip.aRubric[cfClip.aRubric.GetUpperBound(0)].bHighlight = false;

					var rct = ModDeclare.mainWindowController.Window.cv.Frame;
					rct.X = rct.X + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
					rct.Y = rct.Y + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;

					ModDeclare.mainWindowController.Window.cv.DrawRect(rct);

					cfClip.Window.Title = ModDeclare.gaCBSet[Index].Username;

					ModMain2.SaveTempFile();

					ModDeclare.anRubrictoClip.Add(new CBNums(objrubric));
				}
			}

			// Every registered clipboard is redrawn. When bAutoRepert is set, each repertory chart
			// whose Index matches a clipboard takes that clipboard's rubrics, if it has any, and
			// then rebuilds with PrepareRCRems(true).
			foreach (KeyValuePair<int, FrmClipController> k in ModDeclare.cClipform)
			{
				if (ModDeclare.bAutoRepert)
				{
					frmRepChartController f = null;
					foreach (KeyValuePair<int, frmRepChartController> k2 in ModDeclare.cRepertForm)
					{
						f = k2.Value;
						if (k.Value.Index == f.Index)
						{
							if (k.Value.aRubric != null && k.Value.aRubric.GetLength(0) > 0)
							{
								f.aRubric = k.Value.aRubric;
							}
							f.Window.PrepareRCRems(true);
						}
					}
				}

				k.Value.Window.cv.SetNeedsDisplayInRect(k.Value.Window.cv.Frame);
				k.Value.Window.cbdv.SetNeedsDisplayInRect(k.Value.Window.cbdv.Frame);
			}

			ModDeclare.bChangedClipboards = true;
			// The controller's window is hidden whether or not any rubric was added.
			cfClip.Window.IsVisible = false;
		}
	}
}
