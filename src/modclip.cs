/*
 * Copies highlighted rubrics into a numbered clipboard window and redraws the views they affect.
 * CopyReptoClipboard reads the target clipboard number from the clicked menu item's Tag and passes
 * the source window's rubrics to AddRubricToClipboard. That method finds or registers the
 * clipboard's controller in ModDeclare.cClipform and appends each highlighted rubric that
 * ModMain.NewRubric reports as new. It fills in each added rubric's book and chapter names from
 * the database and then marks the clipboards as changed.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;
using AppKit;

namespace GalroVex
{
    internal static class ModClip
    {
        internal static void CopyReptoClipboard(object sender, frmClip win)
        {
            // The menu item's Tag selects the clipboard set that receives the rubrics.
            nint ntag = ((NSMenuItem) sender).Tag;
            AddRubricToClipboard(((FrmClipController)win.WindowController).aRubric, (int) ntag);
            win.cv.SetNeedsDisplayInRect(win.cv.Frame);
            win.cbdv.SetNeedsDisplayInRect(win.cbdv.Frame);
            ModDeclare.mainWindowController.Window.cv.SetNeedsDisplayInRect(ModDeclare.mainWindowController.Window.cv.Frame);
        }

        internal static void AddRubricToClipboard(CBRubric[] rList, int Index)
        {
            FrmClipController win = new FrmClipController(Index);

            // The controller stored for an index is reused, so each clipboard keeps one window and
            // the rubrics it has gathered.
            if (ModDeclare.cClipform.ContainsKey(Index))
            {
                win = ModDeclare.cClipform[Index];
            }
            else
            {
                ModDeclare.cClipform.Add(Index, win);
            }

            if (win.aRubric == null)
            {
                win.aRubric = new CBRubric[0];
            }

            foreach (CBRubric Rub in rList)
            {
                if (Rub.bHighlight)
                {
                    CBRubric NewRub = Rub;
                    Rubric[] rIn = win.aRubric;

                    if (ModMain.NewRubric(NewRub, rIn))
                    {
                        // Grows the array by one and stores a copy numbered with the new length,
                        // so positions start at 1.
                        Array.Resize(ref win.aRubric, win.aRubric.GetLength(0) + 1);

                        win.aRubric[win.aRubric.GetUpperBound(0)] = new CBRubric(Rub, win.aRubric.GetLength(0));

                        ModDeclare.SQLiteCommand1 = new SqliteCommand("SELECT * FROM Chapters INNER JOIN Books ON Books.[Book Name] = Chapters.[Book Name] ORDER BY [Chapter Code]",
                            ModDeclare.SQLiteConnection1);

                        DataTable myTable = new DataTable("Chapters");

                        ModDeclare.SQLiteDataAdapter1 = new SqliteDataAdapter(ModDeclare.SQLiteCommand1);
                        ModDeclare.SQLiteDataAdapter1.Fill(myTable);

                        // The chapter code is lOrdRef divided by 1,000,000 using integer division;
                        // for example 12034567 gives chapter code 12. If no row matches, the copy
                        // keeps its own Book and Chapter.
                        DataView myDV = new DataView(myTable)
                        {
                            Sort = "[Chapter Code]",
                            RowFilter = "[Chapter Code]=" + (Rub.lOrdRef / 1000000L)
                        };

                        if (myDV.Count > 0)
                        {
                            win.aRubric[win.aRubric.GetUpperBound(0)].Book = myDV[0]["Book Name"].ToString();

                            win.aRubric[win.aRubric.GetUpperBound(0)].Chapter = myDV[0]["Chapter Name"].ToString();
                        }

                        // The copy is stored unhighlighted even though its source rubric was
                        // highlighted.
                        win.aRubric[win.aRubric.GetUpperBound(0)].bHighlight = false;
                        // Redraws the main view over its frame shifted by its superview's origin.
                        var fram = ModDeclare.mainWindowController.Window.cv.Frame;
                        fram.X = fram.X + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Left;
                        fram.Y = fram.Y + ModDeclare.mainWindowController.Window.cv.Superview.Frame.Top;
                        ModDeclare.mainWindowController.Window.cv.DrawRect(fram);
                        win.Window.Title = ModDeclare.gaCBSet[Index].Username;
                        ModMain2.SaveTempFile();
                        ModDeclare.anRubrictoClip.Add(new CBNums(Rub));
                    }
                }
            }

            // Set even when nothing was added; the clipboard window is then hidden rather than
            // closed.
            ModDeclare.bChangedClipboards = true;
            win.Window.IsVisible = false;
        }
    }
}
