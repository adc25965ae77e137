/*
 * Loads whatever the selected row of an outline view points to into the main window, and picks the
 * work by ModDeclare.nTabCtlIndex. Repertory chapters are read from numbered data files, joined to
 * their remedies, merged with user-edited rubrics and laid out in the rubric, hierarchy and grid
 * views. Book chapters are decrypted into a temporary RTF file and shown in a text view, and
 * remedy rows load keynote and relationship documents after saving any edited ones. Search rows
 * rebuild the repertory result list or highlight matched words in a book chapter. State is shared
 * through static ModDeclare fields, and ModDeclare.nodeloading stops the book-loading branches
 * from starting while one is already running.
 */
using AppKit;
using System;
using System.IO;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.Graphics;
using Nevron.Nov.Dom;
using Nevron.Nov.UI;

namespace GalroVex {
    public partial class MainWindow : NSWindow {
        /// <summary>
        /// Reads ov.SelectedRow and casts the item at that row to BookChap, so rows must hold
        /// BookChap objects. Tab 1 loads a repertory chapter, tabs 2 and 6 a book chapter or user
        /// note while writing a progress log, tab 3 a remedy's notes, tab 4 a book chapter, and tab
        /// 5 branches again on ModDeclare.srchIndex to refresh search results. Most branches catch
        /// and drop their own exceptions, so a failure leaves the window in whatever state loading
        /// had reached. Tab indexes not listed in the switch only get the SetDisplay call.
        /// </summary>
        internal void LoadOVData(NSOutlineView ov) {
            // Holds a candidate note path in the remedy branches. An empty string there means no
            // file was found, and each load is guarded by sPath.Length > 0.
            string sPath = "";
            // Runs for every tab index, including those the switch below does not handle, so the
            // display is switched before any data is loaded.
            SetDisplay(ModDeclare.nTabCtlIndex);
            switch (ModDeclare.nTabCtlIndex) {
                case 1:
                    try {
                        // SelectedRow is -1 when nothing is selected, and tab 1 then only does the
                        // focus and redraw steps after this block.
                        if (ov.SelectedRow > -1) {
                            // A row whose item is not a BookChap throws InvalidCastException here,
                            // which the catch at the end of tab 1 absorbs.
                            BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                            // The title becomes "parent:name" for a chapter under a parent, e.g.
                            // SParent "A" and Name "B" give "A:B"; a top-level row shows its name
                            // alone.
                            if (bc.SParent.Length > 0) {
                                ModDeclare.sLastRep = bc.SParent + ":" + bc.Name;
                            }
                            else {
                                ModDeclare.sLastRep = bc.Name;
                            }
                            BVTitle.StringValue = ModDeclare.sLastRep;
                            // Only leaf chapters with a positive code and a symptom file are
                            // loaded. ToString("00000") pads the code to five digits, so code 1701
                            // looks for "Data/SYM01701"; the SDA and SDP files below use the same
                            // number.
                            if (bc.ChapCode > 0 && bc.Chapters.Count == 0 && ModMain2.FileExists(ModDeclare.sLibPath + "Data/SYM" + bc.ChapCode.ToString("00000"))) {
                                // RepReader fills the shared ModDeclare.aSymptom by reference,
                                // while the remedies go into the local aRem, which serves only to
                                // attach remedies to each rubric below.
                                ModMain.RepReader(bc.ChapCode, ref ModDeclare.aSymptom);
                                Remedy[] aRem = new Remedy[0];
                                ModMain.RemReader(bc.ChapCode, ref aRem, false);
                                // The author file is optional; its reader runs only when the
                                // matching SDA file exists.
                                if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDA" + bc.ChapCode.ToString("00000")))
                                    ModMain2.AuthorReader(bc.ChapCode, ref ModDeclare.aAuth, true);
                                // Without an SDP file the polarities are reset to an empty array,
                                // so aPol never keeps the previous chapter's data.
                                if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDP" + bc.ChapCode.ToString("00000")))
                                    ModMain.PolarityReader(bc.ChapCode, ref ModDeclare.aPol);
                                else
                                    ModDeclare.aPol = new Polarities[0];

                                ModRepNotes.LoadRepNotes(bc.ChapCode);
                                // j is the position in aRem where the current rubric's remedy
                                // block starts; i walks through that block.
                                int i, j = 0;
                                try {
                                    
                                    // Each rubric owns a run of lCrossRef consecutive entries in
                                    // aRem; this loop copies that run into the rubric's oRem list.
                                    foreach (Rubric r in ModDeclare.aSymptom) {
                                        if (r != null) {
                                            // Integer division turns iNumRem into an index into
                                            // aRem. If iNumRem is 3 times RemedyFileSize, the
                                            // rubric's remedies start at aRem[3].
                                            j = r.iNumRem / ModDeclare.RemedyFileSize;
                                            if (r != null) {
                                                try {
                                                    List<string> lAbbrevs = new List<string>();
                                                    // With j = 3 and lCrossRef = 4 the rubric receives
                                                    // aRem[3] to aRem[6], minus any skipped by the test
                                                    // below.
                                                    for (i = 0; i < r.lCrossRef; i++) {
                                                        // Entries with an empty abbreviation are dropped,
                                                        // and lAbbrevs is new for each rubric, so duplicates
                                                        // are removed only within one rubric. Abbreviations
                                                        // "a", "b", "a" add two remedies.
                                                        if (aRem[i + j].SRem.Length > 0 && !lAbbrevs.Contains(aRem[i + j].SRem)) {
                                                            r.oRem.Add(aRem[i + j]);
                                                            lAbbrevs.Add(aRem[i + j].SRem);
                                                        }
                                                    }
                                                    j += r.lCrossRef;
                                                }
                                                catch (System.Exception ex) {
                                                    string s = ex.Message;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch {
                                    // The message carries the chapter code and the rubric count,
                                    // e.g. "3 1701 250" for chapter 1701 with 250 rubrics.
                                    ModMain.ShowMessage("3 " + bc.ChapCode.ToString() + " " + ModDeclare.aSymptom.GetLength(0));
                                }
                                // lRubric starts as the same array as aSymptom. The merge below
                                // builds a new array, so aSymptom keeps only the rubrics read from
                                // the data file.
                                lRubric = ModDeclare.aSymptom;

                                // User edits live under sDocPath, e.g. "USER/UserSym01701.bin" for
                                // chapter 1701, and are merged only when that file exists.
                                if (System.IO.File.Exists(ModDeclare.sDocPath + "USER" + Path.DirectorySeparatorChar + "UserSym" + bc.ChapCode.ToString("00000") + ".bin")) {
                                    ModDeclare.lUserRubrics = new List<Rubric>();
                                    ModUser.UserRepReader(bc.ChapCode, ref ModDeclare.lUserRubrics);
                                    if (ModDeclare.lUserRubrics.Count > 0) {
                                        ModDeclare.lUserRubrics.Sort(new OrdRefSorter().Compare);
                                        int k;
                                        int i0;
                                        List<Rubric> lRub = new List<Rubric>();
                                        // lRub is a copy that receives the edits, so positions
                                        // found in lRubric stay valid through the whole loop.
                                        lRub.AddRange(lRubric);
                                        k = 0;
                                        i0 = 1;
                                        foreach (Rubric r in ModDeclare.lUserRubrics) {
                                            // RubricIndex looks in lRubric, the unedited array,
                                            // while inserts go into lRub. Inserted rows shift
                                            // later positions, so i0 counts the inserts made so
                                            // far. Starting it at 1 places the first added rubric
                                            // just after its anchor. Example: with anchors at k =
                                            // 3 and then k = 7, the inserts land at 4 and then 9.
                                            // The user rubrics are sorted into anchor order above.
                                            k = RubricIndex(lRubric, r.lOrdRef);
                                            // A user rubric whose lOrdRef has no match in the
                                            // chapter (RubricIndex returns -1) is left out of the
                                            // view.
                                            if (k > -1) {
                                                if (r.lOrdRefAdd > 0) {
                                                    lRub.Insert(k + i0, r);
                                                    i0++;
                                                }
                                                else {
                                                    // A user rubric with lOrdRefAdd of zero or less
                                                    // replaces its anchor instead of being inserted. k +
                                                    // i0 - 1 is where the anchor now sits: with no
                                                    // inserts yet that is k itself, and after two
                                                    // inserts (i0 = 3) it is k + 2.
                                                    lRub[k + i0 - 1] = r;
                                                }
                                            }
                                        }
                                        // Only lRubric takes the merged result; the shared
                                        // aSymptom array still holds the file rubrics.
                                        lRubric = lRub.ToArray();
                                    }
                                }
                                // sl1 is ranged from the merged rubric count plus 10, so 40
                                // rubrics give a MaxValue of 50, and its position goes back to 0
                                // for the new chapter.
                                sl1.IntValue = 0;
                                sl1.MaxValue = (lRubric.GetLength(0)) + 10;
                                // If MinValue is above the new maximum, the minimum and value are
                                // both brought back to 0 so the range stays ordered.
                                if (sl1.MinValue > sl1.MaxValue) {
                                    sl1.MinValue = 0; sl1.IntValue = 0;
                                }
                                // The inner sl gets the negated range, so sl1 running from 0 to 50
                                // gives sl a range from -50 to 0.
                                sl1.sl.MinValue = -sl1.MaxValue;
                                sl1.sl.MaxValue = -sl1.MinValue;
                                // ChangeSlider runs only after both ranges are set, so it sees the
                                // new values.
                                sl1.ChangeSlider();
                                // The hierarchy is built from the final lRubric, user edits
                                // included, and sl2 below is sized from ModDeclare.aHD.Count, so
                                // this call has to come first.
                                ModMain.LoadHierarchicdata(lRubric);
                                sl2.IntValue = 0;
                                // Same sizing as sl1 with 10 spare steps, here counted in aHD
                                // entries; only the inner minimum is set to the negated maximum.
                                sl2.MaxValue = ModDeclare.aHD.Count + 10;
                                if (sl2.MinValue > sl2.MaxValue) {
                                    sl2.MinValue = 0; sl2.IntValue = 0;
                                }
                                sl2.sl.MinValue = -sl2.MaxValue;
                                sl2.ChangeSlider();
                                // Data for the chapter's synonyms is read into aNRDList by code,
                                // after the rubrics are in place.
                                ModMain.SynReader(bc.ChapCode, ref ModDeclare.aNRDList);
                                // The book number is the chapter code divided by 100, so chapter
                                // 1701 belongs to book 17; the repertory search compares
                                // nLoadedBook to skip reloading cross references for the same
                                // book.
                                ModDeclare.nLoadedBook = bc.ChapCode / 100;
                                ModDeclare.nLoadedChapter = bc.ChapCode;
                                // Cross references are loaded per book, not per chapter, using the
                                // number just stored.
                                ModMain.LoadXRef(ModDeclare.nLoadedBook, ref ModDeclare.tXRefData);
                            }
                            else {
                                // Parent rows, non-positive codes and chapters without a symptom
                                // file leave both arrays empty, so the views show no rubrics.
                                ModDeclare.aSymptom = new Rubric[0];
                                lRubric = ModDeclare.aSymptom;
                            }
                            // Only chapter code 1701 gets the grid of QRep views; every other
                            // chapter clears that panel in the else branch.
                            if (bc.ChapCode == 1701) {
                                // In hierarchy mode rhv and sl2 are hidden for this chapter.
                                if(ModDeclare.bShowHier) {
                                    rhv.Hidden = true;
                                    sl2.Hidden = true;
                                }
                                // One QRep slot per rubric: GetUpperBound(0) + 1 is the array
                                // length, and an empty lRubric gives an empty array.
                                ModDeclare.qItem = new QRep[lRubric.GetUpperBound(0) + 1];
                                nfloat iX = 0, iY = 0, iWid = 0, iHei = 0;
                                nfloat iLeftMargin, iTopMargin;
                                int xVal, yVal;
                                // An upper bound under 35 means at most 35 rubrics, which fit the
                                // 6 by 6 grid of 36 cells; larger counts use 5 columns and 8 rows
                                // for 40 cells.
                                if (ModDeclare.qItem.GetUpperBound(0) < 35) { xVal = 6; yVal = 6; }
                                else { xVal = 5; yVal = 8; }
                                // The grid takes 0.8695652 of the panel and each margin 3/46 of
                                // it; two margins plus the grid add up to about the full size. A
                                // 460-point wide panel gives a 30-point margin and, with 6
                                // columns, cells about 66.7 points wide.
                                iWid = (nfloat)(pnlQRep.Frame.Width * 0.8695652 / xVal);
                                iHei = (nfloat)(pnlQRep.Frame.Height * 0.8695652 / yVal);
                                iLeftMargin = (nfloat)(pnlQRep.Frame.Width * 3 / 46);
                                iTopMargin = (nfloat)(pnlQRep.Frame.Height * 3 / 46);
                                // Removal always takes index 0 because each RemoveFromSuperview
                                // shortens Subviews, and the loop ends when the panel is empty.
                                while (pnlQRep.Subviews.GetLength(0) > 0) {
                                    pnlQRep.Subviews[0].RemoveFromSuperview();
                                }
                                for (int i = 0; i <= lRubric.GetUpperBound(0); i++) {
                                    // Items fill rows left to right: with 6 columns, item 8 sits
                                    // in column 2 of row 1.
                                    iX = i % xVal;
                                    iY = i / xVal;
                                    // Each cell is inset 2 points on every side, and y is worked
                                    // out from Frame.Height so row 0 sits just under the top
                                    // margin and later rows go down. With cell height 50 and top
                                    // margin 30, row 0 ends 82 points below the panel's top edge.
                                    ModDeclare.qItem[i] = new QRep(new CGRect(iLeftMargin + iX * iWid + 2, pnlQRep.Frame.Height - (iTopMargin + (iY + 1) * iHei + 2), iWid - 4, iHei - 4)) {
                                        Rub = lRubric[i]
                                    };
                                    // replicate the selected symptoms from within tools>select
                                    foreach (CBNums c in ModDeclare.anRubrictoClip) {
                                        // Both lOrdRef and lOrdRefAdd must match, so a user-added
                                        // rubric sharing an anchor's lOrdRef is not marked by
                                        // mistake.
                                        if (c.lOrdRef == lRubric[i].lOrdRef && c.lOrdRefAdd == lRubric[i].lOrdRefAdd) {
                                            ModDeclare.qItem[i].Selected = true;
                                        }
                                    }
                                    pnlQRep.AddSubview(ModDeclare.qItem[i]);
                                }
                                // Runs after every QRep has been created and added, so it sees the
                                // whole grid.
                                ModMain.ReCalculateQRep();
                                // Rubrics held by any open clip form are highlighted in the grid.
                                foreach (KeyValuePair<int, FrmClipController> kvp in ModDeclare.cClipform) {
                                    FrmClipController fc = kvp.Value;
                                    for (int i = 0; i <= fc.aRubric.GetUpperBound(0); i++) {
                                        // lOrdRef packs a chapter code and a position: 1701000012
                                        // divided by 1000000 gives 1701, and the remainder 12
                                        // picks qItem[12]. A remainder at or past the grid's
                                        // length throws and ends in the catch at the end of tab 1.
                                        if ((fc.aRubric[i].lOrdRef / 1000000) == 1701) {
                                            ModDeclare.qItem[fc.aRubric[i].lOrdRef % 1000000].Rub.bHighlight = true;
                                        }
                                    }
                                }
                            }
                            else {
                                // Clearing qItem lets other code see that no grid exists for this
                                // chapter, and the panel's old subviews are removed the same way
                                // as above.
                                ModDeclare.qItem = null;
                                while (pnlQRep.Subviews.GetLength(0) > 0) {
                                    pnlQRep.Subviews[0].RemoveFromSuperview();
                                }
                            }
                            try {
                                // Submenu items 12 and 13 are switched in opposite ways, with
                                // chapter 38 reversing the states set for all other chapters.
                                if (bc.ChapCode!=38) {
                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(12).Enabled = true;
                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = false;
                                }
                                else {
                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(12).Enabled = false;
                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(13).Enabled = true;
                                }
                            }
                            catch {
                                // Sometimes this menu is in the wrong place. For now, this is safest
                            }
                        }
                        // Focus is given to rdv in the rubric list view; in hierarchy view rhv is
                        // redrawn instead.
                        ResignFirstResponder();
                        if (!ModDeclare.bShowHier) {
                            rdv.SetNeedsDisplayInRect(rdv.Frame);
                            rdv.BecomeFirstResponder();
                        }
                        else {
                            // ddTag is created on first use, and nNode is reset to 0 for each
                            // chapter so the hierarchy draws from its first node.
                            if (rhv.ddTag == null) rhv.ddTag = new DrillDown();
                            rhv.ddTag.nNode = 0;
                            rhv.SetNeedsDisplayInRect(rhv.Frame);
                        }
                    }
                    catch (System.Exception ex) {
                        // Any failure in tab 1 stops loading at that point; the message is read
                        // but not shown.
                        string strg = ex.Message;
                    }

                    break;
                // Tabs 2 and 6 share one path that loads a book chapter or a user note while
                // logging each step.
                case 2:
                case 6:
                    try {
                        // FileMode.Create truncates the log on every call, so DebugOutput.txt only
                        // ever holds the latest load.
                        using (FileStream fsw = new FileStream(ModDeclare.sDocPath + Path.DirectorySeparatorChar.ToString() + "DebugOutput.txt", FileMode.Create)) {
                            // BinaryWriter.Write(string) prefixes each entry with its length, so
                            // the log is not plain line-by-line text.
                            using (BinaryWriter bw = new BinaryWriter(fsw)) {
                                try {
                                    if (ov.SelectedRow > -1) {
                                        BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                        if (bc.SParent.Length > 0) {
                                            ModDeclare.sLastMM = bc.SParent + ":" + bc.Name;
                                        }
                                        else {
                                            ModDeclare.sLastMM = bc.Name;
                                        }
                                        // Returning here leaves by way of both using blocks, which
                                        // close the log, so a second call made during a load does
                                        // nothing.
                                        if (ModDeclare.nodeloading) return;
                                        // The flag stays set until the finally block below, which
                                        // clears it even when loading throws.
                                        ModDeclare.nodeloading = true;
                                        bw.Write("Chapter identified" + Environment.NewLine);
                                        try {
                                            try {
                                                Nevron.Nov.Text.Formats.NTextFormat tFormat = new NRtfTextFormat();
                                                // A user note edited in mmdv1 is written back to
                                                // MyFile before the view loads anything else.
                                                if (ModDeclare.MyFile != null && ModDeclare.MyFile.Length > 0 && ModDeclare.bRTBEdit) {
                                                    try {
                                                        mmdv1.SaveToFile(ModDeclare.MyFile, tFormat);
                                                    }
                                                    catch {
                                                        mmdv1.SaveToFile(ModDeclare.MyFile, tFormat);

                                                    }
                                                    // bRTBEdit is cleared only after the save call has
                                                    // returned.
                                                    ModDeclare.bRTBEdit = false;
                                                }

                                                MMData d = bc.MD;
                                                // A chapter code of -1 marks a user note whose file
                                                // path is held in SParent.
                                                if (bc.ChapCode == -1) {
                                                    nhMM.Hidden = true;
                                                    nhMyNote.Hidden = false;
                                                    // The zoom factor is read before the load and put
                                                    // back at the end, so the note keeps the same zoom.
                                                    double j = mmdv1.Content.ZoomFactor;
                                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(17).Enabled = true;
                                                    if (File.Exists(bc.SParent)) {
                                                        try {
                                                            mmdv1.LoadFromFile(bc.SParent, tFormat, false);
                                                        }
                                                        catch {
                                                            mmdv1.LoadFromFile(bc.SParent, tFormat, false);
                                                        }
                                                    }
                                                    else {
                                                        // With no file on disk the view is reset to a blank
                                                        // document holding one section with one empty
                                                        // paragraph.
                                                        mmdv1.LoadFromFile();
                                                        mmdv1.Document.Content.Sections.Clear();
                                                        mmdv1.Document.Content.Sections.Add(new NSection());
                                                        mmdv1.Document.Content.Sections[0].Blocks.Add(new NParagraph());
                                                    }
                                                    mmdv1.Content.ZoomFactor = j;
                                                    // MyFile becomes the note's path only when the row
                                                    // has a name; that path is where the save at the top
                                                    // of this branch writes later edits.
                                                    if (bc.Name.Length > 0) {
                                                        ModDeclare.MyFile = bc.SParent;
                                                    }
                                                    else {
                                                        ModDeclare.MyFile = "";
                                                    }
                                                    ChangeMMView(mmdv1);
                                                }
                                                else {
                                                    nhMM.Hidden = false;
                                                    nhMyNote.Hidden = true;
                                                    ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(17).Enabled = false;
                                                    // nZoom stores mmdv2's zoom so each load path can
                                                    // put it back after replacing the document.
                                                    nZoom = mmdv2.Content.ZoomFactor;
                                                    ModDeclare.MyFile = "";
                                                    string sfn = "";
                                                    // MMFileExists fills sfn with a suffix that is
                                                    // appended to MMFP in every path built below.
                                                    if (ModMain2.MMFileExists(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP, ref sfn)) {
                                                        bw.Write("File exists: " + ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP + sfn + Environment.NewLine);
                                                        // Only leaf chapters are loaded; rows with child
                                                        // chapters only get the view switch and title.
                                                        if (bc.Chapters.Count == 0 && bc.SParent != null) {
                                                            // A negative chapter number is only logged, and
                                                            // mmdv2 keeps its current document.
                                                            if (d.NChapter < 0) {
                                                                bw.Write("md.Chapter<0 " + Environment.NewLine);
                                                            }
                                                            else {
                                                                // if Sankscheme
                                                                if (d.MMFP.IndexOf("SANKSCHE", StringComparison.CurrentCultureIgnoreCase) > -1) {
                                                                    bw.Write("Sank Schem" + Environment.NewLine);
                                                                    // Files are numbered from one: NChapter 4 loads
                                                                    // "sanksch05.html".
                                                                    int iChap = d.NChapter + 1;
                                                                    try {
                                                                        if (System.IO.File.Exists(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + "sanksch" + iChap.ToString("00") + ".html")) {
                                                                            string sPath2 = ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + "sanksch" + iChap.ToString("00") + ".html";
                                                                            ModDeclare.mainWindowController.Window.mmdv2.LoadFromFile(sPath2);
                                                                            mmdv2.Content.ZoomFactor = nZoom;
                                                                        }
                                                                    }
                                                                    catch {
                                                                        try {
                                                                            if (System.IO.File.Exists(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + "Sanksch" + iChap.ToString("00") + ".html")) { }
                                                                        }
                                                                        catch (System.Exception ex) {
                                                                            string sTemp = ex.Message;
                                                                        }
                                                                    }
                                                                }
                                                                else {
                                                                    bw.Write("Trying to decrypt" + Environment.NewLine + Environment.NewLine);
                                                                    // LoadDecryptBookFull returns the chapter as RTF
                                                                    // text, which is then logged in full.
                                                                    string sTemp3 = LoadDecryptBookFull(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP + sfn, d.NChapter, bc);
                                                                    bw.Write("Decrypted to: " + sTemp3 + Environment.NewLine + Environment.NewLine);
                                                                    // One closing brace is always added, and the loop
                                                                    // then adds one more for each '{' still unmatched.
                                                                    // Split on a character gives one more piece than it
                                                                    // has hits, so "{a{b}" splits into 3 and 2 pieces
                                                                    // and the text gets one more brace.
                                                                    sTemp3 += "}";
                                                                    for (int i3 = sTemp3.Split('{').GetLength(0) - sTemp3.Split('}').GetLength(0); i3 > 0; i3--) sTemp3 += "}";
                                                                    // Temp.rtf has a fixed name under sDocPath and is
                                                                    // replaced on every load; tab 4 and the search
                                                                    // branches use the same file.
                                                                    string sRTF = ModDeclare.sDocPath + Path.DirectorySeparatorChar.ToString() + "Temp.rtf";
                                                                    bw.Write("Temp filename: " + sRTF + Environment.NewLine);
                                                                    if (File.Exists(sRTF)) {
                                                                        bw.Write("Temp file exists" + Environment.NewLine);
                                                                        File.Delete(sRTF);
                                                                        bw.Write("Temp file deleted" + Environment.NewLine);
                                                                    }
                                                                    bw.Write("Writing temp file" + Environment.NewLine);
                                                                    File.WriteAllText(sRTF, sTemp3);
                                                                    bw.Write("Write successful.  Loading file" + Environment.NewLine);
                                                                    // mmdv2 loads from the written file, so the
                                                                    // brace-balanced text is what gets parsed.
                                                                    mmdv2.LoadFromFile(sRTF, false);
                                                                    bw.Write("Load file successful" + Environment.NewLine);
                                                                    mmdv2.Content.ZoomFactor = nZoom;

                                                                    // Reformatting is optional and runs after the zoom
                                                                    // is restored.
                                                                    if (ModDeclare.bReformatRTF) {
                                                                        bw.Write("Reformatting" + Environment.NewLine);
                                                                        ReformatMM(mmdv2);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    ChangeMMView(mmdv2);
                                                    bw.Write("Layout set to 'Web'" + Environment.NewLine);
                                                }
                                                ModDeclare.bRTBEdit = false;
                                            }
                                            catch (System.Exception iex) {
                                                string strg3 = iex.Message;
                                                bw.Write("Intermediate error: " + iex.Message + Environment.NewLine);
                                            }
                                        }
                                        finally {
                                            // Runs on success and on error, so a failed load never
                                            // leaves nodeloading set.
                                            ModDeclare.nodeloading = false;
                                        }
                                        bw.Write("Intermediate try complete" + Environment.NewLine);
                                        ChangeMMView(mmdv2);
                                        // The title shows the parent's name when there is one,
                                        // otherwise the row's own name.
                                        if (bc.bcParent != null) {
                                            BVTitle.StringValue = bc.bcParent.Name;
                                        }
                                        else {
                                            BVTitle.StringValue = bc.Name;
                                        }
                                        ModDeclare.bRTBEdit = false;
                                        ArrangeStatusBar();
                                    }
                                    bw.Write("Load completed" + Environment.NewLine);
                                }
                                catch (System.Exception ex) {
                                    // Errors outside the inner try are logged with the library
                                    // path and selected row before the log is closed.
                                    bw.Write(ex.Message + ":- " + ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + " " + ov.SelectedRow + Environment.NewLine);
                                    string strg2 = ex.Message;
                                }
                                finally {
                                    bw.Close();
                                    fsw.Close();
                                }
                            }
                        }
                    }
                    catch (System.Exception ex) {
                        // If the log file itself cannot be created, nothing in this tab is loaded.
                        string strg2 = ex.Message;
                    }
                    break;
                // Tab 3 shows a remedy: the previous remedy's edited notes are saved first, then
                // the keynote and relationship documents for the new row are loaded.
                case 3:
                    // Any playing media is paused and its player hidden before the view changes.
                    if (rxdv.avPlayer.Player != null) {
                        rxdv.avPlayer.Player.Pause();
                    }
                    rxdv.avPlayer.Hidden = true;
                    // sRemedy still names the remedy shown until now, so saves go to that remedy's
                    // files before sRemedy is replaced below.
                    if (ModDeclare.sRemedy.Length > 0) {
                        NTextFormat fmt = new NRtfTextFormat();
                        NTextSaveSettings settings = new NTextSaveSettings { DocumentTarget = ENDocumentSaveTarget.InlineStyleSheetAndAttributes };
                        // dirty1 covers the keynote document; the folder is created first so the
                        // save has somewhere to go.
                        if (ModDeclare.dirty1) {
                            if (!Directory.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar)) { Directory.CreateDirectory(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar); }
                            // first save the old one
                            try {
                                rxdv.tvKey.SaveToFile(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"), fmt, settings);
                            }
                            catch {
                                rxdv.tvKey.SaveToFile(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"), fmt, settings);
                            }
                            // The flag is cleared only once one of the two save calls has
                            // returned.
                            ModDeclare.dirty1 = false;
                        }
                        // dirty2 covers the relationship document, saved the same way under the
                        // "Relate" folder.
                        if (ModDeclare.dirty2) {
                            if (!Directory.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar)) { Directory.CreateDirectory(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar); }
                            // first save the old one
                            try {
                                rxdv.tvRel.SaveToFile(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"), fmt, settings);
                            }
                            catch {
                                // The fallback save uses the "user" suffix and no save settings.
                                rxdv.tvRel.SaveToFile(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user"), fmt);
                            }
                            ModDeclare.dirty2 = false;
                        }
                    }
                    if (ov.SelectedRow > -1) {
                        // Scrolling to the last row first means the second call scrolls back up,
                        // which leaves the selected row near the top of the list.
                        vwBookView.ScrollRowToVisible(vwBookView.RowCount - 1);
                        vwBookView.ScrollRowToVisible(ov.SelectedRow);
                        // Both documents are blanked before loading, so a remedy with no note file
                        // shows an empty page.
                        rxdv.tvRel.LoadNewDocument();
                        rxdv.tvKey.LoadNewDocument();
                        BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                        // The library copy is the last choice; the user's own copies in sDocPath
                        // are tried first.
                        sPath = ModDeclare.sLibPath + "My Keynotes/";
                        // Search order: the user's .rtfd note, which may be a file or a folder,
                        // then a user file with sKeyExt, then the library file Name.sKeyExt. With
                        // none found sPath is empty and nothing loads.
                        if (File.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd")) || Directory.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd"))) {
                            sPath = ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd");
                        }
                        else if (File.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user." + ModDeclare.sKeyExt))) {
                            sPath = ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user." + ModDeclare.sKeyExt);
                        }
                        else if (File.Exists(sPath + bc.Name + "." + ModDeclare.sKeyExt)) {
                            sPath += bc.Name + "." + ModDeclare.sKeyExt;
                        }
                        else {
                            sPath = "";
                        }
                        Nevron.Nov.Text.Formats.NTextFormat tFormat = new NRtfTextFormat();
                        // The RTF format is tried first, and if it throws the file is loaded again
                        // without a format.
                        try { if (sPath.Length > 0) rxdv.tvKey.LoadFromFile(sPath, tFormat, false); } catch {
                            if (sPath.Length > 0) rxdv.tvKey.LoadFromFile(sPath, false);
                        }
                        // Zoom follows the remedy font, scaled so an 18-point font gives a zoom of
                        // 1 and a 36-point font gives 2.
                        try { rxdv.tvKey.Document.Content.ZoomFactor = fntRx.Size/18; }
                        catch (System.Exception ie) { ModMain.ShowMessage(ie.Message); }
                        sPath = ModDeclare.sLibPath + "Relate/";
                        // The relationship note is found in the same order as the keynote, using
                        // sRelExt.
                        if (File.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd")) || Directory.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd"))) {
                            sPath = ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd");
                        }
                        else if (File.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user." + ModDeclare.sRelExt))) {
                            sPath = ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user." + ModDeclare.sRelExt);
                        }
                        else if (File.Exists(sPath + bc.Name + "." + ModDeclare.sRelExt)) {
                            sPath += bc.Name + "." + ModDeclare.sRelExt;
                        }
                        else {
                            sPath = "";
                        }
                        try { if (sPath.Length > 0) rxdv.tvRel.LoadFromFile(sPath, tFormat, false); } catch (System.Exception) {
                            // With no path the fallback opens a blank document instead of loading.
                            if (sPath.Length > 0) rxdv.tvRel.LoadFromFile(sPath, false); else rxdv.tvRel.LoadNewDocument();
                        }
                        try { rxdv.tvRel.Document.Content.ZoomFactor = fntRx.Size / 18; }
                        catch { rxdv.tvRel.Font = new NFont(ModDeclare.sDefaultFont, 16); }
                        LoadRxData(bc, this);
                        // Storing the name here makes the next call save edits under this remedy.
                        ModDeclare.sRemedy = bc.Name;
                        rxdv.tvKey.Content.Layout = ENTextLayout.Normal;
                        rxdv.tvRel.Content.Layout = ENTextLayout.Normal;
                        rxdv.SetNeedsDisplayInRect(rxdv.Frame);
                        ModDeclare.sSelectedRx = bc.Name;
                    }
                    break;
                // Tab 4 decrypts and shows the selected book chapter without logging, zoom restore
                // or highlighting.
                case 4:
                    if (ov.SelectedRow > -1) { 
                        BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                        // The same nodeloading guard as tabs 2 and 6; the finally block below
                        // clears it.
                        if (ModDeclare.nodeloading) return;
                        ModDeclare.nodeloading = true;
                        try {
                            ModDeclare.MyFile = "";
                            MMData d = bc.MD;
                            string s = "";
                            // Loads only when the book file exists and the row is a leaf chapter.
                            if (ModMain2.MMFileExists(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP, ref s) && bc.Chapters.Count == 0) {
                                if (bc.SParent != null) {
                                    if (d.NChapter < 0) {
                                        ModMain.ShowMessage("File load alert");
                                    }
                                    else {
                                        string sTemp = LoadDecryptBookFull(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP + s, d.NChapter, bc);
                                        // Unlike tabs 2 and 6 no brace is added up front; only
                                        // unmatched '{' are closed.
                                        for (int i2 = sTemp.Split('{').GetLength(0) - sTemp.Split('}').GetLength(0); i2 > 0; i2--) sTemp += "}";
                                        string sRTF = ModDeclare.sDocPath + Path.DirectorySeparatorChar.ToString() + "Temp.rtf";
                                        if (File.Exists(sRTF)) {
                                            File.Delete(sRTF);
                                        }
                                        // The balanced text goes to the shared Temp.rtf, which
                                        // mmdv2 then reads.
                                        File.WriteAllText(sRTF, sTemp);
                                        mmdv2.LoadFromFile(sRTF, false);
                                    }
                                }
                            }
                        }
                        catch (System.Exception iex) {
                            string sai1 = iex.Message;
                        }
                        finally {
                            ModDeclare.nodeloading = false;
                        }
                    }
                    break;
                case 5:
                    // If word "or" or "oder" is separating words then the search needs to carry out an And search to iGetter's Except unchosen words
                    int iLimit = 50;
                    // srchIndex picks which search result list the selected row belongs to.
                    switch (ModDeclare.srchIndex) {
                        case 1: // repertory
                            // With connections or themes turned on, the result list is rebuilt
                            // from SrchSympStore for the selected chapter.
                            if (ModDeclare.bConnections || ModDeclare.bThemes) {
                                if (ov.SelectedRow > -1)
                                    ModSearch.RefillSrchSympArray(((BookChap)ov.ItemAtRow(ov.SelectedRow)).ChapCode, ModDeclare.SrchSympStore);
                            }
                            else {
                                // SrchSymp is sized to the lookup list first; when the try runs to
                                // its end it is replaced by the rubrics collected below.
                                Array.Resize(ref ModDeclare.SrchSymp, ModDeclare.srchLookup.Count);
                                // tmpRubrics gathers accepted rubrics in order, and sLOrdRefs
                                // keeps the same rubric from being added twice.
                                List<Rubric> tmpRubrics = new List<Rubric>();
                                List<long> sLOrdRefs = new List<long>();

                                try {
                                    if (ov.SelectedRow > -1) {
                                        BookChap sbc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                        // The label is "parent:name", or just the name for a
                                        // top-level row.
                                        if (sbc.bcParent != null) { ModDeclare.sSelectedSearch = sbc.bcParent.Name + ":" + sbc.Name; }
                                        else { ModDeclare.sSelectedSearch = sbc.Name; }
                                        // A row with a parent is a single chapter; a row without
                                        // one searches across books.
                                        if (sbc.SParent != "") {
                                            // Cross references are reloaded only when the parent
                                            // book differs from the one already loaded.
                                            if (sbc.bcParent.ChapCode != ModDeclare.nLoadedBook) {
                                                ModMain.LoadXRef(sbc.bcParent.ChapCode, ref ModDeclare.tXRefData);
                                                ModDeclare.nLoadedBook = sbc.bcParent.ChapCode;
                                            }
                                            ModDeclare.nLoadedChapter = sbc.ChapCode;
                                            List<Rubric> editedRub = new List<Rubric>();

                                            Rubric r;
                                            bool bconjunction = false;
                                            foreach (SearchValue i in ModDeclare.srchLookup) { // dont include user data in the lines below - they mess up the search sections
                                                // Only lookups for the selected chapter are checked.
                                                if (i.NChapter == sbc.ChapCode) {
                                                    if (i.BAdd) {   // if this was added in USER_dialog
                                                        r = ModUser.GetUserRepertory(i);
                                                    }
                                                    else {
                                                        // Plain hits are read from the repertory and then
                                                        // swapped for the user-edited rubric with the same
                                                        // lOrdRef, if there is one.
                                                        r = ModMain.GetRepertory(i.NSection, i.NChapter, false);
                                                        ModUser.UserRepReader(sbc.ChapCode, ref editedRub);
                                                        foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                            if (ri.lOrdRef == r.lOrdRef) {
                                                                r = ri;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // hits counts matched search words for this rubric;
                                                    // bconjunction is reset for each lookup.
                                                    int hits = 0; bconjunction = false;
                                                    foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                        // An "or" or "oder" entry adds no hit; it switches
                                                        // the test so that one hit is enough.
                                                        if (sl.Word.ToLower() == "or" || sl.Word.ToLower() == "oder") {
                                                            bconjunction = true;
                                                        }
                                                        else {
                                                            // Each alternative spelling of an entry is checked
                                                            // on its own, and each match adds one hit.
                                                            foreach (string sOther in sl.Otherwords) {
                                                                List<string> lSyn = new List<string>();
                                                                lSyn.Add(sOther);
                                                                // With synonyms on, the word's cross-reference line
                                                                // in aCross is split on commas and each entry is
                                                                // lowercased and added once.
                                                                if (ModDeclare.bSyn) {
                                                                    int plk = ModSearch.FindExactXRef(sOther);
                                                                    if (plk > -1) {
                                                                        foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                            if (!lSyn.Contains(sOther2.ToLower()))
                                                                                lSyn.Add(sOther2.ToLower());
                                                                        }
                                                                    }
                                                                }
                                                                if (r != null && r.ContainsAny(lSyn)) {
                                                                    hits++;
                                                                    // Stops checking more spellings once every entry is
                                                                    // matched.
                                                                    if (hits == ModDeclare.lRepSearchString.Count) break;
                                                                }
                                                            }
                                                        }
                                                        // Leaves the entry loop on a full match, or on any
                                                        // hit once a conjunction has been seen.
                                                        if (hits == ModDeclare.lRepSearchString.Count || (hits > 0 && bconjunction)) break;
                                                    }

                                                    // Any exclusion word, split on spaces and found in
                                                    // the rubric text ignoring case, clears the hits and
                                                    // rejects the rubric.
                                                    if (ModDeclare.sSearchExcWords.Length > 0) {
                                                        foreach (string sTemp in ModDeclare.sSearchExcWords.Split(' ')) {
                                                            if (r.sRubric.ToLower().Contains(sTemp.ToLower())) {
                                                                hits = 0;
                                                                break;
                                                            }
                                                        }
                                                    }

                                                    // A rubric is accepted on a full match or on one hit
                                                    // with a conjunction. With two entries, "a" and "b",
                                                    // both must hit; with "a", "or", "b", one hit is
                                                    // enough.
                                                    if (hits == ModDeclare.lRepSearchString.Count || (hits > 0 && bconjunction)) {
                                                        // Remedies are added only when the rubric has none
                                                        // yet.
                                                        if (r.oRem.Count == 0) {
                                                            AddSearchRemedies(r);
                                                        }
                                                        if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                            tmpRubrics.Add(r);
                                                            sLOrdRefs.Add(r.lOrdRef);
                                                        }
                                                    }
                                                    else if (!i.BAdd) {
                                                        // if not found, search around 1 - 50 rubrics
                                                        int routinerounter = 0;
                                                        // iSec1 is a local copy, so moving around nearby
                                                        // rubrics here does not change the lookup entry.
                                                        int iSec1 = i.NSection;
                                                        // Steps backward one section at a time; the loop
                                                        // stops early only on a full match, and a
                                                        // conjunction match is judged on whatever rubric the
                                                        // loop stopped at.
                                                        while (hits != ModDeclare.lRepSearchString.Count) {
                                                            hits = 0; iSec1--;
                                                            r = ModMain.GetRepertory(iSec1, i.NChapter, true);

                                                            foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                                if (ri.lOrdRef == r.lOrdRef) {
                                                                    r = ri;
                                                                    break;
                                                                }
                                                            }

                                                            foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                                if (sl.Word.ToLower() == "or" || sl.Word.ToLower() == "oder") {
                                                                    bconjunction = true;
                                                                }
                                                                else {
                                                                    foreach (string sOther in sl.Otherwords) {
                                                                        List<string> lSyn = new List<string>();
                                                                        lSyn.Add(sOther);
                                                                        if (ModDeclare.bSyn) {
                                                                            int plk = ModSearch.FindExactXRef(sOther);
                                                                            if (plk > -1) {
                                                                                foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                                    if (!lSyn.Contains(sOther2.ToLower()))
                                                                                        lSyn.Add(sOther2.ToLower());
                                                                                }
                                                                            }
                                                                        }

                                                                        if (r.ContainsAny(lSyn)) {
                                                                            hits++;
                                                                            if (hits == ModDeclare.lRepSearchString.Count) break;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            routinerounter++;
                                                            // The check comes after the counter is raised, so
                                                            // the backward pass reads at most 51 rubrics.
                                                            if (routinerounter > iLimit) break;
                                                        }

                                                        // An accepted neighbour gets its remedies added here
                                                        // whether or not it already has some.
                                                        if (hits == ModDeclare.lRepSearchString.Count || (hits > 0 && bconjunction)) {
                                                            AddSearchRemedies(r);
                                                            if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                                tmpRubrics.Add(r);
                                                                sLOrdRefs.Add(r.lOrdRef);
                                                            }
                                                        }
                                                        else {
                                                            routinerounter = 0;
                                                            // After 51 backward steps iSec1 is NSection - 51;
                                                            // adding iLimit gives NSection - 1, so the forward
                                                            // pass first reads NSection.
                                                            iSec1 += iLimit;
                                                            while (hits != ModDeclare.lRepSearchString.Count) {
                                                                hits = 0; iSec1++;
                                                                r = ModMain.GetRepertory(iSec1, i.NChapter, true);

                                                                foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                                    if (ri.lOrdRef == r.lOrdRef) {
                                                                        r = ri;
                                                                        break;
                                                                    }
                                                                }

                                                                foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                                    if (sl.Word.ToLower() == "or" || sl.Word.ToLower() == "oder") {
                                                                        bconjunction = true;
                                                                    }
                                                                    else {
                                                                        foreach (string sOther in sl.Otherwords) {
                                                                            List<string> lSyn = new List<string>();
                                                                            lSyn.Add(sOther);
                                                                            if (ModDeclare.bSyn) {
                                                                                int plk = ModSearch.FindExactXRef(sOther);
                                                                                if (plk > -1) {
                                                                                    foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                                        if (!lSyn.Contains(sOther2.ToLower()))
                                                                                            lSyn.Add(sOther2.ToLower());
                                                                                    }
                                                                                }
                                                                            }
                                                                            if (r.ContainsAny(lSyn)) {
                                                                                hits++;
                                                                                if (hits == ModDeclare.lRepSearchString.Count) break;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                routinerounter++;
                                                                // The forward pass reads at most 101 rubrics, from
                                                                // NSection to NSection + 100.
                                                                if (routinerounter > (iLimit * 2)) break;
                                                            }
                                                            if (hits == ModDeclare.lRepSearchString.Count || (hits > 0 && bconjunction)) {
                                                                if (r.oRem.Count == 0) {
                                                                    AddSearchRemedies(r);
                                                                }
                                                                if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                                    tmpRubrics.Add(r);
                                                                    sLOrdRefs.Add(r.lOrdRef);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else {
                                            // Cross-book search: lookups match on book code, or
                                            // all lookups count when search-all is on and the row
                                            // code is -1.
                                            List<Rubric> editedRub = new List<Rubric>();
                                            foreach (SearchValue i in ModDeclare.srchLookup) {
                                                // if chapter selection is "search all repertory" now supports all1 and all2 within search array array
                                                if (i.NBook == sbc.ChapCode || (ModDeclare.bRepSearchByAll && sbc.ChapCode == -1)) {
                                                    Rubric r;
                                                    if (i.BAdd)
                                                        r = ModUser.GetUserRepertory(i);
                                                    else {
                                                        r = ModMain.GetRepertory(i.NSection, i.NChapter, false);
                                                        // User edits are read for each hit's own chapter,
                                                        // since hits here can come from many chapters.
                                                        ModUser.UserRepReader(i.NChapter, ref editedRub);
                                                        foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                            if (ri.lOrdRef == r.lOrdRef) {
                                                                r = ri;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                    // This branch has no "or"/"oder" handling; a rubric
                                                    // needs at least as many hits as there are entries.
                                                    int hits = 0;
                                                    foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                        foreach (string sOther in sl.Otherwords) {
                                                            List<string> lSyn = new List<string>();
                                                            lSyn.Add(sOther);
                                                            if (ModDeclare.bSyn) {
                                                                int plk = ModSearch.FindExactXRef(sOther);
                                                                if (plk > -1) {
                                                                    foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                        if (!lSyn.Contains(sOther2.ToLower()))
                                                                            lSyn.Add(sOther2.ToLower());
                                                                    }
                                                                }
                                                            }
                                                            if (r != null && r.ContainsAny(lSyn)) {
                                                                hits++;
                                                            }
                                                        }
                                                    }
                                                    if (hits >= ModDeclare.lRepSearchString.Count) {
                                                        if (r.oRem.Count == 0) {
                                                            AddSearchRemedies(r);
                                                        }
                                                        if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                            tmpRubrics.Add(r);
                                                            sLOrdRefs.Add(r.lOrdRef);
                                                        }
                                                    }
                                                    else {
                                                        int routinerounter = 0;
                                                        while (hits != ModDeclare.lRepSearchString.Count) {
                                                            hits = 0;
                                                            // i is an object held in srchLookup, since the loop
                                                            // changes its field, so this shift stays in
                                                            // ModDeclare.srchLookup after the search.
                                                            i.NSection--;
                                                            r = ModMain.GetRepertory(i.NSection, i.NChapter, true);
                                                            foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                                if (ri.lOrdRef == r.lOrdRef) {
                                                                    r = ri;
                                                                    break;
                                                                }
                                                            }

                                                            foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                                foreach (string sOther in sl.Otherwords) {
                                                                    List<string> lSyn = new List<string>();
                                                                    lSyn.Add(sOther);
                                                                    if (ModDeclare.bSyn) {
                                                                        int plk = ModSearch.FindExactXRef(sOther);
                                                                        if (plk > -1) {
                                                                            foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                                if (!lSyn.Contains(sOther2.ToLower()))
                                                                                    lSyn.Add(sOther2.ToLower());
                                                                            }
                                                                        }
                                                                    }
                                                                    if (r != null && r.ContainsAny(lSyn)) {
                                                                        hits++;
                                                                    }
                                                                }
                                                            }
                                                            routinerounter++;
                                                            // The backward pass reads at most 6 rubrics,
                                                            // NSection - 1 down to NSection - 6.
                                                            if (routinerounter > 5) break;
                                                        }
                                                        if (hits == ModDeclare.lRepSearchString.Count) {
                                                            if (r.oRem.Count == 0) {
                                                                AddSearchRemedies(r);
                                                            }
                                                            if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                                tmpRubrics.Add(r);
                                                                sLOrdRefs.Add(r.lOrdRef);
                                                            }
                                                        }
                                                        else {
                                                            routinerounter = 0;
                                                            // After 6 backward steps adding 5 gives the original
                                                            // NSection - 1, so the forward pass reads the
                                                            // original NSection up to NSection + 5.
                                                            i.NSection += 5;
                                                            while (hits != ModDeclare.lRepSearchString.Count) {
                                                                hits = 0;
                                                                i.NSection++;
                                                                r = ModMain.GetRepertory(i.NSection, i.NChapter, true);

                                                                foreach (Rubric ri in editedRub) { // refer to synthesis from user edits
                                                                    if (ri.lOrdRef == r.lOrdRef) {
                                                                        r = ri;
                                                                        break;
                                                                    }
                                                                }

                                                                foreach (Searchlist sl in ModDeclare.lRepSearchString) {
                                                                    foreach (string sOther in sl.Otherwords) {
                                                                        List<string> lSyn = new List<string>();
                                                                        lSyn.Add(sOther);
                                                                        if (ModDeclare.bSyn) {
                                                                            int plk = ModSearch.FindExactXRef(sOther);
                                                                            if (plk > -1) {
                                                                                foreach (string sOther2 in ModDeclare.aCross[plk].Split(',')) {
                                                                                    if (!lSyn.Contains(sOther2.ToLower()))
                                                                                        lSyn.Add(sOther2.ToLower());
                                                                                }
                                                                            }
                                                                        }
                                                                        if (r != null && r.ContainsAny(lSyn)) {
                                                                            hits++;
                                                                        }
                                                                    }
                                                                }
                                                                routinerounter++;
                                                                if (routinerounter > 5) break;
                                                            }
                                                            if (hits == ModDeclare.lRepSearchString.Count) {
                                                                if (r.oRem.Count == 0) {
                                                                    AddSearchRemedies(r);
                                                                }
                                                                if (!sLOrdRefs.Contains(r.lOrdRef)) {
                                                                    tmpRubrics.Add(r);
                                                                    sLOrdRefs.Add(r.lOrdRef);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The accepted rubrics become the result list, in the order
                                    // they were found.
                                    ModDeclare.SrchSymp = tmpRubrics.ToArray();
                                }
                                catch (System.Exception ex) {
                                    // On an error SrchSymp keeps what it held before, after the
                                    // resize above.
                                    string strg = ex.Message;
                                }
                            }
                            // Runs in both cases above, so the views show the current SrchSymp
                            // even with no row selected.
                            lRubric = ModDeclare.SrchSymp;
                            sl1.IntValue = 0;
                            // Two spare steps past the result count, with the inner sl getting the
                            // same negated range as in tab 1.
                            sl1.MaxValue = ModDeclare.SrchSymp.GetLength(0) + 2;
                            if (sl1.MinValue > sl1.MaxValue) { sl1.MinValue = 0; sl1.IntValue = 0; }
                            sl1.sl.MinValue = -sl1.MaxValue;
                            sl1.sl.MaxValue = -sl1.MinValue;
                            sl1.ChangeSlider();
                            // A new DrillDown clears any drill-down state left by the previous
                            // result list.
                            rhv.ddTag = new DrillDown();
                            rhv.SetNeedsDisplayInRect(rhv.Frame);
                            rdv.SetNeedsDisplayInRect(rdv.Frame);
                            break;
                        // A book search row: the chapter is loaded and every search word is
                        // highlighted.
                        case 2: // Materia Medica
                            if (ov.SelectedRow > -1) {
                                BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                if (bc.SParent.Length > 0) {
                                    ModDeclare.sSelectedSearch = bc.SParent + ":" + bc.Name;
                                }
                                else {
                                    ModDeclare.sSelectedSearch = bc.Name;
                                }
                                // Same reentry guard as the book tabs, cleared in the finally
                                // block below.
                                if (ModDeclare.nodeloading) return;
                                ModDeclare.nodeloading = true;
                                try {
                                    Nevron.Nov.Text.Formats.NTextFormat tFormat = new NRtfTextFormat();
                                    // A user note, code -1, is opened in mmdv1 from the path in
                                    // SParent and searched there.
                                    if (bc.ChapCode == -1) {
                                        nhMM.Hidden = true;
                                        nhMyNote.Hidden = false;
                                        ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(17).Enabled = true;
                                        if (File.Exists(bc.SParent)) {
                                            try {
                                                mmdv1.LoadFromFile(bc.SParent, tFormat, false);
                                            }
                                            catch {
                                                mmdv1.LoadFromFile(bc.SParent, tFormat, false);
                                            }
                                            foreach (string s in ModDeclare.sMMSearchString) {
                                                // FindNext moves nr past each match, so the while
                                                // loop visits every match of one word in order.
                                                Nevron.Nov.Text.NFindSettings fs = new Nevron.Nov.Text.NFindSettings { FindWhat = s, SearchDirection = Nevron.Nov.Text.ENSearchDirection.Forward };
                                                NRangeI nr = NRangeI.Zero;
                                                while (mmdv1.Content.FindNext(fs, ref nr)) {
                                                    mmdv1.Selection.SelectRange(nr);
                                                    // Each match gets a royal blue highlight with white
                                                    // text.
                                                    mmdv1.Selection.SetHighlightFillToSelectedInlines(new NColorFill(ENNamedColor.RoyalBlue));
                                                    mmdv1.Selection.SetFillToSelectedInlines(new NColorFill(ENNamedColor.White));
                                                }
                                                // The caret goes back to the start after each word,
                                                // which leaves no selection behind.
                                                mmdv1.Selection.MoveCaret(ENCaretMoveDirection.DocumentStart, false);
                                            }
                                            ChangeMMView(mmdv1);
                                        }
                                        if (bc.Name.Length > 0) {
                                            ModDeclare.MyFile = bc.SParent;
                                        }
                                        else {
                                            ModDeclare.MyFile = "";
                                        }
                                    }
                                    else {
                                        ModDeclare.MyFile = "";
                                        nhMM.Hidden = false;
                                        nhMyNote.Hidden = true;
                                        ModDeclare.mainWindowController.Window.Menu.ItemAt(0).Menu.ItemAt(2).Submenu.ItemAt(17).Enabled = false;
                                        // nZoom is saved before the view is cleared, and put back
                                        // after the chapter loads.
                                        nZoom = mmdv2.Content.ZoomFactor;
                                        // The no-argument load clears mmdv2 before anything else
                                        // is read.
                                        mmdv2.LoadFromFile();
                                        // bc is read from the selected row again when it has no
                                        // MMData.
                                        if (bc.MD == null && ov.SelectedRow > -1) bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                        sPath = ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + bc.MD.MMFP;
                                        string sfn = "";
                                        if (ModMain2.MMFileExists(sPath, ref sfn)) {
                                            sPath += sfn;
                                            // A file whose ".enc" is changed to "alt.enc" is used
                                            // when it exists, so "x.enc" becomes "xalt.enc". The
                                            // full-chapter loads below build their own path from
                                            // MMFP and sfn.
                                            if (File.Exists(sPath.Replace(".enc", "alt.enc"))) {
                                                sPath = sPath.Replace(".enc", "alt.enc");
                                            }
                                            if (bc.Chapters.Count == 0 && bc.SParent != null) {
                                                if (bc.MD.NChapter == -1) // this condition can be useful for holding default contents that does not change - but not yet employed for books
                                                {
                                                    ModMain.ShowMessage("File load alert");
                                                }
                                                else {
                                                    string sTemp = "";
                                                    bool bfound = false;
                                                    int i;
                                                    // Unless bMMShow is set, only the matched section is
                                                    // decrypted first; with it set the whole chapter is
                                                    // loaded.
                                                    if (!ModDeclare.bMMShow) {
                                                        sTemp = LoadDecryptBookSection(sPath, bc.MD);
                                                        foreach (string string_search in ModDeclare.sMMSearchString) {
                                                            // A section is kept if it contains any search word,
                                                            // ignoring case.
                                                            if (sTemp.ToLower().Contains(string_search.ToLower())) {
                                                                bfound = true;
                                                                break;
                                                            }
                                                        }
                                                        if (!bfound) { //not found, check around
                                                            int iMovement = 0;

                                                            // The first hit picks the level to move: the first
                                                            // field set to -1 marks the level above it. NSection
                                                            // of -1 moves chapters, NPara of -1 moves sections,
                                                            // NSentence of -1 moves paragraphs, and with none of
                                                            // these sentences move.
                                                            if (bc.MD.AlHits.Count > 0) {
                                                                if (bc.MD.AlHits[0].NChapter == -1) {
                                                                    iMovement = 0;
                                                                    foreach (SearchValue val in bc.MD.AlHits) {
                                                                        // Each hit is pulled back five steps at the chosen
                                                                        // level, clamped at 0; these objects live in
                                                                        // MD.AlHits, so the change stays.
                                                                        val.NBook -= 5;
                                                                        if (val.NBook < 0) val.NBook = 0;
                                                                    }
                                                                }
                                                                else if (bc.MD.AlHits[0].NSection == -1) {
                                                                    iMovement = 1;
                                                                    foreach (SearchValue val in bc.MD.AlHits) {
                                                                        val.NChapter -= 5;
                                                                        if (val.NChapter < 0) val.NChapter = 0;
                                                                    }
                                                                }
                                                                else if (bc.MD.AlHits[0].NPara == -1) {
                                                                    iMovement = 2;
                                                                    foreach (SearchValue val in bc.MD.AlHits) {
                                                                        val.NSection -= 5;
                                                                        if (val.NSection < 0) val.NSection = 0;
                                                                    }
                                                                }
                                                                else if (bc.MD.AlHits[0].NSentence == -1) {
                                                                    iMovement = 3;
                                                                    foreach (SearchValue val in bc.MD.AlHits) {
                                                                        val.NPara -= 5;
                                                                        if (val.NPara < 0) val.NPara = 0;
                                                                    }
                                                                }
                                                                else {
                                                                    iMovement = 4;
                                                                    foreach (SearchValue val in bc.MD.AlHits) {
                                                                        val.NSentence -= 5;
                                                                        if (val.NSentence < 0) val.NSentence = 0;
                                                                    }
                                                                }
                                                            }
                                                            // Up to 10 forward steps, each reloading one
                                                            // section. NSection 12 is pulled back to 7, then 8
                                                            // to 17 are tried; NSection 2 is clamped to 0, then
                                                            // 1 to 10 are tried.
                                                            for (int i2 = 0; i2 < 10; i2++) {
                                                                switch (iMovement) {
                                                                    case 1:
                                                                        foreach (SearchValue val in bc.MD.AlHits) {
                                                                            val.NChapter++;
                                                                        }
                                                                        break;
                                                                    case 2:
                                                                        foreach (SearchValue val in bc.MD.AlHits) {
                                                                            val.NSection++;
                                                                        }
                                                                        break;
                                                                    case 3:
                                                                        foreach (SearchValue val in bc.MD.AlHits) {
                                                                            val.NPara++;
                                                                        }
                                                                        break;
                                                                    case 4:
                                                                        foreach (SearchValue val in bc.MD.AlHits) {
                                                                            val.NSentence++;
                                                                        }
                                                                        break;
                                                                    // iMovement 0, from the NChapter test, moves the
                                                                    // book number.
                                                                    default:
                                                                        foreach (SearchValue val in bc.MD.AlHits) {
                                                                            val.NBook++;
                                                                        }
                                                                        break;
                                                                }
                                                                sTemp = LoadDecryptBookSection(sPath, bc.MD);
                                                                foreach (string string_search in ModDeclare.sMMSearchString) {
                                                                    if (sTemp.ToLower().Contains(string_search.ToLower())) {
                                                                        bfound = true;
                                                                        break;
                                                                    }
                                                                }
                                                                if (bfound) break;
                                                            }
                                                        }
                                                        // If no nearby section held a search word, the whole
                                                        // chapter is loaded instead.
                                                        if (!bfound) {
                                                            sTemp = LoadDecryptBookFull(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + bc.MD.MMFP + sfn, bc.MD.NChapter, bc);
                                                        }
                                                    }
                                                    else {
                                                        sTemp = LoadDecryptBookFull(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + bc.MD.MMFP + sfn, bc.MD.NChapter, bc);
                                                    }
                                                    // Only unmatched '{' are closed here, one brace
                                                    // each, as in tab 4.
                                                    for (i = sTemp.Split('{').GetLength(0) - sTemp.Split('}').GetLength(0); i > 0; i--) sTemp += "}";
                                                    string sRTF = ModDeclare.sDocPath + Path.DirectorySeparatorChar.ToString() + "Temp.rtf";
                                                    if (File.Exists(sRTF)) {
                                                        File.Delete(sRTF);
                                                    }
                                                    File.WriteAllText(sRTF, sTemp);
                                                    mmdv2.LoadFromFile(sRTF, false);
                                                    // iFirstPos starts at the RTF source length, which
                                                    // is past any match, and ends at the earliest match
                                                    // of any search word.
                                                    int iFirstPos = sTemp.Length;
                                                    foreach (string s in ModDeclare.sMMSearchString) {
                                                        Nevron.Nov.Text.NFindSettings fs = new Nevron.Nov.Text.NFindSettings { FindWhat = s, SearchDirection = Nevron.Nov.Text.ENSearchDirection.Forward };
                                                        NRangeI nr = NRangeI.Zero;
                                                        while (mmdv2.Content.FindNext(fs, ref nr)) {
                                                            // Keeps the lowest start position found over all
                                                            // words.
                                                            if (iFirstPos > nr.Begin) iFirstPos = nr.Begin;
                                                            mmdv2.Selection.SelectRange(nr);
                                                            mmdv2.Selection.SetHighlightFillToSelectedInlines(new NColorFill(ENNamedColor.RoyalBlue));
                                                            mmdv2.Selection.SetFillToSelectedInlines(new NColorFill(ENNamedColor.White));
                                                        }

                                                        mmdv2.Selection.MoveCaret(ENCaretMoveDirection.DocumentStart, false);
                                                    }
                                                    // After highlighting, the caret is put at the first
                                                    // match so EnsureCaretVisible scrolls it into view.
                                                    mmdv2.Selection.SelectRange(new NRangeI(iFirstPos, iFirstPos));
                                                    ChangeMMView(mmdv2);
                                                    mmdv2.Content.ZoomFactor = nZoom;
                                                    mmdv2.EnsureCaretVisible();
                                                    // Reformatting is optional and runs last, after zoom
                                                    // and caret are set.
                                                    if (ModDeclare.bReformatRTF) {
                                                        ReformatMM(mmdv2);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception iex) {
                                    // Unlike the repertory search, errors here are shown to the
                                    // user.
                                    ModMain.ShowMessage(iex.Message);
                                }
                                finally {
                                    ModDeclare.nodeloading = false;
                                }
                                // Runs even after an error, once nodeloading has been cleared.
                                ov.ScrollRowToVisible(ov.SelectedRow);
                                if (bc.bcParent != null) {
                                    BVTitle.StringValue = bc.bcParent.Name;
                                }
                                else {
                                    BVTitle.StringValue = bc.Name;
                                }
                                // A collection is forced after each chapter load, and again at the
                                // end of the method.
                                GC.Collect();
                            }
                            break;
                        // Same save-then-load flow as tab 3, without pausing media or creating the
                        // folders, and the lookup skips user files with sKeyExt or sRelExt.
                        case 3:
                            if (ModDeclare.sRemedy.Length > 0) {
                                NTextFormat fmt = new NRtfTextFormat();
                                NTextSaveSettings settings = new NTextSaveSettings { DocumentTarget = ENDocumentSaveTarget.InlineStyleSheetAndAttributes };
                                if (ModDeclare.dirty1) {
                                    // first save the old one
                                    try {
                                        rxdv.tvKey.SaveToFile(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"), fmt, settings);
                                    }
                                    catch {
                                        rxdv.tvKey.SaveToFile(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"), fmt, settings);
                                    }
                                    ModDeclare.dirty1 = false;
                                }
                                if (ModDeclare.dirty2) {
                                    // first save the old one
                                    try {
                                        // The relationship document is saved here with no format
                                        // or settings given.
                                        rxdv.tvRel.SaveToFile(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"));
                                    }
                                    catch {
                                        rxdv.tvRel.SaveToFile(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(ModDeclare.sRemedy, "user.rtfd"));
                                    }
                                    ModDeclare.dirty2 = false;
                                }
                            }
                            if (ov.SelectedRow > -1) {
                                rxdv.tvKey.LoadNewDocument();
                                rxdv.tvRel.LoadNewDocument();
                                BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                sPath = ModDeclare.sLibPath + "My Keynotes/";
                                if (File.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd")) || Directory.Exists(ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd"))) {
                                    sPath = ModDeclare.sDocPath + "My Keynotes" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd");
                                }
                                else if (File.Exists(sPath + bc.Name + "." + ModDeclare.sKeyExt)) {
                                    sPath += bc.Name + "." + ModDeclare.sKeyExt;
                                }
                                else {
                                    sPath = "";
                                }

                                // Loaded without a format argument, unlike tab 3.
                                if (sPath.Length > 0) rxdv.tvKey.LoadFromFile(sPath, false);
                                try { rxdv.tvKey.Document.Content.ZoomFactor = fntRx.Size/18; }
                                catch (System.Exception ie) {
                                    string sea = ie.Message;
                                }
                                sPath = ModDeclare.sLibPath + "Relate/";
                                if (File.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd")) || Directory.Exists(ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd"))) {
                                    sPath = ModDeclare.sDocPath + "Relate" + Path.DirectorySeparatorChar.ToString() + ModMain2.BuildFilename(bc.Name, "user.rtfd");
                                }
                                else if (File.Exists(sPath + bc.Name + "." + ModDeclare.sRelExt)) {
                                    sPath += bc.Name + "." + ModDeclare.sRelExt;
                                }
                                else {
                                    sPath = "";
                                }
                                if (sPath.Length > 0) rxdv.tvRel.LoadFromFile(sPath, false);
                                try { rxdv.tvRel.Document.Content.ZoomFactor = fntRx.Size / 18; }
                                catch (System.Exception s2e) {
                                    string s2ea = s2e.Message;
                                }
                                LoadRxData(bc, this);
                                ModDeclare.sRemedy = bc.Name;
                                rxdv.SetNeedsDisplayInRect(rxdv.Frame);
                                if (bc.bcParent != null) {
                                    // The label here joins parent and name with "|" rather than
                                    // ":".
                                    ModDeclare.sSelectedSearch = bc.bcParent.Name + "|" + bc.Name;
                                }
                                else {
                                    ModDeclare.sSelectedSearch = bc.Name;
                                }
                            }
                            break;
                        case 4: // search results in the search tab - normally only concerns Materia Medica
                            if (ov.SelectedRow > -1) {
                                // Same load as tab 4, followed by highlighting of the search
                                // words.
                                BookChap bc = (BookChap)ov.ItemAtRow(ov.SelectedRow);
                                if (ModDeclare.nodeloading) return;
                                ModDeclare.nodeloading = true;
                                try {
                                    ModDeclare.MyFile = "";
                                    MMData d = bc.MD;
                                    string s = "";
                                    if (ModMain2.MMFileExists(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP, ref s) && bc.Chapters.Count == 0) {
                                        if (bc.SParent != null) {
                                            if (d.NChapter < 0) {
                                                ModMain.ShowMessage("File load alert");
                                            }
                                            else {
                                                string sTemp = LoadDecryptBookFull(ModDeclare.sLibPath + "Books" + Path.DirectorySeparatorChar.ToString() + d.MMFP + s, d.NChapter, bc);
                                                // Only unmatched '{' are closed, one brace each.
                                                for (int i = sTemp.Split('{').GetLength(0) - sTemp.Split('}').GetLength(0); i > 0; i--) sTemp += "}";
                                                string sRTF = ModDeclare.sDocPath + Path.DirectorySeparatorChar.ToString() + "Temp.rtf";
                                                if (File.Exists(sRTF)) {
                                                    File.Delete(sRTF);
                                                }
                                                File.WriteAllText(sRTF, sTemp);
                                                mmdv2.LoadFromFile(sRTF, false);
                                                // The earliest match sets the caret, as in the book
                                                // search above.
                                                int iFirstPos = sTemp.Length;
                                                foreach (string strTest in ModDeclare.sMMSearchString) {
                                                    Nevron.Nov.Text.NFindSettings fs = new Nevron.Nov.Text.NFindSettings { FindWhat = strTest, SearchDirection = Nevron.Nov.Text.ENSearchDirection.Forward };
                                                    NRangeI nr = NRangeI.Zero;
                                                    while (mmdv2.Content.FindNext(fs, ref nr)) {
                                                        if (iFirstPos > nr.Begin) iFirstPos = nr.Begin;
                                                        mmdv2.Selection.SelectRange(nr);
                                                        mmdv2.Selection.SetHighlightFillToSelectedInlines(new NColorFill(ENNamedColor.RoyalBlue));
                                                        mmdv2.Selection.SetFillToSelectedInlines(new NColorFill(ENNamedColor.White));
                                                    }
                                                    mmdv2.Selection.MoveCaret(ENCaretMoveDirection.DocumentStart, false);
                                                }
                                                mmdv2.Selection.SelectRange(new NRangeI(iFirstPos, iFirstPos));
                                                ChangeMMView(mmdv2);
                                                // nZoom is whatever was last stored, since this path
                                                // does not read the current zoom.
                                                mmdv2.Content.ZoomFactor = nZoom;
                                                mmdv2.EnsureCaretVisible();
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception iex) {
                                    string eaifs = iex.Message;
                                }
                                finally {
                                    ModDeclare.nodeloading = false;
                                }
                            }
                            break;
                    }
                    break;
            }
            // Runs after every branch, including tab indexes the switch does not handle.
            GC.Collect();
        }
    }
}
