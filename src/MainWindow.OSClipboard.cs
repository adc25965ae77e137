/*
 * Copies the highlighted rubrics of lRubric to the OS pasteboard, numbered from 1 in list order
 * and tagged with the names of their book and chapter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AppKit;

namespace GalroVex
{
	public partial class MainWindow : NSWindow
	{
		// Copies the highlighted rubrics to the OS pasteboard through ModMain2.CopyToWClipboard.
		internal void CopyToOSCB(object sender, EventArgs e)
		{
			DataView dv = ModGlobal.FillDataView("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);
			var l = new List<CBRubric>();
			foreach (Rubric r in lRubric ?? new Rubric[0])
			{
				if (r == null || !r.bHighlight)
					continue;
				// The chapter code is lOrdRef / 1000000, so 12000345 gives 12. A code with no
				// Chapters row leaves Book and Chapter empty.
				dv.RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString();
				l.Add(new CBRubric(r, l.Count + 1) { Book = dv.Count > 0 ? dv[0]["Book Name"].ToString() : "", Chapter = dv.Count > 0 ? dv[0]["Chapter Name"].ToString() : "" });
			}
			ModMain2.CopyToWClipboard(l.ToArray(), ModDeclare.bShowNoRem);
		}
	}
}
