/*
 * Shows a modal grid of 90-point chapter tiles, centred on the main screen, and lets the user pick
 * one tile by mouse, arrow keys or typed prefix. The grid size comes from the controller's nCount.
 * The handle constructor picks columns and rows to match the screen's aspect ratio, and
 * AwakeFromNib works the grid out again from the content width. Keyboard and mouse both keep the
 * chosen tile in nLoc, flag it through ImgView.bSelected and tint its label. Confirming a tile
 * selects the chapter of that name under the book chosen in the main window's book list, then
 * closes the window, whose delegate ends the modal session.
 */
using System;
using CoreGraphics;
using AppKit;
using Foundation;

namespace GalroVex
{
    [Register("FrmBCFind")]
    public class FrmBCFind : NSWindow
    {
        /// <summary>
        /// Holds the tiles; every loop over its subviews casts each one to ImgView, so a subview of
        /// any other type throws.
        /// </summary>
        internal NSStackView lstFind;
        internal NSScrollView sv;
        /// <summary>
        /// Tick count of the last typed key, used to expire the type-ahead prefix.
        /// </summary>
        int nTime;
        /// <summary>
        /// Column and row of the keyboard cursor; -1 means no tile has been chosen yet.
        /// </summary>
        internal int[] nLoc = {-1, -1};
        /// <summary>
        /// Last valid column and row index, taken from the grid size the constructor or AwakeFromNib computes.
        /// </summary>
        internal int[] nMax = {-1, -1};
        /// <summary>
        /// Type-ahead prefix built up by JumpToChapter.
        /// </summary>
        private string sSearch = "";

        /// <summary>
        /// Sizes the grid from the screen's aspect ratio. Example: a 1440 by 900 screen gives norm
        /// 1.6; with nCount 30 the square root is about 5.48, so 8 plus 1 gives 9 columns and 3
        /// rows, raised to 4 because 27 &lt; 30. The frame is then 830 by 390 at (315, 255) and
        /// nMax becomes {8, 3}.
        /// </summary>
        public FrmBCFind()
        {
            var size = ModDeclare.mainWindowController.Window.Screen.Frame;
            nfloat norm = size.Width/size.Height;
            double dCnt = Math.Sqrt(((FrmBCFindController) WindowController).nCount);
            int nCnt = (int)(dCnt * norm);
            nCnt++;
            int nCnt2 = (int)(dCnt / norm);

            // Adds a row when truncation left fewer cells than chapters.
            if (nCnt * nCnt2 <
                ((FrmBCFindController) WindowController).nCount)
            {
                nCnt2++;
            }

            // Centres the tile area on the screen and adds 20 points of width and 30 of height
            // around the 90-point cells.
            SetFrame(
                new CGRect((size.Width - nCnt * 90) / 2, ((size.Height - nCnt2 * 90 - 30) / 2),
                    nCnt*90+20, nCnt2*90+30),true);
            nMax = new int[2] {nCnt - 1, nCnt2 - 1};
        }

        /// <summary>
        /// Same sizing as the parameterless constructor, for windows created from a native handle.
        /// </summary>
        public FrmBCFind(IntPtr handle) : base(handle)
        {
            var size = ModDeclare.mainWindowController.Window.Screen.Frame;
            nfloat norm = size.Width / size.Height;
            double dCnt = Math.Sqrt(((FrmBCFindController)WindowController).nCount);
            int nCnt = (int)(dCnt * norm);
            nCnt++;
            int nCnt2 = (int) (dCnt / norm);

            if (nCnt*nCnt2 <
                ((FrmBCFindController) WindowController).nCount)
            {
                nCnt2++;
            }

            SetFrame(
                new CGRect((size.Width - nCnt * 90) / 2, ((size.Height - nCnt2 * 90 - 30) / 2),
                    nCnt * 90 + 20, nCnt2 * 90 + 30), true);
            nMax= new int[2] { nCnt - 1, nCnt2 - 1 };
        }


        [Export("initWithCoder:")]
        public FrmBCFind(NSCoder coder) : base(coder)
        {
        }

        public override bool AcceptsFirstResponder()
        {
            return true;
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // The delegate stops the modal session on every close, so each exit path below only
            // has to call Close.
            Delegate = new BCFDelegate();

            // The scroll view fills the content view and resizes with it; the stack view inside it
            // carries the full grid height.
            sv=new NSScrollView(new CGRect(0,0, ContentView.Frame.Width, ContentView.Frame.Height))
            {
                AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable,
                AutoresizesSubviews = true
            };
            sv.HasVerticalScroller = true;
            sv.HasVerticalRuler = false;

            // Height of the document view in whole 90-point rows at the current content width.
            // Example: 30 chapters at 360 points wide give 4 columns and 7 full rows, or 630
            // points; the 2 left over need one more row, giving 720.
            int nHeight = (((FrmBCFindController)WindowController).nCount/((int)(ContentView.Frame.Width/90)))*90;

            // A content width under 90 points makes the column count 0, and the divisions here
            // then throw.
            if (((FrmBCFindController) WindowController).nCount % (int) (ContentView.Frame.Width/90) != 0)
            {
                nHeight += 90;
            }

            // Stretches the document to at least the visible height so short grids leave no gap;
            // nMax[1] then counts the rows that fit in this height, which can be more than the
            // rows holding tiles.
            if (ContentView.Frame.Height > nHeight)
            {
                nHeight = (int) ContentView.Frame.Height;
            }
            nMax = new int[2] { (int)(ContentView.Frame.Width / 90) - 1, nHeight / 90 - 1 };

            lstFind = new NSStackView
            {
                Frame = new CGRect(0, 0, ContentView.Frame.Width, nHeight)
            };
            sv.DocumentView = lstFind;
            ContentView.AddSubview(sv);

            ModMain.SetLocalText(this);
        }


        /// <summary>
        /// Ends the application's modal session whenever the window closes, whatever started the
        /// close.
        /// </summary>
        class BCFDelegate : NSWindowDelegate
        {
            public override void WillClose(NSNotification notification)
            {
                NSApplication.SharedApplication.StopModal();
            }
        }


        /// <summary>
        /// Unflags each selected tile, clears its label background and asks it to redraw; each
        /// tile's label is its first subview.
        /// </summary>
        internal void ClearSelected()
        {
            foreach (ImgView nView in lstFind.Subviews)
            {
                if (nView.bSelected)
                {
                    nView.bSelected = false;
                    ((NSTextField)(nView.Subviews[0])).BackgroundColor = NSColor.Clear;

                    nView.SetNeedsDisplayInRect(nView.Frame);
                }
            }
        }


        /// <summary>
        /// Despite its name, returns only whether at least one tile is selected.
        /// </summary>
        internal bool SelectedItemCount()
        {
            int nCnt = 0;
            foreach (ImgView nView in lstFind.Subviews)
            {
                if (nView.bSelected) nCnt++;
            }

            return (nCnt > 0);
        }

        /// <summary>
        /// Uses the selected row of the main book list, moving up to the parent book if that row is
        /// a chapter. The first chapter whose Name equals the selected tile's sValue is selected
        /// and scrolled into view, and the window closes. If no chapter matches, nothing changes.
        /// </summary>
        private void LstFind_DoubleClick(object sender, EventArgs e)
        {
            if (SelectedItemCount())
            {
                foreach (ImgView nView in lstFind.Subviews)
                {
                    if (nView.bSelected)
                    {
                        BookListView bView = ModDeclare.mainWindowController.Window.vwBookView;
                        BookChap bc = (BookChap) bView.ItemAtRow(ModDeclare.mainWindowController.Window.vwBookView.SelectedRow);


                        if (bc.bcParent != null) bc = bc.bcParent;

                        foreach (BookChap BC in bc.Chapters)
                        {
                            if (BC.Name == nView.sValue)
                            {
                                bView.DeselectRow(bView.SelectedRow);
                                bView.SelectRow(bView.RowForItem(BC), true);
                                bView.ScrollRowToVisible(bView.RowForItem(BC));
                                Close();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the close keys, confirmation, arrow movement within 0..nMax and type-ahead; any
        /// key without its own case goes to JumpToChapter.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            bool bMove = false;

            // Checked before the switch because W would otherwise reach the default branch and be
            // taken as a search letter.
            if (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) &&
                theEvent.KeyCode == (int) NSKey.W)
            {
                Close();
                return;
            }

            switch ((NSKey) theEvent.KeyCode)
            {
                case NSKey.Return:
                case NSKey.Enter:
                    // With nothing selected, Return and Enter do nothing.
                    if (SelectedItemCount())
                    {
                        LstFind_DoubleClick(new object(), new EventArgs());
                        Close();
                        return;
                    }
                    break;

                case NSKey.Escape:
                    Close();
                    break;

                case NSKey.Left:
                    // From the starting -1, Left and Up leave the value at -1 and the clamp below
                    // turns it into 0, while Right and Down step straight to 0.
                    if (nLoc[0] > 0) nLoc[0]--;
                    bMove = true;
                    break;
                case NSKey.Right:
                    if (nLoc[0] < nMax[0]) nLoc[0]++;
                    bMove = true;
                    break;
                case NSKey.Up:
                    if (nLoc[1] > 0) nLoc[1]--;
                    bMove = true;
                    break;
                case NSKey.Down:
                    if (nLoc[1] < nMax[1]) nLoc[1]++;
                    bMove = true;
                    break;

                default:
                    JumpToChapter( (NSKey) theEvent.KeyCode);
                    break;
            }

            if (bMove)
            {
                // Both axes are clamped because the first move changes only one axis. Example:
                // pressing Down first gives nLoc {-1, 0}, which becomes {0, 0}, the top-left tile.
                if (nLoc[0] < 0) nLoc[0] = 0;
                if (nLoc[1] < 0) nLoc[1] = 0;
                ClearSelected();

                foreach (ImgView nView in lstFind.Subviews)
                {
                    // Only the tile whose stored grid position equals the cursor is flagged and
                    // tinted.
                    if (nView.nImgLoc[0] == nLoc[0] && nView.nImgLoc[1] == nLoc[1])
                    {
                        nView.bSelected = true;
                        ((NSTextField) (nView.Subviews[0])).BackgroundColor = NSColor.FromRgba(1, 0, 0, .2f);
                        nView.SetNeedsDisplayInRect(nView.Frame);
                    }
                }
            }
        }

        /// <summary>
        /// Keys pressed within 3 seconds of each other extend the prefix. The first tile in subview
        /// order whose sValue starts with the prefix plus the key, ignoring case under the current
        /// culture, becomes selected. Example: A then B half a second apart search for "AB"; after
        /// a pause longer than 3000 ms the search restarts at "B".
        /// </summary>
        void JumpToChapter(NSKey k)
        {
            if (Environment.TickCount - nTime > 3000)
            {
                sSearch = "";
            }

            nTime = Environment.TickCount;

            // Uses the NSKey member name as the typed text.
            string sKey = k.ToString();

            foreach (ImgView nView in lstFind.Subviews)
            {
                if (nView.sValue.StartsWith(sSearch + sKey, true, System.Globalization.CultureInfo.CurrentCulture))
                {
                    ClearSelected();
                    nView.bSelected = true;
                    ((NSTextField) (nView.Subviews[0])).BackgroundColor = NSColor.FromRgba(1, 0, 0, .2f);
                    sSearch = sSearch + sKey;
                    // Moves the arrow-key cursor to the found tile so the arrows continue from it.
                    nLoc = new int[2] {nView.nImgLoc[0], nView.nImgLoc[1]};
                    return;
                }
            }

            // With no match, the selection and the prefix are cleared, so the next key starts a
            // new search.
            ClearSelected();
            sSearch = "";
        }
    }


    /// <summary>
    /// Chapter tile: an image view whose first subview is a text label, holding the chapter name,
    /// its grid position and a selection flag that FrmBCFind reads.
    /// </summary>
    public class ImgView : NSImageView
    {
        internal bool bSelected;
        internal string sValue = "null";
        internal int[] nImgLoc = new int[1];

        public override void MouseUp(NSEvent theEvent)
        {
            base.MouseUp(theEvent);

            // A single click toggles this tile; the earlier state is saved first because
            // ClearSelected also clears this tile.
            if (theEvent.ClickCount == 1)
            {
                bool bWasSelected = bSelected;
                ((FrmBCFind) Window).ClearSelected();
                bSelected = !bWasSelected;
                SetNeedsDisplayInRect(Frame);

                if (bSelected)
                {
                    ((NSTextField) (Subviews[0])).BackgroundColor = NSColor.FromRgba(1, 0, 0, .2f);
                    ((FrmBCFind) Window).nLoc = new int[2] {nImgLoc[0], nImgLoc[1]};
                }
            }
            else if (theEvent.ClickCount == 2)
            {
                // A double click does the same chapter lookup as FrmBCFind's Return handling, but
                // scrolls the parent book's row into view when the matched chapter has one.
                BookListView bView = ModDeclare.mainWindowController.Window.vwBookView;
                BookChap bc = (BookChap) bView.ItemAtRow(bView.SelectedRow);

                if (bc.bcParent != null) bc = bc.bcParent;

                foreach (BookChap BC in bc.Chapters)
                {
                    if (BC.Name == sValue)
                    {
                        bView.DeselectRow(bView.SelectedRow);
                        bView.SelectRow(bView.RowForItem(BC), true);

                        if (BC.bcParent != null)
                        {
                            bView.ScrollRowToVisible(bView.RowForItem(BC.bcParent));
                        }
                        else
                        {
                            bView.ScrollRowToVisible(bView.RowForItem(BC));
                        }

                        Window.Close();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Strokes a gray rounded border inset 1 point on each side, over the image.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);
            NSBezierPath path = new NSBezierPath();
            CGRect rect = new CGRect(1, 1, Frame.Width - 2, Frame.Height - 2);
            path.AppendPathWithRoundedRect(rect, 2, 2);
            NSColor.Gray.SetStroke();
            path.Stroke();
        }
    }
}
