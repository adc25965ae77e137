/*
 * Draws a right-aligned list of chart rubrics held in the window controller's aRubric array, and
 * turns mouse and key input on that list into selection, deletion, dragging, context menus and
 * cross-reference lookups. DrawRect is the hub: each pass rebuilds the hit rectangles in l and the
 * cross-reference icon positions in wc.asRepList. MouseDown, MouseUp and MouseMoved test clicks
 * only against what the last pass drew. Highlighting lives in each CBRubric's bHighlight flag,
 * which MouseUp sets and KeyDown, MouseDragged and the draw pass read. Scrolling is driven by the
 * window's slider sl1, whose value is zero or negative and whose negation is the index of the
 * first drawn rubric.
 */
namespace GalroVex
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using AppKit;
    using CoreGraphics;
    using Foundation;
    using Mono.Data.Sqlite;

    public class RCRubricView : NSView, INSDraggingSource
    {
        /// <summary>
        /// Hit rectangles of the rows drawn in the last DrawRect, cleared at the start of each
        /// pass; each entry pairs a rectangle with that rubric's index in aRubric.
        /// </summary>
        private readonly List<RubricRect> l = new();
        /// <summary>
        /// A 24-point strip at the view's origin that shows "Book, Chapter" of the rubric MouseUp
        /// has just highlighted, and is otherwise empty.
        /// </summary>
        private NSTextField TextField;

        public RCRubricView()
        {
        }

        /// <summary>
        /// Only this constructor registers the filename drag type and builds TextField; the
        /// width-sizable mask keeps the strip as wide as the view on resize.
        /// </summary>
        public RCRubricView(CGRect rect) : base(rect)
        {
            this.RegisterForDraggedTypes(new string[] { "NSFilenamesPboardType" });
            this.TextField = new NSTextField(new CGRect(0, 0, this.Frame.Width, 24))
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable,
                Bordered = false,
                Editable = false,
            };
            this.AddSubview(this.TextField);
        }

        public override bool AcceptsFirstResponder() => true;

        public override bool AcceptsFirstMouse(NSEvent theEvent) => true;

        /// <summary>
        /// Modifiers are tested in the order Command, Option, Control, so a press holding several
        /// of them uses only the first match. Command and Option react only to code 8, Control to
        /// codes 35 and 15, and unmodified codes move the sliders or delete a highlighted rubric.
        /// Whatever branch ran, the view is redrawn and Sliderchanged is called with sl1, so the
        /// chart is recomputed after every key press, even an unhandled one.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            FrmRepChart frm = (FrmRepChart)this.Window;

            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                if (theEvent.KeyCode == 8)
                {
                    frm.CopyRCToCB();
                }
            }
            else if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask))
            {
                if (theEvent.KeyCode == 8 )
                {
                    ModMain2.OpenRxComp(new(), new());
                }
            }
            else if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
            {
                switch (theEvent.KeyCode)
                {
                    case 35:
                        frm.ShowPrint(new(), new());
                        break;
                    case 15:
                        RepChartRxSearchController rxC = new() { Window = { owner = frm } };
                        rxC.ShowSheet(frm);
                        break;
                }
            }
            else
            {
                switch (theEvent.KeyCode)
                {
                    // These codes step sl1 by one; because the first drawn row is -sl1.IntValue,
                    // lowering sl1 brings later rubrics into view. Example: with sl1 at -3 the
                    // list starts at rubric 3, and after a decrement it starts at rubric 4.
                    case 125:
                        frm.sl1.IntValue--;
                        break;
                    case 126:
                        frm.sl1.IntValue++;
                        break;
                    // These two codes step sl2 by one.
                    case 123:
                        frm.sl2.IntValue--;
                        break;
                    case 124:
                        frm.sl2.IntValue++;
                        break;
                    // These step sl1 by ten rows at a time in the same direction rules as the
                    // single steps above.
                    case 121:
                        frm.sl1.IntValue -= 10;
                        break;
                    case 116:
                        frm.sl1.IntValue += 10;
                        break;
                    // These jump sl2 straight to its MinValue or MaxValue, cast to int.
                    case 115:
                        frm.sl2.IntValue = (int)frm.sl2.MinValue;
                        break;
                    case 119:
                        frm.sl2.IntValue = (int)frm.sl2.MaxValue;
                        break;
                    // Two codes share the delete path: the first highlighted rubric is found,
                    // recorded for undo, and removed together with every other rubric that shares
                    // its lOrdRef.
                    case 51:
                    case 117:
                        frmRepChartController wc = (frmRepChartController)this.Window.WindowController;
                        List<CBRubric> tmpRubricRem = new();
                        List<CBRubric> NewRubricRem = new();
                        List<FrmRepChart.UndoItem> lUndo = new();
                        FrmRepChart.UndoItem iUndo = default;

                        if (wc.aRubric != null)
                        {
                            try
                            {
                                // The loop stops at the first highlighted rubric, so one undo item
                                // at most is queued per key press. Its nLoc is the negated index,
                                // so a rubric at index 4 is stored with nLoc -4. An exception
                                // while scanning is swallowed and leaves nothing queued.
                                for (int i = 0; i < wc.aRubric.GetLength(0); i++)
                                {
                                    CBRubric rub = wc.aRubric[i];
                                    if (rub.bHighlight)
                                    {
                                        tmpRubricRem.Add(rub);
                                        iUndo.rubric = rub;
                                        iUndo.nLoc = -i;
                                        lUndo.Add(iUndo);
                                        break;
                                    }     
                                }
                            }
                            catch { }                            
                        }

                        if (tmpRubricRem.Count > 0)
                        {
                            // The new array keeps, in their original order, the rubrics whose
                            // lOrdRef differs from the removed one. Example: lOrdRef values A, B,
                            // A, C with the first A highlighted give B, C.
                            foreach (CBRubric cb in tmpRubricRem)
                            {
                                foreach (CBRubric cb1 in wc.aRubric)
                                {
                                    if (cb.lOrdRef != cb1.lOrdRef)
                                    {
                                        NewRubricRem.Add(cb1);
                                    }
                                }
                            }
                            // The undo items go onto the window's OUndo list before aRubric is
                            // replaced; PrepareRCRems(true) then rebuilds the remedy side from the
                            // shortened array.
                            wc.Window.OUndo.AddRange(lUndo);
                            wc.aRubric = NewRubricRem.ToArray();
                            wc.Window.PrepareRCRems(true);
                            this.SetNeedsDisplayInRect(this.Frame);
                            // Clip windows whose Index equals this controller's Index get their
                            // own copy of the new array and redraw both of their views; the main
                            // window's cv view is redrawn as well.
                            foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
                            {

                                if (kv.Value.Index == wc.Index)
                                {
                                    kv.Value.aRubric = NewRubricRem.ToArray();
                                    kv.Value.Window.cv.SetNeedsDisplayInRect(kv.Value.Window.cv.Frame);
                                    kv.Value.Window.cbdv.SetNeedsDisplayInRect(kv.Value.Window.cbdv.Frame);
                                }
                            }

                            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                        }
                        break;
                }
            }
            this.SetNeedsDisplayInRect(this.Frame);
            frm.Sliderchanged(frm.sl1, new());
        }

        /// <summary>
        /// A Command-click on a drawn rubric opens its context menu. Any other click looks for a
        /// cross-reference icon under the pointer and opens the lookup for the first one hit.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask)
            {
                foreach (RubricRect rr in this.l)
                {
                    if (this.IsInRect(theEvent.LocationInWindow, rr.RLocation))
                    {
                        // The menu point is taken in the grandparent view's coordinates, and its Y
                        // is measured down from a base of this view's height plus the vwSettings
                        // pane's height.
                        CGPoint p = this.ConvertPointFromView(theEvent.LocationInWindow, this.Superview.Superview);
                        p.Y = this.Frame.Height + ((FrmRepChart)this.Window).vwSettings.Frame.Height - p.Y;
                        this.OpenMenu(p, rr);
                        return;
                    }
                }
            }
            else
            {
                frmRepChartController wc = (frmRepChartController)this.Window.WindowController;

                // asRepList holds one icon rectangle per drawn row, filled by DrawRect, so only
                // visible rows can be clicked.
                for (int i = 0; i < wc.asRepList.Count; i++)
                {
                    if (this.IsInRect(theEvent.LocationInWindow, wc.asRepList[i].RPosn))
                    {
                        this.GetXRefs(wc.asRepList[i], wc.asRepList[i].NIndex, theEvent.LocationInWindow);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds and shows a modal cross-reference chooser for the rubric at xRef.NIndex, then
        /// applies the user's choice once the window returns. Combine removes the rubric at ax,
        /// substitute swaps it for the chosen cross-reference, a plain selection jumps the main
        /// window to that rubric, and no choice just refreshes the remedy side. Nothing is shown
        /// when ModDeclare.aXRefPtr is empty after GetXRef.
        /// </summary>
        private void GetXRefs(XRefList xRef, int ax, CGPoint pt)
        {
            frmXRefController fxRef = new();
            frmRepChartController wc = (frmRepChartController)this.Window.WindowController;
            int nVal = wc.asRepXRefData[xRef.NIndex].nEntries;
            _ = ModMain.GetXRef(wc.aRubric[xRef.NIndex].lOrdRef, nVal, ref wc.asRepXRefData);
            if (ModDeclare.aXRefPtr.Count > 0)
            {
                ModDeclare.dsXRL = new();
                frmXRef w = fxRef.Window;
                w.Caller = this;
                w.lOrdRef = wc.aRubric[xRef.NIndex].lOrdRef;
                w.sRubric = wc.aRubric[xRef.NIndex].sRubric;
                w.Text = wc.aRubric[xRef.NIndex].sRubric;
                // The book is lOrdRef divided by 100000000, the same quotient ReplaceRubric
                // matches against Book Code; for example, 312345678 gives 3. The cross-reference
                // table is reloaded only when that book differs from nLoadedBook.
                if (wc.aRubric[xRef.NIndex].lOrdRef / 100000000 != ModDeclare.nLoadedBook)
                {
                    ModMain.LoadXRef((int)(wc.aRubric[xRef.NIndex].lOrdRef / 100000000), ref ModDeclare.tXRefData);
                }

                Rubric R;
                Rubric[] aRubrics = Array.Empty<Rubric>();
                int j;
                int i;
                int nCount = -1;

                // For each pointer the table is scanned linearly, and only the first row whose
                // nRefNo matches is used; pointers with no matching row add nothing to dsXRL.
                for (i = 0; i < ModDeclare.aXRefPtr.Count; i++)
                {
                    for (j = 0; j < ModDeclare.tXRefData.Count; j++)
                    {
                        if (ModDeclare.tXRefData[j].nRefNo == ModDeclare.aXRefPtr[i])
                        {
                            // GetRepertory is called with nSymRef + 1, the same offset
                            // ReplaceRubric uses. When the returned text contains "-1" or "1-",
                            // the whole chapter is read through RepReader and the first rubric
                            // whose text contains "overpowering" is used instead. If none does, R
                            // keeps the first result.
                            R = ModMain.GetRepertory(ModDeclare.tXRefData[j].nSymRef + 1, ModDeclare.tXRefData[j].nChapter, true);
                            if (R.sRubric.IndexOf("-1") > -1 | R.sRubric.IndexOf("1-") > -1)
                            {
                                int nChapOld = ModDeclare.nLoadedChapter;
                                ModMain.RepReader(ModDeclare.tXRefData[j].nChapter, ref aRubrics);
                                for (int nTmp = 0; nTmp < aRubrics.GetLength(0); nTmp++)
                                {
                                    if (aRubrics[nTmp].sRubric.Contains("overpowering"))
                                    {
                                        R = aRubrics[nTmp];
                                        break;
                                    }
                                }
                            }
                            nCount++;
                            string sTmp = R.sRubric;
                            // The display name drops everything from the first "(" on, so "Fear
                            // (see Anxiety)" becomes "Fear ". NIndex records the row in tXRefData,
                            // which the substitute and navigation branches later index with.
                            if (sTmp.IndexOf("(") > -1)
                            {
                                sTmp = sTmp[..sTmp.IndexOf("(")];
                            }
                            XRefList xrl = new()
                            {
                                SName = sTmp,
                                NCount = R.lCrossRef,
                                LOrdRef = R.lOrdRef,
                                NIndex = j
                            };
                            ModDeclare.dsXRL.XRL.Add(xrl);
                            break;
                        }
                    }
                }

                w.trv.DataSource = ModDeclare.dsXRL;
                w.trv.Delegate = new XRefTVDelegate(ModDeclare.dsXRL);

                // The chooser opens 30 points right of this view's left edge, at Frame.Top plus
                // the click's Y. If that would push it past the screen height or below zero, the
                // click's Y alone is used.
                int ha = (int)this.Frame.Left + 30;
                int hb = (int)(this.Frame.Top + pt.Y);

                if ((nfloat)hb + w.Frame.Height > w.Screen.Frame.Height)
                {
                    hb = (int)(pt.Y);
                }

                if (hb < 0)
                {
                    hb = (int)(pt.Y);
                }
                w.SetFrame(new CGRect(ha, hb, w.Frame.Width, w.Frame.Height), false);

                w.trv.ScrollRowToVisible(0);
                w.Button2.Hidden = false;
                w.Button1.SetFrameOrigin(new CGPoint(w.Button2.Frame.Left - w.Button2.Frame.Width, 0));
                w.Button3.Enabled = false;
                w.Button1.Enabled = false;
                // RunModalForWindow blocks here until the chooser ends the modal session, so
                // bCombined, bSubstitute and nSelected below hold the user's final choice.
                NSApplication.SharedApplication.RunModalForWindow(fxRef.Window);
                NSApplication.SharedApplication.StopModal();


                if (w.bCombined)
                {
                    // Removes index ax by shifting later entries down one place. The loop exits
                    // with j equal to the old length, so the resize drops exactly the last slot.
                    // Example: with five rubrics and ax 2, entries 3 and 4 move to 2 and 3 and the
                    // array shrinks to four.
                    for (j = ax + 1; j <= wc.aRubric.GetUpperBound(0); j++)
                    {
                        wc.aRubric[j - 1] = wc.aRubric[j];
                    }

                    Array.Resize(ref wc.aRubric, j - 1);
                    wc.Window.PrepareRCRems(false);
                }
                else if (w.bSubstitute & w.nSelected != -1)
                {
                    // Substitute replaces the rubric in place, rebuilds rubrics and remedies, then
                    // assigns the same array reference to the matching clip windows and redraws
                    // them.
                    this.ReplaceRubric(xRef.NIndex, ModDeclare.dsXRL.XRL[w.nSelected].NIndex);
                    wc.Window.PrepareRCRubrics(true);
                    wc.Window.PrepareRCRems(false);
                    foreach (KeyValuePair<int, FrmClipController> kv in ModDeclare.cClipform)
                    {

                        if (kv.Value.Index == wc.Index)
                        {

                            kv.Value.aRubric = wc.aRubric;
                            kv.Value.Window.cv.SetNeedsDisplayInRect(kv.Value.Window.cv.Frame);
                            kv.Value.Window.cbdv.SetNeedsDisplayInRect(kv.Value.Window.cbdv.Frame);
                        }
                    }
                }
                else if (w.nSelected != -1)
                {
                    // Navigation switches the main window to its first tab and selects the chosen
                    // cross-reference's chapter in the book outline. It then loads that chapter
                    // and positions the main window on the rubric.
                    MainWindowController mainWL = ModDeclare.mainWindowController;
                    mainWL.Window.TabView1.SelectAt(0);
                    BookChap bc;
                    BookChapOutlineDataSource bcsource = (BookChapOutlineDataSource)mainWL.Window.vwBookView.DataSource;
                    // TVFindvalue is tried first; when it returns null, the outline's BookChaps
                    // and Chapters are scanned for a matching ChapCode instead.
                    bc = ModMain.TVFindvalue(bcsource, ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nChapter, "ChapterCode");
                    if (bc == null)
                    {
                        for (j = 0; j <= bcsource.BookChaps.Count - 1; j++)
                        {
                            for (i = 0; i <= bcsource.BookChaps[j].Chapters.Count - 1; i++)
                            {
                                if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nChapter == bcsource.BookChaps[j].Chapters[i].ChapCode)
                                {
                                    mainWL.Window.vwBookView.SelectRow(mainWL.Window.vwBookView.RowForItem(bcsource.BookChaps[j].Chapters[i]), true);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        mainWL.Window.vwBookView.SelectRow(mainWL.Window.vwBookView.RowForItem(bc), true);
                    }

                    mainWL.Window.LoadData(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nChapter);
                    mainWL.Window.rdv.SetNeedsDisplayInRect(mainWL.Window.rdv.Frame);
                    R = ModMain.GetRepertory(ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nSymRef + 1, ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nChapter, false);
                    // With the hierarchy view visible, the rubric is located there; otherwise sl1
                    // is moved to the rubric's position in ModDeclare.aSymptom.
                    if (!mainWL.Window.rhv.Hidden)
                    {
                        mainWL.Window.FindRubricinHierarchXRef(R);
                    }
                    else
                    {
                        if (ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nSymRef <= mainWL.Window.sl1.MaxValue)
                        {
                            // Starting at nSymRef, k walks back while the entry's lOrdRef is
                            // larger, then forward while it is smaller, so it stops at an entry
                            // whose lOrdRef is not below R.lOrdRef. The ±1 bounds make the range
                            // check inclusive: with MinValue 0 and MaxValue 500, a k of 500 is
                            // accepted.
                            long k = ModDeclare.tXRefData[ModDeclare.dsXRL.XRL[w.nSelected].NIndex].nSymRef;
                            while (ModDeclare.aSymptom[k].lOrdRef > R.lOrdRef)
                            {
                                k--;
                            }

                            while (ModDeclare.aSymptom[k].lOrdRef < R.lOrdRef)
                            {
                                k++;
                            }

                            if ((k > mainWL.Window.sl1.MinValue - 1) && (k < mainWL.Window.sl1.MaxValue + 1))
                            {
                                mainWL.Window.sl1.IntValue = (int)k;
                            }
                        }
                    }
                }
                else
                {
                    wc.Window.PrepareRCRems(false);
                }
                // The chooser window and its controller are both closed whatever the outcome was.
                w.Close();
                fxRef.Close();
            }
        }

        /// <summary>
        /// Each drag event rebuilds ModDeclare.dragCBRubric from the highlighted, non-null rubrics
        /// and starts a session with one small Copy image item per rubric, with this view as the
        /// source. An exception anywhere in this block is swallowed, so no session starts but the
        /// list stays filled up to that point.
        /// </summary>
        public override void MouseDragged(NSEvent theEvent)
        {
            NSImage img = new(ModDeclare.sResPath + "images/Copy.png");

            ModDeclare.dragCBRubric = new();

            List<NSDraggingItem> lItem = new();
            frmRepChartController wc = (frmRepChartController)this.Window.WindowController;

            if (wc.aRubric != null)
            {
                try
                {
                    foreach (CBRubric cb in wc.aRubric)
                    {
                        if (cb != null)
                        {
                            if (cb.bHighlight)
                            {
                                ModDeclare.dragCBRubric.Add(cb);
                                lItem.Add(new NSDraggingItem(img) { DraggingFrame = new CGRect(0, 0, 10, 10) });
                            }
                        }
                    }
                    this.BeginDraggingSession(lItem.ToArray(), theEvent, this);
                }
                catch (Exception e)
                {
                    _ = e.Message;
                }
            }
        }

        /// <summary>
        /// The tooltip is cleared, then set to "Book Chapter" of the first drawn rubric under the
        /// pointer.
        /// </summary>
        public override void MouseMoved(NSEvent theEvent)
        {
            frmRepChartController wc = (frmRepChartController)this.Window.WindowController;

            this.ToolTip = "";

            foreach (RubricRect rr in this.l)
            {
                long i = rr.NRubric;
                if (this.IsInRect(theEvent.LocationInWindow, rr.RLocation))
                {
                    this.ToolTip = wc.aRubric[i].Book + " " + wc.aRubric[i].Chapter;
                    this.SetNeedsDisplayInRect(this.Frame);
                    break;
                }
            }
        }

        /// <summary>
        /// The clicked rubric's highlight state is captured before any clearing. Without Control, a
        /// click on a highlighted rubric therefore clears it, and a click on an unhighlighted one
        /// makes it the only highlight. With Control, only the clicked rubric is toggled and the
        /// others keep their state.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            frmRepChartController frmLocalRC = (frmRepChartController)this.Window.WindowController;
            CBRubric cbHighLightSelected =null;
            bool bHighlightSelected=false;

            if (frmLocalRC.aRubric == null)
            {
                return;
            }

            bool bClear = false;

            if ((theEvent.ModifierFlags & NSEventModifierMask.ControlKeyMask) == 0)
            {
                bClear = true;
            }

            // Captures the first drawn rubric under the pointer and its highlight before the clear
            // below can change it.
            foreach (RubricRect rr in this.l)
            {
                if (this.IsInRect(theEvent.LocationInWindow, rr.RLocation))
                {
                    cbHighLightSelected=frmLocalRC.aRubric[rr.NRubric];
                    bHighlightSelected = cbHighLightSelected.bHighlight;
                    break;
                }
            }

            // Without the Control key every highlight is cleared here, so the bClear branch below
            // only repeats this for rubrics outside the click.
            if (bClear)
            {
                foreach (CBRubric cb in frmLocalRC.aRubric)
                {
                    cb.bHighlight =false;
                }
            }
 
            this.TextField.StringValue = "";
            foreach (RubricRect rr in this.l)
            {
                long i = rr.NRubric;
                if (this.IsInRect(theEvent.LocationInWindow, rr.RLocation))
                {
                    // For the clicked rubric the saved state is inverted, not the current one,
                    // because the clear may already have set it false.
                    if (cbHighLightSelected != null)
                    {
                        if(frmLocalRC.aRubric[i]==cbHighLightSelected)
                        {
                            frmLocalRC.aRubric[i].bHighlight = !bHighlightSelected;
                        }
                        else
                        {

                            frmLocalRC.aRubric[i].bHighlight = !frmLocalRC.aRubric[i].bHighlight;

                        }

                    }
                    else
                    {

                        frmLocalRC.aRubric[i].bHighlight = !frmLocalRC.aRubric[i].bHighlight;
                    
                    }

                    // TextField shows "Book, Chapter" only when the click leaves the rubric
                    // highlighted; it was emptied above, so unhighlighting leaves it blank.
                    if(frmLocalRC.aRubric[i].bHighlight)
                    {
                        this.TextField.StringValue = frmLocalRC.aRubric[i].Book + ", " + frmLocalRC.aRubric[i].Chapter;
                    }
                    this.SetNeedsDisplayInRect(this.Frame);
                }
                else
                {

                    if (bClear)
                    {
                        frmLocalRC.aRubric[i].bHighlight = false;
                    }
                }
            }
            // vwData is redrawn over its full size so the chart reflects the new highlights.
            frmLocalRC.Window.vwData.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), frmLocalRC.Window.vwData.Frame.Size));
        }

        /// <summary>
        /// Replaces aRubric[nFrom] with the repertory entry for tXRefData[nTo], after pushing the
        /// old rubric and nFrom onto OUndo and enabling the toolbar's eighth subview. The new
        /// rubric gets one GetRemedies result for each count up to lCrossRef, then its Book and
        /// Chapter names from the Books and Chapters tables, then equalisation when bEqualisation
        /// is set.
        /// </summary>
        public void ReplaceRubric(int nFrom, int nTo)
        {
            DataTable tb;
            DataView dv;

            NSButton btn;
            frmRepChartController wc = (frmRepChartController)this.Window.WindowController;
            FrmRepChart.UndoItem ui;
            ui = default;
            ui.nLoc = nFrom;
            ui.rubric = wc.aRubric[nFrom];
            wc.Window.OUndo.Add(ui);
            btn = (NSButton)((wc.Window.tb.Subviews[7]));
            btn.Enabled = true;
            wc.aRubric[nFrom] = new CBRubric(ModMain.GetRepertory(ModDeclare.tXRefData[nTo].nSymRef + 1, ModDeclare.tXRefData[nTo].nChapter, false), wc.aRubric.GetUpperBound(0));
            for (int i = 0; i < wc.aRubric[nFrom].lCrossRef; i++)
            {
                wc.aRubric[nFrom].oRem.Add(ModMain.GetRemedies(wc.aRubric[nFrom].iNumRem, i, ModDeclare.tXRefData[nTo].nChapter));
            }

            // Both tables are read in full and filtered in memory through DataView.RowFilter; Book
            // or Chapter is not assigned when no row matches.
            ModDeclare.SQLiteCommand1 = new("SELECT * FROM Books", ModDeclare.SQLiteConnection1);

            tb = new();

            ModDeclare.SQLiteDataAdapter1 = new(ModDeclare.SQLiteCommand1);
            _ = ModDeclare.SQLiteDataAdapter1.Fill(tb);

            // The book code is lOrdRef / 100000000 and the chapter code is lOrdRef / 1000000, so
            // 312345678 gives book 3 and chapter 312.
            dv = new(tb) { RowFilter = "[Book Code]=" + (wc.aRubric[nFrom].lOrdRef / 100000000).ToString() };

            if (dv.Count > 0)
            {
                wc.aRubric[nFrom].Book = dv[0]["Book Name"].ToString();
            }

            ModDeclare.SQLiteCommand1 = new("SELECT * FROM Chapters", ModDeclare.SQLiteConnection1);

            tb = new();

            ModDeclare.SQLiteDataAdapter1 = new(ModDeclare.SQLiteCommand1);
            _ = ModDeclare.SQLiteDataAdapter1.Fill(tb);

            dv = new(tb) { RowFilter = "[Chapter Code]=" + (wc.aRubric[nFrom].lOrdRef / 1000000).ToString() };

            if (dv.Count > 0)
            {
                wc.aRubric[nFrom].Chapter = dv[0]["Chapter Name"].ToString();
            }

            if (ModDeclare.bEqualisation)
            {
                _ = ModMain.RepEqualisation(wc.aRubric[nFrom], ref wc.aRubric[nFrom].oRem);
            }
        }

        /// <summary>
        /// Scroll wheel events are passed to sl1, so scrolling over the list moves the same slider
        /// the keys do.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            ((FrmRepChart)this.Window).sl1.ScrollWheel(theEvent);
        }

        /// <summary>
        /// The point is first converted to this view's coordinates, then tested with exclusive
        /// edges, so a point lying exactly on a rectangle's border counts as outside.
        /// </summary>
        private bool IsInRect(CGPoint pt, CGRect r)
        {
            CGPoint p = this.ConvertPointToView(pt, this);
            return (p.X > r.Left && p.X < r.Right && p.Y > r.Top && p.Y < r.Bottom);
        }

        /// <summary>
        /// Builds a two-item popup bound to the rubric at lRub.NRubric and to the owning chart
        /// window, and pops it up at p with its first item under the pointer.
        /// </summary>
        internal void OpenMenu(CGPoint p, RubricRect lRub)
        {
            RemedyPopUpRepCh pop = new();
            frmRepChartController wc = (frmRepChartController)this.Window.WindowController;
            pop.ru = wc.aRubric[lRub.NRubric];
            pop.fOwner = (FrmRepChart)this.Window;

            NSMenuItem mi = new("Multimedia");
            mi.Activated += pop.MultiClick;
            pop.AddItem(mi);

            mi = new("Find in Materia Medica");
            mi.Activated += pop.MMClick;
            pop.AddItem(mi);
            pop.PopUpMenu(pop.ItemAt(0), p, this);
        }

        /// <summary>
        /// After a live resize, the top panes are pinned nTopHeight high at the top of the content.
        /// vwData and sl1 get the remaining height less 18, and vwRubrics gets it less 8. sl1's
        /// MinValue is then reset to the negated count of rubrics that do not fit.
        /// </summary>
        public override void ViewDidEndLiveResize()
        {
            base.ViewDidEndLiveResize();

            try
            {
                FrmRepChart RC = (FrmRepChart)this.Window;
                nfloat y = RC.ContentView.Frame.Height - RC.nTopHeight;
                RC.vwRemedies.SetFrameOrigin(new CGPoint(0, y));
                RC.vwRemedies.SetFrameSize(new CGSize(RC.vwRemedies.Frame.Width, RC.nTopHeight));

                RC.vwSettings.SetFrameOrigin(new CGPoint(0, y));
                RC.vwSettings.SetFrameSize(new CGSize(RC.vwSettings.Frame.Width, RC.nTopHeight));

                RC.vwData.SetFrameSize(new CGSize(RC.vwData.Frame.Width, y - 18));

                RC.vwRubrics.SetFrameSize(new CGSize(RC.vwRubrics.Frame.Width, y - 8));

                RC.sl1.SetFrameSize(new CGSize(RC.sl1.Frame.Width, y - 18));

                // Each row is taken as nRepRemSize + 4 points. Example: 30 rubrics, a 400-point
                // slider and size 16 give 400 / 20 = 20 rows, so MinValue becomes -10; it never
                // rises above 0.
                int nMax = ((frmRepChartController)RC.WindowController).aRubric.GetLength(0) - (int)(RC.sl1.Frame.Height / (ModDeclare.nRepRemSize + 4));
                if (nMax < 0)
                {
                    nMax = 0;
                }

                RC.sl1.MinValue = -nMax;
            }
            catch (Exception e)
            {
                _ = e.Message;
            }
        }

        public override NSDraggingSession BeginDraggingSession(NSDraggingItem[] items, NSEvent evnt, INSDraggingSource source) => base.BeginDraggingSession(items, evnt, source);

        public override NSDragOperation DraggingEntered(NSDraggingInfo sender) => base.DraggingEntered(sender);

        /// <summary>
        /// Paints the list from the top down, one row per rubric starting at index -sl1.IntValue,
        /// and stops at the first row that would fall below the view. Each row also records a hit
        /// rectangle in l and an icon rectangle in asRepList, and adds its height to nPrintHeight.
        /// Any exception ends the pass silently.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            try
            {

                base.DrawRect(dirtyRect);

                NSColor.White.SetFill();
                NSBezierPath thePath = new();
                thePath.AppendPathWithRect(this.Frame);
                thePath.Fill();

                NSColor fcolor = ModDeclare.cForeColorLeft;

                frmRepChartController wc = (frmRepChartController)this.Window.WindowController;
                CBRubric[] iRubric = wc.aRubric;

                // nPrintHeight is reset on every pass so that it holds only the height drawn in
                // the current one.
                wc.Window.nPrintHeight = 0;

                if (iRubric == null)
                {
                    return;
                }

                NSString strDraw;
                NSStringAttributes sAttrib = new()
                {
                    ForegroundColor = NSColor.Black,

                    Font = NSFont.FromFontName(wc.localfntRep.Name, wc.localfntRep.Size)

                };

                NSStringAttributes pAttrib = new()
                {
                    ForegroundColor = NSColor.Black,
                    Font = NSFont.FromFontName(wc.localfntRep.Name, (float)(wc.localfntRep.Size * 0.8f))
                };

                nfloat nx;
                nfloat ny;
                nfloat maxLength = this.Frame.Width - 4;

                nfloat vw1Bottom = this.Frame.Height + this.Frame.Top;
                nx = 2;
                ny = this.Frame.Bottom + 2 - vw1Bottom;

                nfloat nParentX = this.Superview.Frame.Left;
                nfloat nParentY = this.Superview.Frame.Top + 0;

                strDraw = "W";

                this.l.Clear();

                CBRubric r;
                int nSibling1;

                string[] aStr = new string[5];

                for (nSibling1 = 0; nSibling1 <= 4; nSibling1++)
                {
                    aStr[nSibling1] = "";
                }

                // A positive slider value is forced back to zero, so the first index drawn is
                // never negative.
                if (wc.Window.sl1.IntValue > 0)
                {
                    wc.Window.sl1.IntValue = 0;
                }

                if (wc.asRepXRefData == null)
                {
                    wc.asRepXRefData = new();
                }

                if (wc.asRepList == null)
                {
                    wc.asRepList = new();
                }
                wc.asRepList.Clear();

                this.RemoveAllToolTips();

                // The loop index is the rubric's index in aRubric, which the row number (i + 1),
                // the hit rectangles and asRepXRefData all use.
                for (int i = -wc.Window.sl1.IntValue; i < (iRubric.GetLength(0)); i++)
                {


                    if (i > iRubric.GetUpperBound(0))
                    {
                        break;
                    }

                    r = iRubric[i];

                    if (r != null)
                    {

                        StringBuilder sb = new();

                        if (ModDeclare.bRubNum)
                        {
                            sb.Append((i + 1).ToString() + ": ");
                        }

                        if (ModDeclare.bShowBkRep)
                        {
                            sb.Append(r.Book + ", ");
                        }

                        if (ModDeclare.bShowChapRep)
                        {
                            sb.Append(r.Chapter + ", ");
                        }
                        // Row text is the optional number, book and chapter followed by the
                        // non-empty nodes, each node with ", " after it except the fifth.
                        for (int n = 0; n <= 4; n++)
                        {
                            if (r.sNode[n].Length > 0)
                            {
                                if (aStr[n] == r.sNode[n])
                                {
                                    sb.Append("    ");
                                }
                                else
                                {
                                    sb.Append(r.sNode[n]);
                                    if (n < 4)
                                    {
                                        sb.Append(", ");
                                    }
                                }
                            }
                        }

                        // The trailing separator becomes ": ", so "Mind, Fear, " turns into "Mind,
                        // Fear: ". A row ending in a fifth node has no comma and just gets ": "
                        // appended.
                        if (sb.ToString().EndsWith(", "))
                        {
                            _ = sb.Replace(", ", ": ", sb.ToString().LastIndexOf(", "), 2);
                        }
                        else if (sb.ToString().EndsWith(","))
                        {
                            _ = sb.Replace(",", ": ", sb.ToString().LastIndexOf(","), 1);
                        }
                        else
                        {
                            _ = sb.Append(": ");
                        }

                        fcolor.SetFill();

                        if (ModDeclare.bShowRemCountRep)
                        {
                            strDraw = sb.ToString() + "(" + r.oRem.Count.ToString() + ")";
                        }
                        else
                        {
                            strDraw = sb.ToString();
                        }
                        CGSize size;


                        size = AppKit.NSStringDrawing_NSString.StringSize(strDraw, sAttrib);

                        // Highlighted rows get a full-width band in the fill colour set from
                        // cForeColorLeft just above.
                        if (r.bHighlight)
                        {
                            NSBezierPath.FillRect(new CGRect(0, ny + vw1Bottom - size.Height - 1, this.Frame.Width, size.Height));
                        }

                        // The text is right-aligned with nx at 2, so it ends 4 points left of
                        // Frame.Right. The stored hit rectangle is shifted by the superview's
                        // origin.
                        AppKit.NSStringDrawing_NSString.DrawAtPoint(strDraw, new CGPoint(this.Frame.Right - (size.Width + 2 + nx), ny + vw1Bottom - size.Height), sAttrib);
                        this.l.Add(new(new CGRect(this.Frame.Right - (size.Width + 2 + nx) + nParentX, ny + nParentY + vw1Bottom - 1 * size.Height, size.Width, size.Height), i, true));

                        // When cross-reference data exists and this rubric has entries, an icon
                        // 0.7 row heights wide is drawn just left of the text. asRepList gets a
                        // clickable square 0.85 row heights wide at the same spot for every row,
                        // with or without entries.
                        if (wc.asRepXRefData.Count > 0)
                        {
                            if (wc.asRepXRefData[i].nEntries > 0)
                            {
                                this.DrawRubXRef(this.Frame.Right - (size.Width + 2 + nx) - (nfloat)((double)size.Height * 0.7), ny + vw1Bottom - size.Height, (nfloat)((double)size.Height * 0.7));
                            }
                        }

                        XRefList xr = new()
                        {
                            LOrdRef = r.lRemAdd,
                            NIndex = i,
                            SName = r.sRubric,
                            RPosn = new(this.Frame.Right - (size.Width + 2 + nx) - (nfloat)((double)size.Height * 0.7), (double)(ny + vw1Bottom - size.Height), (double)size.Height * 0.85, (double)size.Height * 0.85)
                        };
                        wc.asRepList.Add(xr);

                        nx = nx + 2 + size.Width;

                        if (ModDeclare.bShowRubricGridLines)
                        {
                            NSBezierPath.StrokeLine(new CGPoint(0, ny + nParentY + vw1Bottom - size.Height - 2), new CGPoint(maxLength, ny + nParentY + vw1Bottom - size.Height - 2));
                        }

                        // With bBgHShow set and a polarity rubric present, a translucent band
                        // holding the polarity text is drawn under the row, and the next row moves
                        // down by the font size plus 4. strDraw then holds the polarity text, so
                        // the step below is measured on it.
                        if (((FrmRepChart)this.Window).bBgHShow && (r.oPol != null))
                        {
                            CGRect polRect = new((nfloat)0, ny + nParentY + vw1Bottom - AppKit.NSStringDrawing_NSString.StringSize(strDraw, sAttrib).Height - 4 - pAttrib.Font.PointSize, (nfloat)((float)maxLength * 1.1), pAttrib.Font.PointSize);
                            NSColor.FromRgba((nfloat)0, (nfloat)0.2, (nfloat)1, (nfloat)0.2).SetFill();
                            NSBezierPath.FillRect(polRect);

                            strDraw = '\t' + ModLocal.GetLocalString("Polarity: ") + r.oPol.sRubric;
                            AppKit.NSStringDrawing_NSString.DrawAtPoint(strDraw, polRect.Location, pAttrib);
                            ny -= sAttrib.Font.PointSize + 4;
                        }



                        ny = ny - 2 - AppKit.NSStringDrawing_NSString.StringSize(strDraw, sAttrib).Height;
                        nx = 2;
                        // Drawing stops once the next row's top would fall below the view; the row
                        // just drawn is then not added to nPrintHeight.
                        if ((ny + vw1Bottom) < 0)
                        {
                            break;
                        }
                        wc.Window.nPrintHeight = wc.Window.nPrintHeight + 2 + AppKit.NSStringDrawing_NSString.StringSize(strDraw, sAttrib).Height;
                    }
                }
            }
            catch (Exception gq)
            {
                _ = gq.Message;
            }
        }

        /// <summary>
        /// Strokes a circle inside the H-by-H square at X, Y and both diagonals of that square,
        /// giving a crossed-circle marker.
        /// </summary>
        private void DrawRubXRef(nfloat X, nfloat Y, nfloat H)
        {
            CGRect r;

            r = new(X, Y, H, H);
            NSBezierPath myPath = new();
            myPath.AppendPathWithOvalInRect(r);
            myPath.Stroke();
            myPath.RemoveAllPoints();
            List<CGPoint> l = new() { new CGPoint(X, Y), new CGPoint(X + H, Y + H) };
            myPath.Append(l.ToArray());
            myPath.Stroke();
            myPath.RemoveAllPoints();
            l = new List<CGPoint>();
            l.Add(new CGPoint(X, Y + H));
            l.Add(new CGPoint(X + H, Y));
            myPath.Append(l.ToArray());
            myPath.Stroke();
        }
    }
}
