/*
 * Builds bar charts that count remedies by kingdom, family or name, taken from the rubrics of the
 * browsed chapter, the repertory search hits or the materia medica search hits. The small entry
 * points pick the source and the kind. ChartRubrics and MMSearchRemedies turn that source into a
 * flat remedy list. ChartRemedies tallies the list against the Remedies, Classifications and
 * Families tables and opens a chart window with the largest counts first. CheckPatientsDatabase
 * creates the patients database from a SQL script when the file is missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace GalroVex
{
	public partial class MainWindow
	{
		// Kingdom (0), family (1) and remedy (2) charts of the browsed chapter, the repertory search
		// hits and the materia medica search hits.
		internal void RBKing() { ChartRubrics(lRubric, 0); }
		internal void RBFam() { ChartRubrics(lRubric, 1); }
		internal void RSKing() { ChartRubrics(ModDeclare.SrchSymp, 0); }
		internal void RSFam() { ChartRubrics(ModDeclare.SrchSymp, 1); }
		internal void ChartRepRemedies() { ChartRubrics(ModDeclare.SrchSymp, 2); }
		internal void ChartMMSearch(int nKind) { ChartRemedies(MMSearchRemedies(), nKind, ""); }
		internal void ChartMMRemedies() { ChartRemedies(MMSearchRemedies(), 2, ""); }

		// The remedies of the highlighted rubrics, or of all rubrics when none is highlighted.
		void ChartRubrics(Rubric[] aRub, int nKind)
		{
			List<Remedy> lRx = new List<Remedy>();
			if (aRub != null)
			{
				// When at least one rubric is highlighted, only the highlighted rubrics
				// contribute; otherwise every rubric does. A remedy listed under three
				// contributing rubrics is added three times, so the counts show how often it
				// occurs.
				bool bHL = Array.Exists(aRub, r => r != null && r.bHighlight);
				foreach (Rubric r in aRub)
					if (r != null && r.oRem != null && (r.bHighlight || !bHL))
						lRx.AddRange(r.oRem.Where(x => x != null));
			}
			// The chart title gets the name of the book view's selected row. It gets no suffix
			// when nothing is selected or when the row is not a BookChap.
			BookChap bc = vwBookView.SelectedRow > -1 ? vwBookView.ItemAtRow(vwBookView.SelectedRow) as BookChap : null;
			ChartRemedies(lRx, nKind, bc == null ? "" : bc.Name);
		}

		// Each hit chapter of the MM search is a remedy, named by [MM Browse].[MM Remedy Name].
		List<Remedy> MMSearchRemedies()
		{
			List<Remedy> lRx = new List<Remedy>();
			DataView dv = ModGlobal.FillDataView("SELECT Remedies.Remedy_Number, [MM Browse].[MM Remedy Name] FROM [MM Browse] INNER JOIN Remedies ON [MM Browse].[MM Remedy Abbrev]=Remedies.Abbreviation;", ModDeclare.SQLiteConnection1);
			dv.Sort = "[MM Remedy Name]";
			if (ModDeclare.dsSrch != null)
				foreach (BookChap bk in ModDeclare.dsSrch.BookChaps)
					foreach (BookChap ch in bk.Chapters)
					{
						// Find relies on the Sort set just above. Each hit chapter whose name
						// matches a remedy name adds that remedy once, so a remedy hit in two
						// books is counted twice. Names that match nothing are skipped.
						int k = dv.Find(ch.Name);
						if (k > -1)
							lRx.Add(new Remedy(Convert.ToInt32(dv[k]["Remedy_Number"]), -1));
					}
			return lRx;
		}

		// Charts the remedies by kingdom (nKind 0), family (1) or remedy (2), the largest first.
		void ChartRemedies(List<Remedy> lRx, int nKind, string sName)
		{
			Dictionary<string, int> dCount = new Dictionary<string, int>();
			DataView dvRx = null, dvName = null;
			// sCol names the text column of the Classifications or Families table that labels each
			// bar; kind 2 never reads it.
			string sCol = nKind == 0 ? ModDeclare.sClassText : ModDeclare.sFamilyText;
			if (nKind < 2)
			{
				StringBuilder s = new StringBuilder("SELECT Remedy_Number");
				if (nKind == 0)
					s.Append(", Classification");
				for (int i = 1; nKind == 1 && i <= ModDeclare.nCntFamilies; i++)
					s.Append(", Family_" + i.ToString());
				dvRx = ModGlobal.FillDataView(s.ToString() + " FROM Remedies;", ModDeclare.SQLiteConnection1);
				dvRx.Sort = "Remedy_Number";
				dvName = ModGlobal.FillDataView(nKind == 0 ? "SELECT * FROM Classifications;" : "SELECT * FROM Families;", ModDeclare.SQLiteConnection1);
				dvName.Sort = nKind == 0 ? "[Class Code]" : "[Family Code]";
			}
			foreach (Remedy rx in lRx)
			{
				// Kind 2 counts each remedy by its SRem name and never queries the tables;
				// remedies with an empty name are skipped.
				if (nKind == 2)
				{
					if (!string.IsNullOrEmpty(rx.SRem))
						dCount[rx.SRem] = dCount.GetValueOrDefault(rx.SRem) + 1;
					continue;
				}
				// Remedy codes are reduced modulo 10000 before the lookup, so 20345 becomes 345. A
				// code with no Remedies row adds nothing.
				int k = dvRx.Find(rx.ICodeRem % 10000);
				// Column 0 is Remedy_Number, so the scan starts at 1. Empty cells and codes
				// missing from the name table are skipped. Every other column adds one to its
				// name, so a remedy in two families counts once for each family.
				for (int c = 1; k > -1 && c < dvRx.Table.Columns.Count; c++)
				{
					int n = dvRx[k][c] == DBNull.Value ? -1 : dvName.Find(dvRx[k][c]);
					if (n > -1)
					{
						string sKey = Convert.ToString(dvName[n][sCol]);
						dCount[sKey] = dCount.GetValueOrDefault(sKey) + 1;
					}
				}
			}
			// When nothing was counted, for example no rubrics or only unknown remedy codes, a
			// message is shown instead of the chart.
			if (dCount.Count == 0)
			{
				ModMain.ShowMessage(ModLocal.GetLocalString("No remedies"));
				return;
			}
			List<KeyValuePair<string, int>> lPoints = dCount.OrderByDescending(p => p.Value).ToList();
			string sTitle = ModLocal.GetLocalString(nKind == 0 ? "Kingdoms" : nKind == 1 ? "Families" : "Remedies");
			frmChartController fc = new frmChartController { header = sName.Length > 0 ? sTitle + ": " + sName : sTitle };
			fc.Window.ShowChart(lPoints);
			fc.ShowWindow(this);
		}

		// Makes a missing patients database from Resources/cases.sql.
		internal void CheckPatientsDatabase()
		{
			string sDb = ModDeclare.sDocPath + ModGlobal.defaultDatabaseName;
			// The Patients folder is created on every call, even when the database already exists.
			Directory.CreateDirectory(ModDeclare.sDocPath + "Patients");
			if (File.Exists(sDb))
				return;
			try
			{
				using (SqliteConnection cnn = new SqliteConnection("Data source=" + sDb + ";Version=3;"))
				{
					cnn.Open();
					using (SqliteCommand cmd = new SqliteCommand(File.ReadAllText(ModDeclare.sResPath + "cases.sql"), cnn))
						cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				// The using block has already closed the connection when this runs. Deleting the
				// partial file makes the next call run the script again instead of keeping a
				// half-built database.
				File.Delete(sDb);
				ModMain.ShowMessage(ex.Message, "CheckPatientsDatabase");
			}
		}
	}
}
