using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using AppKit;
using Foundation;
using Mono.Data.Sqlite;

namespace GalroVex
{
	public partial class MainWindow : NSWindow
	{
		/// <summary>
		/// Copies the highlighted rubrics to the OS pasteboard as text, one line each, in the form
		/// ModMain2.CopyToWClipboard gives a clipboard window: "Book, Chapter; rubric (n) rem,
		/// rem". Each repertory's copy rules apply. LCopyRubrics keeps the rubrics copied, for a
		/// paste into a clipboard.
		/// </summary>
		internal void CopyToOSCB(object sender, EventArgs e)
		{
			ModDeclare.LCopyRubrics = new List<CBRubric>();
			DataView dv = CopyTable("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]");
			DataView dvRem = CopyTable("SELECT * From Remedies ORDER BY Remedy_Number");
			dvRem.Sort = "Remedy_Number";
			StringBuilder sb = new StringBuilder();
			foreach (Rubric r in lRubric ?? new Rubric[0])
			{
				if (r == null || !r.bHighlight)
					continue;
				CBRubric cb = new CBRubric(r, ModDeclare.LCopyRubrics.Count + 1) { bHighlight = false, Book = "", Chapter = "" };
				dv.RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString();
				if (dv.Count > 0)
				{
					cb.Book = dv[0]["Book Name"].ToString();
					cb.Chapter = dv[0]["Chapter Name"].ToString();
				}
				if (dv.Count > 0 && dv[0]["Book Type"].ToString() == "Repertory")
				{
					if (!(dv[0]["Copyable?"] is true))
					{
						ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode101_str) + Environment.NewLine + cb.Book);
						continue;
					}
					if (dv[0]["NonContiguous"] is true && ModMain2.Hasneighbour(cb, ModDeclare.LCopyRubrics))
					{
						ModMain.ShowMessage(ModLocal.GetLocalString("The author of this work does not allow you to copy rubrics that are next to each other in the repertory. Please re-select."));
						return;
					}
					int nMax = Convert.IsDBNull(dv[0]["Text Amount"]) ? -1 : Convert.ToInt32(dv[0]["Text Amount"]);
					if (ModMain2.Exceedsmax(nMax, cb, ModDeclare.LCopyRubrics))
					{
						ModMain.ShowMessage(ModLocal.GetLocalString("A maximum of 20 rubrics can be copied from this work onto the OS clipboard in one copy operation. Please re-select.").Replace("20", nMax.ToString()));
						break;
					}
				}
				ModDeclare.LCopyRubrics.Add(cb);
				string sPre = ModDeclare.bShowBkCb ? cb.Book : "";
				if (ModDeclare.bShowChapCb)
					sPre += (sPre.Length > 0 ? ", " : "") + cb.Chapter;
				if (sPre.Length > 0)
					sb.Append(sPre + "; ");
				sb.Append(ModMain.ApplyBoennFilter(cb.sRubric) + " (" + cb.oRem.Count.ToString() + ") ");
				if (!ModDeclare.bShowNoRem)
					sb.Append(CopyRemText(cb, dvRem));
				sb.AppendLine();
			}
			NSPasteboard pb = NSPasteboard.GeneralPasteboard;
			pb.ClearContents();
			pb.WriteObjects(new NSString[] { (NSString)sb.ToString() });
			if (ModDeclare.LCopyRubrics.Count > 0)
				ModMain.ShowMessage(ModDeclare.LCopyRubrics.Count.ToString() + " " + ModLocal.GetLocalString("Rubrics have been copied"));
		}

		static DataView CopyTable(string sql)
		{
			DataTable dt = new DataTable();
			new SqliteDataAdapter(new SqliteCommand(sql, ModDeclare.SQLiteConnection1)).Fill(dt);
			return new DataView(dt);
		}

		// Remedies not excluded by source: abbreviation (grades 3 and 4 in capitals when grades
		// are shown), then the author when authors are shown.
		static string CopyRemText(CBRubric cb, DataView dvRem)
		{
			bool bSda = ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + (cb.lOrdRef / 1000000).ToString("00000"));
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < cb.oRem.Count; i++)
			{
				Remedy m = cb.oRem[i];
				int ri = ModDeclare.asAuthEx.IndexOf(m.ICodeSrc) > -1 ? -1 : dvRem.Find(m.ICodeRem % 10000);
				if (ri < 0)
					continue;
				string abr = Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower();
				int g = ModMain.GetGradeValue(m.ICodeRem);
				sb.Append(ModDeclare.bShowGrades && (g == 3 || g == 4) ? abr.ToUpper() : abr);
				if (ModDeclare.bShowAuthors)
					sb.Append(" " + CopyAuthor(m, bSda));
				if (i < cb.oRem.Count - 1)
					sb.Append(", ");
			}
			return sb.ToString();
		}

		// The author code not excluded, "Multiple" for more than one; without an SDA file the
		// source code.
		static string CopyAuthor(Remedy m, bool bSda)
		{
			if (!bSda)
				return m.ICodeSrc != -1 && ModDeclare.asAuthEx.IndexOf(m.ICodeSrc) < 0 ? m.ICodeSrc.ToString() : "";
			if (m.IAuNum == -1)
				return "";
			string s = "";
			int n = 0;
			for (int k = 0; k < Math.Max(m.IAuCt, 1); k++)
			{
				int a = m.IAuCt < 2 && ModDeclare.nLoadedBook == 26 ? m.IAuNum : ModMain2.GetAuthor(m.IAuNum + k);
				if (a > -1 && ModDeclare.asAuthEx.IndexOf(a) < 0)
				{
					s = a.ToString();
					n++;
				}
			}
			return n > 1 ? ModLocal.GetLocalString("Multiple") : s;
		}
	}
}
