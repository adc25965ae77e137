/*
 * Handles cross-reference jumps and the loading of book text and chapter media for the main
 * window. Book text comes from files that ClsEncrypt opens; the text is split into chapters on END
 * markers and its RTF edges are trimmed before display. MoveXRef records the current position in a
 * four-slot history, selects the target chapter in the book outline, and then positions the view.
 * In the flat view it moves slider sl1 over lRubric; in the hierarchy view it calls
 * FindRubricinHierarchXRef, which uses ALSearch and ALPartSearch to walk ModDeclare.aHD, set
 * slider sl2 and store the path in rhv.ddTag. Most shared state lives in ModDeclare fields such as
 * tXRefData, dsXRL, nLoadedChapter and nXRRub.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Foundation;
using Nevron.Nov;
using Nevron.Nov.Dom;
using Nevron.Nov.Graphics;
using Nevron.Nov.Text;
using Nevron.Nov.UI;
using Path = System.IO.Path;
namespace GalroVex
{
    public partial class MainWindow : NSWindow
    {

        /// <summary>
        /// Appends to rLocal.oRem each remedy returned by ModMain.GetRemedies for indexes 0 to
        /// lCrossRef-1. Remedies with an empty name are skipped, and so are names already added
        /// during this call.
        /// </summary>
        internal void AddSearchRemedies(Rubric rLocal)
        {
            Remedy r;
            // Holds only the names added during this call. Remedies already in rLocal.oRem before
            // the call are not compared, so a second call can add the same names again.
            List<string> arlR = new List<string>();
            for (int i = 0; i < rLocal.lCrossRef; i++)
            {

                // The third argument is the part of lOrdRef above six digits, using long integer
                // division before the cast. For example, lOrdRef 12,345,678 gives 12.
                r = ModMain.GetRemedies(rLocal.iNumRem, i, (int)(rLocal.lOrdRef / 1000000));
                if (r.SRem.Length > 0)
                {
                    if (!arlR.Contains(r.SRem))
                    {
                        rLocal.oRem.Add(r);
                        arlR.Add(r.SRem);
                    }
                }
            }
        }
        /// <summary>
        /// Applies ModDeclare.MMFont and nMMAlignment to the whole rich text view. It then clears
        /// the selection and returns the view and the caret to the top of the document.
        /// </summary>
        private static void ReformatMM(NRichTextView mmdv)
        {
            mmdv.Content.Selection.SelectAll();
            mmdv.Content.Selection.SetFontNameToSelectedInlines(ModDeclare.MMFont.Name);
            mmdv.Content.Selection.SetFontSizeToSelectedInlines(ModDeclare.MMFont.Size);

            // The font is set twice: once on the selected inlines, and once on every block of
            // every section through each block's own FontName and FontSize.
            for (int z = 0; z < mmdv.Document.Content.Sections.Count; z++)
            {
                for (int zx = 0; zx < mmdv.Document.Content.Sections[z].Blocks.Count; zx++)
                {
                    mmdv.Document.Content.Sections[z].Blocks[zx].FontName = ModDeclare.MMFont.Name;
                    mmdv.Document.Content.Sections[z].Blocks[zx].FontSize = ModDeclare.MMFont.Size;
                }
            }

            mmdv.Content.HorizontalAlignment = ModDeclare.nMMAlignment;
            mmdv.Content.Selection.DeselectAll();
            // Scrolls north by a large fixed amount to reach the top, and then puts the caret at
            // the document start.
            mmdv.Document.Content.ScrollInDirection(ENCompassDirection.North, 100000);
            mmdv.Selection.MoveCaret(ENCaretMoveDirection.DocumentStart, false);
            // Clears the selection again after the caret move, so the view is left with no
            // selection.
            mmdv.Content.Selection.DeselectAll();
        }


        /// <summary>
        /// Fills a three-value array from the active tab and search index. Tab 4, and tab 5 with
        /// srchIndex 4, give 10/11/11; every other case gives 4/5/16. The returned text comes from
        /// DecryptFileSection, using the hit list in md.AlHits.
        /// </summary>
        private static string LoadDecryptBookSection(string sFilename, MMData md)
        {
            float[] f = new float[3];

            try
            {
                switch (ModDeclare.nTabCtlIndex)
                {
                    case 2:
                        f[0] = 4.0f;
                        f[1] = 5.0f;
                        f[2] = 16.0f;
                        break;
                    case 5:
                        if (ModDeclare.srchIndex == 2)
                        {
                            f[0] = 4.0f;
                            f[1] = 5.0f;
                            f[2] = 16.0f;
                        }
                        else if (ModDeclare.srchIndex == 4)
                        {
                            f[0] = 10.0f;
                            f[1] = 11.0f;
                            f[2] = 11.0f;
                        }
                        else
                        {
                            f[0] = 4.0f;
                            f[1] = 5.0f;
                            f[2] = 16.0f;
                        }
                        break;
                    case 4:
                        f[0] = 10.0f;
                        f[1] = 11.0f;
                        f[2] = 11.0f;
                        break;
                    default:
                        f[0] = 4.0f;
                        f[1] = 5.0f;
                        f[2] = 16.0f;
                        break;
                }

                return DecryptFileSection(sFilename, md.AlHits);
            }
            catch (Exception ex)
            {
                // Any failure is swallowed, and the caller receives an empty string instead of an
                // exception.
                _ = ex.Message;
                return "";
            }
        }


        /// <summary>
        /// Returns the full text of a book file through DecryptFileFull. Any file name containing
        /// "SANKSCHE", in any case, returns an empty string at once. Exceptions are shown to the
        /// user through ModMain.ShowMessage, and the empty text is then returned.
        /// </summary>
        private static string LoadDecryptBookFull(string sFilename, int nC, BookChap tn)
        {

            string sText = "";

            try
            {
                if (sFilename.IndexOf("SANKSCHE", StringComparison.CurrentCultureIgnoreCase) > -1)
                    return "";
                sText = DecryptFileFull(sFilename, tn);
            }
            catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message);
            }

            // Forces a full garbage collection after each load. The early return for the skipped
            // file name does not reach this line.
            System.GC.Collect();
            return sText;
        }

        /// <summary>
        /// Reads the stream from ClsEncrypt.DecryptFile as text and builds the result from two
        /// parts. The first is the header before the first REMEDY; the second is the chapter body
        /// chosen by tn.MD.NChapter. Any exception inside returns an empty string.
        /// </summary>
        private static string DecryptFileFull(string strFileToDecrypt, BookChap tn)
        {
            try
            {
                using (MemoryStream msg = ClsEncrypt.DecryptFile(strFileToDecrypt))
                {
                    NSTextView tbI = new NSTextView();
                    string sAllText, sResultPart2;

                    using (StreamReader srw = new System.IO.StreamReader(msg))
                    {
                        // Rewinds the stream to the start, so the whole content is read wherever
                        // DecryptFile left the position.
                        srw.BaseStream.Position = 0;
                        sAllText = srw.ReadToEnd();
                    }

                    // The three case forms of the END marker split the file into pieces. Piece n
                    // is read as chapter n, and piece 0 is the text before the first marker.
                    string[] charSeparators = new string[] { "<END>", "<End>", "<end>" };
                    string[] sTextSplit = sAllText.Split(charSeparators, StringSplitOptions.None);
                    tbI.RichText = true;

                    // The header is the text before the first REMEDY. For example,
                    // "ABC\par\r\nREMEDY X" gives "ABC\par\r\n", which the loop below then trims.
                    if (sAllText.IndexOf("REMEDY", StringComparison.InvariantCulture) > -1)
                        sResultPart2 = sAllText.Substring(0, sAllText.IndexOf("REMEDY", StringComparison.InvariantCultureIgnoreCase));
                    else
                        sResultPart2 = sAllText;
                    // Removes every trailing RTF "\par" with its CRLF. For example,
                    // "X\par\r\n\par\r\n" becomes "X".
                    while (sResultPart2.EndsWith("\\par\r\n", StringComparison.InvariantCulture))
                        sResultPart2 = sResultPart2.Substring(0, sResultPart2.LastIndexOf("\\par\r\n", StringComparison.InvariantCultureIgnoreCase));

                    MMData md = null;

                    md = tn.MD;
                    // Only NChapter of this SearchValue is read below; the other fields are copied
                    // from the chapter's MMData.
                    SearchValue sv = new SearchValue(md.BookCode, md.NChapter, -1, md.SFullText);

                    string sBody = "";
                    // A chapter of -1 means the whole file text is the header and no body is
                    // added. An index past the last piece has the same result.
                    if (sv.NChapter == -1)
                        sResultPart2 = sAllText;
                    else
                    {
                        try
                        {
                            // For example, NChapter 3 with five pieces takes the fourth piece and
                            // adds two RTF line breaks after it.
                            if (sv.NChapter < sTextSplit.GetLength(0))
                                sBody = sTextSplit[sv.NChapter] + "\\line\\line"; //get chapter by code
                            else
                                sResultPart2 = sAllText;
                        }
                        catch
                        {
                            // If the piece cannot be read, the body is left empty and only the
                            // header is returned.
                            sBody = "";
                        }
                    }
                    // A leading "}" or " }" is dropped. A body that starts with one or two "\par"
                    // breaks followed by "}" gets a "{" in front to pair with that brace.
                    if (sBody.StartsWith(" }", StringComparison.InvariantCulture))
                        sBody = sBody.Substring(2);
                    else if (sBody.StartsWith("}", StringComparison.InvariantCulture))
                        sBody = sBody.Substring(1);
                    else if (sBody.StartsWith("\r\n\\par }", StringComparison.InvariantCulture))
                        sBody = "{" + sBody;
                    else if (sBody.StartsWith("\r\n\\par \r\n\\par }", StringComparison.InvariantCulture))
                        sBody = "{" + sBody;

                    // A body that starts with a paragraph break is cut forward to its REMEDY
                    // marker. If there is no marker, the body is kept as it is.
                    if ((sBody.StartsWith("\\par\r\n", StringComparison.InvariantCulture) ||
                        sBody.StartsWith(" \\par\r\n", StringComparison.InvariantCulture) || sBody.StartsWith(" \\par\r\n\\par\r\n", StringComparison.InvariantCulture) ||
                        sBody.StartsWith("\\par\r\n\\par\r\n", StringComparison.InvariantCulture)) && sBody.IndexOf("REMEDY", StringComparison.InvariantCulture) > -1)
                        sBody = sBody.Substring(sBody.IndexOf("REMEDY", StringComparison.InvariantCulture));

                    // Joins header and body, removes the "REMEDY NAME:" labels, and passes the
                    // text through the NSTextView Value. The value read back is the return value.
                    tbI.Value = (sResultPart2 + sBody).Replace("REMEDY NAME:", "");
                    // Forces a full garbage collection before returning, as the other full-text
                    // loader does.
                    System.GC.Collect();
                    return tbI.Value;
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Finds one media file for chapter bc.ChapCode and, if it is an image, shows it in the
        /// remedy view's image view. The library media folder is tried first, then the user media
        /// folder. The image is cleared first, so a chapter with no usable image shows none.
        /// </summary>
        private void LoadRxData(BookChap bc, MainWindow s)
        {
            string sLibPath = ModDeclare.sLibPath;
            string[] sFiles;
            // The chapter code is padded to seven digits. For example, ChapCode 1234 gives the
            // pattern "*0001234.*".
            sFiles = Directory.GetFiles(ModDeclare.sLibPath + "media" + Path.DirectorySeparatorChar, "*" + bc.ChapCode.ToString("0000000") + ".*");

            s.rxdv.imView.Image = null;
            // Sorting makes the choice depend on name order rather than on the order in which the
            // file system lists entries.
            Array.Sort(sFiles);
            string sFileMP4 = "";

            // The first sorted file whose name ends in one of the listed extensions wins; the
            // order of the checks does not give one type priority over another. The test is on the
            // end of the name, so "a.mp4" matches "mp4".
            for (int i = 0; i <= sFiles.GetUpperBound(0); i++)
            {
                if (sFiles[i].ToLower().EndsWith("wav", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("mpg", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("mov", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("mp4", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("avi", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("mp3", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("jpg", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("bmp", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("gif", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                else if (sFiles[i].ToLower().EndsWith("png", StringComparison.CurrentCultureIgnoreCase))
            {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
            }

            // Falls back to the user folder only when nothing matched and that folder exists. The
            // pattern adds "_user", for example "*0001234_user.*", and sLibPath is switched so the
            // path built later points there.
            if (sFileMP4.Length == 0)
            {
                if (Directory.Exists(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar))
                {
                    sLibPath = ModDeclare.sDocPath;
                    sFiles = Directory.GetFiles(ModDeclare.sDocPath + "media" + Path.DirectorySeparatorChar, "*" + bc.ChapCode.ToString("0000000") + "_user.*");
                // Same extension test as above, but this list is used in the order
                // Directory.GetFiles returns it, without sorting.
                for (int i = 0; i <= sFiles.GetUpperBound(0); i++)
                {
                    if (sFiles[i].ToLower().EndsWith("wav", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("mpg", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("mov", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("mp4", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("avi", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("mp3", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("jpg", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("bmp", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("gif", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    else if (sFiles[i].ToLower().EndsWith("png", StringComparison.CurrentCultureIgnoreCase))
                        {sFileMP4 = Path.GetFileName(sFiles[i]); break;}
                    }
                }
            }

            // Only images are displayed here. Audio and video names that were found are left
            // unused by this method. The Contains checks are case-sensitive, so only lowercase
            // extensions qualify.
            if (sFileMP4.Length > 0)
            {

                if (sFileMP4.Contains(".jpg") || sFileMP4.Contains(".png") || sFileMP4.Contains(".bmp") ||
                    sFileMP4.Contains(".gif") || sFileMP4.Contains(".dib") )
                    {
                        // Opens the file for reading and builds the NSImage from the stream. The
                        // stream is closed only after all the view properties are set.
                        FileStream f = new FileStream(sLibPath + "media" +
                            Path.DirectorySeparatorChar + sFileMP4, FileMode.Open);
                        // Uses the window held by ModDeclare.mainWindowController rather than the
                        // parameter s.
                        RemedyView rxdv = ModDeclare.mainWindowController.Window.rxdv;
                        rxdv.imView.Image = NSImage.FromStream(f);
                        // Stores the full path of the shown image beside the image itself.
                        rxdv.imView.sImageFile = sLibPath + "media" + Path.DirectorySeparatorChar + sFileMP4;
                        rxdv.imView.Image.ResizingMode = NSImageResizingMode.Tile;
                        rxdv.imView.ImageAlignment = NSImageAlignment.Center;
                        rxdv.imView.ImageScaling = NSImageScale.ProportionallyUpOrDown;
                        f.Close();
                    }
            }
        }

        /// <summary>
        /// Jumps to the cross-reference at index nSelected in ModDeclare.dsXRL.XRL; an index of -1
        /// does nothing. The entry's NIndex points into tXRefData, which gives the target chapter
        /// and nSymRef. The rubric itself is matched on ModDeclare.nXRRub. First the history is
        /// saved and the chapter is selected, then either the flat or the hierarchy view is
        /// positioned.
        /// </summary>
        internal void MoveXRef(Rubric r, int nSelected)
        {

            int ips = -1, ibk, myLoadedBook = 0;
            long nem;
            bool bFound = false;
  
            if (nSelected != -1)
            {
                // A new jump discards the redo list.
                ModMain2.aRedo.Clear();
                // Shifts history slots 0 to 2 into slots 1 to 3, dropping the old slot 3, so slot
                // 0 can hold the position being left.
                for (int x = 3; x >= 1; x--)
                {
                    ModDeclare.oldHyperC[x].topMarker = ModDeclare.oldHyperC[x-1].topMarker;
                    ModDeclare.oldHyperC[x].bcPos = ModDeclare.oldHyperC[x-1].bcPos;
                    ModDeclare.oldHyperC[x].sText = ModDeclare.oldHyperC[x-1].sText;
                    ModDeclare.oldHyperC[x].rub = ModDeclare.oldHyperC[x-1].rub;
                }

                if (!ModDeclare.bShowHier)
                {
                    // The slider position is recorded only in the flat view.
                    ModDeclare.oldHyperC[0].topMarker = sl1.IntValue;
                }

                // Saves the book outline row selected before the jump.
                ModDeclare.oldHyperC[0].bcPos = (BookChap)vwBookView.ItemAtRow(vwBookView.SelectedRow);
                // Keeps the low six digits of nSymRef. For example, 12,000,345 gives 345.
                long nTemp = ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef % 1000000;
                ModDeclare.oldHyperC[0].rub = r;
                ModDeclare.oldHyperC[0].sText = r.sRubric;

                // find chapter code
                myLoadedBook = ModDeclare.nLoadedBook;
                // Outside tab 1, switches to the first tab and rebinds the outline to dsRep with a
                // new delegate before rows are selected.
                if (ModDeclare.nTabCtlIndex != 1)
                {
                    TabView1.SelectAt(0);
                    vwBookView.DataSource = (INSOutlineViewDataSource)ModDeclare.dsRep;
                    vwBookView.Delegate = new BookChapOutlineDelegate(ModDeclare.dsRep);
                }

                // Looks only at the book whose ChapCode equals the loaded book. In it, the first
                // chapter whose ChapCode equals the target chapter is selected, redrawn and
                // scrolled into view.
                foreach (BookChap bc in ModDeclare.dsRep.BookChaps)
                {
                    ibk = bc.ChapCode;
                    if (ibk == myLoadedBook)
                    {

                        if (ModDeclare.nLoadedBook != ibk)
                        {
                            ModMain.LoadXRef(ibk, ref ModDeclare.tXRefData);
                        }
                        // NIndex must lie inside tXRefData before it is read.
                        if (ModDeclare.tXRefData.Count > ModDeclare.dsXRL.XRL[nSelected].NIndex)
                        {
                            ips = 0;
                            while (ips < bc.Chapters.Count)
                            {
                                if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter == bc.Chapters[ips].ChapCode)
                                {
                                    vwBookView.DeselectRow(vwBookView.SelectedRow);
                                    vwBookView.SelectRow(vwBookView.RowForItem(bc.Chapters[ips]), true);

                                    vwBookView.SetNeedsDisplayInRect(vwBookView.Frame);
                                    vwBookView.ScrollRowToVisible(vwBookView.SelectedRow);
                                    // The display is reloaded only when the chapter changes, and
                                    // nLoadedChapter is updated so a later check does not reload
                                    // it again.
                                    if (ModDeclare.nLoadedChapter != ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter)
                                    {
                                        ModMain.LoadDisplay(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter, this);
                                        ModDeclare.nLoadedChapter = ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter;
                                    }
                                    bFound = true;
                                    break;
                                }
                                ips++;
                            }
                        }
                    }
                    if (bFound)
                        break;
                }

                // Flat view: resets CompLevel and the page array, then moves sl1 to the target
                // rubric.
                if (!ModDeclare.bShowHier)
                {
                    ModDeclare.bShowHier = false;
                    ModDeclare.CompLevel = 0;
                    if (ModDeclare.nLoadedChapter != ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter)
                    {
                        ModMain.LoadDisplay(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter, this);
                        ModDeclare.nLoadedChapter = ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter;
                    }

                    ModDeclare.intPage = new int[1];


                    // Fast path: nSymRef is tried as a direct index into lRubric, and it is
                    // accepted when the rubric there has lOrdRef equal to nXRRub.
                    if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef <= lRubric.GetUpperBound(0))
                    // this process is quicker than binary search but does not cover all cases
                    {
                        if (lRubric[ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef].lOrdRef == ModDeclare.nXRRub)
                        {
                            if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef <= sl1.MaxValue)
                            sl1.IntValue = Convert.ToInt32(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef);
                        }
                        else
                        {
                            // Otherwise a binary search on lOrdRef is used, which expects lRubric
                            // to be sorted by lOrdRef.
                            var compareTest = new ClsCompare.SymptomOrdRefComparer();
                            ips = Array.BinarySearch(lRubric, ModDeclare.nXRRub, compareTest);
                            if (ips >= 0)
                            {
                                if (ips <= sl1.MaxValue)
                                    sl1.IntValue = ips;
                            }
                            else
                            {
                                // On a miss, walks from nSymRef down while lOrdRef is above the
                                // target, then up while it is below. For example, with ords
                                // [10,20,30], target 25 and start 2: 30 moves it to 1, and 20
                                // moves it back to 2, which is shown.
                                if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef >= sl1.MinValue)
                                {
                                    nem = ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef;
                                    while (lRubric[nem].lOrdRef > ModDeclare.nXRRub)
                                    {
                                        nem--;
                                        if (nem < 0)
                                            break;
                                    }
                                    while (lRubric[nem].lOrdRef < ModDeclare.nXRRub)
                                    {
                                        nem++;
                                        if (nem > lRubric.GetUpperBound(0))
                                            break;
                                    }

                                    sl1.IntValue = Convert.ToInt32(nem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // When nSymRef is beyond lRubric, only the binary search is used. If that
                        // misses, nSymRef is shown when it is within the slider's range.
                        var compareTest = new ClsCompare.SymptomOrdRefComparer();
                        ips = Array.BinarySearch(lRubric, ModDeclare.nXRRub, compareTest);
                        if (ips >= 0)
                        {
                            if (ips <= sl1.MaxValue)
                                sl1.IntValue = ips;
                        }
                        else
                        {
                            if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef <= sl1.MaxValue)
                            sl1.IntValue = Convert.ToInt32(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef);
                        }
                    }
                    // ChangeSlider applies the new slider value, and the rubric view is marked for
                    // redraw.
                    sl1.ChangeSlider();
                    rdv.SetNeedsDisplayInRect(rdv.Frame);
                }
                else
                {
                    // Hierarchy view: loads the chapter data and the explorer, then hands the
                    // found rubric to FindRubricinHierarchXRef.
                    if (ModDeclare.tXRefData.Count >= ModDeclare.dsXRL.XRL[nSelected].NIndex)
                    {
                        var compareTest = new ClsCompare.SymptomOrdRefComparer();
                        if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef <= lRubric.GetUpperBound(0))
                        {
                            if (ModDeclare.nLoadedChapter != ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter)
                            {
                                LoadData(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nChapter);
                            }
                            LoadtvExplorer();

                            // Same direct-index fast path as in the flat view.
                            if (lRubric[ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef].lOrdRef ==
                                ModDeclare.nXRRub)
                                FindRubricinHierarchXRef(lRubric[ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef]);
                            else
                            {
                                ips = Array.BinarySearch(lRubric, ModDeclare.nXRRub, compareTest);
                                if (ips >= 0)
                                {
                                    FindRubricinHierarchXRef(lRubric[ips]);
                                }
                                else
                                {
                                    // Linear scan for an exact lOrdRef. If the scan runs off the
                                    // end, nSymRef is used as the index.
                                    int ipsx = 0;
                                    for (ipsx = 0; ipsx < lRubric.GetLength(0); ipsx++)
                                    {
                                        if (lRubric[ipsx].lOrdRef == ModDeclare.nXRRub)
                                            break;
                                    }
                                    if (ipsx > lRubric.GetUpperBound(0))
                                        ipsx = Convert.ToInt32(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[nSelected].NIndex].nSymRef);
                                    FindRubricinHierarchXRef(lRubric[ipsx]);
                                }
                            }
                        }
                        else
                        {
                            // On a miss, ~ips is the insertion point, clamped to the last index.
                            // For example, ips -4 gives index 3.
                            ips = Array.BinarySearch(lRubric, ModDeclare.nXRRub, compareTest);
                            if (ips >= 0)
                                FindRubricinHierarchXRef(lRubric[ips]);
                            else
                                FindRubricinHierarchXRef(lRubric[Math.Min(~ips, lRubric.GetUpperBound(0))]);
                        }
                    }
                    // Marks the hierarchy view for redraw after the path has been stored.
                    rhv.SetNeedsDisplayInRect(rhv.Frame);
                }
            }
        }

        /// <summary>
        /// Walks up to five levels of ModDeclare.aHD, following the rubric's sNode entries. At each
        /// level it tries an exact node name, then the exact rubric text, then a prefix match on
        /// the node's first word. It stops at the first empty node or the first level with no
        /// match. The result sets sl2 and becomes rhv.ddTag.
        /// </summary>
        internal void FindRubricinHierarchXRef(Rubric sSymptom)
        {
            DrillDown dd = new DrillDown();
            int ii = 0, itx = 0, tnPos = 0;
            List<HierData> ALtemp = new List<HierData>();
            // The list of the last level that matched, which sl2 is positioned in.
            List<HierData> ALmatched = ModDeclare.aHD;

            // Initialize runs before nHier is read by the level selection below.
            dd.Initialize();
            for (ii = 0; ii <= 4; ii++)
            {
                if (sSymptom.sNode[ii].Length <= 0)
                    break;

                ALtemp = new List<HierData>();
                // Each level is the aSubNode list of the entry matched one level up, reached
                // through the indexes stored in dd.nHier.
                switch (ii)
                {
                    case 0:
                        ALtemp = ModDeclare.aHD;
                        break;
                    case 1:
                        ALtemp = ModDeclare.aHD[dd.nHier[0]].aSubNode;
                        break;
                    case 2:
                        ALtemp = ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode;
                        break;
                    case 3:
                        ALtemp = ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode[dd.nHier[2]].aSubNode;
                        break;
                    case 4:
                        ALtemp = ModDeclare.aHD[dd.nHier[0]].aSubNode[dd.nHier[1]].aSubNode[dd.nHier[2]].aSubNode[dd.nHier[3]].aSubNode;
                        break;
                }

                itx = ALSearch(ALtemp, sSymptom.sNode[ii]);
                if (itx >= 0)
                {
                    tnPos = itx; dd.nHier[ii] = itx; dd.sNode[ii] = sSymptom.sNode[ii];
                }
                else
                {
                    itx = ALSearch(ALtemp,sSymptom.sRubric);
                    if (itx >= 0)
                    {
                        tnPos = itx; dd.nHier[ii] = itx; dd.sNode[ii] = sSymptom.sNode[ii];
                        }
                    else
                    {
                        // The last attempt uses the node's first space-separated word as a prefix.
                        // For example, "Head pain" searches for "Head".
                        itx = ALPartSearch(ALtemp, sSymptom.sNode[ii].Split(" ".ToCharArray())[0],0);
                        if (itx < 0)
                            break;
                        tnPos = itx; dd.nHier[ii] = itx; dd.sNode[ii] = sSymptom.sNode[ii];
                    }
                }
                // Updated only after a match, so when the loop breaks, sl2 covers the deepest
                // level that matched.
                ALmatched = ALtemp;
            }
  
            sl2.MinValue = 0;
            // The maximum is the list count, one more than the last index.
            sl2.MaxValue = ALmatched.Count;

            // The index found at the deepest matched level, or 0 if the first level did not match.
            sl2.IntValue = tnPos;

            // The deepest matched level index. If all five levels match, ii ends at 5 and this
            // gives 4; a break at level 2 gives 1. With no match at all, it is clamped to 0.
            dd.nNode = ii - 1;
            if (dd.nNode < 0)
                dd.nNode = 0;
            // Copies every node of the rubric, including levels that did not match, replacing the
            // names set during the walk.
            for (ii = 0; ii <= sSymptom.sNode.GetUpperBound(0); ii++)
                dd.sNode[ii] = sSymptom.sNode[ii];

            rhv.ddTag = dd;
        }

        /// <summary>
        /// Returns the first index whose sNode1 or sDisplay equals stext, ignoring case, or -1 if
        /// none does. For each entry, sNode1 is checked before sDisplay.
        /// </summary>
        private static int ALSearch(List<HierData> AL, string stext)
        {
            for (var i = 0; i < AL.Count; i++)
            {
                if (String.Compare(AL[i].sNode1, stext, true) == 0)
                    return i;
                else if (String.Compare(AL[i].sDisplay, stext, true) == 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the first index from nStart whose sNode1 or sDisplay starts with stext, ignoring
        /// case, or -1 if none does. Entries whose sNode1 is shorter than stext are skipped.
        /// </summary>
        internal static int ALPartSearch(List<HierData> AL, string stext, int nStart = 0)
        {

            // An empty stext matches the first entry from nStart onward, since a zero-length
            // prefix always compares equal.
            for (var i = nStart; i < AL.Count; i++)
            {
                if (AL[i].sNode1.Length >= stext.Length)
                {
                    if (String.Compare(AL[i].sNode1.Substring(0, stext.Length), stext, true)==0)
                        return i;
                    else if (AL[i].sDisplay.Length >= stext.Length && String.Compare(AL[i].sDisplay.Substring(0, stext.Length), stext, true) == 0)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Creates a DrillDown and initializes it without storing it, so its only effect is what
        /// Initialize does. Any exception is swallowed.
        /// </summary>
        internal static void LoadtvExplorer()
        {
            try
            {
                DrillDown dd = new DrillDown();
                //load first
                dd.Initialize();
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }
        }





    }
}
