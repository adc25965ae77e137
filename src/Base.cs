/*
 * Draws a column of ten clipboard buttons and moves rubrics into the clipboards they stand for, by
 * click or by drag and drop. ClipBdView records each button's rectangle while drawing and
 * hit-tests drags and clicks against those rectangles. On a drop from one of three source view
 * types it adds the dragged rubrics to that clipboard's FrmClipController, and also to clipboard 0
 * when another button was hit. While adding, it fills book and chapter names from the SQLite
 * Chapters and Books tables and, when gsMMExtra contains BGGP, attaches a polarity rubric found by
 * sorting with PolSorter and searching with PolFinder. Shared state such as the forms by index,
 * the drag lists, the highlight list and the save flags lives in static ModDeclare members. The
 * other classes let a combo box jump to a sibling chapter in the main book outline, let an outline
 * view select on single click, and let a text view open a context menu on Command-click.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography;
using System.Data;
using Mono.Data.Sqlite;
using CoreGraphics;

namespace GalroVex
{
    /// <summary>
    /// Compares a Polarities element's NFrom with a boxed long key, in the argument order
    /// Array.BinarySearch uses when given this comparer: array element first, search value second.
    /// The value passed to BinarySearch must box as a long, or the cast on y throws.
    /// </summary>
    class PolFinder : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            return (this.Compare(x, y));
        }

        internal int Compare(Object x, Object y)
        {
            long NIN = ((Polarities)x).NFrom;
            long NTW = (long)y;
            return NIN.CompareTo(NTW);
        }
    }
    /// <summary>
    /// Orders Polarities by NFrom ascending. The array must be sorted this way before PolFinder's
    /// binary search, which compares on the same field.
    /// </summary>
    class PolSorter : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            return (this.Compare(x, y));
        }

        internal int Compare(Object x, Object y)
        {
            long NIN = ((Polarities)x).NFrom;
            long NTW = ((Polarities)y).NFrom;
            return NIN.CompareTo(NTW);
        }
    }
    public class ComboboxSelector : NSComboBox
    {
        public ComboboxSelector(CGRect aF)
        {
            this.Frame = aF;
        }
    }
    public class ComboboxDelegate : NSComboBoxDelegate
    {
        /// <summary>
        /// Runs when a ComboboxSelector's selection changes. It takes the item of the row currently
        /// selected in the main book view, scans its parent's Chapters for one whose Name equals
        /// the text of the combo's selected value, and moves the outline selection to that chapter.
        /// </summary>
        public override void SelectionChanged(Foundation.NSNotification notification)
        {
            MainWindow aMain = ModDeclare.mainWindowController.Window;
            BookChap aBook = (BookChap)(aMain.vwBookView.ItemAtRow(aMain.vwBookView.SelectedRow));
            // Chapters are searched under the parent, so the candidates are the selected row and
            // its siblings, and the match may be the selected row itself.
            aBook = aBook.bcParent;
            foreach (BookChap Chap in aBook.Chapters)
            {
                if (Chap.Name == ((ComboboxSelector)notification.Object).SelectedValue.ToString())
                {
                    aMain.vwBookView.DeselectRow(aMain.vwBookView.SelectedRow);
                    aMain.vwBookView.SelectRow(aMain.vwBookView.RowForItem(Chap), true);
                    // Scrolling targets the grandparent when there is one, otherwise the parent,
                    // so the enclosing heading row is brought into view rather than the chapter
                    // row.
                    if (aBook.bcParent != null)
                    {
                        aMain.vwBookView.ScrollRowToVisible(aMain.vwBookView.RowForItem(aBook.bcParent));
                    }
                    else
                    {
                        aMain.vwBookView.ScrollRowToVisible(aMain.vwBookView.RowForItem(aBook));
                    }
                    // Only the first chapter with a matching name is selected; later duplicates
                    // are ignored.
                    break;
                }
            }

        }
    }
    public class ClipBdView : NSView
    {
        /// <summary>
        /// Rebuilt on every DrawRect, one rectangle per button in drawing order, so index i here is
        /// clipboard i. Before the first draw the list is empty and every hit test below fails.
        /// </summary>
        readonly List<CGRect> lRct = new List<CGRect>(); // These are the clipboard buttons
        public ClipBdView(CGRect rect)
        {
            // Only the size is taken from rect; the origin is not set here.
            this.SetFrameSize(new CGSize(rect.Width, rect.Height));
            this.RegisterForDraggedTypes(new string[] { "NSFilenamesPboardType" });
        }

        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return base.AcceptsFirstMouse(theEvent);
        }

        public override bool AcceptsFirstResponder()
        {
            // Returning false keeps this view from taking keyboard focus, so clicking a button
            // leaves the current first responder in place.
            return false;
        }


        public override void ViewDidMoveToSuperview()
        {

            // Called whenever the view gains a superview; it registers the TIFF pasteboard type,
            // separately from the filenames type registered in the constructor.
            RegisterForDraggedTypes(new string[] { NSPasteboard.NSTiffType });
        }

        public override void ViewDidEndLiveResize()
        {
            base.ViewDidEndLiveResize();
        }
        /// <summary>
        /// Reports Copy only while the drag location lies inside a button rectangle, so the copy
        /// cursor shows over buttons and not over the gaps or the background.
        /// </summary>
        public override NSDragOperation DraggingUpdated(NSDraggingInfo sender)
        {
            int i;
            for (i = 0; i < lRct.Count; i++)
            {
                if (IsInRect(sender.DraggingLocation, lRct[i]))
                {
                    return NSDragOperation.Copy;
                }
            }
            return NSDragOperation.None;
        }


        public override void DraggingExited(NSDraggingInfo sender)
        {
            base.DraggingExited(sender);
        }

        /// <summary>
        /// Answers Copy unconditionally on entry; DraggingUpdated narrows this as the pointer
        /// moves.
        /// </summary>
        public override NSDragOperation DraggingEntered(NSDraggingInfo sender)
        {
            return NSDragOperation.Copy;
        }

        /// <summary>
        /// Handles the drop at the end of the drag. It finds the button under the final drag
        /// location and picks the rubric list by the type of the dragging source view. If no button
        /// is hit, no branch runs and only the redraws and auto-repertory sync further down take
        /// place.
        /// </summary>
        public override void DraggingEnded(NSDraggingInfo sender)
        {
            // tc is the start tick; each log entry shows the milliseconds elapsed since this
            // point, timing the steps of a drop.
            int tc = System.Environment.TickCount;
            ModMain2.WriteLog("Drag Drop, Line 1","");
            for (int i = 0; i<lRct.Count; i++) {
                if (IsInRect(sender.DraggingLocation,lRct[i])) {
                    // The source view's full type name selects the branch. A source of any other
                    // type matches no case, so nothing is added, but the outer loop still stops at
                    // this button.
                    switch (sender.DraggingSource.GetType().ToString()) {
                        case "GalroVex.HierView":
                        case "GalroVex.RepDisplayView":
                            ModMain2.WriteLog("Drag Drop, Line 2 " + (System.Environment.TickCount - tc).ToString(),"");
                            // The rubrics go into the dropped-on clipboard first and then, for any
                            // button other than the first, into clipboard 0 too, so clipboard 0
                            // collects everything dropped anywhere. A drop on button 3 fills slot
                            // 3 and then slot 0; a drop on button 0 fills slot 0 once.
                            AddRubricToClipboard(ModDeclare.dragRubric, i);
                            ModMain2.WriteLog("Drag Drop, Line 3 " + (System.Environment.TickCount - tc).ToString(),"");
                            if (i != 0) {
                                AddRubricToClipboard(ModDeclare.dragRubric, 0);
                            }
                            FrmClipController aForm;
                            aForm = null;
                            // AddRubricToClipboard registers a form for i early on, so this lookup
                            // normally finds it; the create path covers a call that threw before
                            // registering.
                            if (ModDeclare.cClipform.ContainsKey(i)) {
                                aForm = ModDeclare.cClipform[i];
                            } else {
                                aForm = new FrmClipController(i);
                                ModDeclare.cClipform.Add(i, aForm);
                            }
                            ModMain2.WriteLog("Drag Drop, Line 4 " + (System.Environment.TickCount - tc).ToString(),"");
                            SetNeedsDisplayInRect(this.Frame);
                            ModMain2.WriteLog("Drag Drop, Line 5 " + (System.Environment.TickCount - tc).ToString(),"");   
                            aForm.Window.cv.SetNeedsDisplayInRect(aForm.Window.cv.Frame);
                            ModMain2.WriteLog("Drag Drop, Line 6 " + (System.Environment.TickCount - tc).ToString(),"");   
                            aForm.Window.cbdv.SetNeedsDisplayInRect(aForm.Window.cbdv.Frame);
                            ModMain2.WriteLog("Drag Drop, Line 7 " + (System.Environment.TickCount - tc).ToString(),"");   
                            ModDeclare.mainWindowController.Window.MakeKeyAndOrderFront(ModDeclare.mainWindowController.Window);
                            ModMain2.WriteLog("Drag Drop, Line 8 " + (System.Environment.TickCount - tc).ToString(),"");   
                            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                            break;

                        // QRep drops add the same rubrics, then mark every item in
                        // ModDeclare.qItem whose rubric lOrdRef matches a dropped rubric as
                        // Selected and redraw it, so the source list shows what was copied.
                        case "GalroVex.QRep":
                            AddRubricToClipboard(ModDeclare.dragRubric, i);
                            if (i != 0)
                            {
                                AddRubricToClipboard(ModDeclare.dragRubric, 0);
                            }
                            FrmClipController qForm;
                            qForm = null;
                            if (ModDeclare.cClipform.ContainsKey(i))
                            {
                                qForm = ModDeclare.cClipform[i];
                            }
                            else
                            {
                                qForm = new FrmClipController(i);
                                ModDeclare.cClipform.Add(i, qForm);
                            }
                            foreach (Rubric rTemp in ModDeclare.dragRubric)
                            {
                                foreach (QRep qTemp in ModDeclare.qItem)
                                {
                                    if (qTemp.Rub.lOrdRef == rTemp.lOrdRef)
                                    {
                                        qTemp.Selected = true;
                                        qTemp.SetNeedsDisplayInRect(qTemp.Frame);
                                    }
                                }
                            }
                            SetNeedsDisplayInRect(this.Frame);
                            qForm.Window.cv.SetNeedsDisplayInRect(qForm.Window.cv.Frame);
                            qForm.Window.cbdv.SetNeedsDisplayInRect(qForm.Window.cbdv.Frame);
                            ModDeclare.mainWindowController.Window.MakeKeyAndOrderFront(ModDeclare.mainWindowController.Window);
                            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                            ModDeclare.mainWindowController.Window.pnlQRep.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.pnlQRep.Frame);
                            break;

                        // Drops from a clipboard display use ModDeclare.dragCBRubric, which goes
                        // to the CBRubric overload; that overload fills book and chapter names but
                        // attaches no polarity.
                        case "GalroVex.CBDisplayView":

                            AddRubricToClipboard(ModDeclare.dragCBRubric,i);
                            if (i != 0) {
                                AddRubricToClipboard(ModDeclare.dragCBRubric, 0);
                            }
                            FrmClipController cForm;
                            cForm = null;
                            if (ModDeclare.cClipform.ContainsKey(i))
                            {
                                cForm = ModDeclare.cClipform[i];
                            } else
                            {
                                cForm = new FrmClipController(i);
                                ModDeclare.cClipform.Add(i, cForm);
                            }
                            SetNeedsDisplayInRect(this.Frame);
                            cForm.Window.cv.SetNeedsDisplayInRect(cForm.Window.cv.Frame);
                            cForm.Window.cbdv.SetNeedsDisplayInRect(cForm.Window.cbdv.Frame);
                            // The slider minimum becomes minus the last index of the clipboard's
                            // rubric array. With 5 rubrics GetUpperBound is 4 and MinValue is -4;
                            // an empty array has upper bound -1, giving MinValue 1.
                            cForm.Window.sl1.MinValue = -cForm.aRubric.GetUpperBound(0);
                            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                            break;
                    }
                    // Only the first button containing the drop point is handled.
                    break;
                }
            }
            ModMain2.WriteLog("Drag Drop, Line 9 " + (System.Environment.TickCount - tc).ToString(),"");   
            ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
            ModMain2.WriteLog("Drag Drop, Line 10 " + (System.Environment.TickCount - tc).ToString(),"");   
            ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
            ModMain2.WriteLog("Drag Drop, Line 11 " + (System.Environment.TickCount - tc).ToString(),"");   
            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
            ModMain2.WriteLog("Drag Drop, Line 12 " + (System.Environment.TickCount - tc).ToString(),"");   

            // Every form in ModDeclare.cClipform is redrawn. When bAutoRepert is set, each
            // repertory chart whose Index equals the clipboard's Index receives the clipboard's
            // rubric array and rebuilds through PrepareRCRems(true).
            foreach (KeyValuePair<int, FrmClipController> aForm in ModDeclare.cClipform)
            {
                if (ModDeclare.bAutoRepert) {
                    frmRepChartController aRepertForm = null;
                    foreach (KeyValuePair<int, frmRepChartController> kvp in ModDeclare.cRepertForm)
                    {
                        aRepertForm = kvp.Value;
                        if (aForm.Value.Index == aRepertForm.Index)
                        {
                            // A null or empty clipboard does not overwrite the chart's rubrics,
                            // but PrepareRCRems still runs on what the chart already holds.
                            if (aForm.Value.aRubric != null && aForm.Value.aRubric.GetLength(0) > 0)
                            {
                                aRepertForm.aRubric = aForm.Value.aRubric;
                            }
                            aRepertForm.Window.PrepareRCRems(true);
                        }
                    }
                }
                aForm.Value.Window.cv.SetNeedsDisplayInRect(aForm.Value.Window.cv.Frame);
                aForm.Value.Window.cbdv.SetNeedsDisplayInRect(aForm.Value.Window.cbdv.Frame);
            }
            // From here the elapsed time is divided by 1000, so these entries log whole seconds:
            // 2500 ms elapsed is logged as 2.
            ModMain2.WriteLog("Drag Drop, Line 13 " + ((System.Environment.TickCount - tc) / 1000).ToString(),"");   
            // When the drag came from a clipboard display, the window owning that view is shown
            // again through its FrmClipController.
            if (sender.DraggingSource.GetType().ToString() == "GalroVex.CBDisplayView") {
                FrmClipController frm = (FrmClipController)((frmClip)((CBDisplayView)sender.DraggingSource).Window).WindowController;
                frm.ShowWindow(((CBDisplayView)sender.DraggingSource).Window);
            }
            ModMain2.WriteLog("Drag Drop, Line 14 " + ((System.Environment.TickCount - tc) / 1000).ToString(),"");   
        }

        /// <summary>
        /// Adds Rubric entries to clipboard Index, skipping any that ModMain.NewRubric reports as
        /// already present. Each new rubric is appended as a CBRubric with its book and chapter
        /// names, an optional polarity entry and a record in ModDeclare.anRubrictoClip. Afterwards
        /// the method syncs auto-repertory charts, redraws every clipboard, sets the title, hides
        /// the form, sets the change flags and writes the temp file. Any exception is logged and
        /// ends the call, and rubrics appended before it remain.
        /// </summary>
        internal void AddRubricToClipboard(List<Rubric> rList, int Index)
        {
            int tc = System.Environment.TickCount;
            try
            {
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 1 " + (System.Environment.TickCount - tc).ToString(), "");
                SetNeedsDisplayInRect(this.Frame);
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 2 " + (System.Environment.TickCount - tc).ToString(), "");
                // A controller is built on every call but kept only when no form exists for Index
                // yet; otherwise the registered form is used, so the dictionary holds one form per
                // clipboard index.
                FrmClipController aForm = new FrmClipController(Index);
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 3 " + (System.Environment.TickCount - tc).ToString(), "");
                if (ModDeclare.cClipform.ContainsKey(Index))
                {
                    aForm = ModDeclare.cClipform[Index];
                }
                else
                {
                    ModDeclare.cClipform.Add(Index, aForm);
                }
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 4 " + (System.Environment.TickCount - tc).ToString(), "");

                // A clipboard with no rubrics gets an empty array, so the GetLength and
                // Array.Resize calls below have an array to work with.
                if (aForm.aRubric == null)
                {
                    aForm.aRubric = new CBRubric[0];
                }

                // The whole Chapters-Books join is read once per call and then filtered in memory
                // for each rubric.
                ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);

                DataTable ChapBookTab = new DataTable("Chapters");
                ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                ModDeclare.SQLiteDataAdapter1.Fill(ChapBookTab);
                DataView ChapBookView = new DataView(ChapBookTab)
                {
                    Sort = "[Chapter Code]"
                };

                foreach (Rubric r in rList)
                {
                    if (ModMain.NewRubric(r, aForm.aRubric))
                    {
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 5 " + (System.Environment.TickCount - tc).ToString(), "");
                        // The array grows by one per accepted rubric, and the CBRubric is built
                        // with the new length, its 1-based position. With 3 rubrics the array
                        // becomes 4 long, and the entry at index 3 is built with 4.
                        Array.Resize(ref aForm.aRubric, aForm.aRubric.GetLength(0) + 1);
                        aForm.aRubric[aForm.aRubric.GetUpperBound(0)] = new CBRubric(r, aForm.aRubric.GetLength(0));
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 6 " + (System.Environment.TickCount - tc).ToString(), "");
                        // Find these books and chapters
                        ChapBookView.RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString();
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 7 " + (System.Environment.TickCount - tc).ToString(), "");
                        // The filter above keeps rows whose Chapter Code equals lOrdRef divided by
                        // 1000000 in integer division, so lOrdRef 12003456 gives 12. When no row
                        // matches, Book and Chapter stay as the constructor left them.
                        if (ChapBookView.Count > 0)
                        {
                            aForm.aRubric[aForm.aRubric.GetUpperBound(0)].Book = ChapBookView[0]["Book Name"].ToString();
                            aForm.aRubric[aForm.aRubric.GetUpperBound(0)].Chapter = ChapBookView[0]["Chapter Name"].ToString();
                        }
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 8 " + (System.Environment.TickCount - tc).ToString(), "");
                        aForm.aRubric[aForm.aRubric.GetUpperBound(0)].bHighlight = false;
                        // Polarities are read from the file named from sLibPath, "Data/SDP" and
                        // ModDeclare.nLoadedChapter padded to five digits, so chapter 42 gives
                        // SDP00042. They are then sorted by NFrom for the binary search.
                        if (ModDeclare.gsMMExtra.IndexOf("BGGP") > -1)
                        {
                            Polarities[] aPols = new Polarities[0];
                            if (ModDeclare.gsMMExtra.IndexOf("BGGP")>-1 && ModMain2.FileExists(ModDeclare.sLibPath + "Data/SDP" + ModDeclare.nLoadedChapter.ToString("00000")))
                            {
                                ModMain.PolarityReader(ModDeclare.nLoadedChapter, ref aPols);
                                Array.Sort(aPols, new PolSorter());
                            }
                            int i;
                            // If that file is absent, aPols stays empty and BinarySearch returns a
                            // negative value, so no polarity is attached. A non-negative result
                            // indexes an entry whose NFrom equals the new rubric's lOrdRef.
                            i = Array.BinarySearch(aPols, aForm.aRubric[aForm.aRubric.GetUpperBound(0)].lOrdRef, new PolFinder());
                            if (i > -1)
                            {
                                // The entry's NTo is split for GetRepertory into the remainder
                                // modulo 1000000 plus one and the quotient, so NTo 7000123 passes
                                // 124 and 7. The new CBRubric takes the current last index of
                                // aRubric.
                                CBRubric aPol = new CBRubric(ModMain.GetRepertory((aPols[i].NTo % 1000000) + 1, (int)(aPols[i].NTo / 1000000), true), aForm.aRubric.GetUpperBound(0));
                                aForm.aRubric[aForm.aRubric.GetUpperBound(0)].oPol = aPol;
                                i = 0;
                                // Remedies are fetched for i from 0 to lCrossRef - 1 of the
                                // polarity rubric, using the chapter taken from its lOrdRef.
                                while (i < aPol.lCrossRef)
                                {
                                    aForm.aRubric[aForm.aRubric.GetUpperBound(0)].oPol.oRem.Add(ModMain.GetRemedies(aPol.iNumRem, i, (int)(aPol.lOrdRef / 1000000)));
                                    i++;
                                }
                            }
                        }
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 9 " + (System.Environment.TickCount - tc).ToString(), "");
                        // The main window's cv frame is shifted by its superview's origin and
                        // drawn directly with DrawRect, rather than waiting for the next display
                        // pass.
                        CGRect aRect = ModDeclare.mainWindowController.Window.cv.Frame;
                        aRect.X = aRect.X + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
                        aRect.Y = aRect.Y + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 10 " + (System.Environment.TickCount - tc).ToString(), "");
                        ModDeclare.mainWindowController.Window.cv.DrawRect(aRect);
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 11 " + (System.Environment.TickCount - tc).ToString(), "");
                        ModDeclare.anRubrictoClip.Add(new CBNums(r));
                        ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 12 " + (System.Environment.TickCount - tc).ToString(), "");
                    }
                }
                // Runs the same auto-repertory sync as DraggingEnded, then redraws each clipboard
                // form inside its own try, so a failing form is logged and the rest still redraw.
                foreach (KeyValuePair<int, FrmClipController> aForm2 in ModDeclare.cClipform)
                {
                    if (ModDeclare.bAutoRepert)
                    {
                        frmRepChartController aRepertForm = null;
                        foreach (KeyValuePair<int, frmRepChartController> kvp in ModDeclare.cRepertForm)
                        {
                            aRepertForm = kvp.Value;
                            if (aForm2.Value.Index == aRepertForm.Index)
                            {
                                if (aForm2.Value.aRubric != null && aForm2.Value.aRubric.GetLength(0) > 0)
                                {
                                    aRepertForm.aRubric = aForm2.Value.aRubric;
                                }
                                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 13 " + (System.Environment.TickCount - tc).ToString(), "");
                                aRepertForm.Window.PrepareRCRems(true);
                            }
                        }
                    }
                    ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 14 " + (System.Environment.TickCount - tc).ToString(), "");
                    try
                    {
                        aForm2.Value.Window.cv.SetNeedsDisplayInRect(aForm2.Value.Window.cv.Frame);
                        aForm2.Value.Window.cbdv.SetNeedsDisplayInRect(aForm2.Value.Window.cbdv.Frame);
                    } catch (Exception ex)
                    {
                        ModMain2.WriteLog("AddToCB, Line 14 error: " + ex.Message, "");
                    }
                }
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 15 " + (System.Environment.TickCount - tc).ToString(), "");
                ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
                // The title comes from ModDeclare.gaCBSet[Index], so gaCBSet needs at least Index
                // + 1 entries.
                aForm.Window.Title = ModDeclare.gaCBSet[Index].Username;
                aForm.Window.IsVisible = false;
                // Both flags are set and the temp file is saved on every call, even when all
                // rubrics were already present and nothing was added.
                ModDeclare.bChangedClipboards = ModDeclare.bSaveCheck = true;
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 16 " + (System.Environment.TickCount - tc).ToString(), "");
                ModMain2.SaveTempFile();
                ModMain2.WriteLog("AddToCB" + Index.ToString() + ", Line 17 " + (System.Environment.TickCount - tc).ToString(), "");
            } catch (Exception ex)
            {
                ModMain2.WriteLog("AddToCB, Add error: " + ex.Message, "");
            }
        }

        /// <summary>
        /// Adds CBRubric entries; here it is called for drops from a clipboard display. Unlike the
        /// Rubric version, it queries the chapter table once per new rubric and sets the title,
        /// bSaveCheck and the temp file after each new rubric. It attaches no polarity and has no
        /// exception handling. With auto-repertory on, it rebuilds and shows only the chart whose
        /// Index matches, without copying the rubric array to it.
        /// </summary>
        internal void AddRubricToClipboard(List<CBRubric> rList, int Index)
        {
            this.SetNeedsDisplayInRect(this.Frame);
            FrmClipController aForm = new FrmClipController(Index);
            if (ModDeclare.cClipform.ContainsKey(Index))
            {
                aForm = ModDeclare.cClipform[Index];
            } else
            {
                ModDeclare.cClipform.Add(Index, aForm);
            }

            if (aForm.aRubric == null)
            {
                aForm.aRubric = new CBRubric[0];
            }
            
            foreach (CBRubric r in rList)
            {
                if (ModMain.NewRubric(r, aForm.aRubric))
                {
                    Array.Resize(ref aForm.aRubric, aForm.aRubric.GetLength(0) + 1);
                    // Numbering matches the other overload: an array grown from 2 to 3 entries
                    // gets a new entry built with 3.
                    aForm.aRubric[aForm.aRubric.GetUpperBound(0)] = new CBRubric(r, aForm.aRubric.GetLength(0));

                    ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]", ModDeclare.SQLiteConnection1);

                    DataTable ChapBookTab = new DataTable("Chapters");
                    ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                    ModDeclare.SQLiteDataAdapter1.Fill(ChapBookTab);
                    // The filter keeps rows whose Chapter Code equals lOrdRef / 1000000 in integer
                    // division.
                    DataView ChapBookView = new DataView(ChapBookTab)
                    {
                        Sort = "[Chapter Code]",
                        RowFilter = "[Chapter Code]=" + (r.lOrdRef / 1000000).ToString()
                    };
                    if (ChapBookView.Count > 0)
                    {
                        aForm.aRubric[aForm.aRubric.GetUpperBound(0)].Book = ChapBookView[0]["Book Name"].ToString();
                        aForm.aRubric[aForm.aRubric.GetUpperBound(0)].Chapter = ChapBookView[0]["Chapter Name"].ToString();
                    }
                    aForm.aRubric[aForm.aRubric.GetUpperBound(0)].bHighlight = false;
                    CGRect aRect = ModDeclare.mainWindowController.Window.cv.Frame;
                    aRect.X = aRect.X + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
                    aRect.Y = aRect.Y + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;
                    ModDeclare.mainWindowController.Window.cv.DrawRect(aRect);
                    // The title and temp-file save happen only when a rubric is added.
                    // bChangedClipboards and hiding the window at the end happen on every call.
                    aForm.Window.Title = ModDeclare.gaCBSet[Index].Username;
                    ModDeclare.bSaveCheck = true;
                    ModMain2.SaveTempFile();
                    ModDeclare.anRubrictoClip.Add(new CBNums(r));
                }
            }

            if (ModDeclare.bAutoRepert)
            {
                frmRepChartController aRepertForm = null;
                foreach (KeyValuePair<int, frmRepChartController> kvp in ModDeclare.cRepertForm)
                {
                    aRepertForm = kvp.Value;
                    if (aRepertForm.Index == Index)
                    {
                        aRepertForm.Window.PrepareRCRems(true);
                        // ShowWindow receives this view's Window as its sender.
                        aRepertForm.ShowWindow(Window);
                    }
                }
            }

            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
            foreach (KeyValuePair<int, FrmClipController> aForm2 in ModDeclare.cClipform)
            {
                aForm2.Value.Window.cv.SetNeedsDisplayInRect(aForm2.Value.Window.cv.Frame);
                aForm2.Value.Window.cbdv.SetNeedsDisplayInRect(aForm2.Value.Window.cbdv.Frame);
            }

            ModDeclare.bChangedClipboards = true;
            aForm.Window.IsVisible = false;
        }

        /// <summary>
        /// A plain click on a button opens that clipboard's form, creating and registering it on
        /// first use. A Control-click toggles the button's index in ModDeclare.aCPHL, which
        /// DrawRect outlines in red.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            for (int i = 0; i<lRct.Count; i++) { // Check each clipboard button
                if (IsInRect(theEvent.LocationInWindow,lRct[i])) { // This is the one that was clicked 
                    if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask)) { // add clicked clipboard button to an array
                        // If the button is not in the list of clipboards add it in otherwise remove it
                        if (ModDeclare.aCPHL.IndexOf(i) > -1) {
                            ModDeclare.aCPHL.Remove(i);
                        } else {
                            ModDeclare.aCPHL.Add(i); // add the clipboard not selected to a list of selected clipboards.
                            // Sorting keeps aCPHL in ascending clipboard order after each
                            // addition.
                            ModDeclare.aCPHL.Sort();
                        }
                        this.SetNeedsDisplayInRect(this.Frame);                                                 // Update the graphics
                    } else { // open the clipboard clicked
                        FrmClipController aForm = null;
                        if (ModDeclare.cClipform.ContainsKey(i))
                        {
                            aForm = ModDeclare.cClipform[i];
                        }
                        else
                        {

                            aForm = new FrmClipController(i);
                            ModDeclare.cClipform.Add(i, aForm);
                            // Only a newly created form gets its title here; an existing form
                            // keeps its current title.
                            aForm.Window.Title = ModDeclare.gaCBSet[i].Username;
                        }
                        SetNeedsDisplayInRect(this.Frame);                                                 // Update the graphics
                        aForm.Window.cbdv.SetNeedsDisplayInRect(aForm.Window.cbdv.Frame);
                        aForm.ShowWindow(this.Window);
                        ModDeclare.mainWindowController.Window.vwBookView.LockFocus();
                        ModDeclare.mainWindowController.Window.vwBookView.UnlockFocus();
                    }
                }
            }
        }

        /// <summary>
        /// Uses strict comparisons, so a point exactly on an edge counts as outside. With a
        /// rectangle spanning X 2 to 62, X 2 and X 62 miss and X 3 hits; the same holds between Top
        /// and Bottom.
        /// </summary>
        bool IsInRect(CGPoint pt, CGRect r) {
            // convert pt to this coordinate system
            CGPoint p = ConvertPointToView(pt,this);
            if (p.X > r.Left && p.X < r.Right && p.Y > r.Top && p.Y < r.Bottom)
            {
                return true;
            } else {
                return false;
            }
        }
        /// <summary>
        /// Fills the dirty area with ModDeclare.cBackColorRight, then draws ten square buttons.
        /// Each button shows its label, its rubric count in red when non-zero, and a red inner
        /// outline when highlighted. It clears and refills lRct, which all hit testing depends on.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

            NSColor BackColor;
            try
            {
                BackColor = NSColor.FromRgb(104, 141, 252);
            } catch (Exception ex)
            {
                ModMain.ShowMessage(ex.Message + " in CBV Paint module");
                BackColor = NSColor.Red;
            }


            ModDeclare.cBackColorRight.SetFill();
            NSBezierPath outerShape;
            outerShape = new NSBezierPath();
            outerShape.AppendPathWithRect(dirtyRect);
            outerShape.Fill();

            NSImage aImage = new NSImage(NSBundle.MainBundle.BundlePath + "/Contents" + "/Resources" + "/images" + "/Square.png");


            nfloat w, h, x, y, mTop;

            // Each square's side is the view width minus 4, with a floor of 30, so a 64-wide view
            // gives 60-point squares. The first square starts 2 points in from the left and ends 2
            // points short of Bounds.Bottom: with Bottom 700 it spans 638 to 698.
            w = Bounds.Width - 4;
            if (w < 30) { w = 30; }
            h = w;
            x = Bounds.Left + 2;
            y = Bounds.Bottom - 2 - h;
            // The superview's frame origin offsets the stored hit rectangles below.
            nfloat dL = Superview.Frame.Left;
            nfloat dT = Superview.Frame.Top;
            nfloat dw = Superview.Frame.Width;
            nfloat dh = Superview.Frame.Height;

            NSStringAttributes aSA = new NSStringAttributes() { ForegroundColor = NSColor.Black };

            NSStringAttributes aSARepLocked = new NSStringAttributes() { ForegroundColor = NSColor.Red, Font = NSFont.FromFontName(ModDeclare.sDefaultFont, 16f) };

            lRct.Clear();
            NSString aString;
            // There are exactly ten buttons, for clipboard indexes 0 to 9, so gaCBSet must hold at
            // least ten entries.
            for (int i = 0; i < 10; i++) {
                mTop = 0;
                // Draw the picture 
                if (aImage != null) {
                    aImage.Draw(new CGRect(x,y,w,h));
                }
                if (ModDeclare.gaCBSet[i].Username.Length > 0)
                {
                    aString = new NSString(ModDeclare.gaCBSet[i].Username);
                }
                else
                {
                    // With no user name, the label is the localized "C" string plus the 1-based
                    // number, so button 0 shows that string followed by " 1".
                    aString = new NSString(String.Format(ModLocal.GetLocalString("C") + " {0}", i +1));
                }
                var aSize = aString.StringSize(aSA);
                // A label wider than the square is broken at spaces, one word per line; a single
                // word that is too wide is drawn on one line anyway.
                if (aSize.Width > w && aString.ToString().Split(' ').GetUpperBound(0)>0)
                {
                    //exceeding length, split lines
                    nfloat aTop = 0;
                    string newString = "";
                    // aTop starts at minus the word count times the line height and rises by each
                    // word's height, so the words stack downward. With two words of height 15,
                    // aTop is -30 and then -15, placing the words at y - h + 30 and y - h + 15.
                    aTop = -aString.ToString().Split(' ').GetLength(0) * aString.StringSize(aSA).Height;
                    foreach (string aStr in aString.ToString().Split(' '))
                    {
                        NSString aNStr = (NSString)aStr;
                        aSize = aNStr.StringSize(aSA);
                        NSStringDrawing_NSString.DrawInRect(aNStr, new CGRect(x + (w - aSize.Width) / 2, y - h + mTop - aTop, w, h), aSA);
                        aTop += aSize.Height;
                    }
                    aSize = ((NSString)newString).StringSize(aSA);
                    mTop = aSize.Height;
                }
                else
                {
                    // A one-line label is drawn with its rectangle raised one and a half line
                    // heights above y - h.
                    NSStringDrawing_NSString.DrawInRect(aString, new CGRect(x + (w - aSize.Width) / 2, y - h + mTop + aSize.Height * 1.5, w, h), aSA);
                }
                // The stored rectangle takes the superview's left edge as X and shifts Y by the
                // superview's top, so hit tests compare converted points against these offset
                // coordinates, not this view's own.
                lRct.Add(new CGRect(dL,y+dT,w,h));
                if (ModDeclare.cClipform.ContainsKey(i))
                {
                    FrmClipController aForm = ModDeclare.cClipform[i];
                    if (aForm.aRubric != null)
                    {
                        int RubricCount = aForm.aRubric.GetLength(0);
                        if (RubricCount > 0)
                        {
                            aString = new NSString(RubricCount.ToString());
                            aSize = aString.StringSize(aSARepLocked);
                            NSStringDrawing_NSString.DrawInRect(aString, new CGRect(x + (w - aSize.Width) / 2, y + (h - aSize.Height) / 2, aSize.Width, aSize.Height), aSARepLocked);
                        }
                    }
                }
                // Buttons listed in aCPHL get a red stroke inset 2 points inside the square.
                if (ModDeclare.aCPHL.IndexOf(i) > -1)
                {
                    NSColor.Red.SetStroke();
                    outerShape.RemoveAllPoints();
                    outerShape.AppendPathWithRect(new CGRect(x + 2, y + 2, w - 4, h - 4));
                    outerShape.Stroke();
                }
                // The next button sits h + 4 lower, so 60-point squares start 64 points apart:
                // 638, 574, 510 and so on.
                y -= (h + 4); // make allowance for borders
            }
        }
    }
    public class DoubleClickOutlineView : NSOutlineView
    {
        /// <summary>
        /// Only single clicks act here. The row is taken at X 50 and the click's Y, so a click
        /// anywhere across the row's width selects that row after clearing the previous selection.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            try
            {
                CGPoint p = new CGPoint(50, this.ConvertPointFromView(theEvent.LocationInWindow, null).Y);
                if (theEvent.ClickCount == 1)
                {
                    if (this.SelectedRow != -1)
                    {
                        this.DeselectRow(this.SelectedRow);
                    }
                    this.SelectRow(GetRow(p), true);
                    FrmSearch aForm = (FrmSearch)this.Window;
                    BookChap aBook = (BookChap)ItemAtRow(this.SelectedRow);
                }
            }
            catch (Exception ex)
            {
                string os = ex.Message;
            }
        }

    }
    public class MMTextViewOld : NSTextView
    {

        public MMTextViewOld()
        {
        }
        public MMTextViewOld(CGRect rect) : base(rect)
        {

        }

        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);
        }
        /// <summary>
        /// Only Command-clicks act here: the point is converted, flipped vertically and used to
        /// open the context menu. base.MouseDown is not called, so other clicks get no default
        /// handling.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            if (((long)theEvent.ModifierFlags & (long)NSEventModifierMask.CommandKeyMask) == (long)NSEventModifierMask.CommandKeyMask)
            {
                CGPoint p = this.ConvertPointFromView(theEvent.LocationInWindow, this.Superview.Superview);
                // The Y value is turned into a distance from the top: with a frame 300 high, p.Y
                // 40 becomes 260.
                p.Y = this.Frame.Height - p.Y;
                OpenMenu(p);
            }
        }
        /// <summary>
        /// Pops up a RightClickHierMenu owned by this view's window, with its first item placed at
        /// p in this view's coordinates.
        /// </summary>
        internal void OpenMenu(CGPoint p)
        {
            RightClickHierMenu aMenu = new RightClickHierMenu();
            aMenu.owner = (MainWindow)this.Window;
            aMenu.PopUpMenu((NSMenuItem)aMenu.ItemAt(0), p, this);
        }
    }
}
