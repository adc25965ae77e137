/*
 * Shows a pop-up panel over its superview with a remedy's text, the second part of its tag, and
 * then source or author lines looked up in the shared data views dvPub and dvAuth or in the user
 * author array aUAuth. The caller sets Rx, sTitle, sTag, lOrdRef and nPopUpValue before the view
 * is shown; DrawRect reads them on each redraw. The Escape key, a click in the top-left close
 * square, or the mouse leaving the view hides the panel and replaces Rx with an empty Remedy. A
 * mouse-up anywhere else copies the remedy name into the shared sRemedy and asks RIView to redraw.
 * Many inputs are module-level state brought in by the static usings, such as bShowHier,
 * nLoadedChapter, nLoadedBook, nTabCtlIndex, aAuth and asAuthEx.
 */
using System;
using System.IO;
using AppKit;
using GalroVex;
using CoreGraphics;
using Foundation;
using static GalroVex.ModDeclare;
using static GalroVex.ModLoadSave;
using static GalroVex.ModLocal;
using static GalroVex.ModMain;
using static GalroVex.ModMain2;
using static GalroVex.ModUser;
using static GalroVex.ModLocal.ELocGuruStringID;

namespace GalroVex
{
    public class RemPopUpView : NSView
    {
        /// <summary>
        /// DrawRect draws the remedy, tag and author sections only when this is 1; any other value
        /// leaves just the border, title and close mark.
        /// </summary>
        internal int nPopUpValue = 0;
        /// <summary>
        /// The remedy being shown; every hide path swaps in a new empty Remedy, so a later redraw
        /// does not show the old one.
        /// </summary>
        internal Remedy Rx;
        internal int nCounter = 0;
        /// <summary>
        /// Divided by 1,000,000 to get the number used both for the SDA file name and for
        /// GetPublication; for example 123004567 gives 123.
        /// </summary>
        internal long lOrdRef = 0;
        /// <summary>
        /// Recomputed on every DrawRect from whether that number's SDA file exists, so it is not
        /// carried over between draws.
        /// </summary>
        private bool bVersion2 = false;
        /// <summary>
        /// Split on '|'; the second field, with each '#' turned into ", ", is drawn under the
        /// remedy text. Its measured size also gives the first text rectangle's starting height.
        /// </summary>
        internal string sTag;
        internal string sTitle;
        /// <summary>
        /// While true, MouseUp ignores clicks entirely, both the close square and the selection.
        /// </summary>
        internal bool booCBDisplay = false;
        public RemPopUpView(CoreGraphics.CGRect f)
        {
            Frame = f;
        }

        /// <summary>
        /// Hides the panel, resets Rx and redraws the whole superview, the same steps as the other
        /// close paths without the rhv or rdv redraw.
        /// </summary>
        private void BClose_Activated(object sender, EventArgs e)
        {
            Hidden = true;
            Rx = new Remedy();
            Superview.SetNeedsDisplayInRect(Superview.Frame);
        }

        /// <summary>
        /// Returning true lets the first click in an inactive window reach this view instead of
        /// only activating the window.
        /// </summary>
        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return true;
        }
        public override void KeyUp(NSEvent theEvent)
        {
            base.KeyUp(theEvent);
            // Key code 53 is the Escape key on macOS keyboards.
            if (theEvent.KeyCode == 53)
            {
                Hidden = true;
                Rx = new Remedy();
                Superview.SetNeedsDisplayInRect(Superview.Frame);
                // When the hierarchy view is shown it is redrawn too, so no trace of the panel
                // stays on it.
                if (bShowHier == true) {
                    ((MainWindow)Window).rhv.SetNeedsDisplayInRect(((MainWindow)Window).rhv.Frame);
                }
            }
        }
        
        /// <summary>
        /// Hit test for the top strip, 12 points high, at the left edge, 15 points wide, where the
        /// close mark is drawn. The click is converted into the view's own coordinates first.
        /// </summary>
        public override void MouseDown(NSEvent theEvent)
        {
            // Passing null converts from window coordinates into this view's coordinates.
            CGPoint p = ConvertPointFromView(theEvent.LocationInWindow, null);
            if (Frame.Height - p.Y < 12)
            {
                if (p.X < 15)
                {
                    Hidden = true;
                    Rx = new Remedy();
                    Superview.SetNeedsDisplayInRect(Superview.Frame);
                    // Whichever of rhv or rdv is active gets redrawn after the panel hides;
                    // MouseUp repeats the same hit test.
                    if (bShowHier == true)
                    {
                        ((MainWindow)Window).rhv.SetNeedsDisplayInRect(((MainWindow)Window).rhv.Frame);
                    }
                    else {
                        ((MainWindow)Window).rdv.SetNeedsDisplayInRect(((MainWindow)Window).rdv.Frame);
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles the close square the same way as MouseDown; any other release point selects the
        /// shown remedy.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            if (booCBDisplay == false)
            {
                CGPoint p = ConvertPointFromView(theEvent.LocationInWindow, null);
                if (Frame.Height - p.Y < 12)
                {
                    if (p.X < 15)
                    {
                        Hidden = true;
                        Rx = new Remedy();
                        Superview.SetNeedsDisplayInRect(Superview.Frame);
                        if (bShowHier == true)
                        {
                            ((MainWindow)Window).rhv.SetNeedsDisplayInRect(((MainWindow)Window).rhv.Frame);
                            // Returning here skips the selection below. The non-hierarchy case
                            // returns just after this block.
                            return;
                        }
                        return;
                    }
                }
                // Publishes the shown remedy's name into the shared sRemedy, then asks RIView to
                // redraw.
                sRemedy = Rx.SRem;
                ((MainWindow)Window).RIView.SetNeedsDisplayInRect(((MainWindow)Window).RIView.Frame);
            }

        }
        
        /// <summary>
        /// Leaving the view hides it and clears Rx, but unlike the other close paths it requests no
        /// redraw of the superview.
        /// </summary>
        public override void MouseExited(NSEvent theEvent)
        {
            Hidden = true;
            Rx = new Remedy();
        }
        
        /// <summary>
        /// Lays text out from the top down: rr starts just below the title, and each block lowers
        /// rr.Y by its measured height before it is drawn, because AppKit's y grows upward. Every
        /// block's height is raised to at least 10. Any exception ends drawing at that point with
        /// no report, so a failed lookup leaves a partly drawn panel.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            MyFont mfont = new MyFont();
            MyFont mfont2 = new MyFont();
            // The sub font sets the body text and the main font sets the title; both take their
            // size from nFontSize[2].
            LoadFontSettings("Remedy Pane Sub Font", nFontSize[2], ref mfont);
            LoadFontSettings("Remedy Pane Main Font", nFontSize[2], ref mfont2);
            base.DrawRect(Frame);
            int nMyAuth = 0;
            int hitID = 0;
            string remtxt = "";
            Remedy myrem = new Remedy(-1, -1, -1, -1, -1, -1);
            CGRect r = new CGRect();
            CGRect rr = new CGRect();
            nfloat tallness = 0;
            NSStringAttributes[] sarray = new NSStringAttributes[4];
            try {
                //Version 2?
                int my2ref = (int)(lOrdRef / 1000000);
                // For example, lOrdRef 123004567 gives my2ref 123 and the file name SDA00123.bnu
                // under the library's Data folder.
                bVersion2 = File.Exists(sLibPath+"Data" + Path.DirectorySeparatorChar + "SDA" + my2ref.ToString("00000") + ".bnu");
                // When that file exists, AuthorReader fills aAuth for that number, before the
                // author lookups below read it.
                if (bVersion2) ModMain2.AuthorReader(my2ref, ref aAuth, true); 
                //
                r.X = 0;
                // The white background and black border cover the frame's size less one point in
                // each direction.
                r.Width = Frame.Width - 1;
                r.Y = 0;
                r.Height = Frame.Height - 1;

                NSColor.White.SetFill();
                NSBezierPath.FillRect(r);
                NSColor.Black.SetFill();
                NSBezierPath.StrokeRect(r);

                var myFont = NSFont.FromFontName(mfont2.Name, (nfloat)mfont2.Size);
                sarray[0] = new NSStringAttributes { Font = myFont };
                sarray[0].SetUnderlineStyle(NSUnderlineStyle.Thick, NSUnderlinePattern.Solid, false);
                ((NSString)sTitle).DrawAtPoint(new CoreGraphics.CGPoint((nfloat)20, Frame.Height-20), sarray[0]);
                // The title's wrapped height decides where the body text begins.
                nfloat title = TextHeight(new NSAttributedString(sTitle, sarray[0]), r.Width);
                NSColor.Red.SetFill();
                NSBezierPath roundedRect = new NSBezierPath();
                // Red rounded square, 15 by 15, with a 7-point corner radius, in the top-left
                // corner; a click in this square closes the pop-up (MouseDown and MouseUp).
                roundedRect.AppendPathWithRoundedRect(new CGRect(0, Frame.Height-15, 15, 15), 7, 7);
                roundedRect.Fill();
                ((NSString)"X").DrawAtPoint(new CoreGraphics.CGPoint(2, Frame.Height - 14), new NSStringAttributes());
                if (nPopUpValue == 1)
                {
                    // DataView.Find searches by the sort key, so this sort makes the dvAuth.Find
                    // calls below match on author number.
                    dvAuth.Sort = "Author number";
                    remtxt = Rx.SRem;
                    try
                    {
                        // If the cast fails, a Remedy with all fields -1 stands in, so its counts
                        // fail the > 0 tests below.
                        myrem = (Remedy)Rx;
                    }
                    catch
                    {
                        myrem = new Remedy(-1, -1, -1, -1, -1, -1);
                    }
                    SetColorFont(mfont);
                    myFont = NSFont.FromFontName(mfont.Name, (nfloat)mfont.Size);
                    sarray[0] = new NSStringAttributes { Font = myFont };
                    // The roles are: sarray[0] is underlined by word for the remedy text and
                    // headings, [1] is plain for author names, [2] is slanted by 0.3 for titles,
                    // and [3] is plain for magazine and year.
                    sarray[0].SetUnderlineStyle(NSUnderlineStyle.ByWord, NSUnderlinePattern.Solid, false);
                    myFont = NSFont.FromFontName(mfont.Name, (nfloat)mfont.Size);
                    sarray[1] = new NSStringAttributes { Font = myFont };
                    myFont = NSFont.FromFontName(mfont.Name, (nfloat)mfont.Size);
                    sarray[2] = new NSStringAttributes { Font = myFont,Obliqueness=0.3f };
                    myFont = NSFont.FromFontName(mfont.Name, (nfloat)mfont.Size);
                    sarray[3] = new NSStringAttributes { Font = myFont };
                    r.X = 0;
                    r.Width = Frame.Width;
                    r.Y = 0;
                    r.Height = Frame.Height - title;
                    r.Height = sarray[0].Font.PointSize;
                    CGSize ps = ((NSString)sTag).StringSize(sarray[0]);
                    rr.X = 0;
                    // Example: with Frame.Height 200 and a title 18 high, rr.Y starts at 178.
                    rr.Y = Frame.Height - title - 4;
                    rr.Width = Frame.Width - 5;
                    rr.Height = ps.Height;
                    if (remtxt.Length > 0)
                    {
                        // If the remedy text wraps to 30 points, rr becomes 30 high and rr.Y falls
                        // from 178 to 148, so the text sits right under the title.
                        tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                        rr.Height = tallness;
                        rr.Y = rr.Y-tallness;
                        
                    }
                    if (rr.Height < 10)
                    {
                        rr.Height = 10;
                    }
                    ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                    // Only a tag with at least two '|' fields draws a second line. For example
                    // "a|b#c" draws "b, c".
                    if (System.Convert.ToString(sTag).Split("|".ToCharArray()).GetLength(0) > 1)
                    {
                        remtxt = sTag.Split("|".ToCharArray()).GetValue(1).ToString().Replace("#", ", ");
                        if (remtxt.Length > 0)
                        {
                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                            rr.Height = tallness;
                            rr.Y = rr.Y - tallness;
                        }
                        if (rr.Height < 10)
                        {
                            rr.Height = 10;
                        }
                        ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                    }
                    // Without the author or publication views loaded, the panel stops after the
                    // remedy and tag lines.
                    if (dvAuth == null)
                        return;
                    if (dvPub == null)
                        return;
                    // Three routes follow. Library references are used when ILibCt > 0. Author
                    // references are used when IAuCt > 0. Outside chapter 2600, version 2 and
                    // library references, ICodeSrc alone is used as the author number.
                    if (nLoadedChapter == 2600 || bVersion2 || myrem.ILibCt > 0)
                    {
                        if (myrem.ILibCt > 0)
                        {
                            // The heading is whatever GetLocalString returns for "Source"; its
                            // rectangle gets 4 extra points of height.
                            remtxt = GetLocalString("Source");
                            if (remtxt.Length > 0)
                            {
                                tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                rr.Height = tallness + 4;
                                rr.Y = rr.Y - tallness;
                            }
                            if (rr.Height < 10)
                            {
                                rr.Height = 10;
                            }
                            ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                            // Library refrence
                            int i = 0;
                            i = 0;
                            // Each library entry i maps to a publication number through
                            // GetPublication(ILibNum + i, lOrdRef / 1000000). That happens only
                            // when nTabCtlIndex is 1 or 5; otherwise nMyAuth keeps its earlier
                            // value, starting at 0.
                            while (i < myrem.ILibCt)
                            {
                                if (nTabCtlIndex == 1)
                                {
                                    nMyAuth = ModMain2.GetPublication(myrem.ILibNum + i, (int)(lOrdRef / 1000000));
                                }
                                else if (nTabCtlIndex == 5)
                                {
                                    nMyAuth = ModMain2.GetPublication(myrem.ILibNum + i, (int)(lOrdRef / 1000000));

                                }
                                // Find returns the row index or -1, and rows with a null "Author
                                // ID" are skipped.
                                hitID = dvPub.Find(nMyAuth);
                                if (hitID > -1 && dvPub[hitID]["Author ID"] != System.DBNull.Value)
                                {
                                    // Authors whose ID is listed in asAuthEx are left out of the
                                    // panel.
                                    if (asAuthEx.IndexOf(Convert.ToInt32(dvPub[hitID]["Author ID"])) == -1)
                                    {
                                        // Each publication draws four stacked lines: the author
                                        // with the ID in parentheses at x 0, the slanted title at
                                        // x 10, then the magazine and the year at x 15, each line
                                        // narrowed to match its indent.
                                        remtxt = NulltoBlank(dvPub[hitID]["Author"]);
                                        if (dvPub[hitID]["Author ID"] != System.DBNull.Value)
                                        {
                                            remtxt = remtxt + " (" + dvPub[hitID]["Author ID"] + ")";
                                        }
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                        }
                                        rr.X = 0;
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                        remtxt = NulltoBlank(dvPub[hitID]["Title"]);
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[2]), rr.Width - 10);
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                            
                                        }
                                        rr.X = 10;
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[2]);
                                        remtxt = NulltoBlank(dvPub[hitID]["Magazine"]);
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[3]), rr.Width - 15);
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                            
                                        }
                                        rr.X = 15;
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[3]);
                                        remtxt = NulltoBlank(dvPub[hitID]["Year"]);
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[3]), rr.Width - 15);
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                        }
                                        rr.X = 15;
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[3]);
                                        // The loop ends early once rr.Y is above the view's
                                        // height.
                                        if (rr.Y > Frame.Height)
                                        {
                                            break;
                                        }
                                    }
                                }
                                i = i + 1;
                            }
                        }
                        else if (myrem.IAuCt > 0)
                        {
                            // ICodeRem values whose last four digits are 9000 to 9999 use a single
                            // author, aAuth[IAuNum]. For example 129123 % 10000 is 9123, which
                            // takes this branch.
                            if (myrem.ICodeRem % 10000 > 8999)
                            {
                                // The user author list is loaded on demand, only when the source
                                // is -3 and the list has not been read.
                                if (myrem.ICodeSrc == -3 && aUAuth == null)
                                {
                                    ReadUserAuthors();
                                }
                                hitID = dvAuth.Find(aAuth[myrem.IAuNum]);
                                // A source of -3 always takes the user author branch, even when
                                // dvAuth has a match.
                                if (hitID > -1 && myrem.ICodeSrc != -3)
                                {
                                    if (asAuthEx.IndexOf(aAuth[myrem.IAuNum]) == -1)
                                    {
                                        remtxt = LocGetStr(HardCode36_str);
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                        }
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                        if (remtxt.Length > 0)
                                        {
                                            rr.Y = rr.Y - tallness;

                                        }
                                        if (!Convert.IsDBNull(dvAuth[hitID]["Author Name"]))
                                        {
                                            rr.X = 0;
                                            // Here rr.Top equals rr.Y, so this raises the
                                            // rectangle by one point size plus 2. The name's
                                            // height is then subtracted from that raised position.
                                            rr.Y = rr.Top + sarray[0].Font.PointSize + 2;
                                            rr.Width = Frame.Width - 5;
                                            rr.Height = 50;
                                            remtxt = Convert.ToString(dvAuth[hitID]["Author Name"]);
                                            if (remtxt.Length > 0)
                                            {
                                                tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                                rr.Height = tallness;
                                                rr.Y = rr.Y - tallness;

                                            }
                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10;
                                            }
                                            ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                        }
                                    }
                                }
                                else if (aUAuth != null)
                                {
                                    int eAuth = 0;

                                    // Array.BinarySearch needs aUAuth sorted in the order
                                    // AuthorFindernum compares. A negative result means no match,
                                    // and then nothing is drawn.
                                    eAuth = Array.BinarySearch(aUAuth, myrem.IAuNum, new AuthorFindernum());
                                    if (eAuth > -1)
                                    {

                                        remtxt = LocGetStr(HardCode36_str);
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                        }
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        // The heading's height is subtracted both before and after
                                        // it is drawn, so the name's block starts two heading
                                        // heights below the earlier position.
                                        rr.Y = rr.Y - tallness;
                                        ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                        if (remtxt.Length > 0)
                                        {
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                        }
                                        rr.X = 0;
                                        rr.Width = Frame.Width - 5;
                                        rr.Height = 50;
                                        // User authors show their number in parentheses, taken
                                        // from IAuNum.
                                        remtxt = aUAuth[eAuth].sName + " (" + myrem.IAuNum + ")";
                                        if (remtxt.Length > 0)
                                        {
                                            tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                        }
                                        rr.Height = tallness;
                                        rr.Y = rr.Y - tallness;
                                        if (rr.Height < 10)
                                        {
                                            rr.Height = 10;
                                        }
                                        ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                        if(remtxt.Length > 0)
                                        {
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                        }

                                    }
                                }
                            }
                            else
                            {

                                int i = 0;
                                i = 0;
                                // Each author i is chosen like this: book 26 uses IAuNum + i
                                // directly. A source of -3 reuses IAuNum on every pass. Otherwise
                                // GetAuthor maps IAuNum + i within nLoadedChapter.
                                while (i < myrem.IAuCt)
                                {
                                    if (nLoadedBook == 26)
                                    {
                                        nMyAuth = myrem.IAuNum + i;
                                    }
                                    else if (myrem.ICodeSrc == -3)
                                    {
                                        nMyAuth = myrem.IAuNum;
                                    }
                                    else {
                                        nMyAuth = ModMain2.GetAuthor(myrem.IAuNum + i, nLoadedChapter);
                                    }
                                    // When the number is found in dvAuth, the heading and the
                                    // author name are drawn. Otherwise the sorted user author list
                                    // is searched.
                                    hitID = dvAuth.Find(nMyAuth);
                                    if (hitID > -1)
                                    {
                                        if (asAuthEx.IndexOf(nMyAuth) == -1)
                                        {
                                            remtxt = LocGetStr(HardCode36_str);
                                            if (remtxt.Length > 0)
                                            {
                                                tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                                rr.Height = tallness;
                                                rr.Y = rr.Y - tallness;
                                            }
                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10;
                                            }
                                            ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                            if (!Convert.IsDBNull(dvAuth[hitID]["Author Name"]))
                                            {
                                                rr.X = 0;
                                                rr.Width = Frame.Width - 5;
                                                rr.Height = 10;
                                                remtxt = Convert.ToString(dvAuth[hitID]["Author Name"]);
                                                if (remtxt.Length > 0)
                                                {
                                                    tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                                    rr.Height = tallness;
                                                    rr.Y = rr.Y - tallness;
                                                }
                                                if (rr.Height < 10)
                                                {
                                                    rr.Height = 10;
                                                }
                                                ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                            }
                                        }
                                    }
                                    else if (aUAuth != null)
                                    {
                                        int eAuth = 0;

                                        eAuth = Array.BinarySearch(aUAuth, nMyAuth, new AuthorFindernum());
                                        if (eAuth > -1)
                                        {
                                            remtxt = LocGetStr(HardCode36_str);
                                            if (remtxt.Length > 0)
                                            {
                                                tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                            }
                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10;
                                            }
                                            rr.Y = rr.Y - tallness;
                                            ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                            if (remtxt.Length > 0)
                                            {
                                                rr.Height = tallness;
                                                rr.Y = rr.Y - tallness;
                                            }

                                            rr.X = 0;
                                            // Raising rr by the heading's cap height plus 2 pulls
                                            // the name back up toward the heading before the
                                            // name's own height is subtracted.
                                            rr.Y = rr.Y + sarray[0].Font.CapHeight + 2;
                                            rr.Width = Frame.Width - 5;
                                            rr.Height = 50;
                                            remtxt = aUAuth[eAuth].sName;
                                            if (remtxt.Length > 0)
                                            {
                                                tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                            }
                                            rr.Height = tallness;
                                            rr.Y = rr.Y - tallness;
                                            if (rr.Height < 10)
                                            {
                                                rr.Height = 10;
                                            }
                                            ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                            if (remtxt.Length > 0)
                                            {
                                                rr.Height = tallness;
                                                rr.Y = rr.Y - tallness;
                                            }
                                        }
                                    }
                                    // The loop ends early once rr.Y is above the view's height.
                                    if (rr.Y > Frame.Height)
                                    {
                                        break;
                                    }
                                    i = i + 1;
                                }
                            }
                        }

                    }
                    else
                    {
                        // Here the remedy's ICodeSrc is itself the author number.
                        nMyAuth = myrem.ICodeSrc;
                        hitID = dvAuth.Find(nMyAuth);
                        if (hitID > -1)
                        {
                            if (asAuthEx.IndexOf(nMyAuth) == -1)
                            {
                                remtxt = LocGetStr(HardCode36_str);
                                if (remtxt.Length > 0)
                                {
                                    tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                    rr.Height = tallness;
                                    rr.Y = rr.Y - tallness;
                                }
                                if (rr.Height < 10)
                                {
                                    rr.Height = 10;
                                }

                                if (!Convert.IsDBNull(dvAuth[hitID]["Author Name"]))
                                {
                                    rr.X = 0;
                                    // The rectangle is raised by twice the point size plus 2. The
                                    // heading and name are then joined as "heading: name" in
                                    // sarray[1], while a row without a name draws the heading
                                    // alone in sarray[0].
                                    rr.Y = rr.Top + sarray[0].Font.PointSize*2 + 2;
                                    rr.Width = Frame.Width - 5;
                                    rr.Height = 10;
                                    remtxt = remtxt+": "+dvAuth[hitID]["Author Name"];
                                    if (remtxt.Length > 0)
                                    {
                                        tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                        rr.Height = tallness;
                                        rr.Y = rr.Y - tallness;
                                    }
                                    if (rr.Height < 10)
                                    {
                                        rr.Height = 10;
                                    }
                                    ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                }
                                else
                                {
                                    ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                }
                            }
                        }
                        else if (aUAuth != null)
                        {
                            int eAuth = 0;

                            // A number missing from dvAuth falls back to the user author list,
                            // with the same binary search rule as above.
                            eAuth = Array.BinarySearch(aUAuth, nMyAuth, new AuthorFindernum());
                            if (eAuth > -1)
                            {
                                remtxt = LocGetStr(HardCode36_str);
                                if (remtxt.Length > 0)
                                {
                                    tallness = TextHeight(new NSAttributedString(remtxt, sarray[0]), rr.Width);
                                }
                                if (rr.Height < 10)
                                {
                                    rr.Height = 10;
                                }
                                ((NSString)remtxt).DrawInRect(rr, sarray[0]);
                                if (remtxt.Length > 0)
                                {
                                    rr.Height = tallness;
                                    rr.Y = rr.Y - tallness;
                                }
                                
                                rr.X = 0;
                                // Raises rr by the cap height plus 2 before the name's height is
                                // subtracted, as in the per-author loop.
                                rr.Y = rr.Y + sarray[0].Font.CapHeight + 2;
                                rr.Width = Frame.Width - 5;
                                rr.Height = 50;
                                remtxt = aUAuth[eAuth].sName;
                                if (remtxt.Length > 0)
                                {
                                    tallness = TextHeight(new NSAttributedString(remtxt, sarray[1]), rr.Width);
                                }
                                rr.Height = tallness;
                                rr.Y = rr.Y - tallness;
                                if (rr.Height < 10)
                                {
                                    rr.Height = 10;
                                }
                                ((NSString)remtxt).DrawInRect(rr, sarray[1]);
                                if (remtxt.Length > 0)
                                {
                                    rr.Height = tallness;
                                    rr.Y = rr.Y - tallness;
                                }
                            }
                        }
                        
                    }
                    
                }
            }
            catch (Exception exc)
            {
                // The message is only kept in a local variable. Drawing simply stops at the
                // failing step, and nothing is shown or logged.
                string myErr = exc.Message;
            }
        }
        
        private void VscRemPopup_Scroll(object sender, System.EventArgs e)
        {
            sender.ToString();
            e.ToString();
            // Redraws both the superview and this panel.
            Superview.SetNeedsDisplayInRect(Superview.Frame);
            SetNeedsDisplayInRect(Frame);
        }
    }
}
