/*
 * Builds search results over repertory chapters and loads the connection data those searches use.
 * SearchTheme and SearchConnections both reset the shared ModDeclare search state (SrchSymp,
 * SrchSympStore, dsSrch, asFList, lColFList) and read chapter rows from SQLite into a view sorted
 * by chapter code. They then walk the chapters of ModDeclare.dsRep, and for each rubric that
 * matches a theme selected in the FrmSearch they add book and chapter nodes to dsSrch and an entry
 * to SrchSympStore, keyed in asFList as "rubric:chapter". Afterwards they collapse the book view,
 * select the first top-level node that has chapters, refill the shown rubrics for it and set the
 * window title. LoadConnections fills ModDeclare.acConnections from a fixed-layout binary file for
 * one chapter, LoadConnWords fills ModDeclare.aConnWords from 40-character records, and
 * ScanDataList turns a tree of chapter codes into an OR filter expression.
 */
using System;
using System.Data;
using AppKit;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace GalroVex
{
	internal partial class ModSearch
	{
        /// <summary>
        /// Appends OR-joined clauses to sbr for each node in bcList and, depth first, for each
        /// node's Chapters, choosing the column from the range ChapCode falls in and subtracting
        /// that range's base. A separator is written only when sbr already holds text, so a caller
        /// can pass an empty builder or one to extend. Example: codes 12 and 5007 with an empty sbr
        /// give "Family_1=12 OR Family_2=12 OR ... OR Family_6=12 OR Classification=7". Codes of
        /// 150000 and up add no clause, but their children are still scanned.
        /// </summary>
        public static void ScanDataList(DataView dv, ref List<BookChap> bcList, ref StringBuilder sbr)
		{
            int i;

            foreach (BookChap nn in bcList)
			{
                // Any code below 5000, negative ones too, is tested against all six Family
                // columns, so one node yields six clauses.
                if (nn.ChapCode < 5000)
                {
                    for (i = 1; i <= 6; i++)
                    {
                        if (sbr.Length > 0)
                        {
                            sbr.Append(" OR ");
                        }
                        sbr.Append("Family_" + i.ToString() + "=" + nn.ChapCode.ToString());
                    }
                }
                else if (nn.ChapCode < 10000)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.Append(" OR ");
                    }
                    sbr.Append("Classification=" + (nn.ChapCode - 5000).ToString());
                }
                else if (nn.ChapCode < 20000)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.Append(" OR ");
                    }
                    // The range 10000-19999 maps to Sub-Class 1 with 10000 removed, e.g. 10025
                    // gives [Sub-Class 1]=25; the brackets let the filter name a column that holds
                    // a hyphen and a space.
                    sbr.Append("[Sub-Class 1]=" + (nn.ChapCode - 10000).ToString());
                }
                else if (nn.ChapCode < 50000)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.Append(" OR ");
                    }
                    // The range 20000-49999 maps to Sub-Class 2 with 20000 removed, e.g. 20003
                    // gives [Sub-Class 2]=3.
                    sbr.Append("[Sub-Class 2]=" + (nn.ChapCode - 20000).ToString());
                }
                else if (nn.ChapCode < 100000)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.Append(" OR ");
                    }
                    // DataView.Find searches dv's Sort column, so dv must be sorted on the key
                    // that code minus 50000 is compared with; 50004 looks up key 4. The matching
                    // row's "Type Text" value becomes the column name, and the clause tests that
                    // column for True.
                    int ii = dv.Find(nn.ChapCode - 50000);
                    if (ii > -1)
                    {
                        sbr.Append(dv[ii]["Type Text"] + "=True");
                    }
                }
                else if (nn.ChapCode < 150000)
                {
                    if (sbr.Length > 0)
                    {
                        sbr.Append(" OR ");
                    }
                    // The range 100000-149999 maps to StateType with 100000 removed.
                    sbr.Append("StateType=" + (nn.ChapCode - 100000).ToString());
                }
                // Children share the same builder, so their clauses join the one expression; the
                // recursion stops at nodes whose Chapters list is empty.
                if (nn.Chapters.Count > 0)
                {
                    ModSearch.ScanDataList(dv, ref nn.Chapters, ref sbr);
                }
			}
		}
		/// <summary>
		/// Searches chapter rubrics for the themes in fs.dsSelThemes and shows the hits. Returns
		/// true when a top-level node with chapters was built and false when nothing was found;
		/// after an exception it returns whatever value result held at that moment.
		/// </summary>
		public static bool SearchTheme(FrmSearch fs, bool bIncSyn)
		{
			bool result = false;
			try
			{
				DataTable dt = null;
				DataView dv = null;
				string[] aSearchArray = null;
				string strSearch = null;
				int i = 0;
				int iSyn = 0;
				int k = 0;
				int l = 0;
				BookChap[] bc = new BookChap[3];
				int o = 0;
				int m = 0;
				int n = 0;
				int p = 0;
				int q = 0;
                int r = 0;
                int s = 0;
				Rubric[] sympTmp = null;
				// o is the index of the last entry written to asFList and SrchSympStore; starting
				// at -1 lets the first hit land in slot 0, which the one-element arrays below
				// already provide.
				o =  - 1;
				// The shared result arrays are reset to one initialized entry each, so results
				// from an earlier search do not carry over.
				ModDeclare.SrchSymp = new Rubric[1];
				ModDeclare.SrchSymp[0] = new Rubric();
				ModDeclare.SrchSymp[0].Initialize();
				
				ModDeclare.SrchSympStore = new Rubric[1];
				ModDeclare.SrchSympStore[0] = new Rubric();
				ModDeclare.SrchSympStore[0].Initialize();
				ModDeclare.dsSrch = new BookChapOutlineDataSource();
				
				ModDeclare.mainWindowController.Window.vwBookView.DataSource = null;
				ModDeclare.asFList = new string[1];
                ModDeclare.lColFList.Clear();
				// Each row joins a chapter to its book, giving display order, book code, chapter
				// name (the column named by sChapterName), chapter code and book name;
				// sChapterName is inserted as a bracketed identifier.
				ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT Books.[Book Screen Display Order], [Book Code], [" + ModDeclare.sChapterName + "], [Chapter Code], Chapters.[Book Name] FROM Chapters JOIN Books on Chapters.[Book Name] = Books.[Book Name];;", ModDeclare.SQLiteConnection1);
				dt = new DataTable();
				ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);
				
				dv = new DataView(dt);
				// Sorting by Chapter Code lets dv.Find look rows up by chapter code below.
				dv.Sort = "Chapter Code";
				sympTmp = new Rubric[1];
                string strRem;
                // oRem collects the remedy names already stored for one entry, so each name is
                // added once.
                List<string> oRem = new List<string>();

                for (p = 0; p < ModDeclare.dsRep.BookChaps.Count; p++)
				{
                    // Top-level nodes of dsRep with ChapCode -1 are added to dsSrch as they are,
                    // before their chapters are examined.
                    if (ModDeclare.dsRep.BookChaps[p].ChapCode == -1)
					{
					    ModDeclare.dsSrch.BookChaps.Add(ModDeclare.dsRep.BookChaps[p]);
					}
					for (n = 0; n < ModDeclare.dsRep.BookChaps[p].Chapters.Count; n++)
					{
						// Chapters with ChapCode -1 are skipped; for the rest, i is the chapter
						// code and l is its row in dv, or a negative value when the chapter has no
						// row.
						if (ModDeclare.dsRep.BookChaps[p].Chapters[n].ChapCode != - 1)
						{
							i = ModDeclare.dsRep.BookChaps[p].Chapters[n].ChapCode;
							l = dv.Find(i);
							// Only chapters listed in ModDeclare.anThemeChap are searched; each
							// item is converted to int for the comparison.
							for (s = 0; s < ModDeclare.anThemeChap.Count; s++)
							{
								if (i == Convert.ToInt32(ModDeclare.anThemeChap[s]))
								{
									// k holds the chapter whose rubrics are in sympTmp, so
									// RepReader runs only when the chapter changes; k starts at 0.
									if (k != i)
									{
										ModMain.RepReader(i, ref sympTmp);
										k = i;
									}
									// With no dv row for the chapter, the anThemeChap loop ends
									// for it, after sympTmp has already been loaded.
									if (l <= - 1)
									{
										break;
									}
									for (r = 0; r <= sympTmp.GetUpperBound(0); r++)
									{
										for (q = 0; q < fs.dsSelThemes.BookChaps.Count; q++)
										{
											// Each rubric carries eleven theme slots, lthemes[0]
											// to lthemes[10]; a hit on any slot for any selected
											// theme runs the recording steps, and the asFList
											// check below decides whether another entry is added.
											for (m = 0; m <= 10; m++)
											{
												if (fs.dsSelThemes.BookChaps[q].ChapCode == sympTmp[r].lthemes[m])
												{
													strRem = sympTmp[r].sRubric;
                                                    // The book node is found in dsSrch by book name; if
                                                    // none is returned, a new one is built from the row
                                                    // with a RepData of book code, -1 and display order,
                                                    // given a light-grey Forecolour and appended at the
                                                    // top level.
                                                    bc[0] = ModMain.TVFindNode(ModDeclare.dsSrch, dv[l]["Book Name"].ToString(), 0, 0, 1);
                                                    if (bc[0] == null)
                                                    {
                                                        bc[0] = new BookChap((string)dv[l]["Book Name"], Convert.ToInt32(dv[l]["Book Code"]));
                                                        bc[0].RD = new RepData(Convert.ToInt32(dv[l]["Book Code"]), -1, Convert.ToInt32(dv[l]["Book Screen Display Order"]));
                                                        try
                                                        {
                                                            // Any exception from setting the colour is ignored,
                                                            // so the node is still added.
                                                            bc[0].Forecolour = NSColor.LightGray;
                                                        }
                                                        catch { }
                                                        ModDeclare.dsSrch.BookChaps.Add(bc[0]);
                                                	}
													// The chapter node is looked up across dsSrch by
													// chapter code; a new one is added under bc[0] only
													// when none exists, and bc[1] is the node used
													// afterwards either way.
													bc[2] = ModMain.TVFindvalue(ModDeclare.dsSrch, Convert.ToInt32(dv[l]["Chapter Code"]), "ChapterCode");
													if (bc[2] == null)
													{
                                                        bc[1] = new BookChap(dv[l][ModDeclare.sChapterName].ToString(), Convert.ToInt32(dv[l]["Chapter Code"]));
                                                        bc[0].Chapters.Add(bc[1]);
													}
													else
													{
														bc[1] = bc[2];
													}
													aSearchArray = ModDeclare.asFList;
													// Entries are keyed "rubric text:chapter code";
													// Array.IndexOf returns the first match, or -1 when
													// the key is new.
													iSyn = Array.IndexOf<string>(aSearchArray, strRem + ":" + i);
													if (iSyn ==  - 1)
													{
														// A new key appends one slot to asFList and to
														// SrchSympStore, plus one lColFList item keyed by o;
														// since o only grows, no lColFList key repeats.
														o++;
														Array.Resize<string>(ref ModDeclare.asFList, o + 1);
														ModDeclare.asFList[o] = strRem + ":" + i;
                                                        ModDeclare.lColFList.Add(o, ModDeclare.asFList[o]);
                                                        Array.Resize<Rubric>(ref ModDeclare.SrchSympStore, o + 1);
														ModDeclare.SrchSympStore[o] = new Rubric();
														ModDeclare.SrchSympStore[o].Initialize();
														// sympTmp[r] replaces the freshly initialized entry,
														// and then its sRubric, isrch (the rubric's index in
														// sympTmp) and iBkPt (the chapter node's code) are
														// set.
														ModDeclare.SrchSympStore[o] = sympTmp[r];
														ModDeclare.SrchSympStore[o].sRubric = strRem;
                                                        ModDeclare.SrchSympStore[o].isrch = r;
                                                        ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                        oRem = new List<string>();
                                                        // lCrossRef remedies are fetched using iNumRem, with
                                                        // the quotient of lOrdRef by 1000000 as the chapter;
                                                        // a remedy whose SRem is already in oRem is dropped,
                                                        // so if two fetched remedies share the SRem "X",
                                                        // only the first is kept.
                                                        for (int ii = 0; ii < ModDeclare.SrchSympStore[o].lCrossRef; ii++)
                                                        {
                                                            Remedy RemX = ModMain.GetRemedies(ModDeclare.SrchSympStore[o].iNumRem, ii, (int)(ModDeclare.SrchSympStore[o].lOrdRef / 1000000L));
                                                            if (!oRem.Contains(RemX.SRem))
                                                            {
                                                                ModDeclare.SrchSympStore[o].oRem.Add(RemX);
                                                                oRem.Add(RemX.SRem);
                                                            }
                                                        }
													}
													else if (ModDeclare.SrchSympStore[iSyn].lOrdRef / 1000000L != Convert.ToInt32(dv[l]["Chapter Code"]))
													{
														o++;
														Array.Resize<string>(ref ModDeclare.asFList, o + 1);
														ModDeclare.asFList[o] = strRem + ":" + i;
                                                        ModDeclare.lColFList.Add(o, ModDeclare.asFList[o]);
                                                        Array.Resize<Rubric>(ref ModDeclare.SrchSympStore, o + 1);
														ModDeclare.SrchSympStore[o] = new Rubric();
														ModDeclare.SrchSympStore[o].Initialize();
														ModDeclare.SrchSympStore[o] = sympTmp[r];
														ModDeclare.SrchSympStore[o].sRubric = strRem;
                                                        ModDeclare.SrchSympStore[o].isrch = r;
                                                        ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                        oRem = new List<string>();
                                                        for (int ii=0; ii<ModDeclare.SrchSympStore[o].lCrossRef; ii++)
                                                        {
                                                            Remedy RemX = ModMain.GetRemedies(ModDeclare.SrchSympStore[o].iNumRem, ii, (int)(ModDeclare.SrchSympStore[o].lOrdRef / 1000000L));
                                                            if (!oRem.Contains(RemX.SRem))
                                                            {
                                                                ModDeclare.SrchSympStore[o].oRem.Add(RemX);
                                                                oRem.Add(RemX.SRem);
                                                            }
                                                        }
                                                }
												}
											}
										}
									}
								}
							}
						}
					}
				}
                // MoveToEndRub runs once over the whole store, with 0 as its second argument,
                // after every chapter has been scanned.
                ModSort.MoveToEndRub(ModDeclare.SrchSympStore, 0);

				// Any top-level node in dsSrch makes this true, including the ChapCode -1 nodes
				// copied from dsRep; the loop below still requires a node that has chapters.
				if (ModDeclare.dsSrch.BookChaps.Count > 0)
				{
                    result = true;
					for (int n1 = 0; n1<ModDeclare.mainWindowController.Window.vwBookView.RowCount; n1++)
                    {
                        ModDeclare.mainWindowController.Window.vwBookView.CollapseItem(ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(n1));
                    }
					p = 0;
					// p ends at the first top-level dsSrch node that has chapters; if it runs past
					// the last node, the not-found message is shown and false is returned even
					// though result was already set to true.
					while (ModDeclare.dsSrch.BookChaps[p].Chapters.Count == 0)
					{
						p = p + 1;
						if (p >= ModDeclare.dsSrch.BookChaps.Count)
						{
							ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
                            return false;
						}
					}
					// Row p is selected and the view's selected row is read back into k, which
					// then indexes dsSrch.BookChaps; RefillSrchSympArray gets that node's code and
					// the whole store.
					ModDeclare.mainWindowController.Window.vwBookView.SelectRow(p, true);
					k = (int)ModDeclare.mainWindowController.Window.vwBookView.SelectedRow;
                    RefillSrchSympArray(ModDeclare.dsSrch.BookChaps[k].ChapCode, ModDeclare.SrchSympStore);
					// rdv is redrawn over its whole frame only for a node whose ChapCode is above
					// -1.
					if (ModDeclare.dsSrch.BookChaps[k].ChapCode > - 1)
					{
                        ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
					}
					strSearch = "";
					// strSearch gets ", name" for every selected theme row, e.g. themes A and B
					// give ", A, B", so the title reads "Book, A, B".
					for (p = 0; p < fs.tvSelThemes.RowCount; p++)
					{
						strSearch = strSearch + ", " + ((BookChap) fs.tvSelThemes.ItemAtRow(p)).Name;
					}
					if (ModDeclare.dsSrch.BookChaps[k].ChapCode > - 1)
					{
						ModDeclare.mainWindowController.Window.BVTitle.StringValue = ModDeclare.dsSrch.BookChaps[k].Name + strSearch;
					}
					else
					{
						// For a node with ChapCode -1, the title is led by its parent's name.
						ModDeclare.mainWindowController.Window.BVTitle.StringValue = ModDeclare.dsSrch.BookChaps[k].bcParent.Name + ", " + ModDeclare.dsSrch.BookChaps[k].Name + strSearch;
					}
                    result = true;
				}
				else
				{
					ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
					result = false;
				}
			}
			catch (Exception ex1)
			{
                // The exception's message is only read into a local; result keeps the value it had
                // when the exception was raised.
                string strErr = ex1.Message;
			}
			return result;
		}

        /// <summary>
        /// Fills ModDeclare.aConnWords from fixed 40-character records, preferring Connections.dta
        /// read with fEncU and falling back to Connections.dat read with fEncA. The list is cleared
        /// only when one of the files exists, so with neither present it keeps its earlier
        /// contents.
        /// </summary>
        public static void LoadConnWords()
        {
            string strTemp = null;
			if (File.Exists(ModDeclare.sResPath + "Connections.dta"))
			{
				using (FileStream fs = new FileStream(ModDeclare.sResPath + "Connections.dta", System.IO.FileMode.OpenOrCreate))
				{
					using (BinaryReader br = new BinaryReader(fs, ModDeclare.fEncU))
					{
						ModDeclare.aConnWords.Clear();
						// Each pass reads 40 characters; near the end of the stream ReadChars
						// returns fewer, and the loop stops once the position reaches the length.
						while (br.BaseStream.Position < br.BaseStream.Length)
						{
							strTemp = new string(br.ReadChars(40));
							// Only a NUL after the first character triggers this branch. The text
							// kept ends before the NUL.
							if (strTemp.IndexOf('\0') > 0)
							{
								strTemp = strTemp.Substring(0, strTemp.IndexOf('\0'));
							}
							// Length is tested before Trim, so a record of spaces only is added as
							// an empty string.
							if (strTemp.Length > 0)
							{
								ModDeclare.aConnWords.Add(strTemp.Trim());
							}
						}
                        return;
					}
				}
			}
			else if (File.Exists(ModDeclare.sResPath + "Connections.dat"))
			{
				// The .dat file is read the same way, only with the fEncA encoding.
				using (FileStream fs1 = new FileStream(ModDeclare.sResPath + "Connections.dat", FileMode.OpenOrCreate))
				{
					using (BinaryReader br1 = new BinaryReader(fs1, ModDeclare.fEncA))
					{
						ModDeclare.aConnWords.Clear();
						while (br1.BaseStream.Position < br1.BaseStream.Length)
						{
							strTemp = new string(br1.ReadChars(40));
							if (strTemp.IndexOf('\0') > 0)
							{
								strTemp = strTemp.Substring(0, strTemp.IndexOf('\0'));
							}
							if (strTemp.Length > 0)
							{
								ModDeclare.aConnWords.Add(strTemp.Trim());
							}
						}
                        return;
					}
				}
			}
		}

		/// <summary>
		/// Searches the connection records of each chapter in dsRep for the theme names listed in
		/// fs.tvSelThemes and shows the hits, using the same shared state and result-building steps
		/// as SearchTheme. Returns true when a top-level node with chapters was built and false
		/// otherwise, or the value held so far after an exception. The rubric text stored with each
		/// connection is checked against the repertory, and with the user's approval the chapter's
		/// connection indexes are realigned and saved.
		/// </summary>
		public static bool SearchConnections(FrmSearch fs, string sSearch, string sExc, bool bIncSyn)
		{
			bool result = false;
			DataTable dt = null;
			DataView dv = null;
			string strTmp = null;
			string strSearch = null;
            int iRepInd = 0;
			int iLastInd = 0;
			int k = 0;
            BookChap[] bc = new BookChap[3];
			int o = 0;
			short p = 0;
			short q = 0;
			short r = 0;
			short s = 0;
            short t = 0;
            short u = 0;
			bool bFnd = false;
			Rubric srTmp = new Rubric();
            Rubric[] symptmp = null;
            int w = 0;
            int l = 0;

			try
			{
				// o indexes the last entry written; -1 lets the first hit use slot 0 of the
				// one-element arrays set up next.
				o =  - 1;
				ModDeclare.SrchSymp = new Rubric[1];
				ModDeclare.SrchSymp[0] = new Rubric();
				ModDeclare.SrchSymp[0].Initialize();

				ModDeclare.SrchSympStore = new Rubric[1];
				ModDeclare.SrchSympStore[0] = new Rubric();
				ModDeclare.SrchSympStore[0].Initialize();

				ModDeclare.dsSrch = new BookChapOutlineDataSource();
				
				ModDeclare.mainWindowController.Window.vwBookView.DataSource = null;
				ModDeclare.asFList = new string[1];
				ModDeclare.lColFList.Clear();
				// Only chapter name, code and book name are read here, without the join to Books
				// that SearchTheme uses.
				ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT [" + ModDeclare.sChapterName + "], [Chapter Code], Chapters.[Book Name] FROM Chapters;", ModDeclare.SQLiteConnection1);
				dt = new DataTable("Conn");
				ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
				ModDeclare.SQLiteDataAdapter1.Fill(dt);
                
                dv = new DataView(dt);
                // dv is sorted by Chapter Code so that dv.Find(k) below finds a chapter's row.
                dv.Sort = "Chapter Code";
                symptmp = new Rubric[1];

                for (r = 0; r < ModDeclare.dsRep.BookChaps.Count; r++)
                {
                    // As in SearchTheme, top-level dsRep nodes with ChapCode -1 go into dsSrch
                    // unchanged, and chapters with ChapCode -1 are skipped.
                    if (ModDeclare.dsRep.BookChaps[r].ChapCode == -1)
                    {
                        ModDeclare.dsSrch.BookChaps.Add(ModDeclare.dsRep.BookChaps[r]);
                    }
                    for (p = 0; p < ModDeclare.dsRep.BookChaps[r].Chapters.Count; p++)
                    {
                        if (ModDeclare.dsRep.BookChaps[r].Chapters[p].ChapCode != -1)
                        {
                            k = ModDeclare.dsRep.BookChaps[r].Chapters[p].ChapCode;
                            // A chapter is searched only when a con file named with its code
                            // padded to five digits is in the Data folder of sLibPath, e.g.
                            // con00042.bin or con00042.wcx for code 42.
                            if (File.Exists(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "con" + k.ToString("00000") + ".bin") || File.Exists(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "con" + k.ToString("00000") + ".wcx"))
                            {
                                // StreamReadConnections fills ModDeclare.acConnections for chapter
                                // k, and the loop below walks that array.
                                ModSearch.StreamReadConnections(k);
                                u = 0;
                                for (u = 0; u <= ModDeclare.acConnections.GetUpperBound(0); u++)
                                {
                                    bFnd = false;
                                    // IndexOf plus one is above 0 exactly when a NUL is present;
                                    // the text before it is then kept, and otherwise the whole
                                    // text is trimmed. A NUL in the first position leaves an empty
                                    // string, which the length test skips.
                                    if (ModDeclare.acConnections[u].strRubric.IndexOf('\0') + 1 > 0)
                                    {
                                        strTmp = ModDeclare.acConnections[u].strRubric.Substring(0, ModDeclare.acConnections[u].strRubric.IndexOf('\0'));
                                    }
                                    else
                                    {
                                        strTmp = ModDeclare.acConnections[u].strRubric.Trim();
                                    }
                                    if (strTmp.Length > 0)
                                    {
                                        // srTmp is the repertory rubric at position nIndex + 1 in
                                        // chapter k, and it is checked against the text stored
                                        // with the connection.
                                        srTmp = ModMain.GetRepertory(ModDeclare.acConnections[u].nIndex + 1, k, true);

                                        if (srTmp.sRubric != null)
                                        {
                                            // An ordinal mismatch means the stored index no longer
                                            // leads to the stored text; the user is asked whether
                                            // to realign, and only the first alert button starts
                                            // it.
                                            if (string.CompareOrdinal(srTmp.sRubric, strTmp) != 0)
                                            {
                                                if (ModMain.AskYN(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode113_str), string.Empty) == (int)NSAlertButtonReturn.First)
                                                {
                                                    // All rubrics of chapter k are loaded, and every
                                                    // connection record, not only u, gets nIndex from
                                                    // the first rubric with exactly the same text, as
                                                    // lOrdRef modulo 100000; e.g. lOrdRef 12000345 gives
                                                    // nIndex 345.
                                                    ModMain.RepReader(k, ref symptmp);
                                                    for (w = 0; w <= ModDeclare.acConnections.GetUpperBound(0); w++)
                                                    {
                                                        bFnd = false;
                                                        if (ModDeclare.acConnections[w].strRubric.IndexOf('\0') + 1 > 0)
                                                        {
                                                            strTmp = ModDeclare.acConnections[w].strRubric.Substring(0, ModDeclare.acConnections[w].strRubric.IndexOf('\0'));
                                                        }
                                                        else
                                                        {
                                                            strTmp = ModDeclare.acConnections[w].strRubric.Trim();
                                                        }
                                                        for (s = 0; s <= symptmp.GetUpperBound(0); s++)
                                                        {
                                                            if (string.CompareOrdinal(strTmp, symptmp[s].sRubric) == 0)
                                                            {
                                                                ModDeclare.acConnections[w].nIndex = (int)(symptmp[s].lOrdRef % 100000L);
                                                                bFnd = true;
                                                                break ;
                                                            }
                                                        }
                                                        if (!bFnd && w == u)
                                                        {
                                                            // When record u's text is not found, it takes the
                                                            // text of the rubric at its old index instead.
                                                            ModDeclare.acConnections[w].strRubric = srTmp.sRubric;
                                                        }
                                                    }
                                                    // u's text is read again, since the loop above may
                                                    // have replaced it.
                                                    if (ModDeclare.acConnections[u].strRubric.IndexOf('\0') + 1 > 0)
                                                    {
                                                        strTmp = ModDeclare.acConnections[u].strRubric.Substring(0, ModDeclare.acConnections[u].strRubric.IndexOf('\0'));
                                                    }
                                                    else
                                                    {
                                                        strTmp = ModDeclare.acConnections[u].strRubric.Trim();
                                                    }
                                                    // The realigned records are written for chapter k
                                                    // and read back, and srTmp is fetched again with u's
                                                    // new index, so the steps below use the saved data.
                                                    ModSearch.StreamWriteConnections(k);
                                                    ModSearch.StreamReadConnections(k);
                                                    srTmp = ModMain.GetRepertory(ModDeclare.acConnections[u].nIndex + 1, k, true);
                                                }
                                            }

                                            // When chapter k has no dv row, break leaves the loop
                                            // over this chapter's connection records.
                                            l = dv.Find(k);
                                            if (l <= -1)
                                            {
                                                break;
                                            }
                                            // Each selected theme name is compared with each of
                                            // u's eleven slots, sConnection[0] to sConnection[10],
                                            // after cutting at a NUL or trimming spaces; only
                                            // exact equality counts as a match.
                                            for (t = 0; (int)t < fs.tvSelThemes.RowCount; t++)
                                            {
                                                for (q = 0; q <= 10; q++)
                                                {
                                                    bFnd = false;
                                                    if (ModDeclare.acConnections[u].sConnection[q].IndexOf('\0') + 1 > 0)
                                                    {
                                                        strSearch = ModDeclare.acConnections[u].sConnection[q].ToString().Substring(0, ModDeclare.acConnections[u].sConnection[q].IndexOf('\0'));
                                                    }
                                                    else
                                                    {
                                                        strSearch = ModDeclare.acConnections[u].sConnection[q].ToString().Trim(' ');
                                                    }

                                                    bFnd = ((BookChap)fs.tvSelThemes.ItemAtRow(t)).Name == strSearch;
                                                    if (bFnd) 
                                                    {
                                                        // The book node is looked up by book name, with t
                                                        // also passed; when none is returned, a node whose
                                                        // code is chapter code / 100 is added (e.g. 1234 /
                                                        // 100 = 12 in integer division) and then looked up
                                                        // again.
                                                        bc[0] = ModMain.TVFindNode(ModDeclare.dsSrch, dv[l]["Book Name"].ToString(), t, 0, 1);
                                                        if (bc[0] == null)
                                                        {
                                                            ModDeclare.dsSrch.BookChaps.Add(new BookChap(dv[l]["Book Name"].ToString(), Convert.ToInt32(dv[l]["Chapter Code"]) / 100) );
                                                            bc[0] = ModMain.TVFindNode(ModDeclare.dsSrch, dv[l]["Book Name"].ToString(), t, 0, 1);
                                                        }
                                                        bc[2] = ModMain.TVFindvalue(ModDeclare.dsSrch, Convert.ToInt32(dv[l]["Chapter Code"]), "ChapterCode");
                                                        if (bc[2] == null)
                                                        {
                                                            bc[1] = new BookChap(dv[l][ModDeclare.sChapterName].ToString(), Convert.ToInt32(dv[l]["Chapter Code"]));
                                                            // Here the new chapter node also records its parent
                                                            // node and the parent's name.
                                                            bc[1].bcParent = bc[0];
                                                            bc[1].SParent = bc[0].Name;
                                                            bc[0].Chapters.Add(bc[1]);
                                                        }
                                                        else 
                                                        {
                                                            bc[1] = bc[2];
                                                        }
                                                        // Entries are keyed "rubric text:chapter code" in
                                                        // asFList, and the key's first match decides, as in
                                                        // SearchTheme.
                                                        iLastInd = Array.IndexOf<string>(ModDeclare.asFList, strTmp + ":" + k);
                                                        if (iLastInd == - 1) 
                                                        {
                                                            o++;
                                                            Array.Resize<string>(ref ModDeclare.asFList, o + 1);
                                                            ModDeclare.asFList[o] = strTmp + ":" + k.ToString();
                                                            ModDeclare.lColFList.Add(o, ModDeclare.asFList[o]);
                                                            Array.Resize<Rubric>(ref ModDeclare.SrchSympStore, o + 1);
                                                            ModDeclare.SrchSympStore[o] = new Rubric();
                                                            ModDeclare.SrchSympStore[o].Initialize();
                                                            ModDeclare.SrchSympStore[o].sRubric = strTmp.Trim(' ');
                                                            
                                                            ModDeclare.SrchSympStore[o].isrch = (int)ModDeclare.acConnections[u].nIndex;
                                                            ModDeclare.SrchSympStore[o].iNumRem = iRepInd;
                                                            ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                            // srTmp is fetched again only when its lOrdRef is 0;
                                                            // otherwise the rubric read for record u is used.
                                                            // Its lCrossRef remedies are appended to srTmp.oRem
                                                            // in order.
                                                            if (srTmp.lOrdRef == 0)
                                                            {
                                                                srTmp = ModMain.GetRepertory(ModDeclare.SrchSympStore[o].isrch + 1, Convert.ToInt32(dv[l]["Chapter Code"]), true);
                                                            }
                                                            for (int ii = 0; ii < srTmp.lCrossRef; ii++)
                                                            {
                                                                srTmp.oRem.Add(ModMain.GetRemedies(srTmp.iNumRem, ii, (int)(srTmp.lOrdRef / 1000000L)));
                                                            }
                                                            // srTmp replaces the fresh entry, so sRubric, isrch
                                                            // and iBkPt are set again on it. The same holds
                                                            // in the branch below.
                                                            ModDeclare.SrchSympStore[o] = srTmp;
                                                            ModDeclare.SrchSympStore[o].sRubric = strTmp.Trim(' ');
                                                            ModDeclare.SrchSympStore[o].isrch = (int)ModDeclare.acConnections[u].nIndex;
                                                            ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                        }
                                                        else if (ModDeclare.SrchSympStore[iLastInd].lOrdRef / 1000000L != Convert.ToInt32(dv[l]["Chapter Code"]))
                                                        {
                                                            o++;
                                                            Array.Resize<string>(ref ModDeclare.asFList, o + 1);
                                                            ModDeclare.asFList[o] = strTmp + ":" + k.ToString();
                                                            ModDeclare.lColFList.Add(o, ModDeclare.asFList[o]);
                                                            Array.Resize<Rubric>(ref ModDeclare.SrchSympStore, o + 1);
                                                            ModDeclare.SrchSympStore[o] = new Rubric();
                                                            ModDeclare.SrchSympStore[o].Initialize();
                                                            ModDeclare.SrchSympStore[o].sRubric = strTmp; 
                                                            ModDeclare.SrchSympStore[o].isrch = (int)ModDeclare.acConnections[u].nIndex;
                                                            ModDeclare.SrchSympStore[o].iNumRem = iRepInd;
                                                            ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                            srTmp = ModMain.GetRepertory(ModDeclare.SrchSympStore[o].isrch + 1, Convert.ToInt32(dv[l]["Chapter Code"]), true);
                                                            for (int ii = 0; ii < srTmp.lCrossRef; ii++)
                                                            {
                                                                srTmp.oRem.Add(ModMain.GetRemedies(srTmp.iNumRem, ii, (int)(srTmp.lOrdRef / 1000000L)));
                                                            }
                                                            ModDeclare.SrchSympStore[o] = srTmp;
                                                            ModDeclare.SrchSympStore[o].sRubric = strTmp;
                                                            ModDeclare.SrchSympStore[o].isrch = (int)ModDeclare.acConnections[u].nIndex;
                                                            ModDeclare.SrchSympStore[o].iBkPt = bc[1].ChapCode;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                                            
                            }
                        }
                    }
                }
				ModSort.MoveToEndRub(ModDeclare.SrchSympStore, 0);
                
				if (ModDeclare.dsSrch.BookChaps.Count > 0)
				{
                    result = true;
                    
					// Every row of the book view is collapsed; n is a native-size integer to match
					// RowCount.
					for (nint n = 0; n < ModDeclare.mainWindowController.Window.vwBookView.RowCount; n++)
                    {
                        ModDeclare.mainWindowController.Window.vwBookView.CollapseItem(ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(n));
                    }
					// p, a short, walks to the first top-level node that has chapters; past the
					// last node, the not-found message is shown and false is returned.
					p = 0;
					while (ModDeclare.dsSrch.BookChaps[p].Chapters.Count == 0)
					{
						p = (short)(p + 1);
						if (p >= ModDeclare.dsSrch.BookChaps.Count)
						{
							ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
							return false;
						}
					}
					// Here p itself indexes dsSrch.BookChaps, rather than the selected row read
					// back from the view.
					ModDeclare.mainWindowController.Window.vwBookView.SelectRow(p, true);
					ModSearch.RefillSrchSympArray(ModDeclare.dsSrch.BookChaps[p].ChapCode, ModDeclare.SrchSympStore);
					if (ModDeclare.dsSrch.BookChaps[p].ChapCode > -1)
					{
						ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
					}
                    // strTmp is reused to build ", name" for each selected theme, and this text is
                    // appended to the title.
                    strTmp = "";
					for (t = 0; (int)t<fs.tvSelThemes.RowCount; t++)
					{
						strTmp = strTmp + ", " + ((BookChap)fs.tvSelThemes.ItemAtRow(t)).Name;
					}
					if (ModDeclare.dsSrch.BookChaps[p].ChapCode > -1)
					{
	                    ModDeclare.mainWindowController.Window.BVTitle.StringValue = ModDeclare.dsSrch.BookChaps[p].Name + strTmp;
					}
					else
					{
						ModDeclare.mainWindowController.Window.BVTitle.StringValue = ModDeclare.dsSrch.BookChaps[p].bcParent.Name + ", " + ModDeclare.dsSrch.BookChaps[p].Name + strTmp;
					}
                    result = true;
                }
				else
				{
					ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode94_str));
					result = false;
				}
			}
			catch (Exception ex1)
			{
                // Only the message is read; result is returned as it stood.
                string strErr = ex1.Message;
			}
			return result;
		}

		/// <summary>
		/// Loads the connection records of chapter chCode into ModDeclare.acConnections. It reads
		/// ConFile(chCode) + ".bin" when that exists, and otherwise CON plus the code padded to
		/// five digits with ".wcx" in sLibPath's Data folder. With neither file, the array holds
		/// one initialized record; chCode is only read.
		/// </summary>
		public static void LoadConnections(ref int chCode)
		{
			short lRecord = 0;
			short i = 0;
            string strTmp = null;
			int iVN = 0;

			string sFile = File.Exists(ConFile(chCode) + ".bin") ? ConFile(chCode) + ".bin" : ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "CON" + chCode.ToString("00000") + ".wcx";
			if (!File.Exists(sFile))
			{
				ModDeclare.acConnections = new ModDeclare.Connection[1];
				ModDeclare.acConnections[0].Initialize();
				return ;
			}

			try
			{
                using (FileStream fs = new FileStream(sFile, FileMode.Open))
                {
                    using (BinaryReader br = new BinaryReader(fs, ModDeclare.fEnc))
                    {
                        // Slots are reset with Initialize before use, so strRubric and sConnection
                        // have the lengths that set how many characters each read takes.
                        ModDeclare.acConnections = new ModDeclare.Connection[1];
                        ModDeclare.acConnections[0].Initialize();

                        // The array is presized to the stream length divided by 544, e.g. 1088
                        // bytes give two slots, and it grows one slot at a time if more records
                        // are read. An empty file gives a zero-length array, lRecord stays -1, and
                        // the array ends empty.
                        Array.Resize<ModDeclare.Connection>(ref ModDeclare.acConnections, (int)(br.BaseStream.Length / 544L));
                        br.BaseStream.Seek(0L, System.IO.SeekOrigin.Begin);
                        lRecord =  - 1;
                        while (br.BaseStream.Position < br.BaseStream.Length)
                        {
                            lRecord = (short)(lRecord + 1);
                            if (lRecord > ModDeclare.acConnections.GetUpperBound(0))
                            {
                                Array.Resize<ModDeclare.Connection>(ref ModDeclare.acConnections, lRecord + 1);
                            }
                            // Each record is a 32-bit nIndex, then the rubric text, then eleven
                            // connection texts, each read with as many characters as the field
                            // holds after Initialize.
                            ModDeclare.acConnections[lRecord].Initialize();
                            ModDeclare.acConnections[lRecord].nIndex = br.ReadInt32();
                            strTmp = new string(br.ReadChars((int)ModDeclare.acConnections[lRecord].strRubric.Length));
                            // iVN is the NUL position plus one, so "Abc" followed by NULs gives 4
                            // and keeps "Abc"; with no NUL, the whole text is kept untrimmed.
                            iVN = strTmp.IndexOf('\0') + 1;
                            if (iVN > 0)
                            {
                                ModDeclare.acConnections[lRecord].strRubric = strTmp.Substring(0, iVN - 1);
                            }
                            else
                            {
                                ModDeclare.acConnections[lRecord].strRubric = strTmp;
                            }
                            i = 0;
                            while (i <= 10)
                            {
                                strTmp = new string(br.ReadChars((int)ModDeclare.acConnections[lRecord].sConnection[i].Length));
                                iVN = strTmp.IndexOf('\0') + 1;
                                if (iVN > 0)
                                {
                                    ModDeclare.acConnections[lRecord].sConnection[i] = strTmp.Substring(0, iVN - 1);
                                }
                                else
                                {
                                    ModDeclare.acConnections[lRecord].sConnection[i] = strTmp;
                                }
                                i = (short)(i + 1);
                            }
                        }
                        // Unused presized slots are cut off so that the upper bound matches the
                        // last record read.
                        if (lRecord < ModDeclare.acConnections.GetUpperBound(0))
                        {
                            Array.Resize<ModDeclare.Connection>(ref ModDeclare.acConnections, lRecord + 1);
                        }
                    }
                }
			}
			catch (Exception e)
			{
				// A read error shows its message under the title "Connection Loader";
				// acConnections keeps the records filled so far.
				ModMain.ShowMessage(e.Message, "Connection Loader");
			}
		}
	}
}
