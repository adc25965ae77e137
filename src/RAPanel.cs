/*
 * Draws the remedy rankings of the owning FrmRepAnalyse window and turns a click into an opened
 * repertory chart. RAPanel paints six columns, one per ranking array, from the row picked by the
 * window's Vscr slider, each remedy as its name above a bar scaled to that column's top value.
 * raHdrPanel draws the six localized titles over the same column layout, and both read
 * ModDeclare.fRepAnFont. A mouse-up finds or creates the chart controller for the window's
 * clipindex in ModDeclare.cRepertForm, sets its two menus by which sixth of the window was
 * clicked, then prepares and shows the chart.
 */
namespace GalroVex
{
	using System;
	using System.Drawing;

	using AppKit;
	using Foundation;
    using System.Collections.Generic;


    /// <summary>
    /// Every method casts Window to FrmRepAnalyse, so this view must sit inside that window; any
    /// other host makes the cast throw an InvalidCastException.
    /// </summary>
    public class RAPanel : NSView
    {
        /// <summary>
        /// Picks the chart settings from the click's horizontal position alone; the row clicked
        /// plays no part.
        /// </summary>
        public override void MouseUp(NSEvent theEvent)
        {
            // Both branches below assign it, so it is set before the menu loops use it.
            frmRepChartController hForm=null;
            base.MouseUp(theEvent);
            // Cleared before the chart is prepared, so GalroVex rebuilds with a fresh height
            // value.
            ModDeclare.nRemHt = 0;
            // With an empty registry the new controller is added at once and given lRubric.
            if (ModDeclare.cRepertForm.Count == 0)
            {
                hForm = new frmRepChartController();
                hForm.Index = ((FrmRepAnalyse)Window).clipindex;
                ModDeclare.cRepertForm.Add(hForm.Index, hForm);
				hForm.aRubric = ((FrmRepAnalyse)Window).lRubric;
            }
            else
            {
                // Looks for a controller whose Index equals clipindex; on a miss the loop ends
                // with hForm on the last entry, which the check below catches.
                foreach (KeyValuePair<int, frmRepChartController> pair in ModDeclare.cRepertForm )
                {
                    hForm = pair.Value;
                    if (hForm.Index == ((FrmRepAnalyse)Window).clipindex) break;
                }
                // A miss creates and registers a controller just as the empty-registry branch
                // does, so both paths end with a controller keyed by clipindex.
                if (hForm.Index != ((FrmRepAnalyse)Window).clipindex)
                {
                    hForm = new frmRepChartController();
                    hForm.Index = ((FrmRepAnalyse)Window).clipindex;
                    ModDeclare.cRepertForm.Add(hForm.Index, hForm);
                    hForm.aRubric = ((FrmRepAnalyse)Window).lRubric;
                }
            }
            // Both pop-up menus are cleared first, so only the item switched on below shows as
            // checked.
            for (int i = 0; i < hForm.Window.vwSettings.mnu1.Menu.Count; i++)
            {
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(i).State = NSCellStateValue.Off;
            }
            for (int i = 0; i < hForm.Window.vwSettings.mnu2.Menu.Count; i++)
            {
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(i).State = NSCellStateValue.Off;
            }
            // The breakpoints are the window's frame width over 6, 3, 2, then times 2/3 and 5/6,
            // one per column; with a 600-point window, x = 250 falls under 300 and takes the third
            // branch.
            if (theEvent.LocationInWindow.X < ((FrmRepAnalyse)Window).Frame.Width / 6) 
            {
                // First column, totality by grade: mnu1 gets the all setting and mnu2 gets
                // REPERTORIALCOMBO210.
                hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBOALL;
                // Each combo constant serves both as the stored setting and as the menu item
                // index, so the menu items must stay in that order.
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;

            }
            else if (theEvent.LocationInWindow.X < ((FrmRepAnalyse)Window).Frame.Width / 3)
            {
                // Second column, totality by rubrics: both menus get the all setting.
                hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBOALL;
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBOALL;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBOALL).Title;
            }
            else if (theEvent.LocationInWindow.X < ((FrmRepAnalyse)Window).Frame.Width / 2)
            {
                // Third column, weighted: both menus get REPERTORIALCOMBO210.
                hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;

            }
            else if (theEvent.LocationInWindow.X < ((FrmRepAnalyse)Window).Frame.Width * 2 / 3)
            {
                // From the fourth column on, mnu2 stays at REPERTORIALCOMBO210 while mnu1 steps
                // through 311, 422 and 533 for incidence, expert and eliminating.
                hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBO311;
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO311).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO311).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;

            }
			else if (theEvent.LocationInWindow.X < ((FrmRepAnalyse)Window).Frame.Width * 5 / 6)
			{
				hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBO422;
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO422).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO422).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;

			}
			else
            {
                hForm.Window.nRepCombo1 = ModDeclare.REPERTORIALCOMBO533;
                hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO533).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu1.Title = hForm.Window.vwSettings.mnu1.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO533).Title;
                hForm.Window.nRepCombo2 = ModDeclare.REPERTORIALCOMBO210;
                hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).State = NSCellStateValue.On;
                hForm.Window.vwSettings.mnu2.Title = hForm.Window.vwSettings.mnu2.Menu.ItemAt(ModDeclare.REPERTORIALCOMBO210).Title;

            }
            // Runs only after nRepCombo1 and nRepCombo2 are set, so the chart is built with the
            // clicked column's settings before it is brought forward.
            hForm.Window.PrepareRCRubrics(true );
            hForm.Window.MakeKeyAndOrderFront(this);


        }
        /// <summary>
        /// Repaints the whole panel on every call, whatever dirtyRect holds: a gray ground, six
        /// white column boxes, then each ranking from row ny down.
        /// </summary>
        public override void DrawRect(CoreGraphics.CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);
            NSColor Col = NSColor.Blue;
            CoreGraphics.CGRect r = new CoreGraphics.CGRect();
            System.nfloat[] nMax = new System.nfloat[6];
            System.nfloat fMax=0;
            int i;
            int j;
            int nYadd = 0;
            // The slider runs from minus the last index up to 0, so negating it gives the first
            // row shown; with 10 remedies and the slider at -3, drawing starts at the
            // fourth-ranked remedy.
            int ny = -((FrmRepAnalyse)Window).Vscr.IntValue;
            NSStringAttributes attr = new NSStringAttributes();
            FrmRepAnalyse.SortData[] sTot=((FrmRepAnalyse)Window).aTot;
            FrmRepAnalyse.SortData[] sTotRub = ((FrmRepAnalyse)Window).aTotRub;
            FrmRepAnalyse.SortData[] sWeight = ((FrmRepAnalyse)Window).aWeight;
            FrmRepAnalyse.SortData[] sInc = ((FrmRepAnalyse)Window).aIncidence;
            FrmRepAnalyse.SortData[] sExp = ((FrmRepAnalyse)Window).aExpert;
            FrmRepAnalyse.SortData[] sElim = ((FrmRepAnalyse)Window).aElim;
            // Each ranking is sorted largest first, so element 0 holds the column's maximum, the
            // bar scale; a null ranking leaves a zero scale.
            if (sTot == null)
                nMax[0] = 0;
            else
                nMax[0] = sTot[0].nTot;
            if (sTotRub == null)
                nMax[1] = 0;
            else
                nMax[1] = sTotRub[0].nTotR;
            if (sWeight == null)
                nMax[2] = 0;
            else
                nMax[2] = sWeight[0].nWeight;
            if (sInc == null)
                nMax[3] = 0;
            else
                nMax[3] = sInc[0].nIncidence;
            if (sExp == null)
                nMax[4] = 0;
            else
                nMax[4] = sExp[0].nExpert;
            if (sElim == null)
                nMax[5] = 0;
            else
                nMax[5] = sElim[0].nElim;
            // Columns are Width wide with 10-point gaps and a 5-point margin; a 600-point frame
            // gives Width 90 and left edges 5, 105, 205, 305, 405 and 505.
            System.nfloat Width = Frame.Width / 6 - 10;
            attr.ForegroundColor = NSColor.Black;
            attr.Font = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, (System.nfloat)ModDeclare.fRepAnFont.Size);
            // Same font as attr, kept only to read its point size and disposed in the finally
            // block.
            NSFont ft = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, (System.nfloat)ModDeclare.fRepAnFont.Size);
            // An exception anywhere below, for instance from a null ranking when lRubric gave no
            // remedies, is swallowed by the empty catch, leaving only the columns drawn so far.
            try
            {
                NSColor.LightGray.DrawSwatchInRect(Bounds);
                NSColor.White.SetFill();
                for (i = 0; i <= 5; i++)
                {
                    r = new CoreGraphics.CGRect((System.nfloat)i * (Width + 10) + 5, 0, Width, Frame.Height);
                    NSBezierPath.FillRect(r);
                    NSBezierPath.StrokeRect(r);
                }
                // The font's point size is the row height; forcing it to at least 1 keeps each row
                // stepping downward.
                fMax = ft.PointSize;
                if (fMax <= 0) fMax = 1;
               // Drawing begins one row below the top and each remedy takes two rows, name then
               // bar; with height 400 and size 12, the first name sits at y 376 and its bar at y
               // 367, 7 points tall.
               nYadd  =  System.Convert.ToInt32(Frame.Height - fMax);
                Col.SetFill();

                for (i = ny; i <= sTot.GetUpperBound(0); i++)
                {
                    // The ranking is descending, so the first zero total means no later remedy has
                    // a bar to draw.
                    if (sTot[i].nTot == 0) break;
                    nYadd -= System.Convert.ToInt32 (fMax);
                    NSString hString = (NSString)sTot[i].sname;
                    hString.DrawAtPoint(new CoreGraphics.CGPoint(5, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);
					// Bar length is the value's share of the column maximum; a value of 15 against
					// a maximum of 30 in a 90-point column gives 45 points.
					r = new CoreGraphics.CGRect(5, nYadd + 3, sTot[i].nTot * Width / nMax[0], fMax-5);
					Col.DrawSwatchInRect(r);
                    if (nYadd > Frame.Height) break;
                }
                nYadd = System.Convert.ToInt32(Frame.Height - fMax);
                // Each later column resets nYadd to the top row and repeats the same layout at its
                // own left edge, i * (Width + 10) + 5.
                for (i = ny; i <= sTotRub.GetUpperBound(0); i++)
                {
					// These columns stop at the first value at or below zero, while the first
					// column stops only at exactly zero.
					if (sTotRub[i].nTotR <= 0)
					{
						break;
					}
					nYadd -= System.Convert.ToInt32(fMax);
                    ((NSString)sTotRub[i].sname).DrawAtPoint(new CoreGraphics.CGPoint(Width + 15, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);

					r = new CoreGraphics.CGRect(Width + 15, nYadd + 3, sTotRub[i].nTotR * Width / nMax[1], fMax-5);
					Col.DrawSwatchInRect(r);
                    // Ends once the remedies drawn since ny, times the row height, exceed the
                    // panel height.
                    if (fMax * (i - ny) > Frame.Height) break;

                }
				nYadd = System.Convert.ToInt32(Frame.Height - fMax);
				for (i = ny; i <= sWeight.GetUpperBound(0); i++)
                {
					if (sWeight[i].nWeight <= 0)
					{
						break;
					}
					nYadd -= System.Convert.ToInt32(fMax);
                    ((NSString)sWeight[i].sname).DrawAtPoint(new CoreGraphics.CGPoint(Width * 2 + 25, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);

					r = new CoreGraphics.CGRect(Width * 2 + 25, nYadd + 3, sWeight[i].nWeight * Width / nMax[2], fMax-5);
					Col.DrawSwatchInRect(r);
                    if (fMax * (i - ny) > Frame.Height) break;
                }
				nYadd = System.Convert.ToInt32(Frame.Height - fMax);
				for (i = ny; i <= sInc.GetUpperBound(0); i++)
                {
					if (sInc[i].nIncidence <= 0)
					{
						break;
					}
					nYadd -= System.Convert.ToInt32(fMax);
                    ((NSString)sInc[i].sname).DrawAtPoint(new CoreGraphics.CGPoint(Width * 3 + 35, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);

					r = new CoreGraphics.CGRect(Width * 3 + 35, nYadd + 3, sInc[i].nIncidence * Width / nMax[3], fMax-5);
					Col.DrawSwatchInRect(r);
                    if (fMax * (i - ny) > Frame.Height) break;

                }
				nYadd = System.Convert.ToInt32(Frame.Height - fMax);
                for (i = ny; i <= sExp.GetUpperBound(0); i++)
                {
                    // Expert scores were rounded to whole numbers when loaded, so any score that
                    // rounded to zero ends this column.
                    if (sExp[i].nExpert <= 0) break;
                    nYadd -= System.Convert.ToInt32(fMax);
                    ((NSString)sExp[i].sname).DrawAtPoint(new CoreGraphics.CGPoint(Width * 4 + 45, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);

					r = new CoreGraphics.CGRect(Width * 4 + 45, nYadd + 3, sExp[i].nExpert * Width / nMax[4], fMax-5);
					Col.DrawSwatchInRect(r);
                    if (fMax * (i - ny) > Frame.Height) break;

                }
				nYadd = System.Convert.ToInt32(Frame.Height - fMax);
				for (i = ny; i <= sElim.GetUpperBound(0); i++)
                {
					if (sElim[i].nElim <= 0)
					{
						break;
					}
					nYadd -= System.Convert.ToInt32(fMax);
                    ((NSString)sElim[i].sname).DrawAtPoint(new CoreGraphics.CGPoint(Width * 5 + 55, nYadd), attr);
                    nYadd -= System.Convert.ToInt32(fMax);

					// Eliminating counts are truncated to whole numbers when loaded, like the
					// grade and weight totals.
					r = new CoreGraphics.CGRect(Width * 5 + 55, nYadd + 3, sElim[i].nElim * Width / nMax[5], fMax-5);
					Col.DrawSwatchInRect(r);
                    if (fMax * (i - ny) > Frame.Height) break;

                }

            }
            catch
            {

            }
            finally
            {
                // Runs on every exit, including after a swallowed exception.
                Col.Dispose();
                ft.Dispose();
            }
            return;
        }

    }

    /// <summary>
    /// Draws the six column titles with the same Width and gaps as RAPanel, so each title sits over
    /// its column as long as both views keep equal widths.
    /// </summary>
    public class raHdrPanel : NSView
    {
        public override void DrawRect(CoreGraphics.CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);
            NSColor Col = NSColor.Yellow;
            // Yellow is the stroke color for the column edge lines that DrawHeader draws.
            Col.SetStroke();
            CoreGraphics.CGRect r = new CoreGraphics.CGRect();
            System.nfloat Width = Frame.Width / 6 - 10;
            NSStringAttributes attr = new NSStringAttributes();
            // attrSmall starts at the configured font size and is shrunk only for titles too wide
            // for their column.
            NSStringAttributes attrSmall = new NSStringAttributes();
            attr.ForegroundColor = NSColor.Black;
            attr.Font = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, (System.nfloat)ModDeclare.fRepAnFont.Size);
            attrSmall.ForegroundColor = NSColor.Black;
            attrSmall.Font = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, (System.nfloat)ModDeclare.fRepAnFont.Size);
            System.nfloat nLeft = 5;
            r.Y = 0;
            r.Height = Frame.Height;
            r.Width = Width;
            // Each call returns the next column's left edge, chaining the six headers left to
            // right.
            nLeft = DrawHeader(ModLocal.GetLocalString("Totality by grade"), nLeft, ref r, Width, attr, attrSmall);
            nLeft = DrawHeader(ModLocal.GetLocalString("Totality by rubrics"), nLeft, ref r, Width, attr, attrSmall);
            nLeft = DrawHeader(ModLocal.GetLocalString("Weighted"), nLeft, ref r, Width, attr, attrSmall);
            nLeft = DrawHeader(ModLocal.GetLocalString("Incidence"), nLeft, ref r, Width, attr, attrSmall);
            nLeft = DrawHeader(ModLocal.GetLocalString("Expert"), nLeft, ref r, Width, attr, attrSmall);
            DrawHeader(ModLocal.GetLocalString("Eliminating"), nLeft, ref r, Width, attr, attrSmall);
            Col.Dispose();
        }

        /// <summary>
        /// Centers one title in its column, shrinking the font when it overflows, then strokes the
        /// column's left and right edges and returns where the next column starts.
        /// </summary>
        private System.nfloat DrawHeader(string sText, System.nfloat nLeft, ref CoreGraphics.CGRect r, System.nfloat Width, NSStringAttributes attr, NSStringAttributes attrSmall)
        {
            NSString hString = (NSString)sText;
            if (hString.StringSize(attr).Width <= Width)
            {
                // A title that fits is centered; with Width 90, a 60-point title at nLeft 5 starts
                // at x 20.
                r.X = nLeft + (Width - hString.StringSize(attr).Width) / 2;
                hString.DrawAtPoint(r.Location, attr);
            }
            else
            {
                // Drops one point per pass until the title fits the column width.
                while (hString.StringSize(attrSmall).Width > Width)
                {
                    attrSmall.Font = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, attrSmall.Font.PointSize - 1);
                    // Stops at one point, so a title that never fits cannot drive the size to zero
                    // or below.
                    if (attrSmall.Font.PointSize == 1) break;
                }
                r.X = nLeft + (Width - hString.StringSize(attrSmall).Width) / 2;
                hString.DrawAtPoint(r.Location, attrSmall);
                // Restores the full size, so the next overflowing title starts shrinking from the
                // configured size.
                attrSmall.Font = NSFont.FromFontName(ModDeclare.fRepAnFont.Name, (System.nfloat)ModDeclare.fRepAnFont.Size);
            }
            // r.X returns to the column's left edge, so the edge lines frame the column rather
            // than the centered text.
            r.X = nLeft;
            NSBezierPath.StrokeLine(new CoreGraphics.CGPoint(r.Left - 1, r.Top), new CoreGraphics.CGPoint(r.Left - 1, r.Bottom));
            NSBezierPath.StrokeLine(new CoreGraphics.CGPoint(r.Right, r.Top), new CoreGraphics.CGPoint(r.Right, r.Bottom));
            // With nLeft 5 and Width 90 this returns 105, the second column's left edge.
            return nLeft + Width + 10;
        }
    }
}
