/*
 * Runs a word search over the repertory indexes and builds the book-and-chapter tree that shows
 * the hits. SearchRep reads the form settings and resets the shared result state in ModDeclare. It
 * turns the typed text into Searchlist entries with spelling and stem variants, looks each entry
 * up through ReadRepIndex, and joins the hit lists by intersection or, after an "or", by union.
 * Hits from user rubric files that pass ValidRubric are merged in, excluded words are taken out,
 * and the rest are filtered into ModDeclare.srchLookup before chapter 38 rubrics are scanned
 * directly. The chapters of all hits then become child nodes of their book nodes in
 * ModDeclare.dsSrch, and books left without chapters are dropped.
 */
using System.Collections.Generic;
using System.Data;
using System;
using Mono.Data.Sqlite;
using AppKit;
using System.Collections;
using static GalroVex.ClsCompare;
using System.IO;

namespace GalroVex
{
    internal partial class ModSearch
    {
        /// <summary>
        /// Returns true when at least one result ends up in ModDeclare.srchLookup. It returns false
        /// when it finds nothing, when FWC mode is given only one word, or when an exception is
        /// raised before the result is set. Results are not returned directly but left in the
        /// shared fields srchLookup, dsSrch and lRepSearchString, which this method clears or
        /// replaces first, so callers read those fields after the call.
        /// </summary>
        public static bool SearchRep(FrmSearch fs)
        {
            string sSearchString = fs.Text1.StringValue;
            // Each check box counts as on only when its IntValue is 1. nCount comes from the
            // stepper and becomes the minimum cross-reference count when bAndCrs is on.
            bool bSearchKingdoms = fs.btnKingdoms.IntValue == 1;
            //only if familiy and kingdom buttons enabled in case of tabbing Enter would be invalid
            bool bSearchFamilies = fs.btnFamilies.IntValue == 1;
            //If NChrs And char limit button checked
            bool bAndCrs = fs.btnRemCount.IntValue == 1;
            //value in numeric box
            int nCount = fs.stepper.IntValue;

            bool functionReturnValue = false;
            int i; int j; int k;
            bool bExists = false;
            // bc serves only as scratch slots: bc[0] is reused for each book node and bc[1] for
            // each chapter node.
            BookChap[] bc = new BookChap[3];
            DataTable ChaptersTable = null;
            DataTable Bkords = null;
            DataView dv = null;
            DataView dvOrd = null;
            DataView dvorder = null;
            // addedChapters records the chapter codes already placed in the tree. BinarySearch
            // works on it because codes are appended in the ascending order of the sorted BkList.
            ArrayList addedChapters = new ArrayList();
            string schapter = "";
            SearchValue sv;
            // iStage is raised as the search moves through its phases and is shown with any
            // exception message, so a failure report tells which phase failed.
            int iStage = 0;
            try
            {
                dv = null;
                sSearchString = sSearchString.Trim(' ');
                // The shared search results are reset before any work, so results from an earlier
                // search do not mix with this one.
                ModDeclare.SrchSymp = new Rubric[1];
                ModDeclare.SrchSymp[0] = new Rubric();
                ModDeclare.SrchSymp[0].Initialize();
                ModDeclare.asFList = new string[1];
                ModDeclare.dsSrch = new BookChapOutlineDataSource();
                ModDeclare.srchLookup.Clear();
                // SQLiteCommand1 and SQLiteDataAdapter1 are shared ModDeclare fields reused for
                // each query here, so each assignment replaces the previous object. The full
                // Chapters table is loaded once and kept in dvorder, sorted by chapter code, for
                // the FWC name check and for the chapter lookup when the tree is built.
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters;", ModDeclare.SQLiteConnection1);
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ChaptersTable = new DataTable("Chapters");
                ModDeclare.SQLiteDataAdapter1.Fill(ChaptersTable);
                dvorder = new DataView(ChaptersTable)
                {
                    Sort = "[Chapter Code]"
                };
                //Bookcode,BookName,Number of chaps
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT [Book Code], [Book Name], [Book Screen Display Order], RepDongleType, [Book Type] FROM Books;", ModDeclare.SQLiteConnection1);
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                Bkords = new DataTable("Booksord");
                ModDeclare.SQLiteDataAdapter1.Fill(Bkords);
                // Only rows whose Book Type is 'Repertory' are kept, in screen display order,
                // which sets the order of the book nodes added below.
                dvOrd = new DataView(Bkords)
                {
                    RowFilter = "[Book Type]='Repertory'",
                    Sort = "[Book Screen Display Order] ASC"
                };

                // When bRepSearchByAll is set, an "All" node with code -1 is placed first. The
                // cleanup at the end keeps nodes named "All" or "Alle" even when they have no
                // chapters.
                if (ModDeclare.bRepSearchByAll)
                {
                    bc[0] = new BookChap(ModLocal.GetLocalString("All"), -1);
                    bc[0].RD = new RepData(-1, -1, -1);
                    try
                    {
                        bc[0].Forecolour = NSColor.Black;
                    }
                    catch (Exception)
                    {
                    }
                    ModDeclare.dsSrch.BookChaps.Add(bc[0]);
                }

                if (dvOrd.Count > 0)
                {
                    // Every listed repertory is added when bRepOrder is set or asRepBook is empty;
                    // otherwise only the books selected in asRepBook are added.
                    if (ModDeclare.bRepOrder | ModDeclare.asRepBook.Count == 0)
                    {
                        for (i = 0; i < dvOrd.Count; i++)
                        { // whole lot reperts
                            // Only books whose name gsRepType contains get a node. New book nodes
                            // start light gray and turn black later when a hit lands in one of
                            // their chapters.
                            if (ModDeclare.gsRepType.Contains((string)dvOrd[i]["Book Name"]))
                            {
                                bc[0] = new BookChap((string)dvOrd[i]["Book Name"], System.Convert.ToInt32((object)dvOrd[i]["Book Code"]));
                                bc[0].RD = new RepData(System.Convert.ToInt32((object)dvOrd[i]["Book Code"]), -1, Convert.ToInt32(dvOrd[i]["Book Screen Display Order"]));
                                try
                                {
                                    bc[0].Forecolour = NSColor.LightGray;
                                }
                                catch (Exception)
                                {
                                }

                                ModDeclare.dsSrch.BookChaps.Add(bc[0]);
                            }
                        }
                    }
                    else
                    {
                        // DataView.Find searches the current sort key, so the view is re-sorted by
                        // book name to let Find locate a selected book by name. In this branch,
                        // nodes follow the order of asRepBook.
                        dvOrd.Sort = "Book Name";
                        for (i = 0; i < ModDeclare.asRepBook.Count; i++)
                        { // selected repserts
                            // A selected book that also appears in asRepExcl is skipped.
                            bExists = ModDeclare.asRepExcl.IndexOf(ModDeclare.asRepBook[i]) > -1;
                            if (!bExists)
                            {
                                k = dvOrd.Find(ModDeclare.asRepBook[i]);
                                if (k > -1)
                                {
                                    if (ModDeclare.gsRepType.Contains((string)dvOrd[k]["Book Name"]))
                                    {
                                        bc[0] = new BookChap((string)dvOrd[k]["Book Name"], Convert.ToInt32(dvOrd[k]["Book Code"]));
                                        bc[0].RD = new RepData(Convert.ToInt32(dvOrd[k]["Book Code"]), -1, Convert.ToInt32(dvOrd[k]["Book Screen Display Order"]));
                                        try
                                        {
                                            bc[0].Forecolour = NSColor.LightGray;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        ModDeclare.dsSrch.BookChaps.Add(bc[0]);
                                    }
                                }
                            }
                        }
                    }
                }
                // The book view and table and the latest command and adapter are released here.
                // dvorder stays open until the end of the search because later steps use it.
                if (dvOrd != null)
                {
                    dvOrd.Dispose();
                }
                if (Bkords != null)
                {
                    Bkords.Dispose();
                }
                if (ModDeclare.SQLiteDataAdapter1 != null)
                {
                    ModDeclare.SQLiteDataAdapter1.Dispose();
                }
                if (ModDeclare.SQLiteCommand1 != null)
                {
                    ModDeclare.SQLiteCommand1.Dispose();
                }

                ArrayList BkList = new ArrayList();
                string[] alines;
                string[] aword;
                iStage += 1;
                j = -1;
                // Commas count as word separators, so "head, pain" and "head pain" give the same
                // terms.
                sSearchString = sSearchString.Replace(",", " ");
                sSearchString = sSearchString.Trim();
                // if FWC then get chapter name
                if (ModDeclare.bFWC)
                {
                    // In FWC mode the first word names the chapter and is cut off: for "Mind
                    // anxiety", schapter becomes "Mind" and the search text becomes "anxiety".
                    // Text with a single word leaves nothing to search, so the method returns
                    // false at once.
                    schapter = sSearchString.Split(' ')[0];
                    if (sSearchString.Split(' ').GetUpperBound(0) == 0)
                        return false;
                    sSearchString = sSearchString.Substring(schapter.Length + 1);
                }
                // split by new line Or space
                alines = sSearchString.Split(new string[] { System.Environment.NewLine, " " }, StringSplitOptions.RemoveEmptyEntries);
                // remove noise words
                List<string> noise = new List<string>();
                ModMain.LoadNoise(ref noise); //all noise words
                            //check for noise words
                for (i = 0; i <= alines.GetUpperBound(0); i++)
                {
                    // Each alines element holds no spaces, so aword has one item, and a match on
                    // the noise list empties that element. The empty text is dropped later, when
                    // the words are split into sSearchList with RemoveEmptyEntries.
                    aword = alines[i].Split(' ');
                    for (j = 0; j <= aword.GetUpperBound(0); j++)
                    {
                        if (noise.IndexOf(aword[j]) > -1)
                        { // got noise word
                            alines[i] = alines[i].Replace(aword[j], "");
                        }
                    }
                }
                noise.Clear();
                sSearchString = sSearchString.Replace(" \r", "\r");
                if (sSearchString.IndexOf("ss", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    sSearchString = sSearchString + "\r" + sSearchString.Replace("ss", "ß");
                }
                //search all lines
                // create Searchlist structure that holds sWordname and its Otherwords
                ModDeclare.lRepSearchString.Clear();
                string[] sSearchList = null;
                j = 0;
                for (; j <= alines.GetUpperBound(0); j++)
                {
                    // A word that still holds a line feed has its first character removed before
                    // it is split into search terms.
                    if (alines[j].IndexOf('\n') > -1)
                    {
                        alines[j] = alines[j].Substring(1);
                    }
                    sSearchList = alines[j].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    i = 0;
                    for (; i <= sSearchList.GetUpperBound(0); i++)
                    {
                        // A term is added only if no existing Searchlist Holds it, so "pain pain"
                        // yields one entry. Entries keep typing order, which matters because the
                        // first entry seeds the result list and an "or" entry changes how later
                        // entries are joined.
                        bExists = false;
                        foreach (Searchlist sl in ModDeclare.lRepSearchString)
                        {
                            if (sl.Holds(sSearchList[i]))
                            {
                                bExists = true;
                            }
                        }
                        if (!(bExists))
                        {
                            ModDeclare.lRepSearchString.Add(new Searchlist(sSearchList[i]));
                        }
                    }
                }
                iStage += 1;

                // Every entry gets a folded spelling, with ä, ö and ü turned into plain vowels and
                // ß into ss, added only if Otherwords lacks it; "übel" gains "ubel".
                foreach (Searchlist sl in ModDeclare.lRepSearchString)
                {
                    // add German like
                    string sOther = sl.Word.Replace("ä", "a").Replace("ö", "o").Replace("ü", "u").Replace("ß", "ss");
                    if (!sl.Otherwords.Contains(sOther))
                    {
                        sl.Otherwords.Add(sOther);
                    }
                }
                // When nLangNum is 2, umlaut forms are added the other way round, one letter kind
                // at a time and then all together. For "muss" this adds "müss", "muß" and "müß",
                // while forms equal to one already present, such as "muss" itself, are skipped.
                if (ModDeclare.nLangNum == 2)
                {
                    foreach (Searchlist sl in ModDeclare.lRepSearchString)
                    {
                        // allow for German Char Compare
                        string sOther = sl.Word.Replace("a", "ä");
                        if (!sl.Otherwords.Contains(sOther))
                        {
                            sl.Otherwords.Add(sOther);
                        }
                        sOther = sl.Word.Replace("o", "ö");
                        if (!sl.Otherwords.Contains(sOther))
                        {
                            sl.Otherwords.Add(sOther);
                        }
                        sOther = sl.Word.Replace("u", "ü");
                        if (!sl.Otherwords.Contains(sOther))
                        {
                            sl.Otherwords.Add(sOther);
                        }
                        sOther = sl.Word.Replace("ss", "ß");
                        if (!sl.Otherwords.Contains(sOther))
                        {
                            sl.Otherwords.Add(sOther);
                        }
                        sOther = sl.Word.Replace("a", "ä").Replace("o", "ö").Replace("u", "ü").Replace("ss", "ß");
                        if (!sl.Otherwords.Contains(sOther))
                        {
                            sl.Otherwords.Add(sOther);
                        }
                    }
                }

                if (ModDeclare.bRepStem)
                {
                    //  stem words longer than 2 letters
                    int iindex = 0;
                    foreach (Searchlist sl in ModDeclare.lRepSearchString)
                    {
                        if (sl.Word.Length > 2)
                        {
                            string sFind;
                            string sOther;
                            sFind = sl.Word;
                            // FindAthPartialarr gives a starting index in aAthIndex for the word.
                            // The loop then walks forward while entries still start with the word,
                            // adding each one not already held. This collects one contiguous run,
                            // so it relies on aAthIndex keeping words with the same prefix
                            // together.
                            iindex = FindAthPartialarr(ModDeclare.aAthIndex, sFind);
                            if (iindex > -1)
                            {
                                sOther = ModDeclare.aAthIndex[iindex];
                                if (!(sl.Holds(sOther)))
                                {
                                    sl.Otherwords.Add(sOther);
                                }
                                iindex += 1;
                                for (; iindex < ModDeclare.aAthIndex.Count && ModDeclare.aAthIndex[iindex].StartsWith(sFind); iindex += 1)
                                {
                                    sOther = ModDeclare.aAthIndex[iindex];
                                    if (!(sl.Holds(sOther)))
                                    {
                                        sl.Otherwords.Add(sOther);
                                    }
                                }
                            }
                            // try for nonumlaut
                            sFind = sl.Word.Replace("ä", "a").Replace("ö", "o").Replace("ü", "u").ToLower();
                            // The second pass repeats the walk with a lowercased, umlaut-free form
                            // of the word and stores the entries it finds with their umlauts
                            // folded, so "müde" also collects index words that start with "mude".
                            iindex = FindAthPartialarr(ModDeclare.aAthIndex, sFind);
                            if (iindex > -1)
                            {
                                sOther = ModDeclare.aAthIndex[iindex].Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");
                                if (!(sl.Holds(sOther)))
                                {
                                    sl.Otherwords.Add(sOther);
                                }
                                iindex += 1;
                                for (; iindex < ModDeclare.aAthIndex.Count && ModDeclare.aAthIndex[iindex].StartsWith(sFind); iindex += 1)
                                {
                                    sOther = ModDeclare.aAthIndex[iindex].Replace("ä", "a").Replace("ö", "o").Replace("ü", "u");
                                    if (!(sl.Holds(sOther)))
                                    {
                                        sl.Otherwords.Add(sOther);
                                    }
                                }
                            }
                        }
                    }
                }


                // iMaximum is the lowest cross-reference count a hit needs. It is nCount when
                // bAndCrs is set; otherwise the fallback is 1 with a family or kingdom filter and
                // 0 without. The filter view dv is built only when one of those filters is on.
                j = -1;
                List<SearchValue> rcross = new List<SearchValue>();
                int iMaximum = 0;
                SLURepFinder comp = new SLURepFinder();
                if (bSearchFamilies | bSearchKingdoms)
                {
                    if (bAndCrs)
                    {
                        iMaximum = nCount;
                    }
                    else
                    {
                        iMaximum = 1;
                    }
                    dv = GetDataFiltRS(fs);
                }
                else
                {
                    if (bAndCrs)
                    {
                        iMaximum = nCount;
                    }
                    else
                    {
                        iMaximum = 0;
                    }
                }
                iStage += 1;
                List<SearchValue> cross = null;
                List<SearchValue> srchlist = null;
                List<SearchValue> cross2 = null;
                if (ModDeclare.lRepSearchString.Count > 1)
                {
                    //first find ' 
                    //or
                    bool isOr = false;
                    srchlist = ReadRepIndex(ModDeclare.lRepSearchString[0], ModDeclare.bRepStem, ModDeclare.bSyn);
                    srchlist.Sort();
                    // The first entry's hits seed srchlist, and each later entry is joined to the
                    // running result. A plain word is intersected with it by Repintersect, while
                    // "or", in English or the local language, only sets isOr; from then on, later
                    // words are appended instead. For "head pain" the result holds rubrics with
                    // both words, and for "head or pain" rubrics with either. isOr is never reset,
                    // so in "head or pain ache" the word "ache" is appended too.
                    for (int sindex = 1; sindex < ModDeclare.lRepSearchString.Count; sindex++)
                    {
                        if ((String.Compare(ModDeclare.lRepSearchString[sindex].Word.ToLower(), "or") == 0) | (String.Compare(ModDeclare.lRepSearchString[sindex].Word.ToLower(), ModLocal.GetLocalString("or").ToLower()) == 0))
                        {
                            isOr = true;
                            cross = srchlist;
                        }
                        else
                        {
                            // and
                            cross2 = ReadRepIndex(ModDeclare.lRepSearchString[sindex], ModDeclare.bRepStem, ModDeclare.bSyn);
                            cross2.Sort();

                            if (isOr)
                            {
                                cross = new List<SearchValue>();
                                cross.AddRange(srchlist);
                                cross.AddRange(cross2);
                            }
                            else
                            {
                                cross = Repintersect(srchlist, cross2);
                            }
                        }
                        // srchlist moves on to the joined list before every step but the last, so
                        // each join works on the result so far. Afterwards cross holds the
                        // combined list, which is sorted for the binary searches below.
                        if (sindex < ModDeclare.lRepSearchString.Count - 1)
                            srchlist = cross;
                    }
                    cross.Sort();
                }
                else
                {
                    // A single entry is looked up on its own. ReadRepIndex can return the same hit
                    // more than once when several word variants point to it, and nothing removes
                    // such repeats at this point.
                    cross = ReadRepIndex(ModDeclare.lRepSearchString[0], ModDeclare.bRepStem, ModDeclare.bSyn);
                    cross.Sort();
                }
                // User repertories are read from files in the USER folder named "UserSym" plus a
                // five-digit number. For "UserSym00012.bin", the five characters after "UserSym"
                // give 12, and the file name is rebuilt with the "00000" format before it is
                // checked.
                if (Directory.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar))
                {
                    // get user files
                    string[] aUserRepertories = Directory.GetFiles(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar, "UserSym*.bin");
                    int iUser = 0;
                    List<Rubric> rubs = new List<Rubric>();
                    foreach (string sur in aUserRepertories)
                    {
                        iUser = Convert.ToInt32(sur.Substring(sur.IndexOf("UserSym") + 7, 5));
                        if (File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + iUser.ToString("00000") + ".bin"))
                        {
                            rubs = new List<Rubric>();
                            ModUser.UserRepReader(iUser, ref rubs);
                            foreach (Rubric rr in rubs)
                            {
                                // only if valid family kingdom and filtered count!
                                if (ValidRubric(rr))
                                {
                                    // lOrdRef packs the position: dividing by 100000000 gives the
                                    // first value, dividing by 1000000 the second, and the
                                    // remainder after 10000 the third. For example, 1203000045
                                    // gives 12, 1203 and 45. A hit already in cross is skipped,
                                    // and the list is sorted again afterwards so the exclusion
                                    // step can binary search it.
                                    sv = new SearchValue((int)(rr.lOrdRef / 100000000), (int)(rr.lOrdRef / 1000000), (int)(rr.lOrdRef % 10000), "", rr.lOrdRefAdd>0, rr.lOrdRefAdd);
                                    if (!cross.Contains(sv))
                                    {
                                        cross.Add(sv);
                                    }
                                }
                            }
                        }
                    }
                    cross.Sort();
                }
                //if exclude words then remove those values
                if (fs.txtExclude.StringValue.Length > 0)
                {
                    // Exclusion words are looked up in the index without stems or synonyms, and
                    // all their hits are gathered into rcross, which is sorted for binary search.
                    string[] aExclude = fs.txtExclude.StringValue.Split(' ');
                    //merge
                    List<SearchValue> EXcludes = new List<SearchValue>();
                    List<SearchValue> Exlongs = new List<SearchValue>();
                    foreach (string sEx in aExclude)
                    {
                        if (sEx.Split(' ').GetLength(0) > 1)
                        {
                            srchlist = ReadRepIndex(sEx.Split(' ')[0].ToString(), false, false);
                            srchlist.Sort();
                            for (int sindex = 1; sindex <= sEx.Split(' ').GetUpperBound(0); sindex++)
                            {
                                cross2 = ReadRepIndex(sEx.Split(' ')[sindex].ToString(), false, false);
                                cross2.Sort();
                                Exlongs = Repintersect(srchlist, cross2);
                                if (sindex < sEx.Split(' ').GetUpperBound(0))
                                    srchlist = cross;
                            }
                        }
                        else
                        {
                            Exlongs = ReadRepIndex(sEx.Split(' ')[0].ToString(), false, false);
                            Exlongs.Sort();
                        }
                        EXcludes.AddRange(Exlongs);
                    }
                    rcross = EXcludes;
                    rcross.Sort();
                    if (rcross.Count > 0)
                    {
                        // remove these ones if near match
                        if (rcross.Count > cross.Count)
                        {
                            i = 0;
                            while (cross.Count > 0)
                            {
                                // After RemoveAt(i) the next result moves into slot i, so i is
                                // stepped back before the increment to check that slot again. The
                                // loop stops once i passes the last item.
                                j = rcross.BinarySearch(cross[i]);
                                if (j > -1)
                                {
                                    cross.RemoveAt(i);
                                    i -= 1;

                                }
                                i += 1;
                                if (i + 1 > cross.Count)
                                    break;
                            }
                        }
                        else
                        {
                            //  nicely sorted exclusions
                            for (i = 0; i < rcross.Count; i++)
                            {
                                // Each exclusion value removes at most one entry from cross: the
                                // one BinarySearch lands on.
                                j = cross.BinarySearch(rcross[i]);
                                if (j > -1)
                                {
                                    cross.RemoveAt(j);
                                }
                            }
                        }
                    }
                }
                SearchValue found;
                foreach (SearchValue r in cross)
                {
                    // In FWC mode a hit is kept only if its chapter, looked up in dvorder, has the
                    // name given as the first word.
                    if (!ModDeclare.bFWC || ValidChapter(dvorder, r, schapter))
                    {
                        // With the count box on and the slider above zero, the rubric is loaded
                        // and must pass one of two tests. With a family or kingdom filter it must
                        // pass SearchDataFilter with iMaximum; without one, its lCrossRef must be
                        // at least iMaximum, so with nCount 3 a rubric with lCrossRef 2 is
                        // dropped. A rubric that cannot be loaded is dropped too. Without the
                        // count check, every hit is copied unchanged.
                        if (fs.btnRemCount.IntValue == 1 && fs.sldWord.IntValue > 0)
                        {
                            // GetRepertory takes the section before the chapter.
                            Rubric rr = ModMain.GetRepertory(r.NSection, r.NChapter, false);
                            if (rr != null)
                            {
                                if (bSearchFamilies | bSearchKingdoms)
                                {
                                    if (SearchDataFilter(rr, dv, iMaximum))
                                    {
                                        found = new SearchValue(r.NBook, r.NChapter, r.NSection, r.SWord, r.BAdd, r.NAddition);
                                        ModDeclare.srchLookup.Add(found);
                                    }
                                }
                                else
                                {
                                    if (rr.lCrossRef > iMaximum - 1)
                                    {
                                        found = new SearchValue(r.NBook, r.NChapter, r.NSection, r.SWord, r.BAdd, r.NAddition);
                                        ModDeclare.srchLookup.Add(found);
                                    }
                                }
                            }
                        }
                        else
                        {
                            found = new SearchValue(r.NBook, r.NChapter, r.NSection, r.SWord, r.BAdd, r.NAddition);
                            ModDeclare.srchLookup.Add(found);
                        }
                    }
                }

                FilterSrchLookup();
                iStage += 1;
                // collect the chapters of the found values
                BkList.Clear();
                // BkList gathers each distinct chapter code among the hits, in order of first
                // appearance.
                for (i = 0; i < ModDeclare.srchLookup.Count; i++)
                {
                    int nChapter = ((SearchValue)ModDeclare.srchLookup[i]).NChapter;
                    if (BkList.IndexOf(nChapter) == -1)
                    {
                        BkList.Add(nChapter);
                    }
                }
                iStage += 1;

                // then get book code for chapters well  no point for user!!!
                // chapter and user keep same book code as original book
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books on Books.[Book Name]=Chapters.[Book Name];", ModDeclare.SQLiteConnection1);
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ChaptersTable = new DataTable("Chapters");
                ModDeclare.SQLiteDataAdapter1.Fill(ChaptersTable);
                dv = new DataView(ChaptersTable)
                {
                    Sort = "[Chapter Code]"
                };

                // Each hit's book code is replaced by the book code of its chapter, found by
                // chapter code in the joined Chapters and Books tables. The updated value is
                // stored back into the list. Hits whose chapter is not found keep their code.
                for (i = 0; i < ModDeclare.srchLookup.Count; i++)
                {
                    found = (SearchValue)ModDeclare.srchLookup[i];
                    j = dv.Find(found.NChapter);
                    if (j > -1)
                    {
                        if (found.NBook != Convert.ToInt32(dv[j]["Book Code"]))
                        {
                            found.NBook = Convert.ToInt32(dv[j]["Book Code"]);
                            ModDeclare.srchLookup[i] = found;
                        }
                    }
                }

                Rubric[] symp = null;
                string srubric = null;
                iStage += 1;
                // Chapter 38 is searched by reading its rubric file and matching the text
                // directly. k is the minimum passed to SearchDataFilter: the slider value when
                // btnRem is on, else 1.
                if (File.Exists(ModDeclare.sDocPath + @"Data" + Path.DirectorySeparatorChar + "SYM00038.bin"))
                {
                    if (fs.btnRem.IntValue == 1)
                    {
                        k = Convert.ToInt32(fs.sldWord.IntValue);
                    }
                    else
                    {
                        k = 1;
                    }
                    // first get Materia Medica 38
                    symp = new Rubric[1];
                    ModMain.RepReader(38, ref symp);
                    string sword;
                    ArrayList RemData = new ArrayList();
                    // dv is replaced by a fresh filter view for this scan and disposed after it.
                    dv = GetDataFiltRS(fs);
                    for (int n = 0; n < alines.GetLength(0); n++)
                    {
                        // A rubric matches a word when every space-separated part of the
                        // lowercased word appears in the rubric text, ignoring case. iwords starts
                        // at -1, so it reaches the split's upper bound only when all parts match;
                        // for example, two parts found give 1.
                        sword = alines[n].Trim().ToLower();
                        for (i = 0; i < symp.GetLength(0); i++)
                        {
                            if (symp[i] != null)
                            {
                                // Rubric text is cut at its first NUL character, if it has one,
                                // before matching.
                                if (symp[i].sRubric.IndexOf('\0') + 1 > 0)
                                {
                                    srubric = symp[i].sRubric.Substring(0, symp[i].sRubric.IndexOf('\0')).ToLower();
                                }
                                else
                                {
                                    srubric = symp[i].sRubric.ToLower();
                                }
                                int iwords = -1;
                                for (j = 0; j < sword.Split(' ').GetLength(0); j++)
                                {
                                    if (srubric.IndexOf(sword.Split(' ')[j], StringComparison.CurrentCultureIgnoreCase) > -1)
                                        iwords += 1;
                                }
                                if (iwords == sword.Split(' ').GetUpperBound(0))
                                {
                                    // With the family or kingdom button on, a match must also pass
                                    // SearchDataFilter against the filter view with minimum k.
                                    // Each match is stored with book 0, chapter 38 and the
                                    // rubric's array index as section. RemData is re-sorted with
                                    // comp after each insert so BinarySearch can keep it free of
                                    // repeats, and 38 is added to BkList so its chapter node is
                                    // built.
                                    if (fs.btnFam.IntValue == 1 || fs.btnKing.IntValue == 1)
                                    {
                                        if (SearchDataFilter(symp[i], dv, k))
                                        {
                                            //add remember.........back to mmm 38
                                            found = new SearchValue(0, 38, i, "");
                                            if (RemData.BinarySearch(found, comp) < 0)
                                            {
                                                RemData.Add(found);
                                                RemData.Sort(comp);
                                            }
                                            if (BkList.IndexOf(38) == -1)
                                            {
                                                BkList.Add(38);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        found = new SearchValue(0, 38, i, "");
                                        if (RemData.BinarySearch(found, comp) < 0)
                                        {
                                            RemData.Add(found);
                                            RemData.Sort(comp);
                                        }
                                        if (BkList.IndexOf(38) == -1)
                                        {
                                            BkList.Add(38);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    dv.Dispose();
                    // The chapter 38 hits are appended after the index hits.
                    ModDeclare.srchLookup.AddRange(RemData);
                }
                iStage += 1;

                if (BkList.Count > 0)
                {
                    // Chapter codes are sorted so nodes are added in code order and addedChapters
                    // stays sorted. dvorder.FindRows uses its Chapter Code sort to return each
                    // chapter's rows.
                    BkList.Sort();
                    j = 0;
                    for (i = 0; i < BkList.Count; i++)
                    {
                        DataRowView[] Drv = dvorder.FindRows(BkList[i]);

                        if (Drv.GetLength(0) > 0)
                        {
                            foreach (DataRowView DR in Drv)
                            {
                                k = 0;
                                // In FWC mode, k is set to -1 for rows whose chapter name differs
                                // from schapter (ignoring case), so only the named chapter gets a
                                // node.
                                if (ModDeclare.bFWC)
                                    if (string.Compare(ModMain.NulltoBlank(DR[ModDeclare.sChapterName]), schapter, true) != 0)
                                        k = -1;
                                if (k == 0)
                                {
                                    // Rows of the book named "Sherr Qrep" are skipped.
                                    if (DR["Book Name"].ToString() != "Sherr Qrep")
                                    {
                                        // The book node is found by name in dsSrch. A chapter is
                                        // added only if its book has a node and the chapter code
                                        // is new, and the book node turns black to show it holds
                                        // hits. A chapter with an empty name gets no child node,
                                        // though its code still counts as added.
                                        j = ModMain.DSFindvalue(ModDeclare.dsSrch, Convert.ToString(DR["Book Name"]), "BookName");
                                        if ((j != -1) & addedChapters.BinarySearch(BkList[i]) < 0)
                                        {
                                            addedChapters.Add(BkList[i]);
                                            try
                                            {
                                                ModDeclare.dsSrch.BookChaps[j].Forecolour = NSColor.Black;
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            if (ModMain.NulltoBlank(DR[ModDeclare.sChapterName]).Length != 0)
                                            {
                                                bc[1] = new BookChap((string)DR[ModDeclare.sChapterName], Convert.ToInt32(DR["Chapter Code"]), ModDeclare.dsSrch.BookChaps[j].Name, ModDeclare.dsSrch.BookChaps[j]);
                                                // The chapter node copies its book's code and BSDO
                                                // from the parent's RD, keeps its own chapter code,
                                                // and is linked to the parent node.
                                                bc[1].RD = new RepData(ModDeclare.dsSrch.BookChaps[j].RD.Bookcode, Convert.ToInt32(DR["Chapter Code"]), ModDeclare.dsSrch.BookChaps[j].RD.BSDO);
                                                ModDeclare.dsSrch.BookChaps[j].Chapters.Add(bc[1]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Book nodes left with no chapters are removed, except "All" or "Alle". They are
                // collected in a separate list first because the collection cannot change while
                // foreach walks it.
                List<BookChap> removeList = new List<BookChap>();
                foreach (BookChap bks in ModDeclare.dsSrch.BookChaps)
                {
                    if (bks.Chapters.Count == 0)
                    {
                        if (bks.Name != "All" && bks.Name != "Alle")
                        {
                            removeList.Add(bks);
                        }
                    }
                }
                if (removeList.Count > 0)
                {
                    foreach (BookChap bks in removeList)
                    {
                        ModDeclare.dsSrch.BookChaps.Remove(bks);
                    }
                }
                // start first one from here
                functionReturnValue = ModDeclare.srchLookup.Count > 0;
                if (dvorder != null)
                {
                    dvorder.Dispose();
                }
                if (ChaptersTable != null)
                {
                    ChaptersTable.Dispose();
                }
            }
            catch (Exception ex)
            {
                // iStage in the message names the phase: 0 book list, 1 word parsing, 2 variants
                // and stems, 3 index lookups, user files, exclusions and result checks, 4 chapter
                // collection, 5 book code update, 6 chapter 38 scan, 7 tree building.
                ModMain.ShowMessage(ex.Message + System.Environment.NewLine + iStage.ToString(), "Search Repertories");
            }
            return functionReturnValue;
        }

        // check the chapter name of a found value
        private static bool ValidChapter(DataView dv, SearchValue r, string sChName)
        {
            // dv must be sorted by chapter code, as dvorder is, for Find to locate r.NChapter. An
            // unknown chapter returns false, and the names are compared ignoring case.
            int index = dv.Find(r.NChapter);
            if (index < 0)
                return false;
            return String.Compare(sChName.ToLower(), dv[index][ModDeclare.sChapterName].ToString().ToLower(), StringComparison.CurrentCultureIgnoreCase) == 0;
        }
        // check rubric is valid
        private static bool ValidRubric(Rubric r)
        {
            // Decides whether a user rubric matches the current search entries. count rises by one
            // for each non-"or" entry that has any variant, or with bSyn any of its synonyms, in
            // the rubric according to ContainsAny. The rubric passes if count equals the number of
            // entries, or if an "or" was seen and at least one entry matched. For "head or pain",
            // a rubric containing "head" passes: count reaches 1 and the loop stops at the "or"
            // entry.
            List<string> words = new List<string>();
            int col2 = 0;
            int count = 0;
            bool isOr = false;
            foreach (Searchlist s in ModDeclare.lRepSearchString)
            {
                // Here "or" and "oder" mark alternatives. The "or" entry itself does not raise
                // count.
                if (String.Compare(s.Word.ToLower(), "or") == 0 || String.Compare(s.Word.ToLower(), "oder") == 0)
                {
                    isOr = true;
                }
                else
                {
                    // Each variant, together with its synonyms, is tested on its own. The first
                    // variant found raises count once for the entry.
                    foreach (string word in s.Otherwords)
                    {
                        words = new List<string>();
                        words.Add(word);
                        if (ModDeclare.bSyn)
                        {
                            // With bSyn set, the comma-separated synonyms of the variant from
                            // aCross are added in lowercase, without repeats.
                            col2 = FindExactXRef(word);
                            if (col2 > -1)
                            {
                                foreach (string w2 in ModDeclare.aCross[col2].Split(','))
                                {
                                    if (!words.Contains(w2.ToLower()))
                                    {
                                        words.Add(w2.ToLower());
                                    }
                                }
                            }
                        }
                        if (r.ContainsAny(words))
                        {
                            count += 1;
                            break;
                        }
                    }
                }//or
                // The loop stops early once all entries have matched, or once anything has matched
                // after an "or" was seen.
                if (count == ModDeclare.lRepSearchString.Count)
                    break;
                if (count > 0 & isOr)
                    break;
            } //searchlist
            // exclude words
            if (ModDeclare.sSearchExcWords.Length > 0)
            {
                // Any exclude word found as a substring of the lowercased rubric text sets count
                // to zero, which fails both tests below while there is at least one search entry.
                // With "head" excluded, a rubric reading "headache" is rejected too.
                var excs = ModDeclare.sSearchExcWords.Split(' ');
                foreach (var w2 in excs)
                {
                    if (r.sRubric.ToLower().Contains(w2.ToLower()))
                    {
                        count = 0;
                        break;
                    }
                }
            }
            return (count == ModDeclare.lRepSearchString.Count) || (count > 0 & isOr);
        } // valid rubric
          //  Read the repertory index for word found
        internal static List<SearchValue> ReadRepIndex(string s, bool bStem, bool bSyn)
        {
            // Looks up one word in every index listed in ModDeclare.alRepList and returns all hits
            // as SearchValue items. Words longer than two letters are widened with fixed suffixes:
            // "pain" adds pains, paind, painn, paines, pained, painen and paining, and a word
            // ending in e, such as "ache", also adds "aching". With bSyn, each synonym from aCross
            // is widened the same way.
            int nEntries = 0;
            int nAddr = 0;
            int bcount = 0;
            int bck, nOffset, inc;
            FileStream fs = null;
            BinaryReader r = null;
            List<SearchValue> DataI = new List<SearchValue>();
            List<string> words = new List<string>() { s };
            List<string> words2 = words;
            if (s.Length > 2)
            {
                words2.Add(s + "s");
                words2.Add(s + "d");
                words2.Add(s + "n");
                words2.Add(s + "es");
                words2.Add(s + "ed");
                words2.Add(s + "en");
                words2.Add(s + "ing");
                if (s.EndsWith("e", StringComparison.CurrentCultureIgnoreCase))
                    words2.Add(s.Substring(0, s.Length - 1) + "ing");
                //okay... search index for each item too
                if (bSyn)
                {
                    int index = FindExactXRef(s);
                    if (index > -1)
                    {  // add these words 
                        foreach (string sw in ModDeclare.aCross[index].Split(','))
                        {
                            if (!words2.Contains(sw.ToLower()))
                            {
                                words2.Add(sw.ToLower());
                                words2.Add(sw.ToLower() + "s");
                                words2.Add(sw.ToLower() + "d");
                                words2.Add(sw.ToLower() + "n");
                                words2.Add(sw.ToLower() + "es");
                                words2.Add(sw.ToLower() + "ed");
                                words2.Add(sw.ToLower() + "en");
                                words2.Add(sw.ToLower() + "ing");
                                if (sw.ToLower().EndsWith("e", StringComparison.CurrentCultureIgnoreCase))
                                    words2.Add(sw.ToLower().Substring(0, sw.ToLower().Length - 1) + "ing");
                            }
                        }
                    }
                }
            }
            string filename;
            foreach (RepList rp in ModDeclare.alRepList)
            {
                filename = rp.SBook;
                // Index32 indexes are read from their ".2" file as records of three Int32 values
                // (12 bytes each). Other indexes use records of three Int16 values (6 bytes each),
                // and ATHIDX1Ordered is read from "Index/ATHIDX2Ordered" instead. In both, the
                // first value read becomes the hit's chapter slot, the second its book slot, and
                // the third, plus one, its section, matching the book, chapter, section argument
                // order used elsewhere here.
                if (filename.Contains("Index32"))
                {
                    // try version 2
                    filename += ".2";
                    // The file is opened once per index and closed by using when done. A missing
                    // file throws FileNotFoundException to the caller.
                    using (fs = new FileStream(ModDeclare.sLibPath + filename, FileMode.Open, FileAccess.Read))
                    {
                        using (r = new BinaryReader(fs))
                        {
                            int index = 0;
                            foreach (string w in words2)
                            {
                                // LData must be sorted in RepIndex order for BinarySearch, and a
                                // variant not in the index is skipped. A found entry gives the
                                // record count and the start offset, and the offset is checked
                                // against the stream length before seeking.
                                index = rp.LData.BinarySearch(new RepIndex(w));
                                if (index > -1)
                                {
                                    nEntries = (int)rp.LData[index].Nentries;
                                    nAddr = (int)rp.LData[index].Naddress;
                                    if (nAddr >= 0 && r.BaseStream.Length >= nAddr)
                                    {
                                        // position reader to offset value
                                        r.BaseStream.Position = nAddr;
                                        for (bcount = 0; bcount < nEntries; bcount++)
                                        {
                                            bck = r.ReadInt32();      // msg found remedy 0 is blank   get index
                                            nOffset = r.ReadInt32();      // msg found remedy offset to chapter index
                                            inc = r.ReadInt32();
                                            //nok zero based
                                            DataI.Add(new SearchValue(nOffset, bck, inc + 1, ""));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (filename.Contains("ATHIDX1Ordered"))
                    {
                        filename = "Index/ATHIDX2Ordered";
                    }
                    else
                        filename += ".2";
                    using (fs = new FileStream(ModDeclare.sLibPath + filename, FileMode.Open, FileAccess.Read))
                    {
                        using (r = new BinaryReader(fs))
                        {
                            int index = 0;
                            foreach (string w in words2)
                            {
                                index = rp.LData.BinarySearch(new RepIndex(w));
                                if (index > -1)
                                {
                                    nEntries = (int)rp.LData[index].Nentries;
                                    nAddr = (int)rp.LData[index].Naddress;
                                    if (nAddr >= 0 && r.BaseStream.Length >= nAddr)
                                    {
                                        // position reader to offset value
                                        r.BaseStream.Position = nAddr;
                                        bcount = 0;
                                        for (; bcount < nEntries; bcount++)
                                        {
                                            bck = r.ReadInt16();      // msg found remedy 0 is blank   get index
                                            nOffset = r.ReadInt16();      // msg found remedy offset to chapter index
                                            inc = r.ReadInt16();
                                            //nok zero based
                                            DataI.Add(new SearchValue(nOffset, bck, inc + 1, ""));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return DataI;
        }
    }
}
