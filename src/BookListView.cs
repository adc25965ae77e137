/*
 * Makes the book and chapter outline in the main window respond to drag and drop, keyboard
 * shortcuts, typing and Command-clicks. When a drag ends, DragDropBackToRubric reads the rubric
 * that the source view left in the shared ModDeclare buffers. It selects that rubric's chapter
 * here, finds the rubric's slot in the window's lRubric array and updates the slider, hierarchy
 * view and display views. KeyDown reads the modifier keys in a fixed order: Control, then Command,
 * Shift, Alternate, and finally no modifier. With no modifier it routes the key by
 * ModDeclare.nTabCtlIndex, which the Command tab shortcuts keep one above the selected TabView1
 * index. Most state lives in ModDeclare statics and the main window, not in this view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO;
using System.Linq;
using Foundation;
using AppKit;
using GalroVex;
using Nevron.Nov.DataFormats;
namespace GalroVex
{
    /// <summary>
    /// An outline view whose rows are BookChap items. Top-level chapters have a null bcParent, and
    /// child rows point to their chapter through bcParent and name it in SParent.
    /// </summary>
    public class BookListView : NSOutlineView
    {
        /// <summary>
        /// Environment.TickCount in milliseconds at the last type-ahead key in tab 4, used to tell
        /// whether the next key continues the same search.
        /// </summary>
        private int nTypeTime;
        /// <summary>
        /// Lower-cased type-ahead buffer for tab 4. It is cleared after a pause of more than 2000
        /// ms, and it is also handed to the search-as-you-type window opened with Shift+11.
        /// </summary>
        private string stvSearch = "";

        public BookListView() : base()
        {
        }

        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return base.AcceptsFirstMouse(theEvent);
        }
        /// <summary>
        /// Returning true lets the outline become first responder, so KeyDown below receives key
        /// events at all.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        /// <summary>
        /// Every drag that moves over the view is answered with Copy, whatever the source, so the
        /// drag session treats this view as a valid target.
        /// </summary>
        public override NSDragOperation DraggingUpdated(NSDraggingInfo sender)
        {
            return NSDragOperation.Copy;

        }

        public override void DraggingExited(NSDraggingInfo sender)
        {
            base.DraggingExited(sender);
        }

        /// <summary>
        /// Same answer as DraggingUpdated, so the drop is offered as a copy from the moment the
        /// drag enters.
        /// </summary>
        public override NSDragOperation DraggingEntered(NSDraggingInfo sender)
        {
            return NSDragOperation.Copy;
        }

        /// <summary>
        /// The base outline draws first. In a light appearance the shared tree background colour is
        /// then filled over the clip rect, and in any appearance whose name contains "Dark" nothing
        /// is added.
        /// </summary>
        public override void DrawRect(CoreGraphics.CGRect clipRect)
        {
            base.DrawRect(clipRect);
            if (!NSAppearance.CurrentAppearance.Name.Contains("Dark"))
            {
                ModDeclare.cTreeBackCol.DrawSwatchInRect(clipRect);
            }
        }

        /// <summary>
        /// When a drag session ends, the dragged rubric is shown again in the book list and the
        /// linked views.
        /// </summary>
        public override void DraggingEnded(NSDraggingInfo sender)
        {
            DragDropBackToRubric(sender);
        }
        /// <summary>
        /// Branches on the drag source's runtime type name. CBDisplayView and RCRubricView read
        /// ModDeclare.dragCBRubric, and RepDisplayView and HierView read ModDeclare.dragRubric.
        /// Other sources do nothing. Only element 0 of the buffer is used.
        /// </summary>
        private static void DragDropBackToRubric(NSDraggingInfo source)
        {
            // Row of the chapter in the outline. RowForItem gives -1 for an item that is not
            // shown.
            nint lRow = -1;
            // Index of the dropped rubric in the window's lRubric array, which later drives the
            // slider.
            int iEvent = 0;
            BookChap TempBook;

            if (source.DraggingSource.GetType().ToString() == "GalroVex.CBDisplayView")
            {
                    // An empty or null buffer ends the call here, because element 0 is read on
                    // every later line of this branch.
                    if (ModDeclare.dragCBRubric == null || ModDeclare.dragCBRubric.Count == 0)
                    return;
                // Switches to the first tab so the book list and rubric views are the ones
                // updated.
                ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
                // Integer division drops the in-chapter position and keeps the chapter code, so an
                // lOrdRef of 12000345 looks up chapter 12 in dsRep by its ChapterCode column.
                TempBook = ModMain.TVFindvalue(ModDeclare.dsRep, Convert.ToInt32(ModDeclare.dragCBRubric[0].lOrdRef / 1000000), "ChapterCode");

                // A chapter code that is not found leaves TempBook null, and the drop changes
                // nothing beyond the tab switch.
                if (TempBook is object)
                {
                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook.bcParent);
                    // The parent chapter has to be expanded before the child row exists in the
                    // outline. Without this step RowForItem on the next line could return -1 for a
                    // collapsed chapter.
                    ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(TempBook.bcParent);
                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook);
                    // Selection is changed only when the chapter is not already selected, so
                    // dropping the current chapter again does not reselect or scroll.
                    if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRow != lRow)
                    {
                        ModDeclare.mainWindowController.Window.vwBookView.DeselectRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
                        ModDeclare.mainWindowController.Window.vwBookView.SelectRow(lRow, true);
                        ModDeclare.mainWindowController.Window.vwBookView.ScrollRowToVisible(lRow);
                        if (ModDeclare.bShowHier == true)
                        {
                            // The hierarchy view is redrawn so that it follows the new chapter
                            // selection.
                            ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                        }

                    }
                    // Counter is one-based, so Counter 5 points at slot 4. That slot is used only
                    // when it lies inside lRubric and holds the same rubric name, ignoring case.
                    if (ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0) >= ModDeclare.dragCBRubric[0].Counter - 1)
                    {
                        iEvent = ModDeclare.dragCBRubric[0].Counter - 1;
                        // A nonzero case-insensitive compare means the slot holds a different
                        // rubric, so the array is searched by name. If no name matches, iEvent
                        // keeps the value Counter - 1.
                        if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[iEvent].sRubric, ModDeclare.dragCBRubric[0].sRubric, true) != default)
                        {
                            for (int counter = 0; counter <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); counter++)
                            {
                                if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[counter].sRubric, ModDeclare.dragCBRubric[0].sRubric, true) == default)
                                {
                                    iEvent = counter;
                                    break;
                                }

                            }
                        }
                    }
                    else
                    {
                        // Counter is beyond the rubric list, so the position cannot be trusted.
                        // The rubric is found by name alone. If nothing matches, iEvent stays 0.
                        for (int counter = 0; counter <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); counter++)
                        {
                            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[counter].sRubric, ModDeclare.dragCBRubric[0].sRubric, true) == default)
                            {
                                iEvent = counter;
                                break;
                            }
                        }
                    }
                    // The book list is redrawn after the selection and index work above.
                    ModDeclare.mainWindowController.Window.vwBookView.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.vwBookView.Frame);
                    if (ModDeclare.bShowHier == true)
                    {
                        // In hierarchy mode the rubric is located by node and name in the
                        // hierarchy, and the slider is not moved.
                        ModMain2.FindRubricinHierarch(ModDeclare.dragCBRubric[0].sNode, ModDeclare.dragCBRubric[0].sRubric);
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    }

                    else
                    {
                        // The slider is moved only while the rubric display view is visible.
                        // ChangeSlider is then called so that the slider's handler runs for the
                        // new value, and CheckMatch is given the dropped rubric.
                        if (ModDeclare.mainWindowController.Window.rdv.Hidden == false)
                        {
                            ModDeclare.mainWindowController.Window.sl1.IntValue = iEvent;
                            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
                            ModMain2.CheckMatch(ModDeclare.dragCBRubric[0]);
                        }                            
                    }
                }

            }
            else if (source.DraggingSource.GetType().ToString() == "GalroVex.RCRubricView")
            {
                     // As in the branch above, an empty buffer is ignored because element 0 is
                     // read on later lines.
                     if (ModDeclare.dragCBRubric == null || ModDeclare.dragCBRubric.Count == 0)
                    return;
                // Same chapter lookup as in the CBDisplayView branch: the tab is switched and
                // lOrdRef / 1000000 gives the chapter code.
                ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
                TempBook = ModMain.TVFindvalue(ModDeclare.dsRep, Convert.ToInt32(ModDeclare.dragCBRubric[0].lOrdRef / 1000000), "ChapterCode");
                if (TempBook is object)
                {
                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook.bcParent);
                    // Expanding the parent first makes the child row available, so
                    // RowForItem(TempBook) below returns a real row.
                    ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(TempBook.bcParent);

                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook.bcParent);
                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook);
                    if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRow != lRow)
                    {
                        ModDeclare.mainWindowController.Window.vwBookView.DeselectRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
                        ModDeclare.mainWindowController.Window.vwBookView.SelectRow(lRow, true);
                        // After a selection change the rubric display view is redrawn rather than
                        // the hierarchy view.
                        ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);

                    }
                    // The slider is set from Counter minus one, with no search by name, unlike
                    // the CBDisplayView branch.
                    ModDeclare.mainWindowController.Window.sl1.IntValue = ModDeclare.dragCBRubric[0].Counter - 1;
                    // Applies the new slider value and then runs CheckMatch on the dropped rubric,
                    // whichever view mode is active.
                    ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
                    ModMain2.CheckMatch(ModDeclare.dragCBRubric[0]);
                    if (ModDeclare.bShowHier == true)
                    {
                        // In hierarchy mode the rubric is also found in the hierarchy, and the
                        // hierarchy panel is passed the main window through PnlExpNode_MouseDown
                        // before it is redrawn.
                        ModMain2.FindRubricinHierarch(ModDeclare.dragCBRubric[0].sNode, ModDeclare.dragCBRubric[0].sRubric);
                        ModDeclare.mainWindowController.Window.rhv.PnlExpNode_MouseDown(ModDeclare.mainWindowController.Window);
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    }

                    else
                    {
                        ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);
                    }

                    // Every open repertory chart window is then minimised, so the main window is
                    // left in view.
                    foreach (KeyValuePair<int, frmRepChartController> kvp in ModDeclare.cRepertForm)
                    {
                        kvp.Value.Window.Miniaturize(source);
                    }

                    // Every open clipboard window is minimised in the same way.
                    foreach (KeyValuePair<int, FrmClipController> kvp in ModDeclare.cClipform)
                    {
                        kvp.Value.Window.Miniaturize(source);
                    }
                }

            }
            else if (source.DraggingSource.GetType().ToString() == "GalroVex.RepDisplayView" || source.DraggingSource.GetType().ToString() == "GalroVex.HierView")
            {
                // This branch reads ModDeclare.dragRubric rather than dragCBRubric, and takes the
                // chapter code from lOrdRef / 1000000 as the other branches do.
                ModDeclare.mainWindowController.Window.TabView1.SelectAt(0);
                TempBook = ModMain.TVFindvalue(ModDeclare.dsRep, Convert.ToInt32(ModDeclare.dragRubric[0].lOrdRef / 1000000), "ChapterCode");
                if (TempBook is object)
                {
                    // The chapter's row is tried first. The parent is expanded only when the row
                    // is hidden (-1) and a parent exists, so an already visible chapter is not
                    // expanded again.
                    lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook);
                    if (lRow == -1 && TempBook.bcParent != null)
                    {
                        lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook.bcParent);
                        ModDeclare.mainWindowController.Window.vwBookView.ExpandItem(TempBook.bcParent);
                        lRow = ModDeclare.mainWindowController.Window.vwBookView.RowForItem(TempBook);
                    }
                    if (ModDeclare.mainWindowController.Window.vwBookView.SelectedRow != lRow)
                    {
                        // The old row is deselected and the chapter's row selected. The hierarchy
                        // view is redrawn only in hierarchy mode.
                        ModDeclare.mainWindowController.Window.vwBookView.DeselectRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);
                        ModDeclare.mainWindowController.Window.vwBookView.SelectRow(lRow, true);
                        if (ModDeclare.bShowHier == true)
                        {
                            ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                        }
                    }
                    // lOrdRef % 1000000 is the position inside the chapter, so 12000345 gives 345.
                    // The name is checked at that slot only when the position is inside the rubric list.
                    // Otherwise the list is searched by name.
                    if (ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0) >= (int)(ModDeclare.dragRubric[0].lOrdRef % 1000000))
                    {
                        iEvent = (int)(ModDeclare.dragRubric[0].lOrdRef % 1000000);
                        // A nonzero case-insensitive compare means the slot given by lOrdRef holds
                        // another rubric, so the whole array is searched by name. If nothing
                        // matches, iEvent keeps the lOrdRef position.
                        if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[iEvent].sRubric, ModDeclare.dragRubric[0].sRubric, true) != 0)
                        {
                            for (int counter = 0, loopTo = ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); counter <= loopTo; counter++)
                            {
                                if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[counter].sRubric, ModDeclare.dragRubric[0].sRubric, true) == default)
                                {
                                    iEvent = counter;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // The position lies past the end of lRubric, so the rubric is found by
                        // name alone, and iEvent stays 0 when no name matches.
                        for (int counter = 0; counter <= ModDeclare.mainWindowController.Window.lRubric.GetUpperBound(0); counter++)
                        {
                            if (string.Compare(ModDeclare.mainWindowController.Window.lRubric[counter].sRubric, ModDeclare.dragRubric[0].sRubric, true) == default)
                            {
                                iEvent = counter;
                                break;
                            }
                        }
                    }
                    // CheckMatch runs for every drop from these two sources, before either view
                    // mode is handled.
                    ModMain2.CheckMatch(ModDeclare.dragRubric[0]);
                    ModDeclare.mainWindowController.Window.vwBookView.ScrollRowToVisible(ModDeclare.mainWindowController.Window.sl1.IntValue);
                    if (ModDeclare.bShowHier == true)
                    {
                        ModMain2.FindRubricinHierarch(ModDeclare.dragRubric[0].sNode, ModDeclare.dragRubric[0].sRubric);
                        ModDeclare.mainWindowController.Window.rhv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rhv.Frame);
                    }
                    else
                    {
                        if (ModDeclare.mainWindowController.Window.rdv.Hidden == false)
                        {
                            // When the display view is visible, the slider jumps to the found
                            // rubric and the view is redrawn.
                            ModDeclare.mainWindowController.Window.sl1.IntValue = iEvent;
                            ModDeclare.mainWindowController.Window.sl1.ChangeSlider();
                            ModDeclare.mainWindowController.Window.rdv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.rdv.Frame);

                            // The chart windows and clipboard windows are minimised only in this
                            // visible-display case, not in hierarchy mode.
                            foreach (KeyValuePair<int, frmRepChartController> kvp in ModDeclare.cRepertForm)
                            {
                                kvp.Value.Window.Miniaturize(source);
                            }

                            foreach (KeyValuePair<int, FrmClipController> kvp in ModDeclare.cClipform)
                            {
                                kvp.Value.Window.Miniaturize(source);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reading this property has a side effect. Unless the application is still loading, each
        /// read reloads the tab names of the main window before the base value is returned.
        /// </summary>
        public override bool InLiveResize
        {
            get
            {
                if (!ModDeclare.bLoading)
                {
                    ModMain2.LoadTabNames((MainWindow)Window);
                }
                return base.InLiveResize;
            }
        }
        /// <summary>
        /// Dispatches a key press by its modifier in the fixed order Control, Command, Shift,
        /// Alternate, then none. A press with several modifiers is handled only by the first of
        /// these that it carries. Key codes are AppKit virtual key codes, not characters.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            // Cached main window used by most cases. Some cases cast Window instead, which assumes
            // this view sits in a MainWindow.
            MainWindow window = ModDeclare.mainWindowController.Window;
            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ControlKeyMask))
            {
                switch (theEvent.KeyCode)
                {
                    case var @case when @case == 4:
                        {
                            // Ctrl + h - show/hide hierarch
                            ((MainWindow)Window).ShowHide(new object(), new EventArgs());
                            break;
                        }

                    case var case1 when case1 == 12:
                        {
                            // Control with this key closes through the same ModMain2.Close path as
                            // the Command quit case.
                            ModMain2.Close(Window, new EventArgs());
                            break;
                        }
                }
            }
            else if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask))
            {
                switch (theEvent.KeyCode)
                {
                    case 35          // Cmd + p - Patients
                   :
                        {
                            // Cmd + p - Patients
                            ((MainWindow)Window).OpenPatients();
                            break;
                        }

                    case 12          // Cmd + q - Quit
                   :
                        {
                            // Cmd + q - Quit
                            ModMain2.Close(Window, new EventArgs());
                            break;
                        }

                    case 15:
                        {
                            // Each tab shortcut stores nTabCtlIndex as the TabView1 index plus
                            // one: here 1 for tab 0, 2 for tab 1, 3 for tab 2 and 4 for tab 3. The
                            // plain-key switch at the end relies on this mapping.
                            ModDeclare.nTabCtlIndex = 1;
                            window = ModDeclare.mainWindowController.Window;
                            window.TabView1.SelectAt(0);
                            break;
                        }

                    case 3           // search
                   :
                        {
                            // search dialog
                            ((MainWindow)Window).OpenSearch();
                            break;
                        }

                    case 7:
                        {
                            ModDeclare.nTabCtlIndex = 3;
                            window.TabView1.SelectAt(2);
                            break;
                        }

                    case 2           // text tab
                   :
                        {
                            // text tab
                            ModDeclare.nTabCtlIndex = 4;
                            window.TabView1.SelectAt(3);
                            break;
                        }

                    case 8           // print
                   :
                        {
                            // print
                            ModMain2.OpenRxComp(new object(), new EventArgs());
                            break;
                        }

                    case 46          // graphics tab
                   :
                        {
                            // graphics tab
                            ModDeclare.nTabCtlIndex = 2;
                            window.TabView1.SelectAt(1);
                            break;
                        }

                    case 43          // preferences
                   :
                        {
                            // Preferences
                            ModMain2.ShowPreferences(Window);
                            break;
                        }

                    case 34          // help
                   :
                        {
                            // cmd + i help
                            var formInsight = new frmInsightController();
                            // RunModalForWindow blocks in a modal loop until that window stops it,
                            // so this handler does not return until then.
                            NSApplication.SharedApplication.RunModalForWindow(formInsight.Window);
                            break;
                        }

                    case 17          // theme dialog.themes
                   :
                        {
                            // The themes sheet is attached to the main window rather than shown as
                            // a separate window.
                            var sheet = new ThemesSheetController();
                            sheet.ShowSheet((MainWindow)Window);
                            break;
                        }

                    // The number keys share one case. Each key code's place in the table below is
                    // the clipboard index passed on, so 18 gives 0, 23 gives 4 and 22 gives 5. The
                    // table's order, not the numeric order of the codes, sets the index.
                    case 18     // 1
                    or 19         // 2
                    or 20         // 3
                    or 21         // 4
                    or 23         // 6
                    or 22         // 5
                    or 26         // 7
                    or 28         // 8
                    or 25         // 9
                    or 29:
                        {
                            // clipboard 0
                            int cb = Array.IndexOf(new int[] { 18, 19, 20, 21, 23, 22, 26, 28, 25, 29 }, (int)theEvent.KeyCode);
                            // A new clipboard controller is made for the index and passed by
                            // reference, so ActivateClipboard can replace it.
                            var _with1 = new FrmClipController(cb);
                            ModMain.ActivateClipboard(cb, ref _with1);
                            break;
                        }
                }
            }
            else if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.ShiftKeyMask))
            {
                switch (theEvent.KeyCode)
                {
                    case 15          // Z
                   :
                        {
                            // Redo
                            ModMain2.Redo(new object(), new EventArgs());
                            break;
                        }

                    case 6          // Y
                   :
                        {
                            // Undo
                            ModMain2.Undo(new object(), new EventArgs());
                            break;
                        }

                    // Key code 17 is absent from the lookup table, so Array.IndexOf gives -1 for
                    // it, and that value is passed on as the clipboard index.
                    case 17     // Clipboard Panel
                    or 18         // Clipboard 1
                    or 19         // Clipboard 2
                    or 20         // Clipboard 3
                    or 21         // Clipboard 4
                    or 22         // Clipboard 5
                    or 23   // Clipboard 6
                    or 25   // Clipboard 7
                    or 26   // Clipboard 8
                    or 28   // Clipboard 9
                    or 29: // Clipboard 10
                        {
                            int cb = Array.IndexOf(new int[] { 18, 19, 20, 21, 23, 22, 26, 28, 25, 29 }, (int)theEvent.KeyCode);
                            // Both branches build a clipboard controller and activate it in the
                            // same way, whichever tab index is set.
                            if (ModDeclare.nTabCtlIndex == 0)
                            {
                                var _with2 = new FrmClipController(cb);
                                ModMain.ActivateClipboard(cb, ref _with2);
                            }
                            else
                            {
                                var _with3 = new FrmClipController(cb);
                                ModMain.ActivateClipboard(cb, ref _with3);
                            }

                            break;
                        }

                    case 8          // copy
                   :
                        {
                            // copy
                            ModMain2.Copy(new object(), new EventArgs());
                            break;
                        }

                    case 32          // repertory chart
                   :
                        {
                            // rep chart
                            ModMain2.ShowRepChart((MainWindow)Window);
                            break;
                        }

                    case 13          // quick search find
                   :
                        {
                            // quick search find
                            var parent = (BookChap)window.vwBookView.ItemAtRow(window.vwBookView.SelectedRow);
                            if (parent == null)
                            {
                                break;
                            }
                            string curTitle;
                            // For a child row the search title is its chapter name held in
                            // SParent. For a chapter row it is the row's own Name.
                            if (parent.SParent != null)
                            {
                                curTitle = parent.SParent;
                            }
                            else
                            {
                                curTitle = parent.Name;
                            }

                            ModMain2.ShowQuickSearch(this, curTitle);
                            break;
                        }

                    case 14          // chapter search
                   :
                        {
                            // chap search
                            ClsfmDRAVIRIO.ShowChapterFind();
                            break;
                        }

                    case 9          // search all
                   :
                        {
                            // search all
                            ModMain2.SelectAllRubrics();
                            break;
                        }

                    case 4          // search hierarchy
                   :
                        {
                            // search hierarch
                            ModMain2.ShowHideHier();
                            break;
                        }

                    case 11          // search repertory
                   :
                        {
                            // search rep
                            window.rdv.bSAYT = true;
                            var sayt = new frmSAYTController();
                            ClsfmDRAVIRIO.VTYPcontroller.Add(sayt);
                            // The new window starts with the current type-ahead buffer, which
                            // holds whatever was typed in tab 4 less than two seconds apart.
                            sayt.Window.newtext = stvSearch;
                            sayt.ShowWindow(this);
                            break;
                        }
                }
            }
            else if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.AlternateKeyMask))
            {
                switch (theEvent.KeyCode)
                {
                    // Next
                    case 45:
                        {
                            var lv = window.vwBookView;
                            var lRow = lv.SelectedRow;
                            string title;
                            // A row counts as a child when SParent is neither null nor empty. The
                            // single & evaluates both sides, so ItemAtRow is called twice.
                            if (((BookChap)lv.ItemAtRow(lRow)).SParent != null & ((BookChap)lv.ItemAtRow(lRow)).SParent != "")
                            {
                                title = ((BookChap)lv.ItemAtRow(lRow)).SParent;
                                var parent = ((BookChap)lv.ItemAtRow(lv.SelectedRow)).bcParent;
                                lRow = (int)lv.RowForItem(parent);
                            }
                            else
                            {
                                title = ((BookChap)lv.ItemAtRow(lRow)).Name;
                            }

                            // From the last row, or when no later top-level row exists, the
                            // selection wraps round to row 0.
                            if (lRow == lv.RowCount - 1)
                            {
                                lv.SelectRow(0, false);
                            }
                            else
                            {
                                bool found = false;
                                for (nint c = lRow + 1, loopTo = lv.RowCount - 1; c <= loopTo; c++)
                                {
                                    if (((BookChap)lv.ItemAtRow(c)).SParent is null || ((BookChap)lv.ItemAtRow(c)).SParent == "")
                                    {
                                        // SelectRow with false replaces the current selection
                                        // instead of adding to it.
                                        lv.SelectRow(c, false);
                                        found = true;
                                        break;
                                    }
                                }

                                if (!found)
                                {
                                    lv.SelectRow(0, false);
                                }
                            }

                            break;
                        }

                    // Moves to the previous top-level chapter, skipping any row whose Name equals
                    // the current chapter's title. When the start is row 0 the loop does not run,
                    // and the selection wraps round to the last row.
                    case 35:
                        {
                            var lv = window.vwBookView;
                            var lRow = lv.SelectedRow;
                            string title;
                            if (((BookChap)lv.ItemAtRow(lRow)).SParent != null & ((BookChap)lv.ItemAtRow(lRow)).SParent != "")
                            {
                                title = ((BookChap)lv.ItemAtRow(lRow)).SParent;
                                var parent = ((BookChap)lv.ItemAtRow(lv.SelectedRow)).bcParent;
                                lRow = (int)lv.RowForItem(parent);
                            }
                            else
                            {
                                title = ((BookChap)lv.ItemAtRow(lRow)).Name;
                            }

                            bool found = false;
                            for (nint c = lRow - 1, loopTo1 = 0; c >= loopTo1; c -= 1)
                            {
                                if (((BookChap)lv.ItemAtRow(c)).SParent is null || ((BookChap)lv.ItemAtRow(c)).SParent == "")
                                {
                                    if (((BookChap)lv.ItemAtRow(c)).Name != title)
                                    {
                                        lv.SelectRow(c, false);
                                        found = true;
                                        break;
                                    }
                                }
                            }

                            if (!found)
                            {
                                lv.SelectRow(lv.RowCount - 1, false);
                            }

                            break;
                        }
                }
            }
            else
            {
                // With no modifier the key goes to the tab recorded in nTabCtlIndex. Values
                // outside 1 to 5 do nothing.
                switch (ModDeclare.nTabCtlIndex)
                {
                    case 1:
                        {
                            // Tab 1 passes keys on to the hierarchy view or the rubric display
                            // view, depending on which one is showing.
                            if (ModDeclare.bShowHier)
                            {
                                window.rhv.KeyDown(theEvent);
                            }
                            else
                            {
                                window.rdv.KeyDown(theEvent);
                            }

                            break;
                        }

                    // Tab 2 is a one-key jump among top-level chapters only (null bcParent). The
                    // search runs from the row after the selection to the end, then wraps round
                    // from row 0 up to and including the selected row.
                    case 2:
                        {
                            nint cur = window.vwBookView.SelectedRow;
                            for (nint i = cur + 1, loopTo2 = window.vwBookView.RowCount - 1; i <= loopTo2; i++)
                            {
                                var book = (BookChap)window.vwBookView.ItemAtRow(i);
                                if (book.bcParent == null && book.Name.ToLower().StartsWith(theEvent.Characters.ToLower()))
                                {
                                    window.vwBookView.SelectRow(i, true);
                                    return;
                                }
                            }

                            for (nint i = 0, loopTo3 = cur; i <= loopTo3; i++)
                            {
                                var book = (BookChap)window.vwBookView.ItemAtRow(i);
                                if (book.bcParent == null && book.Name.ToLower().StartsWith(theEvent.Characters.ToLower()))
                                {
                                    window.vwBookView.SelectRow(i, true);
                                    return;
                                }
                            }

                            break;
                        }

                    case 3:
                        {
                            // Tab 3 keeps the outline's built-in key handling.
                            base.KeyDown(theEvent);
                            break;
                        }

                    case 4:
                        {
                            // TickCount is in milliseconds. Keys typed within 2000 ms of each
                            // other add to the buffer, so "a" then "b" searches "ab", while a
                            // longer pause starts again from "b".
                            if (Environment.TickCount - nTypeTime > 2000)
                            {
                                stvSearch = "";
                            }

                            nTypeTime = Environment.TickCount;
                            stvSearch = stvSearch + theEvent.Characters.ToLower();
                            var _with4 = (MainWindow)Window;
                            var lv = _with4.vwBookView;
                            var cur = lv.SelectedRow;
                            for (nint i = cur + 1, loopTo4 = lv.RowCount - 1; i <= loopTo4; i++)
                            {
                                var book = (BookChap)lv.ItemAtRow(i);
                                // Unlike tab 2, this search matches only child rows (non-null
                                // bcParent), again wrapping round past the end to row 0.
                                if (book.bcParent != null && book.Name.ToLower().StartsWith(stvSearch))
                                {
                                    lv.SelectRow(i, true);
                                    // The old row is deselected explicitly, because SelectRow with
                                    // true extends the selection instead of replacing it.
                                    lv.DeselectRow(cur);
                                    lv.ScrollRowToVisible(i);
                                    return;
                                }
                            }

                            for (nint i = 0, loopTo5 = cur; i <= loopTo5; i++)
                            {
                                var book = (BookChap)lv.ItemAtRow(i);
                                if (book.bcParent != null && book.Name.ToLower().StartsWith(stvSearch))
                                {
                                    lv.SelectRow(i, true);
                                    lv.DeselectRow(cur);
                                    lv.ScrollRowToVisible(i);
                                    return;
                                }
                            }

                            break;
                        }

                    case 5:
                        {
                            window.rdv.KeyDown(theEvent);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Only Command-clicks open context menus here. Every other click goes to the base
        /// outline's normal selection handling.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            if (((long)theEvent.ModifierFlags & 1048576L) == 1048576L /*NSEventModifierMask.CommandKeyMask*/ )
            {
                // In tab 1 the tree menu opens at the click's window location, owned by the main
                // window.
                if (ModDeclare.nTabCtlIndex == 1)
                {
                    using (var value = new RightClickTreeMenu())
                    {
                        var @event = theEvent.LocationInWindow;
                        value.owner = (MainWindow)Window;
                        value.PopUpMenu(value.ItemAt(0), @event, Window.ContentView);
                    }
                }
                else if (ModDeclare.nTabCtlIndex == 2 || (ModDeclare.nTabCtlIndex == 6 && ModDeclare.srchIndex == 2))
                {
                    if (SelectedRow != -1 && ((BookChap)ItemAtRow(SelectedRow)).MD == null)
                    {
                        // The click point is converted from the window base into this view's
                        // coordinates with respect to its superview, and the menu is then shown in
                        // the main window's content view.
                        var point = ConvertPointFromView(theEvent.LocationInWindow, Superview);
                        var test = (BookChap)ItemAtRow(SelectedRow);
                        List<int> list = new List<int>(); // options to disable based on item selected
                        // Plain string equality decides whether the item's parent directory is the
                        // My Notes folder. sDocPath must therefore already end with a path
                        // separator for a note inside it to match.
                        if (Path.GetDirectoryName(test.SParent) != ModDeclare.sDocPath + "My Notes")
                        {
                            list.Add(0);
                            list.Add(4);
                        }
                        else
                        {
                            list.Add(1);
                            list.Add(5);
                        }

                        using (var mynotesmenu = new MyNotesMenu(list))
                        {
                            mynotesmenu.PopUpMenu(mynotesmenu.ItemAt(0), point, ModDeclare.mainWindowController.Window.ContentView);
                        }
                    }
                    else if (SelectedRow != -1 && ((BookChap)ItemAtRow(SelectedRow)).Name == ModLocal.GetLocalString("My Notes"))
                    {
                        var point = ConvertPointFromView(theEvent.LocationInWindow, Superview);
                        var test = (BookChap)ItemAtRow(SelectedRow);
                        List<int> list = new List<int>(); // options to disable based on item selected
                        if (Path.GetDirectoryName(test.SParent) != ModDeclare.sDocPath + "My Notes")
                        {
                            list.Add(0);
                            list.Add(1);
                            list.Add(4);
                        }
                        else
                        {
                            list.Add(1);
                            list.Add(5);
                        }

                        var mynotesmenu = new MyNotesMenu(list);
                        mynotesmenu.Items[1].Enabled = false;
                        mynotesmenu.PopUpMenu(mynotesmenu.ItemAt(0), point, ModDeclare.mainWindowController.Window.ContentView);
                    }
                    else
                    {
                        var point = ConvertPointFromView(theEvent.LocationInWindow, Superview);
                        using (var matmedmenu = new MatMedMenu())
                        {
                            matmedmenu.PopUpMenu(matmedmenu.ItemAt(0), point, ModDeclare.mainWindowController.Window.ContentView);
                        }
                    }
                }
            }
            else
            {
                base.MouseDown(theEvent);
            }
        }
    }
}
