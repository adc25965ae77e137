/*
 * MainWindow menu handlers for copying highlighted rubrics into numbered clipboard
 * repertorisations, showing a remedy's author source popup, backing up and restoring the documents
 * folder, and switching the open case file. CopyReptoClipboard finds or creates the
 * FrmClipController for the menu item's tag in ModDeclare.cClipform and appends CBRubric entries
 * built from lRubric. Each entry gets book and chapter names, remedies and optional polarity data.
 * Its finally block flags the clipboards as changed and redraws every clip window and linked
 * chart. Restore copies a chosen folder over sDocPath, then RealignVisitDB points the file paths
 * in cases.db at the restored files. AskMessage supplies the OK/Cancel prompt that gates both
 * Backup and Restore.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using CoreGraphics;
using Security;
using AppKit;
using Foundation;
using Mono.Data.Sqlite;
using Nevron.Nov.Text;

namespace GalroVex
{
    public partial class MainWindow : NSWindow
    {
        /// <summary>
        /// The menu item's Tag selects which clipboard receives the rubrics and is also the key
        /// into ModDeclare.cClipform, so repeated copies with one tag build up in one clipboard.
        /// </summary>
        internal void CopyReptoClipboard(object sender, EventArgs e)
        {
            var tag = ((NSMenuItem)sender).Tag;
            int i, hInd, nOldIndex;
            FrmClipController clipRepertorisation = null;
            string[] words = null;

            try
            {
                // Reuse the clipboard registered for this tag, or create and register one so the
                // next copy with the same tag finds it.
                if (ModDeclare.cClipform.ContainsKey((int)tag))
                    clipRepertorisation = ModDeclare.cClipform[(int)tag];
                else
                {
                    clipRepertorisation = new FrmClipController((int)tag);
                    ModDeclare.cClipform.Add((int)tag, clipRepertorisation);
                }

                if (clipRepertorisation.aRubric == null) clipRepertorisation.aRubric = new CBRubric[0];
                // An empty array has an upper bound of -1, so hInd starts at the last used slot;
                // e.g. with 3 rubrics already present hInd is 2 and the first new rubric goes into
                // slot 3.
                hInd = clipRepertorisation.aRubric.GetUpperBound(0);

                // Load polarities for comparison
                var Pols = new Polarities[0];
                // Polarities are loaded only when the extras string contains BGGP and an SDP file
                // exists for the loaded chapter, whose number is padded to five digits (chapter 42
                // gives SDP00042). Sorting with PolSorter prepares the array for the BinarySearch
                // with PolFinder further down.
                if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1 && ModMain2.FileExists(ModDeclare.sLibPath + "Data/" + "SDP" + String.Format("{0:00000}", ModDeclare.nLoadedChapter)))
                {
                    ModMain.PolarityReader(ModDeclare.nLoadedChapter, ref Pols);
                    Array.Sort(Pols, new PolSorter());
                }

                // The key window's string form picks the path: the main window copies from
                // lRubric, a clip window copies between repertorisations, and any other window
                // only reaches the finally block.
                if (AppKit.NSApplication.SharedApplication.KeyWindow.ToString().ToUpper().Contains("MAINWINDOW"))
                {
                    // In hierarchy view only the first rubric (nStart) of each highlighted node is
                    // taken, and the method returns after the loop without running the list path
                    // below.
                    if (ModDeclare.bShowHier == true)
                    {
                        // Copying from hierarchy...
                        DrillDown drill = new DrillDown();
                        // When the hierarchy view holds no drill-down state, a freshly initialised
                        // DrillDown is used to build the node list.
                        if (rhv.ddTag == null) drill.Initialize();
                        else drill = rhv.ddTag;
                        var lHier = rhv.GetHierNodeList(drill);

                        foreach (Hierarch hier in rhv.alHier)
                        {
                            if (lRubric[lHier[hier.nMkr].nStart].bHighlight == true)
                            {
                                i = lHier[hier.nMkr].nStart;
                                // The array grows by one and the copy goes into the new last slot,
                                // with its highlight cleared, only when NewRubric approves the
                                // rubric against the current clipboard contents.
                                if (ModMain.NewRubric(lRubric[i], (CBRubric[])clipRepertorisation.aRubric))
                                {
                                    Array.Resize(ref clipRepertorisation.aRubric, clipRepertorisation.aRubric.GetLength(0) + 1);
                                    clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)] = new CBRubric(lRubric[i], clipRepertorisation.aRubric.GetLength(0))
                                    {
                                        bHighlight = false
                                    };
                                    // Book and chapter names are found by chapter code, which is
                                    // lOrdRef divided by 1,000,000; e.g. lOrdRef 123004567 gives
                                    // code 123. If no row matches, Book and Chapter keep whatever
                                    // CBRubric gave them.
                                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);
                                    DataTable chapters = new DataTable("Chapters");
                                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                                    ModDeclare.SQLiteDataAdapter1.Fill(chapters);
                                    DataView dvChapter = new DataView(chapters)
                                    {
                                        Sort = "[Chapter Code]",
                                        RowFilter = "[Chapter Code]=" + (lRubric[i].lOrdRef / 1000000).ToString()
                                    };
                                    if (dvChapter.Count > 0)
                                    {
                                        clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)].Book = dvChapter[0]["Book Name"].ToString();
                                        clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)].Chapter = dvChapter[0]["Chapter Name"].ToString();
                                    }

                                    // Add polarity information if applicable
                                    if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1)
                                    {
                                        // A hit in the sorted polarities yields NTo, which is
                                        // split into a chapter (NTo / 1,000,000) and a position
                                        // plus one. For example, NTo 5000012 passes 13 and 5 to
                                        // GetRepertory. The rubric fetched that way and each of
                                        // its lCrossRef remedies are attached as oPol.
                                        var p = new Polarities[0];
                                        if (ModMain2.FileExists(ModDeclare.sLibPath + "Data/" + "SDP" + String.Format("{0:00000}", ModDeclare.nLoadedChapter)))
                                        {
                                            ModMain.PolarityReader(ModDeclare.nLoadedChapter, ref p);
                                            Array.Sort(p, new PolSorter());
                                        }
                                        var nIndex = Array.BinarySearch(p, clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)].lOrdRef, new PolFinder());
                                        if (nIndex > -1)
                                        {
                                            var tmp = new CBRubric(ModMain.GetRepertory(p[nIndex].NTo % 1000000 + 1, (int)(p[nIndex].NTo / 1000000), true), clipRepertorisation.aRubric.GetUpperBound(0));
                                            clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)].oPol = tmp;
                                            for (nIndex = 0; nIndex < tmp.lCrossRef; nIndex++)
                                            {
                                                clipRepertorisation.aRubric[clipRepertorisation.aRubric.GetUpperBound(0)].oPol.oRem.Add(ModMain.GetRemedies(tmp.iNumRem, nIndex, (int)(tmp.lOrdRef / 1000000)));
                                            }
                                        }
                                    }
                                    // The clip view's frame is offset by its superview's origin
                                    // before the redraw. The case is then marked as needing a save
                                    // and written to the temporary file.
                                    var rCl = cv.Frame;
                                    rCl.X = rCl.X + cv.Superview.Frame.Left;
                                    rCl.Y = rCl.Y + cv.Superview.Frame.Top;
                                    cv.DrawRect(rCl);
                                    ModDeclare.bSaveCheck = true;
                                    ModMain2.SaveTempFile();
                                }
                                // hInd advances for every highlighted node, whether or not a
                                // rubric was added.
                                hInd++;
                            }
                        }
                        return;
                    }

                    // Non-hierarchy copy
                    for (i = 0; i <= lRubric.GetUpperBound(0); i++)
                    {
                        // Candidates are rubrics that are highlighted and carry at least one
                        // remedy (lCrossRef > 0); the non-short-circuit & evaluates both tests.
                        if (lRubric[i].bHighlight == true & lRubric[i].lCrossRef > 0)
                        {
                            if (ModMain.NewRubric(lRubric[i], (CBRubric[])clipRepertorisation.aRubric))
                            {
                                // Because hInd is the last used slot, incrementing it and resizing
                                // to hInd + 1 appends exactly one element; combine is carried over
                                // from the source rubric.
                                hInd++;
                                Array.Resize(ref clipRepertorisation.aRubric, hInd + 1);
                                clipRepertorisation.aRubric[hInd] = new CBRubric(lRubric[i], hInd)
                                {
                                    bHighlight = false,
                                    combine = lRubric[i].combine
                                };

                                // Add polarity information if applicable
                                if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1)
                                {
                                    // Searches the polarity array loaded once above. BinarySearch
                                    // returns a negative value on a miss, and also when Pols is
                                    // empty, so no polarity is attached in those cases.
                                    var nIndex = Array.BinarySearch(Pols, clipRepertorisation.aRubric[hInd].lOrdRef, new PolFinder());
                                    if (nIndex > -1)
                                    {
                                        var tmp = new CBRubric(ModMain.GetRepertory(Pols[nIndex].NTo % 1000000 + 1, (int)(Pols[nIndex].NTo / 1000000), true), hInd);
                                        clipRepertorisation.aRubric[hInd].oPol = tmp;
                                        for (nIndex = 0; nIndex < tmp.lCrossRef; nIndex++)
                                        {
                                            clipRepertorisation.aRubric[hInd].oPol.oRem.Add(ModMain.GetRemedies(tmp.iNumRem, nIndex, (int)(tmp.lOrdRef / 1000000)));
                                        }
                                    }
                                }

                                clipRepertorisation.aRubric[hInd].Counter = i + 1;    // give the clip repertory a link to the original
                                // New clipboard entries start with weight 1 and with the
                                // eliminate, causation and rule-out flags cleared.
                                clipRepertorisation.aRubric[hInd].Weight = 1;
                                clipRepertorisation.aRubric[hInd].Elim = false;
                                clipRepertorisation.aRubric[hInd].Caus = false;
                                clipRepertorisation.aRubric[hInd].RuleOut = false;
                                if (words != null)
                                {
                                    if (words.GetUpperBound(0) >= 2)
                                    {
                                        clipRepertorisation.aRubric[hInd].Chapter = words[2];
                                        clipRepertorisation.aRubric[hInd].Book = words[1];
                                    }
                                    else
                                    {
                                        var nIndex = ModDeclare.dvChapter.Find(lRubric[i].lOrdRef / 1000000);
                                        if (nIndex == -1)
                                        {
                                            if (words.GetLength(0) == 3)
                                                clipRepertorisation.aRubric[hInd].Chapter = words[2];
                                            else
                                                clipRepertorisation.aRubric[hInd].Chapter = "";
                                            clipRepertorisation.aRubric[hInd].Book = words[1];
                                        }
                                        else
                                        {
                                            clipRepertorisation.aRubric[hInd].Chapter = ModDeclare.dvChapter[nIndex][2].ToString();
                                            clipRepertorisation.aRubric[hInd].Book = ModDeclare.dvChapter[nIndex][1].ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    // Book and chapter come from ModDeclare.dvChapter, found by
                                    // chapter code (lOrdRef / 1,000,000): column 1 supplies the
                                    // book and column 2 the chapter.
                                    int nIndex = ModDeclare.dvChapter.Find(lRubric[i].lOrdRef / 1000000);
                                    clipRepertorisation.aRubric[hInd].Chapter = ModDeclare.dvChapter[(int)nIndex][2].ToString();
                                    clipRepertorisation.aRubric[hInd].Book = ModDeclare.dvChapter[(int)nIndex][1].ToString();
                                }

                                // Each of the source rubric's lCrossRef remedies is fetched by
                                // position and added to the copy's oRem list.
                                for (nOldIndex = 0; nOldIndex < lRubric[i].lCrossRef; nOldIndex++)
                                {
                                    clipRepertorisation.aRubric[hInd].oRem.Add(ModMain.GetRemedies(lRubric[i].iNumRem, nOldIndex, (int)(lRubric[i].lOrdRef / 1000000)));
                                }

                                if (ModDeclare.bEqualisation == true)
                                {
                                    // The remedy list is passed by ref, so RepEqualisation can
                                    // replace it as well as change it.
                                    ModMain.RepEqualisation(clipRepertorisation.aRubric[hInd], ref clipRepertorisation.aRubric[hInd].oRem);
                                }

                                // Add it to the cross-page clip board
                                if (ModMain2.RubricOnClipboard(lRubric[i]) == false)
                                {
                                    ModDeclare.anRubrictoClip.Add(new CBNums(lRubric[i]));
                                }

                                try
                                {
                                    // A rubric whose lOrdRef divided by 100,000,000 is 17 also
                                    // highlights its qItem entry, indexed by lOrdRef modulo
                                    // 1,000,000; e.g. 1700000025 highlights qItem[25]. Any
                                    // exception here is caught so the copy carries on.
                                    if (clipRepertorisation.aRubric[hInd].lOrdRef / 100000000 == 17 && ModDeclare.qItem.GetLength(0) > 0)
                                        ModDeclare.qItem[clipRepertorisation.aRubric[hInd].lOrdRef % 1000000].Rub.bHighlight = true;
                                }
                                catch (Exception ex)
                                {
                                    string s = ex.Message;
                                }

                            }
                        }

                    }
                }

                else if (AppKit.NSApplication.SharedApplication.KeyWindow.ToString().ToUpper().Contains("FRMCLIP"))
                {
                    // Copying from one repertorisation to another
                    ModClip.CopyReptoClipboard(sender, (frmClip)AppKit.NSApplication.SharedApplication.KeyWindow);
                }

            }
            finally
            {
                // This runs after the hierarchy path's early return and after exceptions too: the
                // clipboards are flagged as changed and the main view is redrawn.
                ModDeclare.bChangedClipboards = true;
                cv.SetNeedsDisplayInRect(cv.Frame);
                foreach (KeyValuePair<int, FrmClipController> frm in ModDeclare.cClipform)
                {
                    // check if any of the charts need to be updated
                    if (ModDeclare.bAutoRepert == true)
                    {
                        frmRepChartController uf = null;
                        foreach (KeyValuePair<int, frmRepChartController> ufChart in ModDeclare.cRepertForm)
                        {
                            uf = ufChart.Value;
                            if (frm.Value.Index == uf.Index)
                            {
                                if (frm.Value.aRubric != null && frm.Value.aRubric.GetLength(0) > 0) uf.aRubric = frm.Value.aRubric;
                                uf.Window.PrepareRCRems(true);
                            }
                        }
                    }

                    // Every clipboard window redraws both its cv and cbdv views, whether or not it
                    // received rubrics.
                    frm.Value.Window.cv.SetNeedsDisplayInRect(frm.Value.Window.cv.Frame);
                    frm.Value.Window.cbdv.SetNeedsDisplayInRect(frm.Value.Window.cbdv.Frame);
                }
            }
        }

        /// <summary>
        /// Opens the popup for the first highlighted remedy hot spot of the active view, hierarchy
        /// or list; if no remedy is highlighted nothing is shown.
        /// </summary>
        internal void ShowAuthorSource(object sender, EventArgs e)
        {
            RemPopUpView rpuv;
            List<RemedyHotSpot> rhs;
            if (ModDeclare.bShowHier == true)
            {
                rpuv = rhv.rpuv;
                rhs = rhv.rhs;
            }
            else
            {
                rpuv = rdv.rpuv;
                rhs = rdv.rhs;
            }
            foreach (var r in rhs)
            {
                if (r.rRem.BHighLight == true)
                {
                    rpuv.nPopUpValue = 1;
                    rpuv.Rx = r.rRem;
                    rpuv.nCounter = r.nCtr;
                    rpuv.lOrdRef = r.lOrdref;
                    // The title is taken from lRubric at the hot spot's counter, so nCtr has to be
                    // a valid lRubric index.
                    rpuv.sTitle = lRubric[rpuv.nCounter].sRubric;
                    // display the popup
                    if (ModDeclare.bShowHier == true)
                        rhv.TmrPopup_Tick();
                    else
                        rdv.TmrPopup_Tick();
                    // Stops at the first highlighted remedy, so only one popup opens.
                    break;
                }
            }
        }

        /// <summary>
        /// After confirmation the user names a folder, starting at the root of the documents path.
        /// The default name is Vision followed by year, month, day, hour and minute, with hh giving
        /// a 12-hour hour. The whole documents folder is copied there.
        /// </summary>
        internal void Backup(object sender, EventArgs e)
        {
            if (AskMessage(ModLocal.GetLocalString("Insert your storage device and then click OK"), ModLocal.GetLocalString("Backup")) == (int)NSAlertButtonReturn.First)
            {
                var dlg = new NSSavePanel()
                {
                    FloatingPanel = false,
                    Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode88_str),
                    NameFieldStringValue = String.Format("Vision{0:yyyyMMddhhmm}", DateTime.Now),
                    DirectoryUrl = new NSUrl(Directory.GetDirectoryRoot(ModDeclare.sDocPath), true)
                };
                if (dlg.RunModal() == (int)NSModalResponse.OK)
                {
                    // The target is the chosen directory joined with the typed name; CopyFiles
                    // creates it when it is missing.
                    var target = dlg.DirectoryUrl.Path + Path.DirectorySeparatorChar + dlg.NameFieldStringValue;
                    CopyFiles(ModDeclare.sDocPath, target);
                }
            }
        }

        /// <summary>
        /// Recursively copies sSource into sDest, creating sDest first. File.Copy is called without
        /// overwrite, so a file that already exists throws. The catch then shows the message, ends
        /// the copy of that folder level, and lets the calling level continue.
        /// </summary>
        void CopyFiles(string sSource, string sDest)
        {
            try
            {
                if (!Directory.Exists(sDest)) Directory.CreateDirectory(sDest);
                foreach (var sFile in Directory.GetFiles(sSource))
                    File.Copy(sFile, sDest + Path.DirectorySeparatorChar + Path.GetFileName(sFile));

                foreach (var sDir in Directory.GetDirectories(sSource))
                {
                    var sBase = sSource;
                    // The subfolder's destination is sDest plus the subfolder path with the source
                    // prefix removed. E.g. source /a/b and subfolder /a/b/c give sDest + "//c/",
                    // which the next line collapses to sDest + "/c/".
                    var sTemp = sDest + Path.DirectorySeparatorChar + sDir.Replace(sBase, "") + Path.DirectorySeparatorChar;
                    if (sTemp.Contains("//")) sTemp = sTemp.Replace("//", "/");
                    CopyFiles(sDir, sTemp);
                }
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// After confirmation the user picks one folder, its contents are copied over the documents
        /// path, and the paths stored in cases.db are then realigned.
        /// </summary>
        internal void Restore(object sender, EventArgs e)
        {
            if (AskMessage(ModLocal.GetLocalString("Insert your storage device and then click OK"), ModLocal.GetLocalString("Backup")) == (int)NSAlertButtonReturn.First)
            {
                var dlg = new NSOpenPanel()
                {
                    CanChooseDirectories = true,
                    CanChooseFiles = false,
                    AllowsMultipleSelection = false,
                    FloatingPanel = false,
                    Title = ModLocal.LocGetStr(ModLocal.ELocGuruStringID.Hardcode88_str),
                    DirectoryUrl = new NSUrl(Directory.GetDirectoryRoot(ModDeclare.sDocPath), true)
                };
                if (dlg.RunModal() == (int)NSModalResponse.OK)
                {
                    // The panel is closed before the copy starts; its Url is still read
                    // afterwards.
                    dlg.Close();
                    var sSource = dlg.Url.Path + Path.DirectorySeparatorChar;
                    RestoreFiles(sSource, ModDeclare.sDocPath);

                    ModMain.ShowMessage(ModLocal.GetLocalString("Updating your Cases database to reflect location changes."));
                    RealignVisitDB(ModDeclare.sDocPath);
                }
            }
        }

        /// <summary>
        /// Works like CopyFiles, but deletes any destination file of the same name first, so
        /// File.Copy replaces it instead of failing.
        /// </summary>
        void RestoreFiles(string sSource, string sDest)
        {
            try
            {
                if (!Directory.Exists(sDest)) Directory.CreateDirectory(sDest);
                foreach (var sFile in Directory.GetFiles(sSource))
                {
                    if (File.Exists(sDest + Path.DirectorySeparatorChar + Path.GetFileName(sFile)))
                        File.Delete(sDest + Path.DirectorySeparatorChar + Path.GetFileName(sFile));
                    File.Copy(sFile, sDest + Path.DirectorySeparatorChar + Path.GetFileName(sFile));
                }

                foreach (var sDir in Directory.GetDirectories(sSource))
                {
                    // sBase is the subfolder's parent with sDocPath removed, and taking it out of
                    // sDir leaves just the tail that is appended to sDest; e.g. sDir
                    // /Vol/Backup/Cases gives sBase /Vol/Backup and the tail /Cases.
                    var sBase = Path.GetDirectoryName(sDir).Replace(ModDeclare.sDocPath, "");
                    var sTemp = sDest + sDir.Replace(sBase, "") + Path.DirectorySeparatorChar;
                    RestoreFiles(sDir, sTemp);
                }
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message);
            }
        }

        // Attempts to correct the DB settings for repert and case files from a previous location
        // e.g. Vsion user databases are stored on a removable flash drive
        void RealignVisitDB(string sDataBaseFolder)
        {
            // Each Consultation row is checked for a file of the same name under sDocPath's Cases
            // folder (repertorisation) and its Patients folder (case notes). Where one exists, the
            // stored path is replaced with that full path, matched on Unique id.
            if (File.Exists(ModDeclare.sDocPath + "cases.db"))
            {
                var conn = new SqliteConnection("Data source=" + ModDeclare.sDocPath + "cases.db;Version=3;");
                conn.Open();
                var cmd = new SqliteCommand("SELECT * FROM Consultation;", conn);
                DataTable tCases = new DataTable("Consult");
                var da = new SqliteDataAdapter(cmd);
                da.Fill(tCases);
                DataView dvCases = new DataView(tCases);
                if (dvCases.Count > 0)
                {
                    string sFileName = "";
                    foreach (DataRowView dataRowView in dvCases)
                    {
                        if (dataRowView["Repertorisation File Name"] != null)
                        {
                            sFileName = Path.GetFileName(dataRowView["Repertorisation File Name"].ToString());
                            if (File.Exists(ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + sFileName))
                            {
                                // One command object serves the query and every update, so its
                                // parameters are cleared before each new binding.
                                cmd.CommandText = "Update Consultation SET [Repertorisation File Name]=@sFile WHERE[Unique id] = @nId";
                                cmd.Parameters.Clear();
                                cmd.Parameters.AddWithValue("@sFile", ModDeclare.sDocPath + "Cases" + Path.DirectorySeparatorChar + sFileName);
                                cmd.Parameters.AddWithValue("@nId", dataRowView["Unique id"]);
                                cmd.ExecuteNonQuery();
                            }

                        }
                        if (dataRowView["Case notes"] != null)
                        {
                            // Errors while updating case notes are swallowed so the remaining rows
                            // are still processed.
                            try
                            {
                                sFileName = Path.GetFileName(dataRowView["Case notes"].ToString());
                                if (File.Exists(ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + sFileName))
                                {
                                    cmd.CommandText = "Update Consultation SET [Case notes]=@sFile WHERE[Unique id] = @nId";
                                    cmd.Parameters.Clear();
                                    cmd.Parameters.AddWithValue("@sFile", ModDeclare.sDocPath + "Patients" + Path.DirectorySeparatorChar + sFileName);
                                    cmd.Parameters.AddWithValue("@nId", dataRowView["Unique id"]);
                                    cmd.ExecuteNonQuery();
                                }

                            }
                            catch
                            {
                            }

                        }
                    }
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Shows a modal alert with OK first and Cancel second and returns RunModal's result, so OK
        /// equals NSAlertButtonReturn.First. If the alert fails, the error is logged and 1001 is
        /// returned, which is the second button's value, so callers treat the failure as Cancel.
        /// </summary>
        internal nint AskMessage(String sValue, String sHeader)
        {
            try
            {
                var s = new NSAlert()
                {
                    InformativeText = sHeader,
                    MessageText = sValue
                };
                s.AddButton(ModLocal.GetLocalString("OK"));
                s.AddButton(ModLocal.GetLocalString("Cancel"));
                return s.RunModal();
            }
            catch (Exception err)
            {
                ModMain2.WriteLog(err.Message, "MainWindow, AskMessage");
                return (nint)1001;
            }
        }

        /// <summary>
        /// Binary search for lOrdRef in an array sorted ascending by lOrdRef; it returns the index
        /// or -1, and its upper limit is lRubric's last index. E.g. for 10, 20, 30, searching 30
        /// tries 20 then 30 and returns 2, while searching 25 ends with btm &gt; top and returns
        /// -1.
        /// </summary>
        int RubricIndex(Rubric[] aRubric, long lOrdRef)
        {
            int guess = 0;
            int top = 0;
            int btm = 0;
            btm = 0;
            top = lRubric.GetUpperBound(0);
            while (true)
            {
                if (btm > top) return -1;
                guess = (btm + top) / 2;
                if (lOrdRef.CompareTo(aRubric[guess].lOrdRef) == 0) return guess;
                if (lOrdRef.CompareTo(aRubric[guess].lOrdRef) > 0) btm = guess + 1;
                else if (lOrdRef.CompareTo(aRubric[guess].lOrdRef) < 0) top = guess - 1;
            }
        }

        /// <summary>
        /// Switches the current case to stext. The open case is saved first: silently if it already
        /// has a file name, otherwise after a prompt when clipboards exist and have changed. The
        /// file is then loaded if it exists, or a new case is started, and the window title is set.
        /// </summary>
        internal void Setparams(string stext)
        {
            ModDeclare.bCVLink = false;
            if (ModDeclare.SaveFileName != null && ModDeclare.SaveFileName.Length > 0)
            {
                SaveCase(false, ModDeclare.SaveFileName, true, true);
            }
            else
            {
                if (ModDeclare.bChangedClipboards == true && ModDeclare.cClipform.Count > 0)
                {
                    if (ModMain.AskYN(ModLocal.GetLocalString("You already have a case open.  Do you want to save it?"), ModLocal.GetLocalString("Save")) == (int)NSAlertButtonReturn.First)
                    {
                        SaveCase(false, "", true, true);
                    }
                }
            }
            ModDeclare.SaveFileName = Convert.ToString(stext);
            string sDir = Path.GetDirectoryName(ModDeclare.SaveFileName);
            // A bare file name with no directory is placed under SaveDir; e.g. case1.vxc becomes
            // SaveDir + case1.vxc.
            if (sDir.Length == 0) ModDeclare.SaveFileName = ModDeclare.SaveDir + ModDeclare.SaveFileName;
            //Reset flag so that Clipboards can only be saved after Setparams has been successfully invoked. 
            ModDeclare.bCVLink = true;

            if (File.Exists(ModDeclare.SaveFileName) == true)
            {
                // The cross-page clipboard list is emptied before loading, so entries from the
                // previous case do not remain.
                ModDeclare.anRubrictoClip.Clear();
                ModMain.LoadFile(ModDeclare.SaveFileName);
                if (ModDeclare.cClipform.Count > 0)
                {
                    // Repertorisation 0 is shown only when loading produced at least one
                    // clipboard.
                    ModMain.ShowRepertorisation(0, this);
                }
            }
            else
            {
                Newcase(false, false);
                // SaveFileName is set again after Newcase with the same SaveDir rule, so the new
                // case is saved under stext.
                ModDeclare.SaveFileName = Convert.ToString(stext);
                if (sDir.Length == 0) ModDeclare.SaveFileName = ModDeclare.SaveDir + ModDeclare.SaveFileName;
            }

            Title = ModLocal.GetLocalString("Main") + " - " + stext;
        }

        [Outlet]
        internal NSTabView TabView1 { get; private set; }

        void ReleaseDesignerOutlets()
        {
            // Disposing and then nulling the outlet makes a second call do nothing.
            if (TabView1 != null)
            {
                TabView1.Dispose();
                TabView1 = null;
            }
        }
    }
}
