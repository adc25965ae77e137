using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using AppKit;
using Mono.Data.Sqlite;

namespace GalroVex
{
	internal partial class ModSearch
	{
		// Index of the synonym line (aCross) whose first word is sWord, in any case; -1 if none.
		internal static int FindExactXRef(string sWord)
		{
			sWord = (sWord ?? "").Trim();
			for (int i = 0; i < ModDeclare.aCross.Count; i++)
			{
				string s = ModDeclare.aCross[i] ?? "";
				if (s.Length > 0 && string.Compare(s.Split(',')[0].Trim(), sWord, StringComparison.CurrentCultureIgnoreCase) == 0)
					return i;
			}
			return -1;
		}

		// First entry of the sorted word list that starts with sPrefix, or -1.
		internal static int FindAthPartialarr(List<string> aIndex, string sPrefix)
		{
			if (string.IsNullOrEmpty(sPrefix))
				return -1;
			int i = aIndex.BinarySearch(sPrefix);
			if (i < 0)
				i = ~i;
			return i < aIndex.Count && aIndex[i].StartsWith(sPrefix) ? i : -1;
		}

		// Hits found in both sorted lists (same book, chapter and rubric), each once.
		internal static List<SearchValue> Repintersect(List<SearchValue> a, List<SearchValue> b)
		{
			List<SearchValue> l = new List<SearchValue>();
			int i = 0, j = 0;
			while (i < a.Count && j < b.Count)
			{
				int c = a[i].CompareTo(b[j]);
				if (c < 0)
					i++;
				else if (c > 0)
					j++;
				else
				{
					if (l.Count == 0 || l[l.Count - 1].CompareTo(a[i]) != 0)
						l.Add(a[i]);
					i++;
				}
			}
			return l;
		}

		// The hits of a search word and of each of its other forms, sorted, each once.
		internal static List<SearchValue> ReadRepIndex(Searchlist s, bool bStem, bool bSyn)
		{
			List<SearchValue> l = new List<SearchValue>();
			foreach (string w in s.Otherwords)
				l.AddRange(ReadRepIndex(w, bStem, bSyn));
			l.Sort();
			return l.Where((v, i) => i == 0 || v.CompareTo(l[i - 1]) != 0).ToList();
		}

		// SrchSymp = the stored theme or connection hits of a chapter or of a book (-1: all).
		internal static void RefillSrchSympArray(int nCode, Rubric[] aStore)
		{
			ModDeclare.SrchSymp = Array.FindAll(aStore ?? new Rubric[0], r => r != null && !string.IsNullOrEmpty(r.sRubric)
				&& (nCode == -1 || r.lOrdRef / 1000000 == nCode || r.lOrdRef / 100000000 == nCode));
		}

		static string ConFile(int nCh)
		{
			return ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "con" + nCh.ToString("00000");
		}

		internal static void StreamReadConnections(int nCh)
		{
			LoadConnections(ref nCh);
		}

		// Writes acConnections to Data/con{ch}.bin in the 544-byte layout LoadConnections reads, NUL-padded.
		internal static void StreamWriteConnections(int nCh)
		{
			using (BinaryWriter bw = new BinaryWriter(File.Create(ConFile(nCh) + ".bin")))
			{
				foreach (ModDeclare.Connection c in ModDeclare.acConnections)
				{
					bw.Write(c.nIndex);
					bw.Write(Pad(c.strRubric, 100));
					for (int q = 0; q <= 10; q++)
						bw.Write(Pad(c.sConnection?[q], 40));
				}
			}
		}

		static byte[] Pad(string s, int nLen)
		{
			byte[] b = new byte[nLen], t = (ModDeclare.fEnc ?? Encoding.Latin1).GetBytes((s ?? "").Trim());
			Array.Copy(t, b, Math.Min(t.Length, nLen));
			return b;
		}

		internal static DataTable Table(string sSql, params object[] aValue)
		{
			DataTable dt = new DataTable();
			SqliteCommand cmd = new SqliteCommand(sSql, ModDeclare.SQLiteConnection1);
			for (int i = 0; i < aValue.Length; i++)
				cmd.Parameters.AddWithValue("@p" + i, aValue[i]);
			using (SqliteDataAdapter da = new SqliteDataAdapter(cmd))
				da.Fill(dt);
			return dt;
		}

		// Remedies (sorted by Remedy_Number) of the chosen kingdoms, families, miasms and states, coded
		// as ScanDataList reads them; nothing chosen keeps every remedy.
		internal static DataView RemedyFilter(List<BookChap> lSel)
		{
			StringBuilder sb = new StringBuilder();
			DataView dv = ModGlobal.FillDataView("SELECT * FROM [Miasm Types];", ModDeclare.SQLiteConnection1);
			dv.Sort = "[Type Code]";
			ScanDataList(dv, ref lSel, ref sb);
			dv = ModGlobal.FillDataView("SELECT * FROM Remedies;", ModDeclare.SQLiteConnection1);
			dv.Sort = "Remedy_Number";
			dv.RowFilter = sb.ToString();
			return dv;
		}

		// The remedy filter of the repertory search: the kingdoms and families chosen in the search window.
		internal static DataView GetDataFiltRS(FrmSearch fs)
		{
			return RemedyFilter(new List<BookChap>(fs.dsRepSearch.BookChaps));
		}

		// A rubric's remedies, read from its chapter when not yet loaded.
		static List<Remedy> Remedies(Rubric r)
		{
			if (r.oRem != null && r.oRem.Count > 0)
				return r.oRem;
			List<Remedy> l = new List<Remedy>();
			for (int i = 0; i < r.lCrossRef; i++)
				l.Add(ModMain.GetRemedies(r.iNumRem, i, (int)(r.lOrdRef / 1000000L)));
			return l.FindAll(m => m != null);
		}

		// True when at least nMax (at least one) of the rubric's remedies are in dv (sorted by Remedy_Number).
		internal static bool SearchDataFilter(Rubric r, DataView dv, int nMax)
		{
			return Remedies(r).Count(m => dv.Find(m.ICodeRem % 10000) > -1) >= Math.Max(nMax, 1);
		}

		// Drops repeated hits and hits of books the hit list does not show (excluded or not licensed).
		internal static void FilterSrchLookup()
		{
			HashSet<int> hsBook = new HashSet<int>(ModDeclare.dsSrch.BookChaps.Where(b => b.RD != null).Select(b => b.RD.Bookcode));
			HashSet<string> hsSeen = new HashSet<string>();
			ArrayList l = new ArrayList();
			foreach (SearchValue v in ModDeclare.srchLookup)
				if (hsBook.Contains(v.NChapter / 100) && hsSeen.Add(v.NChapter + ":" + v.NSection + ":" + v.BAdd + ":" + v.NAddition))
					l.Add(v);
			ModDeclare.srchLookup = l;
		}

		// The combine dialog, opened modally; null after Cancel.
		static frmCboRubric AskCombine()
		{
			frmCboRubricController c = new frmCboRubricController();
			NSApplication.SharedApplication.RunModalForWindow(c.Window);
			return c.Window.strRubric.Length > 0 ? c.Window : null;
		}

		// Puts on clipboard nClip one rubric that unites the rubrics as the combine dialog chooses: its
		// name, all or the common remedies, grade 1, highest or lowest. Kept with the case's combined symptoms.
		static void CombineToClipboard(List<Rubric> lRub, int nClip)
		{
			lRub = lRub.FindAll(r => r != null && !string.IsNullOrEmpty(r.sRubric));
			frmCboRubric f = lRub.Count > 0 ? AskCombine() : null;
			if (f == null)
				return;
			Dictionary<int, Remedy> d = new Dictionary<int, Remedy>();
			Dictionary<int, int> dIn = new Dictionary<int, int>();
			foreach (Rubric r in lRub)
			{
				List<Remedy> lRem = Remedies(r);
				foreach (Remedy m in lRem)
				{
					int k = m.ICodeRem % 10000;
					if (!d.ContainsKey(k) || (f.nGrade == 2 ? d[k].ICodeRem > m.ICodeRem : d[k].ICodeRem < m.ICodeRem))
						d[k] = m;
				}
				foreach (int k in lRem.Select(m => m.ICodeRem % 10000).Distinct())
					dIn[k] = dIn.GetValueOrDefault(k) + 1;
			}
			Rubric c = new Rubric { lOrdRef = lRub[0].lOrdRef, sRubric = f.strRubric, combine = string.Join(",", lRub.Select(r => r.lOrdRef)) };
			c.oRem = d.Where(kv => f.optCommonRx.IntValue == 0 || dIn[kv.Key] == lRub.Count).Select(kv => f.nGrade == 0 ? new Remedy(10000 + kv.Key, kv.Value.ICodeSrc) : kv.Value).ToList();
			ToClipboard(c, nClip);
		}

		static void ToClipboard(Rubric c, int nClip)
		{
			c.lOrdRefAdd = -1 - ModDeclare.aCombinedSymp.Count;
			c.lCrossRef = c.oRem.Count;
			c.sNode[0] = c.sRubric;
			ModDeclare.mainWindowController.Window.cv.AddRubricToClipboard(new List<Rubric> { c }, nClip);
			if (ModDeclare.cClipform.ContainsKey(nClip) && ModDeclare.cClipform[nClip].aRubric?.Length > 0)
				ModDeclare.aCombinedSymp.Add(ModDeclare.cClipform[nClip].aRubric[^1]);
		}

		// Combine: the search hits shown in the main window as one rubric on clipboard nClip.
		internal static void CopySearchRep(MainWindow mw, int nClip, bool _)
		{
			CombineToClipboard(new List<Rubric>(mw.lRubric ?? new Rubric[0]), nClip);
		}

		// Combine: the remedies whose materia medica text the search found, at grade 1, as one rubric
		// named in the combine dialog on clipboard nClip.
		internal static void CopySearchMM(MainWindow mw, int nClip)
		{
			HashSet<int> d = new HashSet<int>();
			foreach (BookChap b in ModDeclare.dsSrch.BookChaps.SelectMany(b => b.Chapters.Count > 0 ? b.Chapters : new List<BookChap> { b }))
			{
				// By book the chapter names the remedy, by remedy its parent does.
				string sAbb = b.MD == null ? "" : MMAbbrev(b.MD.MMFP, b.Name == b.MD.SBook ? b.SParent : b.Name);
				int n = ModDeclare.aRem.FirstOrDefault(kv => kv.Value == sAbb).Key is string s ? int.Parse(s) : -1;
				if (n > -1)
					d.Add(n);
			}
			frmCboRubric f = d.Count > 0 ? AskCombine() : null;
			if (f == null)
				return;
			Rubric c = new Rubric { sRubric = f.strRubric };
			c.combine = c.sRubric;
			c.oRem = d.Select(n => new Remedy(10000 + n, -1)).ToList();
			ToClipboard(c, nClip);
		}

		// Combine in the cross-reference window: the rubric with the rubrics it refers to, on clipboard 1.
		internal static void CopyCombineXRefToClipboard(long lOrdRef, string sRubric)
		{
			List<Rubric> l = new List<Rubric> { ModMain.GetRepertory(lOrdRef % 1000000 + 1, (int)(lOrdRef / 1000000), false) };
			if (ModDeclare.dsXRL != null)
				l.AddRange(ModDeclare.dsXRL.XRL.Select(x => ModMain.GetRepertory(x.LOrdRef % 1000000 + 1, (int)(x.LOrdRef / 1000000), false)));
			if (l[0] != null && string.IsNullOrEmpty(l[0].sRubric))
				l[0].sRubric = sRubric;
			CombineToClipboard(l, 0);
		}

		// The lower-case abbreviation of the remedy a materia medica chapter is about, from [MM Browse]
		// (book prefix and remedy name) or the remedy's long name; "" if unknown.
		static string MMAbbrev(string sPrefix, string sName)
		{
			DataTable dt = Table("SELECT [MM Remedy Abbrev] FROM [MM Browse] WHERE [MM Book]=@p0 AND [MM Remedy Name]=@p1 UNION ALL SELECT Abbreviation FROM Remedies WHERE Long_Name=@p1;", sPrefix ?? "", sName ?? "");
			return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString().ToLower() : "";
		}

		// The hits (chapter piece, section, paragraph, sentence, word number) of a word in a book's
		// Index/<prefix>.IX2, for the index words it matches: itself, with stemming the words it
		// begins, with synonyms its synonyms. sl collects the index words matched.
		static List<int[]> MMWordHits(MMList ml, string sWord, Searchlist sl)
		{
			List<string> lw = new List<string> { sWord };
			int x = ModDeclare.bSynMM ? FindExactXRef(sWord) : -1;
			if (x > -1)
				lw.AddRange(ModDeclare.aCross[x].Split(',').Skip(1).Select(s => s.Trim()).Where(s => s.Length > 0));
			List<int[]> l = new List<int[]>();
			string sFile = ModDeclare.sLibPath + "Index" + Path.DirectorySeparatorChar + ml.sBook + ".IX2";
			if (!File.Exists(sFile))
				return l;
			using (BinaryReader br = new BinaryReader(new FileStream(sFile, FileMode.Open, FileAccess.Read)))
			{
				foreach (MMIndex ix in ml.alData)
				{
					if (!lw.Exists(w => string.Compare(ix.wordname, w, StringComparison.CurrentCultureIgnoreCase) == 0
						|| ModDeclare.bStemMM && ix.wordname.StartsWith(w, StringComparison.CurrentCultureIgnoreCase)))
						continue;
					if (!sl.Holds(ix.wordname))
						sl.Otherwords.Add(ix.wordname);
					br.BaseStream.Position = ix.nAddress;
					for (int i = 0; i < ix.nEntries && br.BaseStream.Position + 20 <= br.BaseStream.Length; i++)
						l.Add(new[] { br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32() });
				}
			}
			return l;
		}

		// The place that the words of one line must share: chapter piece and section, paragraph or sentence.
		static string MMUnit(int[] h, int nPart)
		{
			return h[0] + ":" + (nPart == 0 ? h[1] : nPart == 1 ? h[2] : h[3]);
		}

		// Hits of the first word of a line at places where every other word of the line occurs too (within
		// nWithin words for part 4).
		static List<int[]> MMLineHits(MMList ml, string sLine, int nPart, int nWithin)
		{
			List<List<int[]>> lWords = new List<List<int[]>>();
			foreach (string w in sLine.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				Searchlist sl = ModDeclare.sMMSearchArray.Find(s => s.Word == w);
				if (sl == null)
					ModDeclare.sMMSearchArray.Add(sl = new Searchlist(w));
				lWords.Add(MMWordHits(ml, w, sl));
			}
			if (lWords.Count == 0)
				return new List<int[]>();
			return lWords[0].FindAll(h => lWords.Skip(1).All(lo => nPart == 4
				? lo.Exists(g => g[0] == h[0] && Math.Abs(g[4] - h[4]) <= nWithin)
				: lo.Exists(g => MMUnit(g, nPart) == MMUnit(h, nPart))));
		}

		// The materia medica search (on the dictionary search: the dictionaries). Lines of sSearch are
		// alternatives; the words of a line must meet in one section, paragraph or sentence (nPart 0-3,
		// -1: nMMSrchPart) or within nWithin words (4). Places holding a word of sExclude drop out.
		// bKing/bFam/bRem keep the chapters of the remedies of asSel (kingdom or family codes, or
		// abbreviations); nBooks 1 leaves out the books excluded from search and those outside
		// sMMFilter; asBooks, when not empty, names the books. The hits go to srchLookup and dsSrch, by
		// book (bByBook) or by remedy; with the materia medica, My Notes files holding the words too.
		internal static void SearchMM(string sSearch, bool bKing, bool bFam, bool bRem, List<string> asSel, int nPart, int nBooks, int nWithin, bool bByBook, List<string> asBooks, string sExclude)
		{
			nPart = nPart < 0 ? ModDeclare.nMMSrchPart : nPart;
			nWithin = nWithin > 0 ? nWithin : Math.Max(ModDeclare.nMMSrchWithin, 1);
			bool bDict = ModDeclare.srchIndex == 4;
			ModDeclare.srchLookup = new ArrayList();
			ModDeclare.dsSrch = new BookChapOutlineDataSource();
			ModDeclare.sMMSearchArray = new List<Searchlist>();
			string[] aLines = (sSearch ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
			ModDeclare.lmMMList ??= ModMain2.LoadPrimaryMMInd();
			HashSet<string> hsRem = null;
			if (bKing || bFam)
				hsRem = new HashSet<string>(RemedyFilter(asSel.Select(s => new BookChap("", Convert.ToInt32(s))).ToList()).Cast<DataRowView>().Select(r => r["Abbreviation"].ToString().ToLower()));
			else if (bRem)
				hsRem = new HashSet<string>(asSel.Select(s => s.ToLower()));
			DataView dvBook = new DataView(Table("SELECT * FROM Books WHERE [Book Type]=@p0;", bDict ? "Dictionary" : "Materia Medica")) { Sort = "[Book Screen Display Order]" };
			if (nBooks == 1 && ModDeclare.sMMFilter.Length > 0)
				dvBook.RowFilter = ModDeclare.sMMFilter;
			Dictionary<string, BookChap> dRem = new Dictionary<string, BookChap>();
			foreach (DataRowView b in dvBook)
			{
				string sName = b["Book Name"].ToString(), sPre = b["MatMedFilePrefix"].ToString();
				MMList ml = ModDeclare.lmMMList?.Find(m => string.Compare(m.sBook, sPre, true) == 0);
				if (ml?.alData == null || (asBooks.Count > 0 ? !asBooks.Contains(sName) : nBooks == 1 && ModDeclare.asMMSrchExcl.Contains(sName)) || !bDict && !ModDeclare.gsMMType.Contains(sPre))
					continue;
				int nCode = Convert.ToInt32(b["Book Code"]), nBSDO = Convert.ToInt32(b["Book Screen Display Order"]);
				List<int[]> lHit = aLines.SelectMany(s => MMLineHits(ml, s, nPart, nWithin)).ToList();
				HashSet<string> hsEx = new HashSet<string>((sExclude ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).SelectMany(w => MMWordHits(ml, w, new Searchlist(w))).Select(h => MMUnit(h, nPart)));
				lHit = lHit.Where(h => !hsEx.Contains(MMUnit(h, nPart))).GroupBy(h => MMUnit(h, nPart == 4 ? 2 : nPart)).Select(g => g.First()).OrderBy(h => h[0]).ThenBy(h => h[4]).ToList();
				BookChap bk = new BookChap(sName, nCode) { MD = new MMData(nCode, -1, sName, nBSDO, sPre, "", 0) }, bkNma = new BookChap(sName, nCode) { MD = bk.MD };
				ModMain.ReadChapters(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar + sPre + ".nma", bkNma, false);
				foreach (IGrouping<int, int[]> g in lHit.GroupBy(h => h[0]))
				{
					string sChap = bkNma.Chapters.Find(c => c.ChapCode == g.Key)?.Name ?? g.Key.ToString();
					if (hsRem != null && !hsRem.Contains(MMAbbrev(sPre, sChap)))
						continue;
					MMData md = new MMData(nCode, g.Key, sName, nBSDO, sPre, "", 0);
					foreach (int[] h in g)
						md.AlHits.Add(new SearchValue(nCode, h[0], h[1], nPart == 0 ? h[1] : nPart == 1 ? h[2] : nPart == 2 ? h[3] : 0, h[3], h[4], ""));
					ModDeclare.srchLookup.AddRange(md.AlHits);
					if (bByBook)
						bk.Chapters.Add(new BookChap(sChap, g.Key, sName, bk) { MD = md });
					else
					{
						if (!dRem.TryGetValue(sChap, out BookChap r))
							ModDeclare.dsSrch.BookChaps.Add(dRem[sChap] = r = new BookChap(sChap, g.Key) { MD = md });
						r.Chapters.Add(new BookChap(sName, g.Key, sChap, r) { MD = md });
					}
				}
				if (bk.Chapters.Count > 0)
					ModDeclare.dsSrch.BookChaps.Add(bk);
			}
			if (!bDict && ModDeclare.srchIndex == 2)
				SearchMyNotes(aLines);
			ModDeclare.sMMSearchString = ModDeclare.sMMSearchArray.SelectMany(s => s.Otherwords).Distinct().ToList();
		}

		// My Notes files (Index/MyNotes.db, as ReIndexMyNotes builds it) that hold every word of a line.
		static void SearchMyNotes(string[] aLines)
		{
			string sDb = ModDeclare.sDocPath + "Index" + Path.DirectorySeparatorChar + "MyNotes.db";
			string sDir = ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar;
			if (!File.Exists(sDb) || !Directory.Exists(sDir))
				return;
			string[] aFile = Directory.GetFiles(sDir, "*.*", SearchOption.AllDirectories);
			SortedSet<int> ss = new SortedSet<int>();
			using (SqliteConnection con = new SqliteConnection("Data source=" + sDb + ";Version=3;"))
			{
				con.Open();
				foreach (string sLine in aLines)
				{
					IEnumerable<int> e = null;
					foreach (string w in sLine.ToLower().Split(' ', StringSplitOptions.RemoveEmptyEntries))
					{
						SqliteCommand cmd = new SqliteCommand("SELECT DISTINCT book FROM occ JOIN words ON wordoffset=offset WHERE word=@w OR (@s=1 AND word LIKE @w || '%');", con);
						cmd.Parameters.AddWithValue("@w", w);
						cmd.Parameters.AddWithValue("@s", ModDeclare.bStemMM ? 1 : 0);
						List<int> l = new List<int>();
						using (SqliteDataReader rd = cmd.ExecuteReader())
							while (rd.Read())
								l.Add(Convert.ToInt32(rd[0]));
						e = e == null ? l : e.Intersect(l);
					}
					ss.UnionWith(e ?? new int[0]);
				}
			}
			BookChap bc = new BookChap(ModLocal.GetLocalString("My Notes"), -1);
			foreach (int n in ss.Where(n => n < aFile.Length))
				bc.Chapters.Add(new BookChap(Path.GetFileNameWithoutExtension(aFile[n]), -1, aFile[n], bc));
			if (bc.Chapters.Count > 0)
				ModDeclare.dsSrch.BookChaps.Add(bc);
		}
	}
}
