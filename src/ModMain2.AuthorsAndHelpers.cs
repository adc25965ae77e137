/*
 * Gathers helpers for the main window that rely on the shared statics in ModDeclare. ShowRemData
 * turns the current remedy hotspot into a visible popup, tags it from a SQLite Remedies lookup and
 * sizes it to the hierarchy or data view. NotExcludedAuthor filters remedies against the
 * excluded-author list using author numbers from the cached aAuth array. The binary readers for
 * SDA, SDB and SYE files build a path from sLibPath and a five-digit code, and prefer user files
 * over stock ones. The rest are text, file, dialog and label utilities for notes, search hits and
 * tab titles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using AppKit;
using CoreGraphics;
using Foundation;
using Mono.Data.Sqlite;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text;

namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Event handler that shows the popup for ModDeclare.RemHotSpot, and does nothing when no
        /// hotspot is set. bShowHier picks the hierarchy view's popup or the data view's, and the
        /// same flag later chooses how the popup is tagged, placed and redrawn. Both sender and e
        /// must be non-null, because ToString is called on each first.
        /// </summary>
        internal static void ShowRemData(object sender, EventArgs e)
        {
            e.ToString();
            sender.ToString();
            if (ModDeclare.RemHotSpot != null)
            {
                RemPopUpView pop;
                MainWindow mainWindow = ModDeclare.mainWindowController.Window;

                if (ModDeclare.bShowHier)
                {
                    pop = mainWindow.rhv.rpuv;
                }
                else
                {
                    pop = mainWindow.rdv.rpuv;
                }
                pop.nPopUpValue = 1;
                pop.Rx = ModDeclare.RemHotSpot.rRem;
                pop.nCounter = ModDeclare.RemHotSpot.nCtr;
                pop.lOrdRef = ModDeclare.RemHotSpot.lOrdref;
                // The title comes from the rubric at the hotspot's counter, so nCtr must be a
                // valid index into mainWindow.lRubric or this line throws.
                pop.sTitle = mainWindow.lRubric[pop.nCounter].sRubric;

                if (ModDeclare.bShowHier)
                {
                    mainWindow.rhv.rpuv = pop;
                    // The tag starts as the counter alone, e.g. counter 12 gives "12", and the
                    // lookup below may extend it to "12|long name#common name".
                    pop.sTag = pop.nCounter.ToString();
                    // The command and adapter are kept in shared ModDeclare fields, replacing what
                    // they held; the abbreviation is passed as a parameter, not spliced into the
                    // SQL.
                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Remedies WHERE Abbreviation=@abbr;", ModDeclare.SQLiteConnection1);
                    ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@abbr", pop.Rx.SRem);
                    DataTable rSet1 = new DataTable();
                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(rSet1);
                    DataView rView = new DataView(rSet1);
                    // Only the first matching row is used, and with no match the tag stays the
                    // bare counter. A database NULL in either column gives an empty part, since
                    // DBNull converts to an empty string.
                    if (rView.Count > 0)
                    {
                        pop.sTag = pop.sTag + "|" + rView[0]["Long_name"]?.ToString() + "#" + rView[0]["Common name"]?.ToString();
                    }
                    rView.Dispose();
                    rSet1.Dispose();

                    int xxxx = 0;
                    int yyyy = 0;
                    int nHeight = 0;

                    // The origin y is the view height minus the computed height, and the popup
                    // spans the full width. With a view 600 high, a computed height of 150 and
                    // nDPIy of 1, the origin is (0, 450) and the size is the width by 150; the
                    // size's height is multiplied by nDPIy.
                    nHeight = mainWindow.rhv.CalcWindowHeight();
                    yyyy = (int)mainWindow.rhv.Frame.Height - nHeight;
                    pop.SetFrameOrigin(new CGPoint(xxxx, yyyy));
                    pop.SetFrameSize(new CGSize(mainWindow.rhv.Frame.Width, (nfloat)(int)(nHeight * ModDeclare.nDPIy)));

                    pop.Hidden = false;
                    pop.SetNeedsDisplayInRect(pop.Frame);
                    mainWindow.RIView.SetNeedsDisplayInRect(mainWindow.RIView.Frame);
                }
                else
                {
                    mainWindow.rdv.rpuv = pop;
                    ModDeclare.Hyper oP = new ModDeclare.Hyper();
                    // The tag is reset to the counter only on tabs 1 and 5; on any other tab it
                    // keeps its earlier value and the lookup suffix below is appended to it.
                    if (ModDeclare.nTabCtlIndex == 1)
                    {
                        pop.sTag = pop.nCounter.ToString();
                    }
                    else if (ModDeclare.nTabCtlIndex == 5)
                    {
                        pop.sTag = pop.nCounter.ToString();
                    }
                    NSStringAttributes sFont = new NSStringAttributes();
                    sFont.Font = ModDeclare.fFont;
                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Remedies WHERE Abbreviation=@abbr;", ModDeclare.SQLiteConnection1);
                    ModDeclare.SQLiteCommand1.Parameters.AddWithValue("@abbr", pop.Rx.SRem);
                    DataTable rSet1 = new DataTable();
                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(rSet1);
                    DataView rView = new DataView(rSet1);
                    if (rView.Count > 0)
                    {
                        pop.sTag = pop.sTag + "|" + rView[0]["Long_name"]?.ToString() + "#" + rView[0]["Common name"]?.ToString();
                    }
                    rView.Dispose();
                    rSet1.Dispose();

                    float xxxx = 0;
                    float yyyy = 0;
                    float nHeight = 0;

                    nHeight = mainWindow.rdv.CalcWindowHeight();
                    yyyy = (float)mainWindow.rdv.Frame.Height - nHeight;

                    // Only tab 1 repositions and resizes the popup; on other tabs it is shown with
                    // the frame it already had.
                    if (ModDeclare.nTabCtlIndex == 1)
                    {
                        // With several report columns the popup is one column wide and moves to
                        // the start of the second column when oP.Rect.Left lies beyond the first.
                        // For a view 800 wide and nRepColumns 2 the threshold is 400, so a Left of
                        // 450 gives x 400, a Left of 300 gives x 0, and the width is 400 either
                        // way.
                        if (ModDeclare.nRepColumns > 1)
                        {
                            if ((double)oP.Rect.Left > (double)mainWindow.rdv.Frame.Width / ModDeclare.nRepColumns)
                            {
                                xxxx = (float)(mainWindow.rdv.Frame.Width / ModDeclare.nRepColumns);
                            }
                            else
                            {
                                xxxx = 0;
                            }
                        }
                        else
                        {
                            xxxx = 0;
                        }
                        pop.SetFrameOrigin(new CGPoint(Convert.ToInt32(xxxx), Convert.ToInt32(yyyy)));
                        pop.SetFrameSize(new CGSize(mainWindow.rdv.Frame.Width / ModDeclare.nRepColumns, (nfloat)Convert.ToInt32(nHeight * ModDeclare.nDPIy)));
                    }

                    pop.Hidden = false;
                    pop.SetNeedsDisplayInRect(pop.Frame);
                }
            }
        }

        /// <summary>
        /// Returns true when the remedy should be kept; both bShowAuthors branches apply the same
        /// tests. With bVersion2, authors come from the cached aAuth array starting at IAuNum: a
        /// remedy with fewer than two authors is dropped only if that author is in asAuthEx, one
        /// with several only if every author is. Otherwise ICodeSrc is checked directly, and an
        /// ICodeSrc of -1 keeps the remedy.
        /// </summary>
        public static bool NotExcludedAuthor(Remedy druRem)
        {
            int ix = 0;
            int iA = 0;
            bool bExclude = false;

            if (ModDeclare.bShowAuthors)
            {
                if (ModDeclare.bVersion2)
                {
                    // An IAuCt of 0 or 1 still reads the single entry at IAuNum; GetAuthor gives
                    // -1 past the end of aAuth, which keeps the remedy unless -1 itself is listed.
                    if (druRem.IAuCt < 2)
                    {
                        iA = GetAuthor(druRem.IAuNum);
                        return ModDeclare.asAuthEx.IndexOf(iA) == -1;
                    }
                    else if (druRem.IAuCt > 1)
                    {
                        // bExclude starts true and is ANDed with each author's exclusion, so one
                        // unlisted author keeps the remedy. With authors 10, 20 and 30 and
                        // asAuthEx holding 10 and 20, author 30 turns bExclude false and the
                        // result is true.
                        bExclude = true;
                        for (ix = 0; ix <= druRem.IAuCt - 1; ix++)
                        {
                            iA = GetAuthor(druRem.IAuNum + ix);
                            bExclude = bExclude && ModDeclare.asAuthEx.IndexOf(iA) > -1;
                        }
                        return !bExclude;
                    }
                }
                else
                {
                    if (druRem.ICodeSrc == -1) return true;
                    return ModDeclare.asAuthEx.IndexOf(druRem.ICodeSrc) == -1;
                }
            }
            else
            {
                if (ModDeclare.bVersion2)
                {
                    if (druRem.IAuCt < 2)
                    {
                        iA = GetAuthor(druRem.IAuNum);
                        return ModDeclare.asAuthEx.IndexOf(iA) == -1;
                    }
                    else if (druRem.IAuCt > 1)
                    {
                        bExclude = true;
                        for (ix = 0; ix <= druRem.IAuCt - 1; ix++)
                        {
                            iA = GetAuthor(druRem.IAuNum + ix);
                            bExclude = bExclude && ModDeclare.asAuthEx.IndexOf(iA) > -1;
                        }
                        return !bExclude;
                    }
                }
                else
                {
                    return druRem.ICodeSrc == -1 || ModDeclare.asAuthEx.IndexOf(druRem.ICodeSrc) == -1;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the background on the view's content area and on the document content; if either
        /// assignment throws, the view's content background falls back to white. The rich-text edit
        /// flag is cleared on either path.
        /// </summary>
        internal static void FillBackColour(NRichTextView o, NColor col)
        {
            try
            {
                o.ContentBackgroundFill = new NColorFill(col);
                o.Content.BackgroundFill = new NColorFill(col);   // this should fill the whole page, flow solid area isn't enough
            }
            catch (Exception)
            {
                o.ContentBackgroundFill = new NColorFill(NColor.White);
            }
            ModDeclare.bRTBEdit = false;
        }

        /// <summary>
        /// Sets the default text fill, falling back to black if the assignment throws, then clears
        /// the rich-text edit flag as FillBackColour does.
        /// </summary>
        internal static void FillForeColour(NRichTextView o, NColor col)
        {
            try
            {
                o.TextFill = new NColorFill(col);  // changes the default text/caret colour i.e. black
            }
            catch (Exception)
            {
                o.TextFill = new NColorFill(NColor.Black);
            }
            ModDeclare.bRTBEdit = false;
        }

        /// <summary>
        /// Runs the input window modally and returns its bOK flag. The local cancelled holds bOK,
        /// so true means the dialog was confirmed, and only then is the edited text copied back
        /// into input. StopModal is called once RunModalForWindow returns, then window and
        /// controller are closed.
        /// </summary>
        public static bool ShowInputDialog(string title, ref string input)
        {
            frmInputController myWindowController = new frmInputController();
            myWindowController.title = title;
            myWindowController.input = input;

            NSApplication.SharedApplication.RunModalForWindow(myWindowController.Window);
            NSApplication.SharedApplication.StopModal();
            bool cancelled = myWindowController.Window.bOK;

            if (cancelled)
            {
                input = myWindowController.input;
            }

            myWindowController.Window.Close();
            myWindowController.Close();

            return cancelled;
        }

        /// <summary>
        /// Returns the first byte of the string in Encoding.Default, from 0 to 255. A character
        /// that encodes to several bytes yields only its first byte, and an empty string throws
        /// because there is no byte at index 0.
        /// </summary>
        internal static short AsciiValue(string String)
        {
            return Encoding.Default.GetBytes(String)[0];
        }

        /// <summary>
        /// Codes above 255 throw; negative codes are not checked, and the byte cast keeps only the
        /// low eight bits, so -1 becomes byte 255.
        /// </summary>
        internal static string ChrValue(int CharCode)
        {
            if (CharCode > 255)
            {
                throw new ArgumentOutOfRangeException("CharCode", CharCode, "CharCode must be between 0 and 255.");
            }
            return Encoding.Default.GetString(new byte[] { (byte)CharCode });
        }

        /// <summary>
        /// Linear scan for a BookChap whose Name equals s exactly, case included; an empty
        /// BookChaps list gives false.
        /// </summary>
        internal static bool DSContains(BookChapOutlineDataSource ds, string s)
        {
            foreach (BookChap bc in ds.BookChaps)
            {
                if (bc.Name == s)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the translation of a rubric with semicolons treated as commas, e.g. "Head;
        /// pain" is searched as "Head, pain". The binary search needs aNRDList sorted in the order
        /// ClsCompare.NRDFind compares; on a miss, a linear scan compares each sTextDe as stored,
        /// then with its own semicolons replaced. The first match gives sTextUk, no match gives an
        /// empty string, and both comparisons are case-sensitive.
        /// </summary>
        internal static string GetTranslation(Rubric rSymp)
        {
            int nFound = 0;

            nFound = ModDeclare.aNRDList.BinarySearch(rSymp.sRubric.Replace(";", ","), new ClsCompare.NRDFind());
            if (nFound < 0)
            {
                ModDeclare.NewRepData newrepdata;

                for (int ix = 0; ix <= ModDeclare.aNRDList.Count - 1; ix++)
                {
                    newrepdata = (ModDeclare.NewRepData)ModDeclare.aNRDList[ix];
                    if (string.Compare(newrepdata.sTextDe, rSymp.sRubric.Replace(";", ",")) == 0)
                    {
                        nFound = ix;
                        break;
                    }
                    else if (string.Compare(newrepdata.sTextDe.Replace(";", ","), rSymp.sRubric.Replace(";", ",")) == 0)
                    {
                        nFound = ix;
                        break;
                    }
                }
            }
            if (nFound > -1)
            {
                return ((ModDeclare.NewRepData)ModDeclare.aNRDList[nFound]).sTextUk;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// True when s contains any word of any lRepSearchString entry, ignoring case. With bSyn
        /// set, each word is widened by its exact cross-reference in aCross, split on commas and
        /// lowercased but not trimmed, so "a, b" adds "a" and " b" with its leading space. The
        /// first hit ends the search.
        /// </summary>
        internal static bool SearchHit(string s)
        {
            foreach (Searchlist rss in ModDeclare.lRepSearchString)
            {
                foreach (string r in rss.Otherwords)
                {
                    List<string> words = new List<string>() { r };
                    if (ModDeclare.bSyn)
                    {
                        int er = ModSearch.FindExactXRef(r);
                        if (er > -1)
                        {
                            foreach (string eee in ModDeclare.aCross[er].Split(','))
                            {
                                if (!words.Contains(eee.ToLower()))
                                {
                                    words.Add(eee.ToLower());
                                }
                            }
                        }
                    }
                    if (ContainsAny(words, s.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Case-insensitive substring test that stops at the first entry found in sValue. An empty
        /// list gives false, while an empty string in the list matches any sValue.
        /// </summary>
        internal static bool ContainsAny(List<string> aLS, string sValue)
        {
            foreach (string s in aLS)
            {
                if (sValue.ToLower().Contains(s.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the panel is cancelled or gives no URL.
        /// An empty sPath starts in ModDeclare.SaveDir, and the NSUrl is built as a directory URL.
        /// A RunModal result of 1 is the OK response.
        /// </summary>
        internal static string SaveDialog(NSWindow sender, string sTitle, string sPath, string[] sfilter)
        {
            if (sPath.Length == 0)
            {
                sPath = ModDeclare.SaveDir;
            }

            NSSavePanel dialog = new NSSavePanel();
            NSUrl url = new NSUrl(sPath, true);

            dialog.Title = sTitle;
            dialog.AllowedFileTypes = sfilter;    // can only filter by extension, even if not visibile to user
            dialog.DirectoryUrl = url;       // directory starts at previous path used

            string ret = string.Empty;

            if (dialog.RunModal() == 1 && dialog.Url != null)
            {
                ret = dialog.Url.Path;
            }

            return ret;
        }

        /// <summary>
        /// Tidies note file names under sDocPath + "My Notes", so sDocPath must end with a
        /// separator. Each of ? &lt; &gt; : " * ' in a name becomes a space, e.g. "a?b*c" becomes
        /// "a b c". Top-level files are not renamed; only a matching g_asBook entry is rewritten.
        /// Subfolder files whose names change are moved up under the cleaned name and their entries
        /// point there.
        /// </summary>
        public static void CleanMyNotes()
        {
            string[] aFiles = null;
            string sTemp = null;
            ModDeclare.MyNoteBooks ef = new ModDeclare.MyNoteBooks();
            int nCount = 0;
            int nIndex = 0;
            char[] sX = "?<>:\"*'".ToCharArray();

            aFiles = Directory.GetFiles(ModDeclare.sDocPath + "My Notes", "*.*");
            for (nCount = 0; nCount <= aFiles.GetUpperBound(0); nCount++)
            {
                sTemp = Path.GetFileNameWithoutExtension(aFiles[nCount]);
                // Replace swaps every copy of the found character at once, and the loop repeats
                // until no listed character remains.
                while (sTemp.IndexOfAny(sX) > -1)
                {
                    sTemp = sTemp.Replace(sTemp.Substring(sTemp.IndexOfAny(sX), 1), " ");
                }
                ef.sFile = sTemp;
                ef.sFolder = "";
                // The match ignores case, so writing ef back can change the stored casing of the
                // name while keeping the empty folder.
                nIndex = GetMyNotesIndex(ef);
                if (nIndex > -1)
                {
                    ModDeclare.g_asBook[nIndex] = ef;
                }
            }
            // Subfolder files whose names are already clean stay where they are.
            foreach (string sPath in Directory.GetDirectories(ModDeclare.sDocPath + "My Notes"))
            {
                // In subfolders, only files that match "*.rtf*" are examined.
                aFiles = Directory.GetFiles(sPath, "*.rtf*");
                for (nCount = 0; nCount <= aFiles.GetUpperBound(0); nCount++)
                {
                    sTemp = Path.GetFileNameWithoutExtension(aFiles[nCount]);
                    while (sTemp.IndexOfAny(sX) > -1)
                    {
                        sTemp = sTemp.Replace(sTemp.Substring(sTemp.IndexOfAny(sX), 1), " ");
                    }
                    if (sTemp != Path.GetFileNameWithoutExtension(aFiles[nCount]))
                    {
                        ef.sFile = Path.GetFileNameWithoutExtension(aFiles[nCount]);
                        ef.sFolder = sPath;
                        // The entry holding the original name and this subfolder is tried first,
                        // then any entry with that file name.
                        nIndex = ModDeclare.g_asBook.IndexOf(ef);
                        if (nIndex < 0)
                        {
                            nIndex = GetMyNotesIndex(ef.sFile);
                        }
                        if (nIndex > -1)
                        {
                            ef.sFile = sTemp;
                            ef.sFolder = "";
                            ModDeclare.g_asBook[nIndex] = ef;
                        }
                        // The file keeps its extension; File.Move throws if a file of the cleaned
                        // name already exists in the top folder, and nothing here catches it.
                        File.Move(aFiles[nCount], ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar + sTemp + Path.GetExtension(aFiles[nCount]));
                    }
                }
            }
        }

        /// <summary>
        /// Index of the first book whose file name matches sValue ignoring case, or -1 when none
        /// does.
        /// </summary>
        internal static int GetMyNotesIndex(string sValue)
        {
            for (int nCount = 0; nCount <= ModDeclare.g_asBook.Count - 1; nCount++)
            {
                if (string.Compare(ModDeclare.g_asBook[nCount].sFile, sValue, true) == 0)
                {
                    return nCount;
                }
            }
            return -1;
        }

        /// <summary>
        /// Like the string overload, but file name and folder must both match, each ignoring case.
        /// </summary>
        internal static int GetMyNotesIndex(ModDeclare.MyNoteBooks sValue)
        {
            for (int nCount = 0; nCount <= ModDeclare.g_asBook.Count - 1; nCount++)
            {
                if (string.Compare(ModDeclare.g_asBook[nCount].sFile, sValue.sFile, true) == 0 && string.Compare(ModDeclare.g_asBook[nCount].sFolder, sValue.sFolder, true) == 0)
                {
                    return nCount;
                }
            }
            return -1;
        }

        // ------------------------- Based on width of tabview INSIDE the scrollview -----
        internal static void LoadTabNames(MainWindow w)
        {
            // Picks a label length from the width of the book view's superview: below 290 the
            // shortest, 290 to under 480 the middle, 480 and up the longest. For a width of 300,
            // tab 0 gets the localised "Reps". Dictionary and Search use the short label for both
            // narrower widths, and tabs past index 4 keep their labels.
            BookListView f = w.vwBookView;
            int nWidth = 0;

            if (f.Superview.Frame.Width < 290)
            {
                nWidth = 0;
            }
            else if (f.Superview.Frame.Width < 480)
            {
                nWidth = 1;
            }
            else
            {
                nWidth = 2;
            }

            for (int ix = 0; ix <= w.TabView1.Items.GetUpperBound(0); ix++)
            {
                switch (ix)
                {
                    case 0:  // Repertory
                        switch (nWidth)
                        {
                            case 0:  // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Rep");
                                break;
                            case 1:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Reps");
                                break;
                            default:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Repertories");
                                break;
                        }
                        break;
                    case 1:  // Materia Medica
                        switch (nWidth)
                        {
                            case 0:  // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("MM");
                                break;
                            case 1:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("MMs");
                                break;
                            default:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Materia Meds");
                                break;
                        }
                        break;
                    case 2:  // Remedies
                        switch (nWidth)
                        {
                            case 0:  // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Rx");
                                break;
                            case 1: // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Rems");
                                break;
                            default:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Remedies");
                                break;
                        }
                        break;
                    case 3:  // Dictionary
                        switch (nWidth)
                        {
                            case 0:
                            case 1:  // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Dict");
                                break;
                            default:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Dictionary");
                                break;
                        }
                        break;
                    case 4:  // Search
                        switch (nWidth)
                        {
                            case 0:
                            case 1:  // Short
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Srch");
                                break;
                            default:
                                w.TabView1.Items[ix].Label = ModLocal.GetLocalString("Search hits");
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Loads each *.IX1 file in the Index folder as an MMList named after the file. Each record
        /// is a length-prefixed string then two Int32 values read into nAddress and nEntries, and
        /// the name is cut at its first NUL character. It returns null when no file exists but the
        /// list so far if opening a file fails, so callers must handle both; file order is whatever
        /// Directory.GetFiles returns.
        /// </summary>
        internal static List<MMList> LoadPrimaryMMInd()
        {
            int nCount = 0;
            List<MMList> mlList = new List<MMList>();

            try
            {
                int nPos = 0;
                FileStream fX = null;
                BinaryReader rX = null;
                string[] aFiles;
                List<MMIndex> IX = null;
                List<MMIndex> IX2 = null;

                aFiles = Directory.GetFiles(ModDeclare.sLibPath + "Index" + Path.DirectorySeparatorChar, "*.IX1");
                if (aFiles.Length == 0)
                {
                    return null;
                }

                Encoding objEnc = Encoding.Default;
                MMList ii = new MMList();
                for (nCount = 0; nCount <= aFiles.GetUpperBound(0); nCount++)
                {
                    // These are the dictionaries
                    ii = new MMList();
                    IX2 = new List<MMIndex>();
                    fX = new FileStream(aFiles[nCount], FileMode.Open);
                    rX = new BinaryReader(fX, objEnc);
                    rX.BaseStream.Seek(0, SeekOrigin.Begin);
                    IX = new List<MMIndex>();
                    MMIndex ix = new MMIndex("");
                    // A bad or truncated record quietly ends reading of that file, keeping the
                    // records read before it.
                    try
                    {
                        while (rX.BaseStream.Position < rX.BaseStream.Length)
                        {
                            ix = new MMIndex("");
                            ix.wordname = rX.ReadString();
                            ix.nAddress = rX.ReadInt32();
                            ix.nEntries = rX.ReadInt32();
                            nPos = ix.wordname.IndexOf('\0');
                            if (nPos > -1)
                            {
                                ix.wordname = ix.wordname.Substring(0, nPos);
                            }
                            if (nCount == 0)
                            {
                                IX.Add(ix);
                            }
                            else
                            {
                                IX2.Add(ix);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (nCount == 0)
                    {
                        ii.sBook = Path.GetFileNameWithoutExtension(aFiles[nCount]);
                        ii.alData = IX;
                        mlList.Add(ii);
                    }
                    else
                    {
                        ii.sBook = Path.GetFileNameWithoutExtension(aFiles[nCount]);
                        ii.alData = IX2;
                        mlList.Add(ii);
                    }
                    rX.Close();
                    fX.Close();
                }
                return mlList;
            }
            catch (Exception)
            {
                return mlList;
            }
        }

        /// <summary>
        /// Fills aAuth with the Int32 values of the code's SDA file, chosen in the order .user.bnu
        /// and .user.bin (both only when bUser is true), .bnu, then .bin. The array holds length /
        /// 4 entries, so a 10-byte file yields 2 values and trailing bytes are ignored. If .bin is
        /// missing too, the FileStream constructor throws before the try and the exception reaches
        /// the caller. Read errors are shown as a message.
        /// </summary>
        public static int AuthorReader(int nchCode, ref int[] aAuth, bool bUser = true)
        {
            FileStream fX = null;
            BinaryReader rX = null;

            if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bnu") && bUser)
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bnu", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncU);
            }
            else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bin") && bUser)
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bin", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncA);
            }
            else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bnu"))
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bnu", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncU);
            }
            else
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bin", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncA);
            }
            int nCount = 0;

            try
            {
                rX.BaseStream.Seek(0, SeekOrigin.Current);
                aAuth = new int[rX.BaseStream.Length / 4];
                for (nCount = 0; nCount <= aAuth.GetUpperBound(0); nCount++)
                {
                    aAuth[nCount] = rX.ReadInt32();
                }
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message, "Author Reader");
            }
            finally
            {
                rX.Close();
                fX.Close();
            }
            return 0;
        }

        /// <summary>
        /// Reads the cached ModDeclare.aAuth array. An index past the last entry gives -1, and a
        /// negative index or a null array throws inside the try and also gives -1.
        /// </summary>
        public static int GetAuthor(int index)
        {
            try
            {
                if (index <= ModDeclare.aAuth.GetUpperBound(0))
                {
                    return ModDeclare.aAuth[index];
                }
                else
                {
                    return -1;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        // ------------- Get Author Number ----------------------------
        public static int GetAuthor(int index, int nchCode)
        {
            // Reads one author number from the code's SDA file at byte offset index * 4. A
            // .user.bnu file is used only when the plain .bnu exists; otherwise .user.bin comes
            // before .bin. With a 20-byte file, index 5 sets position 20, which is not below the
            // length, so 0 is returned; a miss here gives 0, not -1 as in the other overload.
            FileStream fX = null;
            if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bnu"))
            {
                if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bnu"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bnu", FileMode.Open);
                }
                else
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bnu", FileMode.Open);
                }
            }
            else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bin"))
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".user.bin", FileMode.Open);
            }
            else
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDA" + nchCode.ToString("00000") + ".bin", FileMode.Open);
            }
            BinaryReader rX = new BinaryReader(fX, ModDeclare.fEnc);
            try
            {
                if (index * 4 > rX.BaseStream.Length)
                {
                    return 0;
                }
                rX.BaseStream.Position = index * 4;
                rX.BaseStream.Seek(0, SeekOrigin.Current);
                if (rX.BaseStream.Position < rX.BaseStream.Length)
                {
                    return rX.ReadInt32();
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message, "Get Author");
            }
            finally
            {
                rX.Close();
                fX.Close();
            }
            return 0;
        }

        /// <summary>
        /// Reads the Int32 at byte offset index * 4 from the code's SDB file, preferring .user.bnu,
        /// .user.bin, .bnu, then .bin. An index exactly at the end passes the length check, but
        /// ReadInt32 reaches the end of stream and the catch returns 0; a missing .bin throws from
        /// the constructor to the caller.
        /// </summary>
        public static int GetPublication(int index, int nchCode)
        {
            BinaryReader rX = null;
            FileStream fX = null;
            if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".user.bnu"))
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".user.bnu", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncU);
            }
            else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".user.bin"))
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".user.bin", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncA);
            }
            else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".bnu"))
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".bnu", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncU);
            }
            else
            {
                fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SDB" + nchCode.ToString("00000") + ".bin", FileMode.Open);
                rX = new BinaryReader(fX, ModDeclare.fEncA);
            }
            try
            {
                if (index * 4 > rX.BaseStream.Length)
                {
                    return 0;
                }
                rX.BaseStream.Position = index * 4;
                rX.BaseStream.Seek(0, SeekOrigin.Current);
                return rX.ReadInt32();
            }
            catch (Exception)
            {
                return 0;
            }
            finally
            {
                rX.Close();
                fX.Close();
            }
        }

        /// <summary>
        /// Returns the trimmed text of record index in the code's SYE file, or an empty string for
        /// index -1, no file, an empty file, an index past the end, or a read error, which is also
        /// shown. The file order matches AuthorReader. Records are 206 bytes in .bin files and 406
        /// in .bnu files, each a skipped four-byte value then a length-prefixed string; record 3 of
        /// a .bnu file starts at byte 1218.
        /// </summary>
        public static string GetEnglish(int index, int nchCode, bool bUser = true)
        {
            FileStream fX = null;
            BinaryReader rX = null;
            long nRecord = 206;

            if (index == -1)
            {
                return "";
            }
            try
            {
                if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bnu") && bUser)
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bnu", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncU);
                    nRecord = 406;
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bin") && bUser)
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bin", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncA);
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bnu"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bnu", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncU);
                    nRecord = 406;
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bin"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bin", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncA);
                }
                else
                {
                    return "";
                }
                if (rX.BaseStream.Length == 0 || index * nRecord > rX.BaseStream.Length)
                {
                    return "";
                }
                rX.BaseStream.Position = index * nRecord;
                rX.BaseStream.Seek(0, SeekOrigin.Current);
                rX.ReadUInt32();
                return rX.ReadString().Trim();
            }
            catch (Exception e)
            {
                ModMain.ShowMessage(e.Message, "Get English");
                return "";
            }
            finally
            {
                if (rX != null)
                {
                    rX.Close();
                }
                if (fX != null)
                {
                    fX.Close();
                }
            }
        }

        /// <summary>
        /// Like GetEnglish, but user files are always preferred, errors are not shown and only the
        /// trimmed text after the first semicolon is returned: "Head; pain, dull" gives "pain,
        /// dull", and text without one comes back whole. A negative index makes the Position setter
        /// throw, and the catch returns an empty string.
        /// </summary>
        public static string GetEnglishShort(int index, int nchCode)
        {
            FileStream fX = null;
            BinaryReader rX = null;
            long nRecord = 206;

            try
            {
                if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bnu"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bnu", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncU);
                    nRecord = 406;
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bin"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".user.bin", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncA);
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bnu"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bnu", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncU);
                    nRecord = 406;
                }
                else if (File.Exists(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bin"))
                {
                    fX = new FileStream(ModDeclare.sLibPath + "Data/" + "SYE" + nchCode.ToString("00000") + ".bin", FileMode.Open);
                    rX = new BinaryReader(fX, ModDeclare.fEncA);
                }
                else
                {
                    return "";
                }
                // An empty file is not tested here; index 0 passes, the read hits the end of
                // stream and the catch returns an empty string.
                if (index * nRecord > rX.BaseStream.Length)
                {
                    return "";
                }
                rX.BaseStream.Position = index * nRecord;
                rX.BaseStream.Seek(0, SeekOrigin.Current);
                rX.ReadUInt32();
                string s = rX.ReadString().Trim();
                if (s.IndexOf(";", StringComparison.CurrentCultureIgnoreCase) > -1)
                {
                    return s.Substring(s.IndexOf(";", StringComparison.CurrentCultureIgnoreCase) + 1).Trim();
                }
                else
                {
                    return s;
                }
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                if (rX != null)
                {
                    rX.Close();
                }
                if (fX != null)
                {
                    fX.Close();
                }
            }
        }

        /// <summary>
        /// Clears the highlight flag on every rubric in the window's lRubric array without
        /// redrawing anything.
        /// </summary>
        public static void UnhighlightAll(MainWindow mw)
        {
            for (int ix = 0; ix <= mw.lRubric.GetUpperBound(0); ix++)
            {
                mw.lRubric[ix].bHighlight = false;
            }
        }

        /// <summary>
        /// Clears the highlight flag on every entry of ModDeclare.SrchSymp.
        /// </summary>
        public static void UnhighlightAllSrch()
        {
            for (int ix = 0; ix <= ModDeclare.SrchSymp.GetUpperBound(0); ix++)
            {
                ModDeclare.SrchSymp[ix].bHighlight = false;
            }
        }
    }
}
