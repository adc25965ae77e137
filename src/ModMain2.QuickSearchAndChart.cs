/*
 * Handles several main-window actions through shared state held in ModDeclare. ShowQuickSearch
 * runs a search window modally, then reads the chosen rubric from ModDeclare.qsRubric and moves
 * the book outline, rubric slider or hierarchy view to it. ShowRepChart reuses or creates the
 * clipboard and chart controllers stored under key 0 in their ModDeclare dictionaries, and copies
 * the clipboard's rubric array into the chart before showing it. The remaining methods are
 * standalone helpers for finding a media file by extension and hit-testing a point.
 */
using System;
using System.IO;

using Foundation;
using AppKit;
using CoreGraphics;
using System.Runtime.InteropServices;

namespace GalroVex
{
    public static partial class ModMain2
    {
        public static void ShowQuickSearch(NSObject sender, string nS)
        {
            // Reading Window makes the controller load the main window, so the outline view,
            // slider and rubric list used below exist before the search runs.
            _ = ModDeclare.mainWindowController.Window;
            frmQSearchController frmQSearch = new frmQSearchController();
            var w = frmQSearch.Window;
            w.sBook = nS;

            // Blocks until the modal session ends, and only then is ModDeclare.qsRubric read as
            // the result; null means nothing was chosen.
            NSApplication.SharedApplication.RunModalForWindow(w);
            if (!(ModDeclare.qsRubric == null))
            {
                Rubric current = ModDeclare.qsRubric;

                nint rowIndex;
                int i2 = 0;
                int num = 0;
                // lOrdRef packs two numbers: the quotient by one million is looked up as a chapter
                // code and the remainder is a 1-based rubric position, so 12000045 gives chapter
                // 12 and position 45.
                BookChap nB = ModMain.TVFindvalue(ModDeclare.dsRep, Convert.ToInt32(current.lOrdRef / 1000000L), "ChapterCode");

                if (!(nB == null))
                {
                    rowIndex = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(nB.bcParent);
                    // The parent is expanded before asking for the chapter's row because an
                    // outline view only gives rows for items that are visible.
                    ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(nB.bcParent);
                    rowIndex = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(nB);
                    if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRow != rowIndex)
                    {
                        ModDeclare.mainWindowController.Window.vwBookView.DeselectRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
                        ModDeclare.mainWindowController.Window.vwBookView.SelectRow(rowIndex, true);
                        ModDeclare.mainWindowController.Window.vwBookView.ScrollRowToVisible(rowIndex);
                        if (ModDeclare.bShowHier) ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    }

                    int r = (int)(current.lOrdRef % 1000000L);
                    // When the position fits the slider range, index r - 1 is tried first and a
                    // case-insensitive name scan runs only if that rubric's text differs; with r =
                    // 45 the first check is lRubric[44], and num keeps 44 if the scan finds
                    // nothing.
                    if (ModDeclare.mainWindowController.Window.sl1.MaxValue >= r)
                    {
                        num = r - 1;
                        if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[num].sRubric, current.sRubric, true) != 0)
                        {
                            i2 = 0;
                            while (i2 <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0))
                            {
                                if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[i2].sRubric, current.sRubric, true) == 0)
                                {
                                    num = i2;
                                    break;
                                }
                                checked { ++i2; }
                            }
                        }
                    }
                    else
                    {
                        // Out-of-range positions fall back to a full name scan, and num stays 0
                        // when no name matches.
                        i2 = 0;
                        while (i2 <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0))
                        {
                            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[i2].sRubric, current.sRubric, true) == 0)
                            {
                                num = i2;
                                break;
                            }
                            checked { ++i2; }
                        }
                    }

                    ModDeclare.mainWindowController.Window.vwBookView.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.vwBookView.Frame);
                    // With the hierarchy shown, the rubric is found by node and text; otherwise
                    // the slider moves to num only while rdv is visible, and ChangeSlider is
                    // called because setting IntValue in code does not send the slider's action.
                    if (ModDeclare.bShowHier)
                    {
                        FindRubricinHierarch(current.sNode, current.sRubric);
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    } else
                    {
                        if(ModDeclare.mainWindowController.Window.rdv.Hidden != true)
                        {
                            ModDeclare.mainWindowController.Window.sl1.IntValue = num;
                            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
                        }
                    }
                    return;
                }
            }
            // Reached only when there was no result or its chapter code was not found.
            frmQSearch.Close();
            frmQSearch.Dispose();
        }       

        public static void ShowRepChart(NSWindow inWindow)
        {
            // flag is true only when the clipboard controller is created in this call, which
            // decides below whether the chart sliders restart at zero or keep their last position.
            bool flag = false;
            FrmClipController cbForm = null;
            if (ModDeclare.cClipform.ContainsKey(0))
            {
                cbForm = ModDeclare.cClipform[0];
            }
            else
            {
                cbForm = new FrmClipController(0);
                ModDeclare.cClipform.Add(0, cbForm);
                flag = true;
            }

            cbForm.Window.Close();

            frmRepChartController repChart;
            if (ModDeclare.cRepertForm.ContainsKey(0))
            {
                repChart = ModDeclare.cRepertForm[0];
            }
            else
            {
                repChart = new frmRepChartController(0);
                ModDeclare.cRepertForm.Add(0, repChart);
            }

            if (repChart.aRubric is null)
            {
                repChart.aRubric = new CBRubric[0] {};
            }

            if ((cbForm.aRubric != null))
            {
                // Array.Clone gives the chart its own array, but the CBRubric elements are shared
                // with the clipboard form.
                repChart.aRubric = cbForm.aRubric.Clone() as CBRubric[];
            }

            if(flag)
            {
                repChart.Window.sl1.IntValue = 0;
                repChart.Window.sl2.IntValue = 0;
	            repChart.Window.PrepareRCRems(true);
                repChart.Window.ResizeRubricPane();
            }
            else
            {
                //Readjust to last position
                int iPos = repChart.Window.sl2.IntValue;
                repChart.Window.PrepareRCRems(true);
                //PrepareRCRems kicks the slider back to start, readjust to where we were
                repChart.Window.sl2.IntValue = iPos;
            }

            repChart.ShowWindow(inWindow);
            // Calling the slider handler directly after showing the window makes the chart draw at
            // the sl2 position set above.
            repChart.Window.Sliderchanged(repChart.Window.sl2, new EventArgs());
        }

        public static void ShowThemes(System.Object sender, EventArgs e)
        {
            ThemesSheetController frmThemes = new ThemesSheetController();
            frmThemes.ShowSheet(ModDeclare.mainWindowController.Window);
        }

        /// <summary>
        /// Tries sRNum with each extension in a fixed order (movies, then pictures, then sounds)
        /// and stops at the first file that exists, so at most one output is set and the others
        /// stay empty. If both name.mp4 and name.jpg exist, only sMovie is set, to name.mp4.
        /// </summary>
        public static void MediaFileExists(string sRNum, ref string sMovie, ref string sPicture, ref string sSound)
        {
	        sMovie = "";
	        sPicture = "";
	        sSound = "";
            if (File.Exists(sRNum + ".mpg"))
	        {
		        sMovie = sRNum + ".mpg";
            }
            else if (File.Exists(sRNum + ".avi"))
	        {
		        sMovie = sRNum + ".avi";
            }
            else if (File.Exists(sRNum + ".mp4"))
	        {
		        sMovie = sRNum + ".mp4";
            }
            else if (File.Exists(sRNum + ".mov"))
	        {
		        sMovie = sRNum + ".mov";
            }
            else if (File.Exists(sRNum + ".jpg"))
	        {
		        sPicture = sRNum + ".jpg";
            }
            else if (File.Exists(sRNum + ".bmp"))
	        {
		        sPicture = sRNum + ".bmp";
            }
            else if (File.Exists(sRNum + ".dib"))
	        {
		        sPicture = sRNum + ".dib";
            }
            else if (File.Exists(sRNum + ".png"))
	        {
		        sPicture = sRNum + ".png";
            }
            else if (File.Exists(sRNum + ".gif"))
	        {
		        sPicture = sRNum + ".gif";
            }
            else if (File.Exists(sRNum + ".wav"))
	        {
		        sSound = sRNum + ".wav";
            }
            else if (File.Exists(sRNum + ".mp3"))
	        {
		        sSound = sRNum + ".mp3";
	        }
        }

        /// <summary>
        /// True only for points strictly inside r; a point on an edge, such as X equal to r.Right,
        /// gives false.
        /// </summary>
        static internal bool IsInMMLinkRect(CGPoint pt, CGRect r)
        {
            bool rtn = false;

            if (pt.X > r.Left && pt.X < r.Right && pt.Y > r.Top && pt.Y < r.Bottom)
                rtn = true;

            return rtn;
        }



    }

}
