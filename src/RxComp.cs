/*
 * Two AppKit views share one owning window. The first is a list view that paints the window's
 * rubric array as text rows starting at a slider-chosen index, and keeps each drawn row's hit
 * rectangle in a list. It maps keys and the scroll wheel onto the window's sliders, handles
 * Command-click and click highlighting, and opens a popup menu. Because the hit list is rebuilt
 * only by DrawRect, clicks resolve against whatever was last drawn. The second is a settings panel
 * of four pop-up buttons with localized drop-down menus, title labels beside them and right-column
 * labels placed from the chart window's rDisplay positions.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Drawing;
using System.Text;
using static GalroVex.ModDeclare;

namespace GalroVex
{
    public class RxCompRubricView: NSView
    {
        /// <summary>
        /// Rebuilt on every DrawRect from the window's localfntRep, so a font change takes effect
        /// on the next repaint.
        /// </summary>
        internal NSStringAttributes attr;

        /// <summary>
        /// Hit rectangles of the rows drawn in the last DrawRect pass; each entry's NRubric is the
        /// row's index into the window's l_aRSSymp array, which MouseDown and MouseUp use to find
        /// the clicked rubric.
        /// </summary>
        System.Collections.Generic.List<RubricRect> l = new System.Collections.Generic.List<RubricRect>();

        public RxCompRubricView()
        {
        }

        public RxCompRubricView(CGRect rect) : base(rect)
        {
        }

        /// <summary>
        /// Returning true lets the view become first responder and receive the KeyDown events
        /// below.
        /// </summary>
        public override bool AcceptsFirstResponder()
        {
            return true;
        }
        /// <summary>
        /// Scrolling is the negation of sl1: DrawRect starts at row -sl1, so with sl1 at -5 the
        /// first row is index 5, and Down arrow (sl1 to -6) moves the list down by one row. Every
        /// key, mapped or not, triggers a repaint and a Sliderchanged call with sl1 as sender.
        /// </summary>
        public override void KeyDown(NSEvent theEvent)
        {
            // The cast requires the hosting window to be a FrmRxComp; any other window type throws
            // here.
            FrmRxComp fRC = (FrmRxComp)Window;
            switch (theEvent.KeyCode)
            {
                case (int)NSKey.DownArrow:
                    fRC.sl1.IntValue--;
                    break;
                case (int)NSKey.UpArrow:
                    fRC.sl1.IntValue++;
                    break;
                case (int)NSKey.LeftArrow:
                    fRC.sl2.IntValue--;
                    break;
                case (int)NSKey.RightArrow:
                    fRC.sl2.IntValue++;
                    break;
                case (int)NSKey.PageDown:
                    fRC.sl1.IntValue -= 10;
                    break;
                case (int)NSKey.PageUp:
                    fRC.sl1.IntValue += 10;
                    break;
                case (int)NSKey.Home:
                    fRC.sl1.IntValue = (int)fRC.sl1.MaxValue;
                    break;
                case (int)NSKey.End:
                    fRC.sl1.IntValue = (int)fRC.sl1.MinValue;
                    break;
            }
            SetNeedsDisplayInRect(Frame);
            fRC.Sliderchanged(fRC.sl1, new EventArgs());
        }

        public override void MouseDown(NSEvent theEvent)
        {
            // Only Command-clicks act here; the first drawn row containing the click opens the
            // menu and the loop stops there.
            if ((theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask) // command key pressed
            {
                foreach (RubricRect r in l)
                {
                    if (IsInRect(theEvent.LocationInWindow, r.RLocation))
                    {
                        // The point is converted into the grandparent view, then Y is measured
                        // from the other end of the combined height of this view and vwSettings:
                        // with heights 300 and 150 and pt.Y 100, the menu opens at Y 350.
                        CGPoint pt = ConvertPointFromView(theEvent.LocationInWindow, Superview.Superview);
                        pt.Y = Frame.Height + (Window as FrmRxComp).vwSettings.Frame.Height - pt.Y;
                        OpenMenu(pt, r);
                        return;
                    }
                }
            }
        }

        public override void MouseUp(NSEvent theEvent)
        {
            FrmRxComp fRC = (FrmRxComp)Window;
            // With no rubric array there is nothing to highlight, and the NRubric indexes in l
            // could not be resolved.
            if (fRC.l_aRSSymp == null)
                return;
            // if the control key is used when the user clicks on a rubric, then only the clicked item will
            // be highlighted. Otherwise, highlighting of other rubrics will be removed
            bool HEnabled = false;
            if ((theEvent.ModifierFlags & NSEventModifierMask.ControlKeyMask) == 0)
                HEnabled = true;

            long t;
            // Without the control key every highlight is cleared first, so only the clicked row
            // ends up highlighted.
            if (HEnabled)
            {
                foreach (CBRubric c in fRC.l_aRSSymp)
                    c.bHighlight = false;
            }
            // Only rows drawn in the last pass are tested, since l holds just those.
            foreach (RubricRect r in l)
            {
                t = r.NRubric;
                if (IsInRect(theEvent.LocationInWindow, r.RLocation))
                {
                    // This toggles the flag, so a plain click always leaves the clicked row
                    // highlighted and a control-click turns it on or off.
                    fRC.l_aRSSymp[t].bHighlight = !fRC.l_aRSSymp[t].bHighlight;
                    SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), Frame.Size));
                }
                else if (HEnabled)
                {
                    fRC.l_aRSSymp[t].bHighlight = false;
                }
            }
            // vwData is repainted over its whole bounds so it reflects the highlight flags changed
            // above.
            fRC.vwData.SetNeedsDisplayInRect(new CGRect(new CGPoint(0, 0), fRC.vwData.Frame.Size));
        }
        /// <summary>
        /// The wheel is forwarded to sl1, so wheel scrolling moves the same slider that the arrow
        /// and page keys do.
        /// </summary>
        public override void ScrollWheel(NSEvent theEvent)
        {
            (Window as FrmRxComp).sl1.ScrollWheel(theEvent);
        }
        /// <summary>
        /// Bounds are strict on every side, so a point lying exactly on a row's border counts as
        /// outside it.
        /// </summary>
        bool IsInRect(CGPoint pt, CGRect r)
        {
            CGPoint newPt = ConvertPointToView(pt, this);
            if (newPt.X > r.Left && newPt.X < r.Right && newPt.Y > r.Top && newPt.Y < r.Bottom)
                return true;
            return false;
        }
        /// <summary>
        /// The popup receives the clicked rubric and the owning window before any item can fire;
        /// its two items call the popup's MultiClick and MMClick handlers, and it opens with item 0
        /// at p in this view's coordinates.
        /// </summary>
        internal void OpenMenu(CGPoint p, RubricRect lRub)
        {
            RemedyPopUpRxComp RB = new RemedyPopUpRxComp();
            RB.ru = (Window as FrmRxComp).l_aRSSymp[lRub.NRubric];
            RB.fOwner = (Window as FrmRxComp);
            NSMenuItem mi = new NSMenuItem("Multimedia");
            mi.Activated += RB.MultiClick;
            RB.AddItem(mi);
            mi = new NSMenuItem("Find in Materia Medica");
            mi.Activated += RB.MMClick;
            RB.AddItem(mi);
            RB.PopUpMenu(RB.ItemAt(0), p, this);
        }

        /// <summary>
        /// Paint order per row: optional highlight band, label text, optional remedy count,
        /// optional gridline, then the hit rectangle is recorded and y steps to the next row.
        /// </summary>
        public override void DrawRect(CGRect dirtyRect)
        {
            try
            {

                base.DrawRect(dirtyRect);
                NSColor.White.SetFill();
                NSBezierPath bp = new NSBezierPath();
                bp.AppendPathWithRect(Frame);
                bp.Fill();

                if ((Window as FrmRxComp).l_aRSSymp == null)
                    return;

                FrmRxComp p = (FrmRxComp)Window;
                // nPrintHeight is rebuilt on every pass as the sum of each kept row's height plus
                // 2 points.
                p.nPrintHeight = 0;

                attr = new NSStringAttributes();
                attr.ForegroundColor = NSColor.Black;
                attr.Font = NSFont.FromFontName(p.localfntRep.Name, p.localfntRep.Size);

                CBRubric[] cbr = (Window as FrmRxComp).l_aRSSymp;
                NSString temp = "W";
                NSColor FC = cForeColorRight;
                nfloat x, y;
                nfloat w = Frame.Width - 4;
                nfloat h = Frame.Height;
                x = 2;
                // With Frame.Bottom as Y plus Height, y starts at Frame.Y + 2. Text is drawn at y
                // + h - textHeight, so with frame Y 0, height 300 and 15-point rows, the first row
                // sits at 287 and the next at 270.
                y = Frame.Bottom + 2 - h;
                // The superview's origin is added to the stored hit rectangles and the gridline Y,
                // not to the drawn text.
                nfloat FormL = Superview.Frame.Left;
                nfloat FormT = Superview.Frame.Top;
                temp = "W";

                // Without clearing, rectangles from earlier passes at other scroll positions would
                // stay in l, and a click could match a stale row first.
                l.Clear(); // CRITICAL LINE (As the frame also contains the rubric list)
                CBRubric ilRub;

                string[] sLast = new string[5];
                for (int j = 0; j <= 4; j++)
                    sLast[j] = "";
                // sl1 is clamped to zero or below because the loop starts at index -sl1; a
                // positive value would give a negative start index.
                if ((Window as FrmRxComp).sl1.IntValue > 0)
                    (Window as FrmRxComp).sl1.IntValue = 0;

                NSColor.Black.SetStroke();
                // For example, with sl1 at -12 the first row drawn is cbr[12].
                for (long i = -(Window as FrmRxComp).sl1.IntValue; i < cbr.GetLength(0); i++)
                {
                    if (i > cbr.GetUpperBound(0))
                        break;
                    ilRub = cbr[i];
                    // Null entries are skipped without taking up any vertical space.
                    if (ilRub == null)
                        continue;
                    // The label is an optional 1-based row number, the book and the chapter, then
                    // each non-empty node of the five, each followed by ", " except the fifth.
                    StringBuilder sb = new StringBuilder("");
                    if (bRubNum)
                        sb.Append((i + 1).ToString() + ": ");
                    if (bShowBkRxComp)
                        sb.Append(ilRub.Book + "; ");
                    if (bShowChapRxComp)
                        sb.Append(ilRub.Chapter + "; ");
                    for (int q = 0; q <= 4; q++)
                    {
                        if (ilRub.sNode[q].Length > 0)
                        {
                            if (sLast[q] == ilRub.sNode[q])
                                sb.Append("    ");
                            else
                            {
                                sb.Append(ilRub.sNode[q]);
                                if (q < 4)
                                    sb.Append(", ");
                            }
                        }
                    }
                    // The trailing separator becomes ": ", so nodes "A" and "B" give "A, B: ".
                    // When the fifth node is present, no comma follows it and ": " is appended
                    // instead.
                    if (sb.ToString().EndsWith(", "))
                        sb.Replace(", ", ": ", sb.ToString().LastIndexOf(", "), 2);
                    else if (sb.ToString().EndsWith(","))
                        sb.Replace(",", ": ", sb.ToString().LastIndexOf(","), 1);
                    else
                        sb.Append(": ");
                    temp = sb.ToString();
                    CGSize sz = temp.StringSize(attr);

                    if (ilRub.bHighlight)
                    {
                        FC.SetFill();
                        // The band spans the full view width at the text's height, one point below
                        // where the text is drawn.
                        NSBezierPath.FillRect(new CGRect(0, (y - (nfloat)1) + h - sz.Height, Frame.Width, sz.Height)); //Highlights the row
                    }
                    temp.DrawAtPoint(new CGPoint(x, y + h - temp.StringSize(attr).Height), attr);
                    // The height term is multiplied by zero, so the stored rectangle's origin is
                    // (x + FormL, y + FormT + h), sized to the label text.
                    l.Add(new RubricRect(new CGRect(x + FormL, y + FormT + h - 0 * temp.StringSize(attr).Height, temp.StringSize(attr).Width, temp.StringSize(attr).Height), i, true));
                    // x moves 2 points past the label so the count is drawn right after it on the
                    // same row.
                    x = x + 2 + temp.StringSize(attr).Width;
                    // Draw Rubric Count
                    if (bShowRemCountRep)
                    {
                        // After this, temp holds the count string, so the row step below measures
                        // the count's height instead of the label's.
                        temp = "(" + ilRub.oRem.Count.ToString() + ")";
                        temp.DrawInRect(new CGRect(x, y, w, h), attr);
                    }
                    // Gridlines
                    if (bShowRubricGridLines)
                    {
                        // The gridline runs across width w, 4 points below y + FormT + h.
                        NSBezierPath.StrokeLine(new CGPoint(0, y + FormT + h - 4), new CGPoint(w, y + FormT + h - 4));
                    }


                    y = y - 2 - temp.StringSize(attr).Height;
                    x = 2;
                    // Drawing stops once a row's baseline falls below the view (y + h < 0); that
                    // row is still drawn and recorded, but not added to nPrintHeight.
                    if (y + h < 0)
                        break;

                    p.nPrintHeight = p.nPrintHeight + 2 + temp.StringSize(attr).Height;
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }
    }
    /// <summary>
    /// Four 180x24 buttons stacked 24 points apart at x 140; each one's Activated handler pops up
    /// its own DropDownMenu, whose item tags are the items' positions.
    /// </summary>
    public class RCSettingsView : NSView
    {

        internal NSButton mnu1, mnu2, mnu3, mnu4;

        internal DropDownMenu d1, d2, d3, d4;
        /// <summary>
        /// Set to true in the constructor. While it is true, DrawRect casts Window to FrmRepChart
        /// for nRepCombo1, bBgHShow and rDisplay.
        /// </summary>
        internal bool bRepChart;


        public RCSettingsView(CGRect rect) : base(rect)
        {
            bRepChart = true;
            mnu1 = new NSButton(new CGRect(140, 140, 180, 24));
            mnu1.Tag = 1;
            mnu1.Title = ModLocal.GetLocalString("Totality");

            string[] items;
            int i = 0;

            // When nLangNum is 2 the German list is used; any other value gets the English list.
            // Both lists have the same order, so tags match across languages.
            if (nLangNum == 2)
                items = "Totalität,gewichtet,Inzidenz,Experte,Eliminierend,Boenninghausen".Split(',');
            else
                items = "Totality,Weighted,Incidence,Expert,Eliminating,Polarity".Split(',');

            d1 = new DropDownMenu();
            foreach (string item in items)
            {
                NSMenuItem mi = new NSMenuItem(item) { Tag = i };
                d1.AddItem(mi);
                i++;
            }

            mnu1.Menu = d1;

            mnu1.Activated += OpenMenu;
            AddSubview(mnu1);

            mnu2 = new NSButton(new CGRect(140, 116, 180, 24));
            mnu2.Tag = 2;
            mnu2.Title = ModLocal.GetLocalString("Rubrics");

            i = 0;

            if (nLangNum == 2)
                items = "Rubrik,Grade,Alphabet,Rubrik und Alpha".Split(',');
            else
                items = "Rubrics,Grades,Alphabetical,Rubrics and Alpha".Split(',');

            d2 = new DropDownMenu();
            foreach (string item in items)
            {
                NSMenuItem mi = new NSMenuItem(item) { Tag = i };
                d2.AddItem(mi);
                i++;
            }

            mnu2.Menu = d2;

            mnu2.Activated += OpenMenu;
            AddSubview(mnu2);

            mnu3 = new NSButton(new CGRect(140, 92, 180, 24));
            mnu3.Tag = 3;
            mnu3.Title = ModLocal.GetLocalString("None");

            i = 0;

            if (nLangNum == 2)
                items = "Keine,Klassen,Familien,Periodensystem,Häufigkeit,Miasmen,Stadien,Allgemein".Split(',');
            else
                items = "None,Kingdoms,Families,Periodic,Frequency,Miasmatic,States,Generals".Split(',');

            d3 = new DropDownMenu();
            foreach (string item in items)
            {
                NSMenuItem mi = new NSMenuItem(item) { Tag = i };
                d3.AddItem(mi);
                i++;
            }

            mnu3.Menu = d3;
            mnu3.Activated += OpenMenu;
            AddSubview(mnu3);

            mnu4 = new NSButton(new CGRect(140, 68, 180, 24));
            mnu4.Tag = 4;
            mnu4.Title = ModLocal.GetLocalString("Chart");

            i = 0;
            // The fourth list is built from localized strings split on commas, so a translation
            // that contains a comma would split into extra items and shift every later tag.
            string[] items4 = (ModLocal.GetLocalString("Chart") + "," + ModLocal.GetLocalString("Family") + "," + ModLocal.GetLocalString("Kingdom") + "," + ModLocal.GetLocalString("Visionary") + "," + ModLocal.GetLocalString("Miasmatic")).Split(",");

            d4 = new DropDownMenu();
            foreach (string item in items4)
            {
                NSMenuItem mi = new NSMenuItem(item) { Tag = i };
                d4.AddItem(mi);
                i++;
            }
            mnu4.Menu = d4;
            mnu4.Activated += OpenMenu;
            AddSubview(mnu4);
        }

        /// <summary>
        /// Opens the sender's menu with item 0 at the button's left edge and bottom, in the
        /// button's superview coordinates.
        /// </summary>
        internal void OpenMenu(object sender, EventArgs e)
        {
            NSButton b = (NSButton)sender;
            CGPoint point = new CGPoint(b.Frame.Left, b.Frame.Bottom);
            DropDownMenu m = (DropDownMenu)b.Menu;
            m.PopUpMenu(m.ItemAt(0), point, b.Superview);
        }

        /// <summary>
        /// For N of 0, 1 or 3, every item of that button's menu is cleared, the item at value is
        /// checked, and its title is copied to the button; value must be a valid index. N of 2
        /// ignores value and shows "None" when count is 0, otherwise "Filtered". Other N values do
        /// nothing.
        /// </summary>
        internal void SetDDValue(int N, int value, int count)
        {
            switch (N)
            {
                case 0: // Totality
                    foreach (NSMenuItem n in mnu1.Menu.Items)
                        n.State = 0;
                    NSMenuItem mi1 = mnu1.Menu.ItemAt(value);
                    mnu1.Title = mi1.Title;
                    mi1.State = NSCellStateValue.On;
                    break;
                case 1: // Rubrics
                    foreach (NSMenuItem n in mnu2.Menu.Items)
                        n.State = 0;
                    NSMenuItem mi2 = mnu2.Menu.ItemAt(value);
                    mnu2.Title = mi2.Title;
                    mi2.State = NSCellStateValue.On;
                    break;
                case 2: // None
                    int c = count;
                    mnu3.Title = (c == 0 ? ModLocal.GetLocalString("None") : ModLocal.GetLocalString("Filtered"));
                    break;
                case 3: // Chart
                    foreach (NSMenuItem n in mnu4.Menu.Items)
                        n.State = 0;
                    NSMenuItem mi4 = mnu4.Menu.ItemAt(value);
                    mnu4.Title = mi4.Title;
                    mi4.State = NSCellStateValue.On;
                    break;
            }
        }
        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);
            try
            {
                MyFont FontSettings;

                // The font source is chosen by the window's full type name in upper case: the
                // chart controller's font, the FrmRxComp window's font, or settings loaded for any
                // other window.
                string typeName = Window.GetType().ToString().ToUpper();
                if (typeName == "GALROVEX.FRMREPCHART")
                {
                    FontSettings = ((frmRepChartController)Window.WindowController).localfntRep;
                }
                else if (typeName == "GALROVEX.FRMRXCOMP")
                {
                    FontSettings = ((FrmRxComp)Window).localfntRep;
                }
                else
                {
                    FontSettings = new MyFont();
                    ModLoadSave.LoadFontSettings("Rep Symptom Font", nRpSF, ref FontSettings);
                }

                NSColor BC = NSColor.White;
                BC.SetFill(); // Background color 
                BC.DrawSwatchInRect(dirtyRect);
                NSString temp = new NSString();
                NSStringAttributes attr = new NSStringAttributes();
                attr.ForegroundColor = NSColor.Black;
                attr.Font = NSFont.FromFontName(FontSettings.Name, FontSettings.Size);
                nfloat fSize = FontSettings.Size;
                // now left title column
                attr.Font = NSFont.FromFontName(sDefaultFont, 12);
                CGRect rectDisplay;
                // Left labels are aligned with the top of the button they describe.
                if (bRepChart)
                {
                    temp = ModLocal.GetLocalString("Analysis");
                    rectDisplay = new CGRect(new CGPoint(4, mnu1.Frame.Top), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }

                temp = ModLocal.GetLocalString("Order");
                rectDisplay = new CGRect(new CGPoint(4, mnu2.Frame.Top), temp.StringSize(attr));
                temp.DrawInRect(rectDisplay, attr);

                if (bRepChart)
                {
                    temp = ModLocal.GetLocalString("Filters");
                    rectDisplay = new CGRect(new CGPoint(4, mnu3.Frame.Top), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                    temp = ModLocal.GetLocalString("Presentation");
                    rectDisplay = new CGRect(new CGPoint(4, mnu4.Frame.Top), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }

                // now right title column (pts on ruler)

                string s = ModLocal.GetLocalString("Grade Total");
                // nRepCombo1 values 0 to 4 pick the total's title; any other value keeps "Grade
                // Total".
                if (bRepChart)
                {
                    switch (((FrmRepChart)Window).nRepCombo1)
                    {
                        case 0:
                            s = ModLocal.GetLocalString("Grade Total");
                            break;
                        case 1:
                            s = ModLocal.GetLocalString("Weighted Total");
                            break;
                        case 2:
                            s = ModLocal.GetLocalString("Incidence Total");
                            break;
                        case 3:
                            s = ModLocal.GetLocalString("Expert Total");
                            break;
                        case 4:
                            s = ModLocal.GetLocalString("Eliminating Total");
                            break;
                    }
                }
                // The right column depends on bShowGradeTotals and bBgHShow: the count label
                // always shows, the total label shows with grade totals, and the difference label
                // shows with bBgHShow. Each label is right-aligned 4 points from the dirty rect's
                // width, at its rDisplay row plus 2.
                if (bRepChart && ModDeclare.bShowGradeTotals && ((FrmRepChart)Window).bBgHShow)
                {
                    temp = ModLocal.GetLocalString("Count of Rubrics");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[0] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                    temp = s;
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[1] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                    temp = ModLocal.GetLocalString("Difference");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[2] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }
                else if (bRepChart && ((FrmRepChart)Window).bBgHShow)
                {
                    temp = ModLocal.GetLocalString("Count of Rubrics");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[0] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                    temp = ModLocal.GetLocalString("Difference");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[2] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }
                else if (bRepChart && ModDeclare.bShowGradeTotals)
                {
                    temp = ModLocal.GetLocalString("Count of Rubrics");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[0] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                    temp = s;
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[1] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }
                else if (bRepChart)
                {
                    temp = ModLocal.GetLocalString("Count of Rubrics");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[0] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }

                // The Kingdoms label uses the fourth rDisplay row.
                if (bRepChart && ModDeclare.bShowKingCol)
                {
                    temp = ModLocal.GetLocalString("Kingdoms");
                    rectDisplay = new CGRect(new CGPoint(dirtyRect.Width - temp.StringSize(attr).Width - 4, ((FrmRepChart)Window).rDisplay[3] + 2), temp.StringSize(attr));
                    temp.DrawInRect(rectDisplay, attr);
                }
            }
            catch (Exception e)
            {
                string s = e.Message;
            }
        }
        /// <summary>
        /// After a resize, the buttons are restacked 24 points apart at twice the font size plus
        /// 112, 88, 64 and 40. A 12-point font puts mnu1 at 136 and mnu4 at 64; a 14-point font
        /// reproduces the constructor's positions of 140 down to 68.
        /// </summary>
        public override void ViewDidEndLiveResize()
        {
            base.ViewDidEndLiveResize();
            float fRepFontSize;
            nfloat fRepSymFontSize;
            if (Window.GetType().ToString().ToUpper() == "GALROVEX.FRMREPCHART")
            {
                var wc = (frmRepChartController)Window.WindowController;
                if (wc == null)
                    return;
                fRepFontSize = wc.localfntRep.Size * 2f;
                mnu1.SetFrameOrigin(new CGPoint(140, fRepFontSize + 112));
                mnu2.SetFrameOrigin(new CGPoint(140, fRepFontSize + 88));
                mnu3.SetFrameOrigin(new CGPoint(140, fRepFontSize + 64));
                mnu4.SetFrameOrigin(new CGPoint(140, fRepFontSize + 40));
            }
            else if (Window.GetType().ToString().ToUpper() == "GALROVEX.FRMRXCOMP")
            {
                // FrmRxComp windows use RXCompRubFont's point size instead of the controller's
                // font, but still return early when no controller is attached.
                var wc = (frmRxCompController)Window.WindowController;
                if (wc == null)
                    return;
                fRepSymFontSize = RXCompRubFont.PointSize * 2;
                mnu1.SetFrameOrigin(new CGPoint(140, fRepSymFontSize + 112));
                mnu2.SetFrameOrigin(new CGPoint(140, fRepSymFontSize + 88));
                mnu3.SetFrameOrigin(new CGPoint(140, fRepSymFontSize + 64));
                mnu4.SetFrameOrigin(new CGPoint(140, fRepSymFontSize + 40));
            }
        }
    }
}
