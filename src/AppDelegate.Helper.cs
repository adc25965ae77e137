/*
 * Keeps the main window's rubric slider (sl1) in step with a chosen rubric, walks a five-level
 * node hierarchy to a given path, copies highlighted rubrics into the user repertory stored as
 * book 38, and rebuilds a SQLite word index over the note files. All of it works through static
 * state in ModDeclare: the main window's lRubric array and slider, the hierarchy root aHD, the
 * clip forms and the document and library paths. CheckMatch first steps the slider by lOrdRef and
 * then falls back to a text match. FindRubricinHierarch resolves each level with ALSearch and
 * ALPartSearch and leaves a DrillDown in rhv.ddTag for later calls. ShowMyRepertory either opens
 * the repertory dialog for one highlighted rubric or appends many through SaveMyRepRubric and
 * rewrites the 38 data files; ReIndexMyNotes replaces MyNotes.db and falls back to the previous
 * copy on any exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Nevron.Nov.Text;
using Nevron.Nov.Text.Formats;
using Nevron.Nov.Graphics;
using Nevron.Nov.Presentation;
using Nevron.Nov.Layout;
using Nevron.Nov.Dom;
using Nevron.Nov.UI;
using Nevron.Nov.Chart;
using System.Runtime.InteropServices;
using AppKit;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace GalroVex
{
    public static partial class ModMain2
    {
        /// <summary>
        /// Walks sl1 from its current slot through lRubric: downward while the entry's lOrdRef is
        /// greater than sm's, upward while it is less. The walk stops at the first entry that is no
        /// longer on the wrong side, even if it is not equal. For example, with the slider at 10,
        /// entry 10 at 500, entry 9 at 470 and sm at 480, the slider stops at 9. If the landed
        /// entry's text differs, a scan from 0 looks for a text match. If that scan also fails, the
        /// slider keeps the walk's result.
        /// </summary>
        internal static void CheckMatch(Rubric sm)
        {
            // index ends up as the slot whose text is checked below, whichever branch ran.
            int index = 0;

            if (ModDeclare.mainWindowController.Window.lRubric[ModDeclare.mainWindowController.Window.sl1.IntValue].lOrdRef.CompareTo(sm.lOrdRef) > 0)
            {
                // Starts one below the current slot, clamped to 0 when the slider is already at
                // the first entry.
                index = ModDeclare.mainWindowController.Window.sl1.IntValue - 1;
                if (index < 0)
                    index = 0;

				while (index > -1 && ModDeclare.mainWindowController.Window.lRubric[index].lOrdRef.CompareTo(sm.lOrdRef) > 0)
				{
					index--;
					// The walk passed the first entry without reaching an lOrdRef at or below
					// sm's, so the slider goes back to where it started.
					if (index < 0)
					{
						index = ModDeclare.mainWindowController.Window.sl1.IntValue;
						break;
					}
				}
                ModDeclare.mainWindowController.Window.sl1.IntValue = index;
            }
            else if (ModDeclare.mainWindowController.Window.lRubric[ModDeclare.mainWindowController.Window.sl1.IntValue].lOrdRef.CompareTo(sm.lOrdRef) < 0)
            {
                // Starts one above the current slot, raised to the slider's MinValue if needed.
                index = ModDeclare.mainWindowController.Window.sl1.IntValue + 1;
                if (index < ModDeclare.mainWindowController.Window.sl1.MinValue)
                    index = ModDeclare.mainWindowController.Window.sl1.MinValue;
                // Reaching MaxValue ends the loop with index left at MaxValue. Passing the array's
                // last index instead puts the slider back where it started.
                while (index < ModDeclare.mainWindowController.Window.sl1.MaxValue && ModDeclare.mainWindowController.Window.lRubric[index].lOrdRef.CompareTo(sm.lOrdRef) < 0)
                {
					index++;
					if (index > ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0))
					{
						index = ModDeclare.mainWindowController.Window.sl1.IntValue;
						break;
					}
                }
                ModDeclare.mainWindowController.Window.sl1.IntValue = index;
            }
            else
            {
                // lOrdRef already equal, so the slider stays where it is.
                index = ModDeclare.mainWindowController.Window.sl1.IntValue;
            }

            // Texts are compared without case and with every semicolon and comma removed, so
            // "Head, pain" equals "head pain".
            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[index].sRubric.Replace(";", "").Replace(",", ""), sm.sRubric.Replace(";", "").Replace(",", ""), true) != 0)
            {
                // First text match from the top wins; the search ignores how close the entry is by
                // lOrdRef.
                for (index = 0; index <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); index++)
                {
                    if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[index].sRubric.Replace(";", "").Replace(",", ""), sm.sRubric.Replace(";", "").Replace(",", ""), true) == 0)
                    {
                        ModDeclare.mainWindowController.Window.sl1.IntValue = index;
                        break;
                    }
                }
            }
            // Runs on every path, after sl1.IntValue has its final value.
            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();

        }

        /// <summary>
        /// Same steps as the Rubric overload, reading lOrdRef and sRubric from a CBRubric; any
        /// change to one should be made to both.
        /// </summary>
        internal static void CheckMatch(CBRubric sm)
        {
            int index = 0;

            if (ModDeclare.mainWindowController.Window.lRubric[ModDeclare.mainWindowController.Window.sl1.IntValue].lOrdRef.CompareTo(sm.lOrdRef) > 0)
            {
                index = ModDeclare.mainWindowController.Window.sl1.IntValue - 1;
                if (index < 0)
                    index = 0;

				while (index > -1 && ModDeclare.mainWindowController.Window.lRubric[index].lOrdRef.CompareTo(sm.lOrdRef) > 0)
				{
					index--;
					if (index < 0)
					{
						index = ModDeclare.mainWindowController.Window.sl1.IntValue;
						break;
					}
				}
                ModDeclare.mainWindowController.Window.sl1.IntValue = index;
            }
            else if (ModDeclare.mainWindowController.Window.lRubric[ModDeclare.mainWindowController.Window.sl1.IntValue].lOrdRef.CompareTo(sm.lOrdRef) < 0)
            {
                index = ModDeclare.mainWindowController.Window.sl1.IntValue + 1;
                if (index < ModDeclare.mainWindowController.Window.sl1.MinValue)
                    index = ModDeclare.mainWindowController.Window.sl1.MinValue;
                while (index < ModDeclare.mainWindowController.Window.sl1.MaxValue && ModDeclare.mainWindowController.Window.lRubric[index].lOrdRef.CompareTo(sm.lOrdRef) < 0)
                {
					index++;
					if (index > ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0))
					{
						index = ModDeclare.mainWindowController.Window.sl1.IntValue;
						break;
					}
                }
                ModDeclare.mainWindowController.Window.sl1.IntValue = index;
            }
            else
            {
                index = ModDeclare.mainWindowController.Window.sl1.IntValue;
            }

            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[index].sRubric.Replace(";", "").Replace(",", ""), sm.sRubric.Replace(";", "").Replace(",", ""), true) != 0)
            {
                for (index = 0; index <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); index++)
                {
                    if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[index].sRubric.Replace(";", "").Replace(",", ""), sm.sRubric.Replace(";", "").Replace(",", ""), true) == 0)
                    {
                        ModDeclare.mainWindowController.Window.sl1.IntValue = index;
                        break;
                    }
                }
            }
            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
        }
		/// <summary>
		/// Resolves up to five levels of sNode against the hierarchy. For each level it records the
		/// matched index in drilldown.nHier and the text in drilldown.sNode. It then sizes and
		/// positions the slider for the last level matched, copies every sNode entry and stores the
		/// DrillDown in rhv.ddTag. sNode must hold at least five entries unless an earlier one is
		/// empty, and drilldown.sNode must be at least as long as sNode.
		/// </summary>
		internal static void FindRubricinHierarch(string[] sNode, string strRubric)
		{
			// A fresh DrillDown is used only when none is stored; otherwise the stored one is
			// updated, so nHier values for levels not reached this time keep their earlier values.
			DrillDown drilldown = new DrillDown();
			int j = 0;
			int lIdx = 0;
			int plIdx = 0;
			List<HierData> aNHD = new List<HierData>();

			if (ModDeclare.mainWindowController.Window.rhv.ddTag == null)
				drilldown.Initialize();
			else
				drilldown = (DrillDown)ModDeclare.mainWindowController.Window.rhv.ddTag;

			for (j = 0; j <= 4; j++)
			{
				// An empty entry ends the descent; j then counts the levels already resolved.
				if (sNode[j].Length <= 0)
					break;
				aNHD = new List<HierData>();
				// Each deeper level's list is the aSubNode of the node picked at every level
				// above, through nHier values set in earlier iterations, so levels must resolve in
				// order.
				if (j == 0)
					aNHD = ModDeclare.aHD;
				else if (j == 1)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode;
				else if (j == 2)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode;
				else if (j == 3)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode[drilldown.nHier[2]].aSubNode;
				else if (j == 4)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode[drilldown.nHier[2]].aSubNode[drilldown.nHier[3]].aSubNode;
				// First try: exact, case-insensitive match of this level's text on sNode1 or
				// sDisplay.
				lIdx = ALSearch(aNHD, sNode[j]);
				if (lIdx >= 0)
				{
					plIdx = lIdx;
					drilldown.nHier[j] = lIdx;
					drilldown.sNode[j] = sNode[j];
				}
				else
				{
					// Second try uses the whole rubric text, but sNode still records this level's
					// own text, not strRubric.
					lIdx = ALSearch(aNHD, strRubric);
					if (lIdx >= 0)
					{
						plIdx = lIdx;
						drilldown.nHier[j] = lIdx;
						drilldown.sNode[j] = sNode[j];
					}
					else
					{
						// Last try is a prefix match on the text before the first space: for "Head
						// pain", "Head" matches a node "Headache". If that fails the descent stops
						// at this level.
						lIdx = ALPartSearch(aNHD, sNode[j].Split(" ".ToCharArray())[0], 0);
						if (lIdx < 0)
							break;
						plIdx = lIdx;
						drilldown.nHier[j] = lIdx;
						drilldown.sNode[j] = sNode[j];
					}
				}
			}

			// After the loop, aNHD is reset to the list of the last matched level. If levels 0–2
			// matched and sNode[3] is empty, j is 3 and aNHD becomes the level-2 list. With j of 0,
			// aNHD keeps the level-0 list from the loop.
			if (j > 0)
			{
				if (j - 1 == 0)
					aNHD = ModDeclare.aHD;
				else if (j - 1 == 1)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode;
				else if (j - 1 == 2)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode;
				else if (j - 1 == 3)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode[drilldown.nHier[2]].aSubNode;
				else if (j - 1 == 4)
					aNHD = ModDeclare.aHD[drilldown.nHier[0]].aSubNode[drilldown.nHier[1]].aSubNode[drilldown.nHier[2]].aSubNode[drilldown.nHier[3]].aSubNode;
			}

			// The slider range becomes the size of the list for the deepest level reached.
			ModDeclare.mainWindowController.Window.sl1.MaxValue = aNHD.Count;
			// nNode is the deepest resolved level: j of 3 gives 2, and j of 0 is clamped to 0.
			drilldown.nNode = j - 1;
			if (drilldown.nNode < 0)
				drilldown.nNode = 0;
			// plIdx is the index from the last successful match, or 0 if no level matched.
			drilldown.nTopMkr = plIdx;
			// plIdx came from a list no longer than aNHD, so it normally falls inside the new
			// range.
			if (plIdx <= ModDeclare.mainWindowController.Window.sl1.MaxValue)
				ModDeclare.mainWindowController.Window.sl1.IntValue = plIdx;
			else
				ModDeclare.mainWindowController.Window.sl1.IntValue = 0;
			drilldown.nNode = j - 1;
			if (drilldown.nNode < 0)
				drilldown.nNode = 0;
			drilldown.nTopMkr = plIdx;

			// Copies every supplied entry, including levels that did not match, so the stored path
			// reflects the request as given.
			for (j = 0; j <= sNode.GetUpperBound(0); j++)
				drilldown.sNode[j] = sNode[j];

			// Stored on the view, so the next call starts from this DrillDown rather than a new
			// one.
			ModDeclare.mainWindowController.Window.rhv.ddTag = drilldown;
		}
		/// <summary>
		/// Linear, case-insensitive exact search on sNode1, then sDisplay, for each entry; returns
		/// the first index where either matches, or -1 when nothing matches or the list is empty.
		/// </summary>
		private static int ALSearch(List<HierData> AL, string stext)
		{
			int i = 0;

			for (i = 0; i < AL.Count; i++)
			{
				if (string.Compare(AL[i].sNode1, stext, true) == 0)
					return i;
				if (string.Compare(AL[i].sDisplay, stext, true) == 0)
					return i;
			}

			return -1;
		}
		/// <summary>
		/// Case-insensitive prefix search starting at nStart. sDisplay is only checked when sNode1
		/// is at least as long as stext. For example, stext "hea" matches sNode1 "Headache". An
		/// empty stext matches the entry at nStart.
		/// </summary>
		internal static int ALPartSearch(List<HierData> AL, string stext, int nStart = 0)
		{
			int i = 0;
			int lStop = AL.Count - 1;

			for (i = nStart; i <= lStop; i++)
			{
				if (AL[i].sNode1.Length >= stext.Length)
				{
					if (string.Compare(AL[i].sNode1.Substring(0, stext.Length), stext, true) == 0)
						return i;
					if (AL[i].sDisplay.Length >= stext.Length && string.Compare(AL[i].sDisplay.Substring(0, stext.Length), stext, true) == 0)
						return i;
				}
			}

			return -1;
		}
        /// <summary>
        /// Event-handler form that runs ShowMyRepertory with clip index 0.
        /// </summary>
        internal static void ShowMyRepertory(object sender, System.EventArgs e)
        {
			_ = e.ToString();
			_ = sender.ToString();

            ShowMyRepertory();
        }

        /// <summary>
        /// Copies highlighted rubrics into the user repertory (book 38). The source is a clip form
        /// when that is the key window, or the repertory or search tab of the main window. With one
        /// highlighted rubric the repertory dialog opens modally. With several, after confirmation,
        /// all of them are appended and written out directly. The clip references into book 38 are
        /// then re-pointed to the rewritten entries, and SYZ temp files for the loaded chapter are
        /// removed.
        /// </summary>
        internal static void ShowMyRepertory(int clipindex = 0)
        {
			int i = 0;
			nint iRet = 0;
			bool blEdit = false;
            frmMyRepertoryController frmRepert = new frmMyRepertoryController();
            BookChap bcNode = null;
            int iCount = 0;
            FrmClipController frmClip = null;
            try
            {

                // The user's Data folder must exist before the 38 files are copied or created in
                // it.
                if (!Directory.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar))
                {
                    Directory.CreateDirectory(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar);
                }
                // Seeds the user's rubric file from the library copy when one exists, otherwise
                // creates an empty file. The remedy file below gets the same treatment.
                if (!File.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SYM00038.bin"))
                {
                    if (File.Exists(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SYM00038.bin"))
                    {
                        File.Copy(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SYM00038.bin", ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SYM00038.bin");
                    }
                    else
                    {
                        File.Create(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SYM00038.bin").Dispose();
                    }
                }
                if (!File.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin"))
                {
                    if (File.Exists(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin"))
                    {
                        File.Copy(ModDeclare.sLibPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin", ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin");
                    }
                    else
                    {
                        File.Create(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin").Dispose();
                    }
                }

                // The source is chosen by the runtime type name of the key window. Any other
                // window matches neither branch, leaving iCount at 0.
                NSWindow ns = NSApplication.SharedApplication.KeyWindow;
                if (ns.GetType().ToString() == "GalroVex.frmClip")
                {
                    blEdit = false;

                    frmRepert.sSource = "frmClip";
                    frmRepert.ClipIndex = clipindex;
                    frmRepert.bEdit = false;
                    // Picks the clip controller whose Index equals clipindex.
                    foreach (var kv in ModDeclare.cClipform)
                    {
                        FrmClipController frmClipo = kv.Value;
                        {
                            if (clipindex == frmClipo.Index)
                            {
                                frmClip = frmClipo;
                                // Every highlighted rubric overwrites nIndex and txtRubric, so
                                // with several highlighted the dialog would show the last one.
                                for (i = 0; i < frmClip.aRubric.GetLength(0); i++)
                                {
                                    if (frmClip.aRubric[i].bHighlight)
                                    {
                                        iCount += 1;
                                        frmRepert.Window.nIndex = i;
                                        frmRepert.Window.txtRubric.StringValue = ModMain.MyRepAddBookChap(frmClip.aRubric[i].sRubric, frmClip.aRubric[i]);
                                    }
                                }
                                break;
                            }

                        }

                    }
                    if ((iCount == 0 & blEdit == true))
                    {
                        return;
                    }
                    frmRepert.Window.frmMyRepertory_Load();
                }
                else if (ns.GetType().ToString() == "GalroVex.MainWindow")
                {
                    // iRet is a progress marker: 1 on entering this branch, 2 after the tab check.
                    // The catch appends it to the error text.
                    iRet += 1;
                    BookChapOutlineDataSource boch;
                    // Only tab 1 (dsRep) and tab 5 (dsSrch) are handled. Any other tab returns at
                    // once, and the finally block still closes the form.
                    switch (ModDeclare.nTabCtlIndex)
                    {
                        case 1:
                            boch = ModDeclare.dsRep;
                            break;
                        case 5:
                            boch = ModDeclare.dsSrch;
                            break;
                        default:
                            return;
                    }
                    iRet += 1;

                    if (boch.BookChaps.Count > 0)
                    {

                        // blEdit is true when the selected book node, or its parent, is named My
                        // repertory, in either the localized or the English form.
                        bcNode = (BookChap)ModDeclare.mainWindowController.Window.vwBookView.ItemAtRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);

                        if (bcNode.bcParent == null)
                        {
                            blEdit = string.Compare(bcNode.Name, ModLocal.GetLocalString("My repertory"), true) == 0 || string.Compare(bcNode.Name, "My repertory", true) == 0;

                        }
                        else
                        {
                            blEdit = string.Compare(bcNode.bcParent.Name, ModLocal.GetLocalString("My repertory"), true) == 0 || string.Compare(bcNode.bcParent.Name, "My repertory", true) == 0;
                        }
                    }
                    else
                    {
                        blEdit = false;
                    }
                    frmRepert.bEdit = blEdit;
                    frmRepert.Window.nIndex = -1;
                    frmRepert.Window.txtRubric.StringValue = "";

                    switch (ModDeclare.nTabCtlIndex)
                    {
                        case 1:

                            // Tab 1 reads the main window's lRubric, skipping null slots; tab 5
                            // reads the search results in SrchSymp.
                            for (i = 0; i < ModDeclare.mainWindowController.Window.lRubric.GetLength(0); i++)
                            {
                                if (ModDeclare.mainWindowController.Window.lRubric[i] != null && ModDeclare.mainWindowController.Window.lRubric[i].bHighlight)
                                {
                                    iCount += 1;
                                    frmRepert.Window.nIndex = i;
                                    frmRepert.Window.txtRubric.StringValue = ModMain.MyRepAddBookChap(ModDeclare.mainWindowController.Window.lRubric[i].sRubric, ModDeclare.mainWindowController.Window.lRubric[i]);
                                }
                            }
                            // With nothing highlighted while editing My repertory, the dialog
                            // opens with no rubric and nIndex of -1.
                            if (iCount == 0 && blEdit == true)
                            {
                                frmRepert.Window.nIndex = -1;
                                frmRepert.Window.txtRubric.StringValue = "";
                            }
                            break;
                        case 5:

                            for (i = 0; i <= ModDeclare.SrchSymp.GetUpperBound(0); i++)
                            {
                                if (ModDeclare.SrchSymp[i].bHighlight)
                                {
                                    iCount += 1;
                                    frmRepert.Window.nIndex = i;
                                    frmRepert.Window.txtRubric.StringValue = ModMain.MyRepAddBookChap(ModDeclare.SrchSymp[i].sRubric, ModDeclare.SrchSymp[i]);
                                }
                            }
                            if (iCount == 0 && blEdit == true)
                            {
                                frmRepert.Window.nIndex = -1;
                                frmRepert.Window.txtRubric.StringValue = "";
                            }
                            break;
                    }
                    frmRepert.Window.frmMyRepertory_Load();

                }


                // 0 highlighted shows a message. 1 opens the dialog modally and reloads the book
                // view. More than 1 asks first, and only OK (1000) from AskMessage proceeds.
                if (iCount == 0)
                {
                    ModMain.ShowMessage(ModLocal.GetLocalString("No rubric selected."));
                }
                else if (iCount == 1)
                {
                    // Blocks until the dialog ends, then reloads the book outline so a newly added
                    // rubric appears.
                    NSApplication.SharedApplication.RunModalForWindow(frmRepert.Window);
                    ModDeclare.mainWindowController.Window.LoadOVData(ModDeclare.mainWindowController.Window.vwBookView);

                }
                else if (ModMain.AskMessage(ModLocal.GetLocalString("You have highlighted several rubrics. Do you really want to copy all of them to My Repertory?"), "") == (int)NSAlertButtonReturn.First)
                {
                    // Bulk path: loads the existing book 38 rubrics and remedies, appends each
                    // highlighted rubric through SaveMyRepRubric, then writes both arrays back.
                    Rubric[] iSymptom = null;
                    Remedy[] iRemedy = null;
                    iSymptom = new Rubric[1];
                    iRemedy = new Remedy[1];

                    ModMain.RepReader(38, ref iSymptom);
                    // An empty read is replaced by a one-slot array, because SaveMyRepRubric grows
                    // the array from its upper bound.
                    if (iSymptom.Length == 0) iSymptom = new Rubric[1];
                    // Remedies are read only if the remedy file exists; otherwise the one-slot
                    // array from above is kept.
                    if (File.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "SDL00038.bin"))
                    {
                        ModMain.RemReader(38, ref iRemedy, true);
                    }

                    if (ns.GetType().ToString() == "GalroVex.frmClip")
                    {
                        blEdit = false;
                        frmRepert.sSource = "frmClip";
                        frmRepert.ClipIndex = clipindex;
                        frmRepert.bEdit = false;
                        if (frmClip != null)
                        {
                            for (i = 0; i < frmClip.aRubric.GetLength(0); i++)
                            {
                                if (frmClip.aRubric[i].bHighlight)
                                {
                                    SaveMyRepRubric(frmClip.aRubric[i], ref iSymptom, ref iRemedy);
                                }
                            }
                        }

                    }
                    else if (ns.GetType().ToString() == "GalroVex.MainWindow")
                    {
                        switch (ModDeclare.nTabCtlIndex)
                        {
                            case 1:
                                for (i = 0; i < ModDeclare.mainWindowController.Window.lRubric.GetLength(0); i++)
                                {
                                    if (ModDeclare.mainWindowController.Window.lRubric[i] != null && ModDeclare.mainWindowController.Window.lRubric[i].bHighlight)
                                    {
                                        SaveMyRepRubric(ModDeclare.mainWindowController.Window.lRubric[i], ref iSymptom, ref iRemedy);
                                    }
                                }

                                break;
                            case 5:
                                for (i = 0; i <= ModDeclare.SrchSymp.GetUpperBound(0); i++)
                                {
                                    if (ModDeclare.SrchSymp[i].bHighlight)
                                    {
                                        SaveMyRepRubric(ModDeclare.SrchSymp[i], ref iSymptom, ref iRemedy);
                                    }
                                }
                                break;
                        }
                    }

                    // Clip references whose lOrdRef lies in book 38 (lOrdRef / 1000000 is 38, as
                    // for 38000125) are captured with their current text. Matching on text lets
                    // them be found again after the rewrite below changes the entries.
                    List<Rubric> dicRub = new List<Rubric>();
                    Rubric rubric = new Rubric();
                    int j = 0;
                    int iIdx2 = 0;
                    if (ModDeclare.anRubrictoClip.Count > 0)
                    {
                        for (i = 0; i < ModDeclare.anRubrictoClip.Count; i++)
                        {
                            if ((ModDeclare.anRubrictoClip[i].lOrdRef / 1000000L) == 38)
                            {
                                for (j = 0; j <= iSymptom.GetUpperBound(0); j++)
                                {
                                    if (iSymptom[j].lOrdRef == ModDeclare.anRubrictoClip[i].lOrdRef && iSymptom[j].lOrdRefAdd == ModDeclare.anRubrictoClip[i].lOrdRefAdd)
                                    {
                                        rubric = new Rubric();
                                        rubric.lOrdRef = ModDeclare.anRubrictoClip[i].lOrdRef;
                                        rubric.lOrdRefAdd = ModDeclare.anRubrictoClip[i].lOrdRefAdd;
                                        rubric.sRubric = iSymptom[j].sRubric;
                                        dicRub.Add(rubric);
                                    }
                                }
                            }
                        }
                    }

                    // MoveToEndRub2 runs before writing, and the file is then re-read. Because of
                    // this, each captured reference is mapped to the entry with the same text in
                    // the stored order.
                    ModSort.MoveToEndRub2(iSymptom, 1);
                    ModMain.Write38Data(38, iSymptom);
                    ModMain.Write38Rem(38, iRemedy);
                    if (dicRub.Count > 0)
                    {
                        ModMain.RepReader(38, ref iSymptom);
                        for (i = 0; i < ModDeclare.anRubrictoClip.Count; i++)
                        {
                            if ((ModDeclare.anRubrictoClip[i].lOrdRef / 1000000L) == 38)
                            {
                                for (iIdx2 = 0; iIdx2 < dicRub.Count; iIdx2++)
                                {
                                    // Finds the captured entry with the reference's old lOrdRef
                                    // and lOrdRefAdd. Finishing the loop without a match leaves
                                    // iIdx2 equal to dicRub.Count.
                                    if ((ModDeclare.anRubrictoClip[i].lOrdRef == dicRub[iIdx2].lOrdRef) && (dicRub[iIdx2].lOrdRefAdd == ModDeclare.anRubrictoClip[i].lOrdRefAdd))
                                    {
                                        break;
                                    }
                                }
                                if (iIdx2 > -1 && iIdx2 < dicRub.Count)
                                {
                                    for (j = 0; j <= iSymptom.GetUpperBound(0); j++)
                                    {
                                        // If several rubrics share the text, the last one in the
                                        // file wins.
                                        if (iSymptom[j].sRubric == dicRub[iIdx2].sRubric)
                                        {
                                            ModDeclare.anRubrictoClip[i].lOrdRef = iSymptom[j].lOrdRef;
                                            ModDeclare.anRubrictoClip[i].lOrdRefAdd = iSymptom[j].lOrdRefAdd;
                                        }
                                    }
                                }
                                else
                                {
                                    // A book 38 reference with no captured entry gets an lOrdRef
                                    // of 0.
                                    ModDeclare.anRubrictoClip[i].lOrdRef = 0;
                                }
                            }
                        }
                    }
                }

                // When the source was the My repertory node, its chapter is reloaded so the
                // display shows the changes.
                if (blEdit == true)
                {
                    ModMain.LoadDisplay(bcNode.ChapCode, ModDeclare.mainWindowController.Window);
                }

                // remove My Repertory temp files
                String[] myrepfiles = Directory.GetFiles(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar, "SYZ" + ModDeclare.nLoadedChapter.ToString("00000") + ".*");
                // The pattern pads nLoadedChapter to five digits, so chapter 38 matches SYZ00038
                // with any extension.
                for (i = 0; i <= myrepfiles.GetUpperBound(0); i++)
                {
                    System.IO.File.Delete(myrepfiles[i]);
                }

            }
            catch (Exception e)
            {
                // The message carries the iRet progress marker to show how far the main-window
                // branch got.
                string sErr = e.Message + " " + iRet.ToString();
                ModMain.ShowMessage(sErr);
            }
            finally
            {
                // Runs on every exit, including the early returns, so the dialog form is always
                // closed and disposed.
                frmRepert.Close();
				frmRepert.Dispose();
            }
        }
        /// <summary>
        /// Appends one rubric to MyRepSymptom and its remedies to the end of MyRepRemedy; a rubric
        /// with empty text adds nothing. The new entry's text goes through MyRepAddBookChap.
        /// iNumRem is eight times the number of remedies already present (12 existing remedies give
        /// 96). lCrossRef is the number of remedies this rubric brings.
        /// </summary>
        private static void SaveMyRepRubric(Rubric sRubric, ref Rubric[] MyRepSymptom, ref Remedy[] MyRepRemedy)
        {
            int j = 0;
            int iNewRub = 0;
            if (sRubric.sRubric.Length > 0)
            {
                // add to My Repert
                if (sRubric.sRubric.Length > 200)
                    sRubric.sRubric = sRubric.sRubric.Substring(0, 100);
                // Upper bound + 2 equals Length + 1, so the array grows by exactly one slot.
                Array.Resize(ref MyRepSymptom, MyRepSymptom.GetUpperBound(0) + 2);
                MyRepSymptom[MyRepSymptom.GetUpperBound(0)]?.Initialize();
				iNewRub = MyRepSymptom.GetUpperBound(0);
                MyRepSymptom[iNewRub] = new Rubric(sRubric) { sRubric = ModMain.MyRepAddBookChap(sRubric.sRubric, sRubric), iNumRem = (MyRepRemedy.GetUpperBound(0) + 1) * 8, lCrossRef = sRubric.oRem.Count };
                // Remedies are appended in the rubric's order, right after those counted for
                // iNumRem, so the two values together locate this rubric's remedies.
                for (j = 0; j < sRubric.oRem.Count; j++)
                {
                    Array.Resize(ref MyRepRemedy, MyRepRemedy.GetUpperBound(0) + 2);
                    MyRepRemedy[MyRepRemedy.GetUpperBound(0)] = sRubric.oRem[j];
                }
            }
        }
        /// <summary>
        /// Rebuilds the Index/MyNotes.db word index over every file under My Notes. An open edited
        /// note is saved first, and the current database is moved to MyNotes.old.db. Fresh tables
        /// are then filled with one batch insert each for words and occurrences. Any exception puts
        /// the old database back.
        /// </summary>
        internal static void ReIndexMyNotes(object sender, System.EventArgs e)
        {
			try
			{
				e.ToString();
				sender.ToString();
			}
			catch { }

			// The editor mmdv1 is saved to MyFile in RTF only when a file is open and bRTBEdit
			// marks it as edited.
			NTextFormat obj = new NRtfTextFormat();
            if (ModDeclare.MyFile != null && ModDeclare.MyFile.Length > 0 && ModDeclare.bRTBEdit == true)
            {

                try
                {
                    ModDeclare.mainWindowController.Window.mmdv1.SaveToFile(ModDeclare.MyFile, obj);
                }
                catch
                {
                    ModDeclare.mainWindowController.Window.mmdv1.SaveToFile(ModDeclare.MyFile, obj);
                }
                ModDeclare.bRTBEdit = true;
            }
            String sPath = ModDeclare.sDocPath + "Index" + Path.DirectorySeparatorChar;
            StringBuilder sRubOccins = new StringBuilder();
            StringBuilder sRubins = new StringBuilder();
            try
            {
                if (!Directory.Exists(sPath))
                {
                    Directory.CreateDirectory(sPath);
                }
                // Only one backup is kept: an older MyNotes.old.db is deleted before the current
                // database takes its name.
                if (File.Exists(sPath + "MyNotes.db"))
                {
                    if (File.Exists(sPath + "MyNotes.old.db"))
                        File.Delete(sPath + "MyNotes.old.db");
                    File.Move(sPath + "MyNotes.db", sPath + "MyNotes.old.db");
                }

                // words gives each distinct word an id in offset. occ holds one row per occurrence
                // with the word id and book number. userbooks maps each book number to its file
                // name and folder.
                SqliteConnection.CreateFile(sPath + "MyNotes.db");
                var con = new SqliteConnection("Data source=" + sPath + "MyNotes.db;Version=3;");
                con.Open();
                var cmd = new SqliteCommand("create table occ(wordoffset integer, book integer)", con);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("create table userbooks(filename varchar(200), folder varchar(200), book integer)", con);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("create table words(offset integer primary key, word varchar(200))", con);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("create index ix_occ_offset on occ(wordoffset)", con);
                cmd.ExecuteNonQuery();
                cmd = new SqliteCommand("create index ix_words_word on words(word)", con);
                cmd.ExecuteNonQuery();

                // Maps each lowercased word to its id, handed out from 0 in first-seen order
                // across all files.
                Dictionary<string, int> Words = new Dictionary<string, int>();

                NSTextView txt = new NSTextView();

                int iCount = 0;
                int iWdNo = 0;
                // Every file is read, however deep. iCount is the book number: it rises for every
                // file, but userbooks gets a row only for files that yield tokens, so numbers can
                // skip.
                foreach (var file in Directory.GetFiles(ModDeclare.sDocPath + "My Notes" + Path.DirectorySeparatorChar, "*.*", SearchOption.AllDirectories))
                {
                    // Folder relative to My Notes with separators removed: a file in My Notes/A/B
                    // gets folder "AB".
                    string sDir = Path.GetDirectoryName(file).Replace(ModDeclare.sDocPath + "My Notes", "");
                    if (sDir.Contains(Path.DirectorySeparatorChar))
                        sDir = sDir.Replace(Path.DirectorySeparatorChar.ToString(), "");
                    // Loads the file as RTFD into an off-screen text view so its plain text can be
                    // read from TextStorage.
                    txt.FromRtfdFile(file);

                    String[] strArray1 = ((Foundation.NSAttributedString)txt.TextStorage).Value.Split(new string[] { Environment.NewLine, "line", "\r", "\n", "\tab", "\r\n", "\\u", " ", ",", ".", ";", ":", "\\", "/", "(", ")", "'", "\t", "-", "+", "\"", "#", "?", "<", ">", "!", "@", "&" }, StringSplitOptions.RemoveEmptyEntries);

                    if (strArray1.Length > 0)
                    {
                        cmd = new SqliteCommand("insert into userbooks (filename, folder, book) values(@filename, @folder, @book)", con);
                        cmd.Parameters.AddWithValue("@filename", Path.GetFileNameWithoutExtension(file));
                        cmd.Parameters.AddWithValue("@folder", sDir);
                        cmd.Parameters.AddWithValue("@book", iCount);
                        cmd.ExecuteNonQuery();

                        for (int i = 0; i < strArray1.Length; i++)
                        {
                            // Keeps only the text before the first apostrophe, so "doctor's"
                            // becomes "doctor".
                            if (strArray1[i].Contains("'"))
                            {
                                strArray1[i] = strArray1[i].Substring(0, strArray1[i].IndexOf("'", 0));
                            }
                            strArray1[i] = strArray1[i].ToLowerInvariant();

                            // Only tokens of three or more characters are indexed.
                            if (strArray1[i].Length > 2)
                            {
                                if (Words.ContainsKey(strArray1[i]))
                                {
                                    Words.TryGetValue(strArray1[i], out iWdNo);
                                }
                                else
                                {
                                    // A new id equals the dictionary's size before adding, so ids
                                    // run 0, 1, 2, and so on.
                                    iWdNo = Words.Count;
                                    Words.Add(strArray1[i], iWdNo);
                                    if (sRubins.Length > 0)
                                        sRubins.Append(", ");
                                    StringBuilder sWdValin = new StringBuilder();
                                    // The stored word goes through CleanWord, but the dictionary
                                    // key stays the uncleaned token.
                                    sWdValin.Append(CleanWord(strArray1[i]));
                                    sRubins.Append("('" + sWdValin.ToString() + "'" + ", " + iWdNo.ToString() + ")");
                                }

                                if (sRubOccins.Length > 0)
                                    sRubOccins.Append(", ");
                                // One occurrence row is added for every appearance, so repeated
                                // words in a file add repeated rows.
                                sRubOccins.Append("(" + iWdNo + ", " + iCount.ToString() + ")");
                            }
                        }
                    }
                    iCount += 1;
                }
                // do batch insert
                iCount = new SqliteCommand("insert into words (word, offset) values" + sRubins.ToString(), con).ExecuteNonQuery();
                // Both statements take the whole VALUES list built above. If no file produced a
                // qualifying word, the list is empty, the insert throws, and the catch restores
                // the previous database.
                iCount = new SqliteCommand("insert into occ (wordoffset, book) values" + sRubOccins.ToString(), con).ExecuteNonQuery();
                con.Close();
                ModMain.ShowMessage(ModLocal.GetLocalString("Reindexing complete"));
            }
            catch (Exception ex)
            {
                _ = ex.Message;
                // Any failure discards the new database and moves the backup back to MyNotes.db.
                if (File.Exists(sPath + "MyNotes.old.db"))
                {
                    if (File.Exists(sPath + "MyNotes.db"))
                        File.Delete(sPath + "MyNotes.db");
                    File.Move(sPath + "MyNotes.old.db", sPath + "MyNotes.db");
                }
            }
            // The edited flag is cleared whether indexing succeeded or not.
            ModDeclare.bRTBEdit = false;
        }

        /// <summary>
        /// Turns apostrophes into spaces, trims, and then keeps characters from the start only
        /// while each is in ModDeclare.ValidChars. Everything from the first other character onward
        /// is dropped: if ValidChars held letters but no digits, "abc1d" would give "abc". The
        /// result can be empty.
        /// </summary>
        internal static string CleanWord(String sWd)
        {
            StringBuilder sWdVal = new StringBuilder();
            sWd = sWd.Replace('\'', ' ').Trim();

            for (int i = 0; i < sWd.Length; i++)
            {
                if (!ModDeclare.ValidChars.Contains(sWd.Substring(i, 1)))
                {
                    break;
                }
                sWdVal.Append(sWd.Substring(i, 1));

            }
            return sWdVal.ToString();
        }
    }


}
