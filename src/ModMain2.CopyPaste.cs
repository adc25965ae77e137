/*
 * Copies highlighted rubrics as plain text onto the macOS general pasteboard, and handles Select
 * All, Paste, the hierarchy/full view toggle and jumping back from a rubric list to the main
 * window. CopyToWClipboard checks each rubric's book against the SQLite Books table and formats
 * its remedies from the Remedies table. It records the rubrics it accepts in
 * ModDeclare.LCopyRubrics, which Paste later merges into a frmClip window's rubric array.
 * SelectAll, Paste and DragBackToRubric work out the target by comparing the key window's full
 * runtime type name to fixed strings, so renaming one of those classes stops its case from
 * matching. Most other shared state is read from ModDeclare flags such as nTabCtlIndex, bShowHier
 * and the display options.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;
using System.Text;


namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Takes the rubric array and the no-remedies display flag from the clip window controller
        /// and passes them on to the main overload.
        /// </summary>
        internal static void CopyToWClipboard(FrmClipController cc) => CopyToWClipboard(cc.aRubric, cc.Window.bShowClipNoRem);

        /// <summary>
        /// Writes one text line per highlighted rubric: an optional book/chapter prefix, the
        /// filtered rubric text, the remedy count in parentheses, and then remedy abbreviations
        /// with optional author codes, separated by ", ". The neighbour rule returns before the
        /// pasteboard is touched. The maximum rule only breaks out of the loop, so lines already
        /// built are still copied.
        /// </summary>
        internal static void CopyToWClipboard(CBRubric[] aRc, bool bShowClipNoRem)
        {
            // Cleared on every call, because the neighbour and maximum checks below compare
            // against it and Paste reads it later. It must hold only the rubrics accepted in this
            // call.
            ModDeclare.LCopyRubrics = new List<CBRubric>();
            // Loads the copy rules for repertory books once. The view is then filtered again for
            // each rubric by book name.
            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From Books WHERE [Book Type]='Repertory';", ModDeclare.SQLiteConnection1);
            DataTable dt = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            DataView dv = new DataView(dt);

            string pagetest = "";

            StringBuilder sb = new StringBuilder();

            // The remedy table is reloaded into a fresh DataTable. The dv view keeps its own
            // reference to the first table, so that table is not lost.
            ModDeclare.SQLiteCommand1 = new Mono.Data.Sqlite.SqliteCommand("SELECT * From Remedies ORDER BY Remedy_Number", ModDeclare.SQLiteConnection1);
            dt = new DataTable();
            ModDeclare.SQLiteDataAdapter1 = new Mono.Data.Sqlite.SqliteDataAdapter(ModDeclare.SQLiteCommand1);
            ModDeclare.SQLiteDataAdapter1.Fill(dt);
            DataView dvRem = new DataView(dt);
            // DataView.Find searches on the Sort key, so this sort must be set before the Find
            // calls below that look up remedies by number.
            dvRem.Sort = "Remedy_Number";
            // Holds the row index returned by each Find call. It is overwritten for every remedy
            // and never carried from one rubric to the next in a way that matters.
            int ri = -1;
            // Only highlighted entries are processed, in array order. That order decides the order
            // of lines and which rubric is the one rejected by the neighbour or maximum checks.
            for (int ir = 0; ir < aRc.GetLength(0); ir++)
                if (aRc[ir].bHighlight)
                {
                    // Single quotes are doubled so a book name containing an apostrophe stays a
                    // valid RowFilter literal; for example, O'Neil becomes 'O''Neil'. A null Book
                    // filters on an empty name.
                    dv.RowFilter = "[Book Name]='" + (aRc[ir].Book ?? "").Replace("'", "''") + "'";
                    // A book with a matching row goes through the copy rules. A book with no row
                    // takes the unrestricted branch further down.
                    if (dv.Count > 0)
                    {
                        // MaxCp comes from Text Amount. A DBNull value becomes -1, and Exceedsmax
                        // returns true at once for -1, so such a book's rubrics stop the copy at
                        // the first one.
                        int MaxCp = 0;
                        if (!Convert.IsDBNull(dv[0]["Text Amount"]))
                        {
                            MaxCp = Convert.ToInt32(dv[0]["Text Amount"]);
                        }
                        else
                        {
                            MaxCp = -1;
                        }
                        // If Copyable? is false, a message naming the book is shown, the rubric is
                        // skipped, and the loop goes on to the next highlighted rubric.
                        if ((bool)dv[0]["Copyable?"])
                        {
                            // When the book is marked NonContiguous, a rubric whose lOrdRef is one
                            // above or below an already accepted rubric aborts the whole copy. The
                            // pasteboard then keeps its old contents, and LCopyRubrics keeps the
                            // rubrics accepted before the abort.
                            try
                            {
                                //check for neighbors
                                if ((bool)dv[0]["NonContiguous"] && Hasneighbour(aRc[ir], ModDeclare.LCopyRubrics))
                                {
                                    ModMain.ShowMessage(ModLocal.GetLocalString("The author of this work does not allow you to copy rubrics that are next to each other in the repertory. Please re-select."));
                                    return;
                                }

                                // Counts the rubrics already accepted from the same book against
                                // MaxCp. Hitting the limit ends the loop, so later highlighted
                                // rubrics are dropped silently after the message.
                                if (Exceedsmax(MaxCp, aRc[ir], ModDeclare.LCopyRubrics))
                                {
                                    // The localized text carries the literal 20, which is replaced
                                    // with the book's real limit; for example, MaxCp 5 shows "A
                                    // maximum of 5 rubrics…".
                                    ModMain.ShowMessage(ModLocal.GetLocalString("A maximum of 20 rubrics can be copied from this work onto the OS clipboard in one copy operation. Please re-select.").Replace("20", MaxCp.ToString()));
                                    break;
                                }

                                // The rubric is recorded before its text is built. If formatting
                                // later throws, it still counts as copied and still takes part in
                                // later neighbour and limit checks.
                                ModDeclare.LCopyRubrics.Add(aRc[ir]);
                                // pagetest is declared once outside the loop and is cleared here
                                // before each prefix is built, so each line carries only its own
                                // book and chapter.
                                if (ModDeclare.bShowBkCb || ModDeclare.bShowChapCb)
                                {
                                    // Builds the prefix from the display flags. With both flags
                                    // on, Book "Kent" and Chapter "Mind" give "Kent, Mind; ". With
                                    // only the chapter flag on, the result is "Mind; ".
                                    pagetest = "";
                                    if (ModDeclare.bShowBkCb)
                                    {
                                        pagetest = aRc[ir].Book;
                                    }

                                    if (pagetest.Length > 0)
                                    {
                                        pagetest += ", ";
                                    }

                                    if (ModDeclare.bShowChapCb)
                                    {
                                        pagetest += aRc[ir].Chapter;
                                    }

                                    if (pagetest.Length > 0)
                                    {
                                        pagetest += "; ";
                                    }
                                }
                                else
                                {
                                    pagetest = "";
                                }

                                sb.Append((NSString)pagetest);
                                sb.Append((NSString)ModMain.ApplyBoennFilter(aRc[ir].sRubric));
                                // The count is oRem.Count, taken before any remedies are excluded
                                // or missed in lookup. For example, a rubric with 3 remedies shows
                                // " (3) " even if only two abbreviations follow.
                                sb.Append((NSString)" (" + aRc[ir].oRem.Count.ToString() + ") ");
                                // With bShowClipNoRem set, the line ends right after the count and
                                // no remedy text is written.
                                if (!bShowClipNoRem)
                                {
                                    // Checks whether a data file exists for the rubric's chapter,
                                    // named after the integer part of lOrdRef / 1000000 padded to
                                    // five digits. For example, lOrdRef 1234567890 gives 1234 and
                                    // the name "Data/SDA01234" under sLibPath. The result decides
                                    // which author branch runs below.
                                    bool blnFound = FileExists(ModDeclare.sLibPath + "Data/SDA" + Math.Truncate((double)(aRc[ir].lOrdRef / 1000000)).ToString("00000"));

                                    for (int rir = 0; rir < aRc[ir].oRem.Count; rir++)
                                    {
                                        // Remedies are handled in oRem order, which is also the
                                        // order the ", " separators are decided in.
                                        Remedy oRm = aRc[ir].oRem[rir];

                                        // A remedy whose ICodeSrc is in the exclusion list
                                        // asAuthEx is dropped entirely: no abbreviation, no author
                                        // and no separator.
                                        if (ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) <= -1)
                                        {
                                            //remedies not excluded 
                                            ri = dvRem.Find(oRm.ICodeRem % 10000);
                                            // ri comes from dvRem.Find on ICodeRem % 10000, so
                                            // only the last four digits pick the remedy row; for
                                            // example, 30245 looks up remedy 245. A result of -1
                                            // means no such row, and the remedy is skipped.
                                            if (ri > -1)
                                            {
                                                //remedy found in remedy db
                                                NSString Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                // The abbreviation starts out lower case. The grade
                                                // switch only changes its case: grades 3 and 4 give
                                                // upper case, and 1, 2, 5 and any other value keep
                                                // lower case.
                                                if (ModDeclare.bShowGrades)
                                                {
                                                    // GetGradeValue is called with the full ICodeRem,
                                                    // not the four-digit remedy number used for the
                                                    // lookup.
                                                    switch (ModMain.GetGradeValue(oRm.ICodeRem))
                                                    {
                                                        case 1:
                                                            Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                            break;
                                                        case 2:
                                                            Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                            break;
                                                        case 3:
                                                            Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToUpper());
                                                            break;
                                                        case 4:
                                                            Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToUpper());
                                                            break;
                                                        case 5:
                                                            Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }

                                                // The abbreviation is appended before any author
                                                // text, so the author code always follows its own
                                                // remedy.
                                                sb.Append(Remed);
                                                string atxt = "";
                                                int a;
                                                bool bblnFound = true;
                                                // Author text is only built and written when
                                                // bShowAuthors is set. The chapter data file found
                                                // above selects the author-number path, and its
                                                // absence selects the ICodeSrc path.
                                                if (ModDeclare.bShowAuthors)
                                                {
                                                    // In this path IAuNum and IAuCt describe the
                                                    // authors: -1 means none, a count below 2 means one
                                                    // author, and a larger count means consecutive
                                                    // author slots.
                                                    if (blnFound)
                                                    {
                                                        // With no author number the remedy gets an empty
                                                        // author text, which is written later as a single
                                                        // space.
                                                        if (oRm.IAuNum == -1)
                                                        {
                                                            atxt = "";
                                                            bblnFound = false;
                                                        }
                                                        else if (oRm.IAuCt < 2)
                                                        {
                                                            // When loaded book 26 is active, IAuNum is used
                                                            // directly as the author code. Otherwise it is
                                                            // mapped through GetAuthor first.
                                                            if (ModDeclare.nLoadedBook == 26)
                                                            {
                                                                a = oRm.IAuNum;
                                                                bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                                // A code is shown only if it is not excluded and not
                                                                // negative, so a GetAuthor result of -1 leaves the
                                                                // text empty.
                                                                if (!bblnFound && a > -1)
                                                                {
                                                                    atxt = a.ToString();
                                                                }
                                                            }
                                                            else
                                                            {
                                                                a = GetAuthor(oRm.IAuNum);
                                                                bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                                if (!bblnFound && a > -1)
                                                                {
                                                                    atxt = a.ToString();
                                                                }
                                                            }
                                                        }
                                                        else if (oRm.IAuCt > 1)
                                                        {
                                                            // Walks slots IAuNum to IAuNum + IAuCt - 1 through
                                                            // GetAuthor, and dupA counts the non-excluded
                                                            // authors. One such author shows its code, two or
                                                            // more show the localized "Multiple", and none leave
                                                            // the text empty. For example, IAuNum 40 and IAuCt 3
                                                            // mapping to 7, -1 and 9 with nothing excluded give
                                                            // dupA 2 and "Multiple".
                                                            bblnFound = true;
                                                            // dupA is reset for each remedy, so counts never
                                                            // carry over between remedies.
                                                            int dupA = 0;
                                                            for (int ias = 0; ias < oRm.IAuCt; ias++)
                                                            {
                                                                a = GetAuthor(oRm.IAuNum + ias);
                                                                if (a > -1)
                                                                {
                                                                    if (ModDeclare.asAuthEx.IndexOf(a) < 0)
                                                                    {
                                                                        dupA++;
                                                                    }

                                                                    bblnFound &= ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                                    if (ModDeclare.asAuthEx.IndexOf(a) < 0)
                                                                    {
                                                                        //if this is the only found author then use this code
                                                                        atxt = a.ToString();
                                                                        //otherwise Multiple will be set
                                                                    }
                                                                }
                                                            }

                                                            // This overrides whichever single code the loop last
                                                            // stored once more than one non-excluded author is
                                                            // found.
                                                            if (dupA > 1)
                                                            {
                                                                atxt = ModLocal.GetLocalString("Multiple");
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without the chapter data file, the remedy's
                                                        // ICodeSrc stands in as the author code when it is
                                                        // set. Because excluded sources were already dropped
                                                        // at the top of the loop, this branch only sees
                                                        // non-excluded codes.
                                                        if (oRm.ICodeSrc != -1)
                                                        {
                                                            bblnFound = ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) > -1;
                                                            if (!bblnFound)
                                                            {
                                                                atxt = oRm.ICodeSrc.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (ModDeclare.bVersion2)
                                                {
                                                    if (oRm.IAuCt < 2)
                                                    {
                                                        if (ModDeclare.nLoadedBook == 26)
                                                        {
                                                            a = oRm.IAuNum;
                                                            bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                            if (!bblnFound && a > -1)
                                                            {
                                                                atxt = a.ToString();
                                                            }
                                                        }
                                                        else
                                                        {
                                                            a = GetAuthor(oRm.IAuNum);
                                                            bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                        }
                                                    }
                                                    else if (oRm.IAuCt > 1)
                                                    {
                                                        bblnFound = true;
                                                        for (int ias = 0; ias < oRm.IAuCt; ias++)
                                                        {
                                                            a = GetAuthor(oRm.IAuNum + ias);
                                                            bblnFound &= ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                        }
                                                    }
                                                }
                                                else if (oRm.ICodeSrc != -1)
                                                {
                                                    bblnFound = ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) > -1;
                                                }
                                                if (ModDeclare.bShowAuthors)
                                                {
                                                    // The author text is always written with a leading
                                                    // space, so an empty author still leaves a space
                                                    // after the abbreviation.
                                                    NSString aTxn = new NSString(" " + atxt);
                                                    sb.Append(aTxn);
                                                }

                                                // The separator depends on the position in the full
                                                // oRem list, not on how many remedies were actually
                                                // written.
                                                if (rir < aRc[ir].oRem.Count - 1)
                                                {
                                                    sb.Append((NSString)", ");
                                                }
                                            }
                                        }
                                    }
                                    // Ends this rubric's line once all of its remedies have been
                                    // processed.
                                    sb.AppendLine();
                                }
                                else
                                {
                                    // With remedies hidden, the line ends right after the count.
                                    sb.AppendLine();
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception text is read and then discarded. The partial line
                                // is closed with a newline and the loop carries on with the next
                                // rubric.
                                string Message = ex.Message;
                                sb.AppendLine();
                            }
                        }
                        else
                        {
                            // Shown for books marked not copyable. It names the book, and no text
                            // is added for that rubric.
                            ModMain.ShowMessage(ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode101_str) + Environment.NewLine + aRc[ir].Book);
                        }
                    }
                    else
                    {
                        //repertories with no source
                        ModDeclare.LCopyRubrics.Add(aRc[ir]);

                        // A repertory with no Books row is added and formatted with no Copyable?,
                        // neighbour or maximum checks. The prefix and remedy formatting below
                        // mirror the checked branch above.
                        if (ModDeclare.bShowBkCb || ModDeclare.bShowChapCb)
                        {
                            pagetest = "";
                            if (ModDeclare.bShowBkCb)
                            {
                                pagetest = aRc[ir].Book;
                            }

                            if (pagetest.Length > 0)
                            {
                                pagetest += ", ";
                            }

                            if (ModDeclare.bShowChapCb)
                            {
                                pagetest += aRc[ir].Chapter;
                            }

                            if (pagetest.Length > 0)
                            {
                                pagetest += "; ";
                            }
                        }
                        else
                        {
                            pagetest = "";
                        }

                        sb.Append((NSString)pagetest);
                        sb.Append((NSString)ModMain.ApplyBoennFilter(aRc[ir].sRubric));
                        // As above, the count is the full oRem count, including remedies that are
                        // later excluded or not found.
                        sb.Append((NSString)" (" + aRc[ir].oRem.Count.ToString() + ") ");
                        // The no-remedies flag truncates the line after the count here too.
                        if (!bShowClipNoRem)
                        {
                            // The same five-digit chapter data file check chooses between the
                            // author-number path and the ICodeSrc path for this branch.
                            bool blnFound = FileExists(ModDeclare.sLibPath + "Data/SDA" + Math.Truncate((double)(aRc[ir].lOrdRef / 1000000)).ToString("00000"));

                            for (int rir = 0; rir < aRc[ir].oRem.Count; rir++)
                            {
                                Remedy oRm = aRc[ir].oRem[rir];

                                // Remedies from excluded sources are left out entirely.
                                if (ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) <= -1)
                                {
                                    //remedies not excluded 
                                    ri = dvRem.Find(oRm.ICodeRem % 10000);
                                    // The remedy row is found through the last four digits of
                                    // ICodeRem; -1 means it is missing and the remedy is skipped.
                                    if (ri > -1)
                                    {
                                        //remedy found in remedy db
                                        NSString Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                        // The grade only sets the case: grades 3 and 4 give upper
                                        // case, and all other grades give lower case.
                                        if (ModDeclare.bShowGrades)
                                        {
                                            switch (ModMain.GetGradeValue(oRm.ICodeRem))
                                            {
                                                case 1:
                                                    Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                    break;
                                                case 2:
                                                    Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                    break;
                                                case 3:
                                                    Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToUpper());
                                                    break;
                                                case 4:
                                                    Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToUpper());
                                                    break;
                                                case 5:
                                                    Remed = new NSString(Convert.ToString(dvRem[ri]["Abbreviation"]).ToLower());
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }

                                        sb.Append(Remed);
                                        string atxt = "";
                                        int a;
                                        bool bblnFound = true;
                                        // Author text follows the same rules as the checked
                                        // branch: none, a single code, or "Multiple" when two or
                                        // more non-excluded authors are found.
                                        if (ModDeclare.bShowAuthors)
                                        {
                                            if (blnFound)
                                            {
                                                if (oRm.IAuNum == -1)
                                                {
                                                    atxt = "";
                                                    bblnFound = false;
                                                }
                                                else if (oRm.IAuCt < 2)
                                                {
                                                    if (ModDeclare.nLoadedBook == 26)
                                                    {
                                                        a = oRm.IAuNum;
                                                        bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                        if (!bblnFound && a > -1)
                                                        {
                                                            atxt = a.ToString();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        a = GetAuthor(oRm.IAuNum);
                                                        bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                        if (!bblnFound && a > -1)
                                                        {
                                                            atxt = a.ToString();
                                                        }
                                                    }
                                                }
                                                else if (oRm.IAuCt > 1)
                                                {
                                                    bblnFound = true;
                                                    int dupA = 0;
                                                    // Consecutive author slots are mapped one by one,
                                                    // and the non-excluded ones are counted in dupA.
                                                    for (int ias = 0; ias < oRm.IAuCt; ias++)
                                                    {
                                                        a = GetAuthor(oRm.IAuNum + ias);
                                                        if (a > -1)
                                                        {
                                                            if (ModDeclare.asAuthEx.IndexOf(a) < 0)
                                                            {
                                                                dupA++;
                                                            }

                                                            bblnFound &= ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                            if (ModDeclare.asAuthEx.IndexOf(a) < 0)
                                                            {
                                                                //if this is the only found author then use this code
                                                                atxt = a.ToString();
                                                                //otherwise Multiple will be set
                                                            }
                                                        }
                                                    }

                                                    // Two or more non-excluded authors replace any
                                                    // single stored code with "Multiple".
                                                    if (dupA > 1)
                                                    {
                                                        atxt = ModLocal.GetLocalString("Multiple");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without the chapter data file, the source code
                                                // ICodeSrc is shown as the author.
                                                if (oRm.ICodeSrc != -1)
                                                {
                                                    bblnFound = ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) > -1;
                                                    if (!bblnFound)
                                                    {
                                                        atxt = oRm.ICodeSrc.ToString();
                                                    }
                                                }
                                            }
                                        }
                                        else if (ModDeclare.bVersion2)
                                        {
                                            if (oRm.IAuCt < 2)
                                            {
                                                if (ModDeclare.nLoadedBook == 26)
                                                {
                                                    a = oRm.IAuNum;
                                                    bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                    if (!bblnFound && a > -1)
                                                    {
                                                        atxt = a.ToString();
                                                    }
                                                }
                                                else
                                                {
                                                    a = GetAuthor(oRm.IAuNum);
                                                    bblnFound = ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                }
                                            }
                                            else if (oRm.IAuCt > 1)
                                            {
                                                bblnFound = true;
                                                for (int ias = 0; ias < oRm.IAuCt; ias++)
                                                {
                                                    a = GetAuthor(oRm.IAuNum + ias);
                                                    bblnFound &= ModDeclare.asAuthEx.IndexOf(a) > -1;
                                                }
                                            }
                                        }
                                        else if (oRm.ICodeSrc != -1)
                                        {
                                            bblnFound = ModDeclare.asAuthEx.IndexOf(oRm.ICodeSrc) > -1;
                                        }
                                        // A leading space is written even when the author text is
                                        // empty.
                                        if (ModDeclare.bShowAuthors)
                                        {
                                            NSString aTxn = new NSString(" " + atxt);
                                            sb.Append(aTxn);
                                        }

                                        if (rir < aRc[ir].oRem.Count - 1)
                                        {
                                            sb.Append((NSString)", ");
                                        }
                                    }
                                }
                            }
                            // Ends the line for this unrestricted rubric.
                            sb.AppendLine();
                        }
                        else
                        {
                            sb.AppendLine();
                        }
                    }
                }
            // The general pasteboard is cleared and then given exactly one string. An empty
            // selection therefore still replaces whatever was on the pasteboard with empty text.
            NSPasteboard gPB = NSPasteboard.GeneralPasteboard;
            gPB.ClearContents();
            NSString[] objectsToCopy = { (NSString)sb.ToString() };
            gPB.WriteObjects(objectsToCopy);
            // objectsToCopy always holds one element, so the confirmation depends only on whether
            // any rubric was accepted.
            if (objectsToCopy.Length != 0 && ModDeclare.LCopyRubrics.Count > 0)
            {
                ModMain.ShowMessage(ModDeclare.LCopyRubrics.Count.ToString() + " " + ModLocal.GetLocalString("Rubrics have been copied"));
            }
        }

        /// <summary>
        /// Returns true when any accepted rubric's lOrdRef differs by exactly one from cbr's; for
        /// example, 5000123 and 5000124. Book is not compared, and an empty list gives false.
        /// </summary>
        internal static bool Hasneighbour(CBRubric cbr, List<CBRubric> lc)
        {
            foreach (CBRubric c in lc)
            {
                if (c.lOrdRef == cbr.lOrdRef + 1 || c.lOrdRef == cbr.lOrdRef - 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if adding cbr would pass the per-book limit nMax, counting only the entries
        /// in lc with the same Book.
        /// </summary>
        internal static bool Exceedsmax(int nMax, CBRubric cbr, List<CBRubric> lc)
        {
            // A limit of -1, which comes from a DBNull Text Amount, blocks the rubric at once,
            // whatever is already in the list.
            if (nMax == -1)
                return true;
            int a = 0;
            foreach (CBRubric c in lc)
            {
                if (c.Book == cbr.Book)
                    a += 1;
                // The check runs after each list entry. With nMax 3 and three same-book rubrics
                // already accepted, a reaches 3, 3 > 2 returns true, and the fourth is refused. An
                // empty list never enters the loop and returns false.
                if (a > nMax - 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Highlights everything in whatever the key window shows. A null KeyWindow would fail on
        /// the GetType call.
        /// </summary>
        internal static void SelectAll(object sender, EventArgs e)
        {


            //' can only treat the keywindow as a window on the assumption that
            //' rubric select commands go to the most forward visible window
            //' events that enable selection e.g. context menu etc need not send a sender arg
            string str = e.ToString();
            // str is overwritten twice, so only the key window's type name reaches the switch.
            str = sender.ToString();
            str = NSApplication.SharedApplication.KeyWindow.GetType().ToString();
            switch (str)
            {
                // In the main window the action depends on the tab index: rubric list, chapter
                // text view, or symptom search results.
                case "GalroVex.MainWindow":
                    {
                        // Tab 1 marks every rubric in lRubric and redraws both the rubric view and
                        // the hierarchy view, so the change shows whichever one is visible.
                        if (ModDeclare.nTabCtlIndex == 1)
                        {
                            foreach (Rubric o in ModDeclare.mainWindowController.Window.lRubric)
                            {
                                o.bHighlight = true;
                            }

                            ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
                            //hier too
                            ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                        }
                        else if (ModDeclare.nTabCtlIndex == 2 || (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 2))
                        {
                            MainWindow sMo = ModDeclare.mainWindowController.Window;
                            BookListView dgv = sMo.vwBookView;
                            // Nothing happens unless the first text view has a caret and a
                            // book-list row is selected.
                            if (sMo.mmdv1.Selection.CaretInline == null || dgv.SelectedRow < 0)
                                return;
                            // A row whose ChapCode is -1 selects all of mmdv1's content. Any other
                            // row selects all of mmdv2's content, from Range.Begin to Range.End.
                            if (((BookChap)dgv.ItemAtRow(dgv.SelectedRow)).ChapCode == -1)
                            {
                                sMo.mmdv1.Selection.SelectRange(new Nevron.Nov.Graphics.NRangeI(sMo.mmdv1.Content.Range.Begin, sMo.mmdv1.Content.Range.End));
                            }
                            else
                            {
                                sMo.mmdv2.Selection.SelectRange(new Nevron.Nov.Graphics.NRangeI(sMo.mmdv2.Content.Range.Begin, sMo.mmdv2.Content.Range.End));
                            }
                        }
                        else if (ModDeclare.nTabCtlIndex == 5 && ModDeclare.srchIndex == 1)
                        {
                            //search by symptom
                            foreach (Rubric rr in ModDeclare.SrchSymp)
                                rr.bHighlight = true;


                        }

                        // The symptom-search branch above sets the flags but does not request a
                        // redraw.
                        break;
                    }

                // The clip window delegates to its controller's own SelectAll.
                case "GalroVex.frmClip":
                    {
                        ((FrmClipController)NSApplication.SharedApplication.KeyWindow.WindowController).SelectAll();
                        break;
                    }

                // Any other key window type is ignored.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Works only while the hierarchy view rhv is hidden. It toggles rather than sets
        /// bHighlight for every rubric from the slider's current value up to nLastRubric inclusive,
        /// so a second call restores the previous highlights.
        /// </summary>
        internal static void SelectAllRubrics()
        {
            var sMO = ModDeclare.mainWindowController.Window;
            if (sMO.rhv.Hidden)
            {
                // The for statement governs only the next line, so the braced block after it runs
                // once, after the loop.
                for (long i = sMO.sl1.IntValue; i <= ModDeclare.nLastRubric; i++)
                    sMO.lRubric[i].bHighlight = !sMO.lRubric[i].bHighlight;
                {

                    // One redraw of the rubric view covers all the toggled rows.
                    sMO.rdv.SetNeedsDisplayInRect(sMO.rdv.Frame);
                }
            }
        }

        /// <summary>
        /// Switches the main window between the rubric view and the hierarchy view by flipping
        /// bShowHier once, then applying visibility and button states. It does nothing on tab 5.
        /// </summary>
        internal static void ShowHideHier()
        {
            if (ModDeclare.nTabCtlIndex == 5)
                return;
            var sMO = ModDeclare.mainWindowController.Window;
            NSButton lbl = null;
            // The flag is flipped before the loop, so every pass of the loop below applies the
            // same new state.
            ModDeclare.bShowHier = !ModDeclare.bShowHier;
            // Each subview of tb is cast to NSButton by the foreach. The visibility settings
            // inside are repeated on every pass with the same values.
            foreach (NSButton cc in sMO.tb.Subviews)
            {
                string tag = cc.Title;
                // The toggle button is recognized by any of four fixed captions, so it is found
                // whichever caption it currently shows.
                if (tag == "Hierarch" | tag == "Full" | tag == "Hier" | tag == "Voll")
                {
                    lbl = (NSButton)cc;
                }

                if (ModDeclare.bShowHier)
                {
                    sMO.pnlQRep.Hidden = true;
                    sMO.rdv.Hidden = true;//"Rubrics"
                    sMO.sl1.Hidden = true;
                }
                else
                {
                    // Outside hierarchy mode, loaded chapter 1701 shows pnlQRep and hides the
                    // rubric view and its slider; every other chapter does the reverse.
                    sMO.pnlQRep.Hidden = !(ModDeclare.nLoadedChapter == 1701);
                    sMO.rdv.Hidden = ModDeclare.nLoadedChapter == 1701;
                    sMO.sl1.Hidden = ModDeclare.nLoadedChapter == 1701;
                }

                // The hierarchy view, its slider and the column/indent buttons follow bShowHier:
                // the buttons are disabled while the hierarchy is shown.
                sMO.rhv.Hidden = !ModDeclare.bShowHier;
                sMO.sl2.Hidden = !ModDeclare.bShowHier;
                sMO.Btn1Col.Enabled = !ModDeclare.bShowHier;
                sMO.Btn2Col.Enabled = !ModDeclare.bShowHier;
                sMO.BtnIncInd.Enabled = !ModDeclare.bShowHier;
                sMO.BtnDecind.Enabled = !ModDeclare.bShowHier;
                // The caption and redraw are applied on this pass and every later one once the
                // button has been found, so a button that comes early in Subviews gets them
                // several times.
                if (lbl != null)
                {
                    if (!ModDeclare.bShowHier)
                    {
                        // Leaving hierarchy mode sets the caption to the localized "Hierarch" and
                        // redraws the rubric view.
                        lbl.Title = ModLocal.GetLocalString("Hierarch");
                        sMO.rdv.SetNeedsDisplayInRect(sMO.rdv.Frame);
                    }
                    else
                    {
                        // Entering hierarchy mode sets the caption to the localized "Full" and
                        // redraws the hierarchy view.
                        lbl.Title = ModLocal.GetLocalString("Full");
                        sMO.rhv.SetNeedsDisplayInRect(sMO.rhv.Frame);
                    }
                }
            }
        }

        /// <summary>
        /// Pastes into the key window: in the main window's chapter tab it uses the text view's own
        /// paste, and in a clip window it merges the rubrics from the last CopyToWClipboard call.
        /// </summary>
        internal static void Paste(object sender, EventArgs e)
        {
            var Cw = NSApplication.SharedApplication.KeyWindow;
            var str = e.ToString();
            str = sender.ToString();
            // Only the key window's type name is used; the sender and event strings are
            // overwritten and never read.
            str = Cw.GetType().ToString();
            switch (str)
            {
                case "GalroVex.MainWindow":
                    {
                        //this path is coded for when the rubric clipboard is pasted
                        switch (ModDeclare.nTabCtlIndex)
                        {
                            // Rubric tab: nothing is pasted.
                            case 1: // a Tabview of rubrics
                                {

                                    break;
                                }
                            case 2: // a currently selected chapter
                                {
                                    // Chapter tab: the text view's selection pastes from the
                                    // system pasteboard.
                                    ModDeclare.mainWindowController.Window.mmdv1.Selection.Paste();
                                    break;
                                }

                            // Every other tab is ignored.
                            default:
                                {

                                    break;
                                }
                        }

                        break;
                    }

                case "GalroVex.frmClip":
                    {
                        //this path is coded for when the rubric clipboard is pasted
                        if (ModDeclare.LCopyRubrics == null)
                            return;
                        // Nothing copied means nothing to merge, and the undo button and display
                        // stay as they are.
                        if (ModDeclare.LCopyRubrics.Count == 0)
                            return;
                        var got = ((FrmClipController)Cw.WindowController);
                        // An empty clip window takes a fresh array built from the copied list.
                        if (got.aRubric == null)
                            got.aRubric = ModDeclare.LCopyRubrics.ToArray();
                        else
                        {
                            // Otherwise each copied rubric is appended only when ModMain.NewRubric
                            // accepts it against the current array, which grows by one slot each
                            // time.
                            for (int i = 0; i < ModDeclare.LCopyRubrics.Count; i++)
                            {
                                var trb = ModDeclare.LCopyRubrics[i];
                                // The array is read again on every pass, so NewRubric also sees
                                // rubrics appended earlier in this same loop.
                                var vrb = got.aRubric;
                                if (ModMain.NewRubric(trb, vrb))
                                {
                                    // Array.Resize replaces the controller's array field through
                                    // the ref, so the new element is written into the enlarged
                                    // array at its upper bound.
                                    Array.Resize(ref ((FrmClipController)Cw.WindowController).aRubric, ((FrmClipController)Cw.WindowController).aRubric.GetLength(0) + 1);
                                    ((FrmClipController)Cw.WindowController).aRubric[((FrmClipController)Cw.WindowController).aRubric.GetUpperBound(0)] = ModDeclare.LCopyRubrics[i];
                                }
                            }
                        }
                        // Redraws the clip view and enables undo after a merge, including when no
                        // rubric was new.
                        var cmd = (frmClip)Cw;
                        cmd.cbdv.SetNeedsDisplayInRect(cmd.cbdv.Frame);
                        ((FrmClipController)Cw.WindowController).BUndo.Enabled = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Scans the application's windows in order and returns the first one that reports
        /// IsKeyWindow. It returns null when none does.
        /// </summary>
        internal static NSWindow GetActiveWindow()
        {
            var FormCount = NSApplication.SharedApplication.Windows.Length;
            {
                for (int ii = 0; ii < FormCount; ii++)
                {
                    NSWindow cc = NSApplication.SharedApplication.Windows[ii];
                    if (cc.IsKeyWindow)
                        return cc;
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the first highlighted rubric in the key window's list and shows it in the main
        /// window. It switches to the first tab, selects its chapter in the book list, and moves
        /// the rubric view or hierarchy to it. Afterwards it minimizes the source window(s).
        /// </summary>
        internal static void DragBackToRubric(object sender, EventArgs e)
        {
            var str = e.ToString();
            str = sender.ToString();
            int current = 0;
            int ia = 0;
            int op = -1;
            Rubric upd = null;
            int nJump = 0;
            var cc = NSApplication.SharedApplication.KeyWindow;
            // Each supported window type is matched by its full type name, and each keeps its
            // rubrics in a different collection.
            if (cc.GetType().ToString() == "GalroVex.FrmRepChart")
            {
                foreach (Rubric rrf in ((frmRepChartController)cc.WindowController).aRubric)
                {
                    op += 1;
                    if (rrf.bHighlight)
                    {
                        upd = rrf;
                        // The position within the chapter is the last six digits of lOrdRef; for
                        // example, 3200000042 gives nJump 42 and chapter code 3200 further down.
                        nJump = (int)(rrf.lOrdRef % 1000000);
                        break;
                    }
                }
            }
            else if (cc.GetType().ToString() == "GalroVex.FrmRxComp")
            {
                foreach (Rubric rrf in ((FrmRxComp)cc).l_aRSSymp)
                {
                    op += 1;
                    if (rrf.bHighlight)
                    {
                        upd = rrf;
                        nJump = (int)(rrf.lOrdRef % 1000000);
                        break;
                    }
                }
            }
            else if (cc.GetType().ToString() == "GalroVex.frmClip")
            {
                foreach (Rubric rtt in ((FrmClipController)cc.WindowController).aRubric)
                {
                    op += 1;
                    if (rtt.bHighlight)
                    {
                        upd = rtt;
                        nJump = (int)(rtt.lOrdRef % 1000000);
                        break;
                    }
                }
            }
            else if (cc.GetType().ToString() == "GalroVex.MainWindow")
            {
                // In the main window, only tab 1 (the rubric list) and tab 5 (symptom search
                // results) are searched.
                if (ModDeclare.nTabCtlIndex == 1)
                {
                    foreach (Rubric rtt in ModDeclare.mainWindowController.Window.lRubric)
                    {
                        op += 1;
                        if (rtt.bHighlight)
                        {
                            upd = rtt;
                            nJump = (int)(rtt.lOrdRef % 1000000);
                            break;
                        }
                    }
                }
                else if (ModDeclare.nTabCtlIndex == 5)
                {
                    foreach (Rubric rtt in ModDeclare.SrchSymp)
                    {
                        if (rtt.bHighlight)
                        {
                            upd = rtt;
                            nJump = (int)(rtt.lOrdRef % 1000000);
                            break;
                        }
                    }
                }
            }
            // With no highlighted rubric, nothing is changed and no window is minimized.
            if (upd == null)
                return;

            // Switching to the first tab comes before the book-list work so that the selection and
            // slider changes land on the visible page.
            ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
            // The chapter node is looked up in dsRep by the code lOrdRef / 1000000. If it is not
            // found, the method ends without moving or minimizing anything.
            var siC = ModMain.TVFindvalue(ModDeclare.dsRep, Convert.ToInt32(upd.lOrdRef / 1000000), "ChapterCode");
            if (siC != null)
            {
                // Collapses the book list first, then expands only the chapter's parent so that
                // the chapter row exists.
                ModMain.Collapse(new object(), new EventArgs());

                // This row of the parent is discarded. The chapter's row is read again after the
                // expansion, because rows shift when the parent opens.
                var ln = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(siC.bcParent);
                ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(siC.bcParent);
                ln = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(siC);
                // The selection changes only when needed. The hierarchy is redrawn right away when
                // it is showing.
                if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRow != ln)
                {
                    ModDeclare.mainWindowController.Window.vwBookView.DeselectRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
                    ModDeclare.mainWindowController.Window.vwBookView.SelectRow(ln, true);
                    ModDeclare.mainWindowController.Window.vwBookView.ScrollRowToVisible(ln);
                    if (ModDeclare.bShowHier)
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                }

                // Errors while locating or showing the rubric are caught, so the windows below are
                // still minimized.
                try
                {
                    // When nJump fits the slider's range, the rubric at that index is tried first
                    // and compared by text, ignoring case.
                    if (ModDeclare.mainWindowController.Window.sl1.MaxValue >= nJump)
                    {
                        current = nJump;
                        // If the text differs, the first rubric with the same text wins; if none
                        // matches, current stays nJump.
                        if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[current].sRubric, upd.sRubric, true) != 0)
                        {
                            for (ia = 0; ia <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); ia++)
                            {
                                //can't find a unique rubric from the code therefore must search for first occurence
                                //this is when the chapter is the only reference for the repertory
                                if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[ia].sRubric, upd.sRubric, true) == 0)
                                {
                                    current = ia;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // When nJump is out of range, only the text search is used, and current
                        // stays 0 if nothing matches.
                        for (ia = 0; ia <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); ia++)
                        {
                            //can't find a unique rubric from the code therefore must search for first occurence
                            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[ia].sRubric, upd.sRubric, true) == 0)
                            {
                                current = ia;
                                break;
                            }
                        }
                    }

                    // Hierarchy mode locates the node through ModDeclare.dragRubric[0], not
                    // through the rubric found above, and then redraws.
                    if (ModDeclare.bShowHier)
                    {
                        FindRubricinHierarch(ModDeclare.dragRubric[0].sNode, ModDeclare.dragRubric[0].sRubric);
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    }
                    else if (!ModDeclare.mainWindowController.Window.rdv.Hidden)
                    {
                        // Slider errors are swallowed so that CheckMatch still runs for the
                        // rubric.
                        try
                        {
                            ModDeclare.mainWindowController.Window.sl1.IntValue = current;
                            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();

                        }
                        catch (Exception exd)
                        {
                            string sss = exd.Message;
                        }

                        // CheckMatch runs only when the rubric view is visible and the hierarchy
                        // is not.
                        CheckMatch(upd);
                    }
                }
                catch (Exception exs)
                {
                    string ssscv = exs.Message;
                }

                // After a jump from a repertory chart, every chart window in cRepertForm and every
                // clip window in cClipform is minimized.
                if (cc.GetType().ToString() == "GalroVex.FrmRepChart")
                {
                    foreach (KeyValuePair<int, frmRepChartController> ccd in ModDeclare.cRepertForm)
                    {
                        ccd.Value.Window.Miniaturize((NSObject)sender);
                    }

                    foreach (KeyValuePair<int, FrmClipController> vvd in ModDeclare.cClipform)
                    {
                        vvd.Value.Window.Miniaturize((NSObject)sender);
                    }
                }
                else if (cc.GetType().ToString() == "GalroVex.frmClip")
                {
                    // A clip window minimizes only itself.
                    cc.Miniaturize((NSObject)sender);
                }
                else if (cc.GetType().ToString() == "GalroVex.FrmRxComp")
                {
                    // The Rx comparison window minimizes itself and the window held by rxsc, when
                    // rxsc is set. Nothing is minimized when the jump came from the main window.
                    cc.Miniaturize((NSObject)sender);
                    if (ModDeclare.rxsc != null)
                        ModDeclare.rxsc.Window.Miniaturize((NSObject)sender);
                }
            }
        }
    }
}
