/*
 * Undoes the last jump by restoring the view saved in ModDeclare.oldHyperC[0]. It first records a
 * redo entry, then reselects the saved book and chapter in the outline. Next it either finds the
 * saved rubric text in the hierarchy view or restores the saved slider position. Finally it drops
 * the used entry from the four-slot history. Any exception ends the method silently.
 */
using System;
using AppKit;
using Foundation;

namespace GalroVex
{
    public partial class MainWindow : NSWindow
    {
        internal void Undo(object sender, EventArgs e)
        {
            int i = 0;
            try
            {
                if (ModDeclare.nTabCtlIndex == 2)
                    return;
                // KeepRedo runs before any state changes, so it captures the view as it is now.
                ModMain2.KeepRedo(this);

                int newChap;
                foreach (var c in ModDeclare.dsRep.BookChaps)
                {
                    newChap = c.ChapCode;
                    // lOrdRef packs book and chapter together; for example, 1203000045 / 100000000
                    // gives book 12, and / 1000000 gives chapter 1203, which is matched below.
                    if (newChap == ModDeclare.oldHyperC[0].rub.lOrdRef / 100000000L)
                    {
                        // Cross-reference data is reloaded only when the saved book differs from
                        // the one loaded.
                        if (ModDeclare.nLoadedBook != newChap)
                        {
                            ModMain.LoadXRef(newChap, ref ModDeclare.tXRefData);
                            ModDeclare.nLoadedBook = newChap;
                        }
                        for (int cnum = 0; cnum < c.Chapters.Count; cnum++)
                        {
                            if (ModDeclare.oldHyperC[0].rub.lOrdRef / 1000000L == c.Chapters[cnum].ChapCode)
                            {
                                vwBookView.SelectRow(vwBookView.RowForItem(c.Chapters[cnum]), true);
                                vwBookView.ScrollRowToVisible(vwBookView.SelectedRow);
                                // If the chapter is already displayed, only the selection changes
                                // and the display is not reloaded.
                                if (ModDeclare.nLoadedChapter == ModDeclare.oldHyperC[0].rub.lOrdRef / 1000000L)
                                    break;
                                ModMain.LoadDisplay((int)(ModDeclare.oldHyperC[0].rub.lOrdRef / 1000000L), this);
                                ModDeclare.nLoadedChapter = (int)(ModDeclare.oldHyperC[0].rub.lOrdRef / 1000000L);
                                break;
                            }
                        }
                        break;
                    }
                }

                if (!rhv.Hidden)
                {
                    ClsCompare.SymptomComparer c = new ClsCompare.SymptomComparer();
                    // The binary search needs lRubric in symptom order, so a miss triggers a
                    // symptom sort and a second search.
                    int searchfor = Array.BinarySearch(lRubric, ModDeclare.oldHyperC[0].sText, c);
                    if (searchfor >= 0)
                    {
                        FindRubricinHierarchXRef(lRubric[searchfor]);
                        rhv.SetNeedsDisplayInRect(rhv.Frame);
                    }
                    else
                    {
                        Array.Sort(lRubric, new SymptomSorter());
                        searchfor = Array.BinarySearch(lRubric, ModDeclare.oldHyperC[0].sText, c);
                        if (searchfor >= 0)
                        {
                            FindRubricinHierarchXRef(lRubric[searchfor]);
                            rhv.SetNeedsDisplayInRect(rhv.Frame);
                        }

                        // Puts lRubric back into OrdRef order after the temporary symptom sort.
                        Array.Sort(lRubric, new OrdRefSorter());
                    }
                }
                else
                {
                    // With the hierarchy view hidden, the saved top marker is set on both the
                    // slider and intFirst, then the slider handler is called.
                    sl1.IntValue = ModDeclare.oldHyperC[0].topMarker;
                    ModDeclare.intFirst = ModDeclare.oldHyperC[0].topMarker;
                    Sliderchanged(sl1, new EventArgs());
                }
                //Move them all down
                for (i = 0; i <= 2; i++)
                    ModDeclare.oldHyperC[i] = ModDeclare.oldHyperC[i + 1];

                // Slot 3 is blanked so the history holds one entry fewer; an earlier exception
                // skips this shift entirely.
                ModDeclare.oldHyperC[3].topMarker = 0;
                ModDeclare.oldHyperC[3].bcPos = null;
                ModDeclare.oldHyperC[3].rub = null;
                ModDeclare.oldHyperC[3].sText = "";
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message;
            }
        }
    }
}
