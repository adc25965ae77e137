/*
 * Draws a single printed page of a rubric-by-remedy chart, taking its data from a FrmRxComp form.
 * The print system calls KnowsPageRange and RectForPage, which size the view to the chosen paper,
 * and then DrawRect, which reads the form's rubric list, remedy grid, slider offsets and the
 * ModDeclare display flags. DrawRect first measures every rubric label to choose the left column
 * width. It then paints the top third with the order line, the count and grade-total rows and the
 * remedy names. The lower two thirds get one row per rubric, with a coloured grade box for each
 * remedy column, and any exception ends drawing without a message.
 */
using System;
using System.Linq;
using System.Text;
 using GalroVex;
using Foundation;
using AppKit;
using static GalroVex.ModLocal;
using static GalroVex.ModDeclare;
using Mono.Data.Sqlite;
using System.Drawing;
namespace GalroVex
{
	internal class PrintRxCompDoc : NSView
	{
        /// <summary>
        /// Source form that DrawRect reads rubrics, the remedy grid, sliders and remedy column
        /// views from; only the FrmRxComp constructor sets it.
        /// </summary>
        FrmRxComp f;
	    /// <summary>
	    /// Page count reported to the print system; it stays 1, so everything goes onto one page
	    /// and rows that do not fit are not printed.
	    /// </summary>
	    int nPages = 1;

	    public PrintRxCompDoc()
	    {

	    }
		public PrintRxCompDoc(FrmRxComp aF)
		{
			f = aF;
		}
        /// <summary>
        /// Reports pages 1 through nPages, so with nPages at 1 the print operation asks for exactly
        /// one page.
        /// </summary>
        public override bool KnowsPageRange(ref NSRange aRange)
        {
                         aRange = new NSRange(1, nPages);
            return true;

        }
        /// <summary>
        /// Each page is the whole paper rectangle at the origin; the frame is resized first so the
        /// view's bounds match the paper the user chose.
        /// </summary>
        public override CoreGraphics.CGRect RectForPage(nint pageNumber)
        {
            NSPrintOperation po = NSPrintOperation.CurrentOperation;
            if (Frame.Size != po.PrintInfo.PaperSize)
            { SetFrameSize(po.PrintInfo.PaperSize); }
            return new CoreGraphics.CGRect(new CoreGraphics.CGPoint(0, 0), po.PrintInfo.PaperSize);
        }
		public override void DrawRect(CoreGraphics.CGRect dirtyRect)
		{
            try
            {
                NSPrintOperation po = NSPrintOperation.CurrentOperation;
                if (Frame.Size != po.PrintInfo.PaperSize) //needed on first time after print page setting done
                { SetFrameSize(po.PrintInfo.PaperSize); }
               
                base.DrawRect(dirtyRect);

                Foundation.NSString aString;
                aString = new NSString();
				AppKit.NSStringAttributes sAttribs = new AppKit.NSStringAttributes();
				NSMutableParagraphStyle paraStyle = new NSMutableParagraphStyle();

                // The 12-point font is used here only to measure rubric labels for the margin
                // width; the second pass sets the same size again before drawing them.
                sAttribs.Font = NSFont.FromFontName("Helvetica", 12);

                StringBuilder s;
                string[] sPrevNodes = new string[5];
                for (int i = 0; i <= 4; i++)
                {
                    sPrevNodes[i] = "";
                }

                // A positive scroll value is clamped to 0, and the rubric loops start at the
                // negated value, so a value of -3 starts printing at rubric index 3.
                if (f.sl1.IntValue > 0) { f.sl1.IntValue = 0; }

                	CBRubric[] vXRSRubric = f.l_aRSSymp;
                	// Without a rubric array nothing is drawn beyond the base view.
                	if (vXRSRubric == null) return;

                    int ii;
                    CoreGraphics.CGSize xRect;
                    CBRubric r;


                    nfloat orgMarg = 0;

                    try
                    {
                    // First pass: builds each rubric's label the same way the second pass will and
                    // keeps the widest measured width in orgMarg, which becomes the left column
                    // width.
                    for (ii = -f.sl1.IntValue; ii < vXRSRubric.GetLength(0); ii++)
                    {
                     if (ii > vXRSRubric.GetUpperBound(0)) break;

                         r = vXRSRubric[ii];
                        if (!(r == null))
                        {
								s = new StringBuilder();
								// Numbering is one-based, so index 0 is printed as "1: ".
								if (ModDeclare.bRubNum) { s.Append(((long)(ii + 1)).ToString() + ": "); }
								if (ModDeclare.bShowBkRep)
								{
									switch (r.Book)
									{
										case "Combined":
											s.Append("Cb, ");
											break;
										case "Murphy":
											s.Append("Mu, ");
											break;
										case "Complete":
											s.Append("Co, ");
											break;
										case "Boericke":
											s.Append("Bo, ");
											break;
										case "Boger":
											s.Append("Bg, ");
											break;
										case "Boenninghausen":
											s.Append("Bn, ");
											break;
										case "Phatak":
											s.Append("Ph, ");
											break;
										default:
											// Books not listed above are shortened to their first
											// letter plus their second word, so a two-word name
											// "New Repertory" gives "NRepertory, "; an empty name
											// throws and ends this pass through the catch below.
											s.Append(r.Book.Substring(0, 1));
											if (r.Book.Split(' ').GetLength(0) > 1) { s.Append(r.Book.Split(' ')[1]); }
											s.Append(", ");
											break;
									}
								}

								if (ModDeclare.bShowChapRep) { s.Append(r.Chapter + ", "); }

                                // Appends each non-empty node of the rubric's five-level path,
                                // separated by ", "; the fifth level gets no trailing comma.
                                for (int i = 0; i <= 4; i++)
                                {
                                    if (r.sNode[i].Length > 0)
                                    {
                                        if (sPrevNodes[i] == r.sNode[i])
                                        {
                                            s.Append("    ");
                                        }
                                        else
                                        {
                                            s.Append(r.sNode[i]);
                                            if (i < 4)
                                            { s.Append(", "); }
                                        }
                                    }
                                }


                                // Turns the trailing separator into ": ", so "1: Cb, Mind, Fear, "
                                // becomes "1: Cb, Mind, Fear: "; a label ending in a fifth-level
                                // node gets ": " appended instead.
                                if (s.ToString().EndsWith(", "))
                                { s.Replace(", ", ": ", s.ToString().LastIndexOf(", "), 2); }
                                else if (s.ToString().EndsWith(","))
                                { s.Replace(",", ": ", s.ToString().LastIndexOf(","), 1); }
                                else
                                s.Append(": ");

                                // With bShowRemCountRep the remedy count is added in brackets, as
                                // in "Mind: (42)", so the measured width includes it.
                                aString = (NSString)(ModDeclare.bShowRemCountRep ? (s.ToString() + "(" + r.oRem.Count.ToString() + ")") : (s.ToString()));
                                xRect = aString.StringSize(sAttribs);
                                if (orgMarg < xRect.Width) orgMarg = xRect.Width;
                         }
                     }
                    }
                    catch (Exception e)
                    {
                        string suspendErr;
                        suspendErr = e.Message;
                    }
                
					// The margin is padded by 10 and then held between a quarter and a half of the
					// drawn width: on a 612-point page a 100-point label gives 110, which is
					// raised to 153, and anything over 296 becomes 306.
					orgMarg += 10;
					if (orgMarg < (dirtyRect.Width / 4)) { orgMarg = dirtyRect.Width / 4; }
					if (orgMarg > (dirtyRect.Width / 2)) { orgMarg = dirtyRect.Width / 2; }

					// The header block spans the margin column over the top third of the page,
					// because the view is not flipped and y grows upward.
					var FieldTitlePrint = new CoreGraphics.CGRect(0, (dirtyRect.Height) * 2 / 3, orgMarg, dirtyRect.Height / 3);

                    var vColor = NSColor.White;
                    vColor.SetFill();
                    NSBezierPath cgPath = new NSBezierPath();
                    cgPath.AppendPathWithRect(FieldTitlePrint);
                    cgPath.Fill();
                 
        nfloat LocalX = FieldTitlePrint.Left;
					nfloat LocalY = FieldTitlePrint.Top;
					nfloat FormWidth = FieldTitlePrint.Width;
                    sAttribs.ForegroundColor = NSColor.Black;
					sAttribs.Font = NSFont.FromFontName("Helvetica", 9);

                    // The order line sits 120 points above the header's lower edge and shows the
                    // current title of the settings menu item.
                    aString = (NSString)(ModLocal.GetLocalString("Order") + ": " + f.vwSettings.mnu2.Title);
                var rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(LocalX + 20, LocalY + 120), aString.StringSize(sAttribs));
                    aString.DrawInRect(rect , sAttribs);
 
                    aString = (NSString)ModLocal.GetLocalString("Count of Rubrics");
                    // Both labels are right-aligned 4 points inside the margin column. The
                    // rubric-count label sits three text lines up and the grade-total label two
                    // lines up, level with the rows drawn in the table.
                    CoreGraphics.CGRect crectRub = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(FormWidth - aString.StringSize(sAttribs).Width - 4, LocalY + aString.StringSize(sAttribs).Height * 3 + 2), aString.StringSize(sAttribs));
                    aString.DrawInRect(crectRub, sAttribs);
                    aString = (NSString)ModLocal.GetLocalString("Grade Total");
                    CoreGraphics.CGRect crectGrade = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(FormWidth - aString.StringSize(sAttribs).Width - 4, LocalY + aString.StringSize(sAttribs).Height * 2 + 2), aString.StringSize(sAttribs));
                    aString.DrawInRect(crectGrade, sAttribs);

                    // The table block lies to the right of the margin over the same top third and
                    // is filled with fntCol[5]; sl2 gives the first remedy column printed.
                    var xTableRect = new CoreGraphics.CGRect(orgMarg, dirtyRect.Height * 2 / 3, dirtyRect.Width - orgMarg, dirtyRect.Height / 3);


				int iGradeIndex = 0;
				iGradeIndex = f.sl2.IntValue;
                vColor = ModDeclare.fntCol[5];
                var vColor1 = ModDeclare.fntCol[11];
                var vColor2 = ModDeclare.fntCol[12];
					
                    vColor.SetFill();
                    cgPath = new NSBezierPath();
                    cgPath.AppendPathWithRect(xTableRect);
                    cgPath.Fill();
					var LocalX1 = xTableRect.Left;
					var LocalY1 = xTableRect.Top;

					var lRXComp = f.aRx;
                    // If the form has no remedy results, printing stops after the header
                    // backgrounds and labels.
                    if (lRXComp == null) return;


					Foundation.NSString aGrade, aNumber;
					aGrade = new NSString();
					aNumber = new NSString();

					aString = new NSString();
					sAttribs = new AppKit.NSStringAttributes() { ForegroundColor = NSColor.White, Font = NSFont.FromFontName("Helvetica", 9) };
				    
                    aString = (NSString)"W";
                    nfloat sizeSmall = aString.StringSize(sAttribs).Height;
                    // Each total box is one line of "999" tall, with its width forced to 40, which
                    // leaves 4 points between the 44-point columns.
                    var xRect1 = ((NSString)"999").StringSize(sAttribs);
		xRect1.Width = 40;
					int i1;
					nfloat X, Y;

					LocalX = LocalX1;
					LocalY = LocalY1;

                    // The column for the k-th printed remedy is centred at orgMarg + (k + 0.5) *
                    // 44, so with orgMarg 153 the first box spans 155 to 195; the loop stops once
                    // a number starts beyond the page width.
                    for (i1 = iGradeIndex; i1 < lRXComp.Count; i1++)
					{
					    var i4 = lRXComp[i1].Count;

                        aNumber = (NSString)i4.ToString();

                        var aSize = aNumber.StringSize(sAttribs);
                        X = (nfloat)((double)LocalX + (i1 - iGradeIndex + 0.5) * 44);
                        rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(X - xRect1.Width / 2, LocalY + sizeSmall * 3 + 4), xRect1);
                        vColor1.SetFill();
                        cgPath.RemoveAllPoints();
                        // An nCaraBlock of 1 draws ovals and any other value draws rounded
                        // rectangles; every box on the page makes the same choice.
                        if (ModDeclare.nCaraBlock == 1)
                            cgPath.AppendPathWithOvalInRect(rect);
                        else
                            cgPath.AppendPathWithRoundedRect(rect, 2, 2);
                        cgPath.Fill();
						rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(X - aSize.Width / 2, LocalY + sizeSmall * 3 + 4), xRect1);
                        aNumber.DrawInRect(rect, sAttribs);
                        if (rect.Left > dirtyRect.Width) break;
                    }
					// The grade-total row repeats this layout with each remedy's SumGrade, two
					// lines above the table's lower edge and filled with fntCol[12].
					for (i1 = iGradeIndex; i1 < lRXComp.Count; i1++)
					{
                        var i4 = lRXComp[i1].SumGrade;

                        aNumber = (NSString)i4.ToString();

                        var aSize = aNumber.StringSize(sAttribs);
					    X = (nfloat)((double)LocalX + (i1 - iGradeIndex + 0.5) * 44);
                        rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(X - xRect1.Width / 2, LocalY + sizeSmall * 2 + 2), xRect1);
                        vColor2.SetFill();
                        cgPath.RemoveAllPoints();
                        if (ModDeclare.nCaraBlock == 1)
                            cgPath.AppendPathWithOvalInRect(rect);
                        else
                            cgPath.AppendPathWithRoundedRect(rect, 2, 2);
                        cgPath.Fill();
						rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(X - aSize.Width / 2, LocalY + sizeSmall * 2 + 4), aSize);
                        aNumber.DrawInRect(rect, sAttribs);
                        if (rect.Left > dirtyRect.Width) break;
                    }
                    paraStyle.Alignment = NSTextAlignment.Center;
                    sAttribs.ParagraphStyle = paraStyle;
                sAttribs.ForegroundColor = NSColor.Black;
                sAttribs.Font = NSFont.FromFontName("Helvetica", 10.5f);
				// Name boxes are 40 points wide and 2.6 line heights tall, so a name wider than
				// the box can wrap, centred by the paragraph style set above.
				xRect1 = new CoreGraphics.CGSize(40, (double)xRect1.Height * 2.6);

                    // Remedy names come from the form's remedy column views, starting at the same
                    // sl2 index as the totals; a subview of another type throws and ends drawing
                    // through the outer catch.
                    for (int i5 = iGradeIndex; i5 < f.vwRemedies.Subviews.GetLength(0); i5++)
					{
                        X = (nfloat)((double)LocalX + (i5 - iGradeIndex + 0.5) * 44);
                        aGrade = (NSString)((RCXRemVertView)f.vwRemedies.Subviews[i5]).rRem.SRem;
                        Y = (nfloat)((double)LocalY + (double)sizeSmall * 3.0 + 2);
                        rect = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(X - xRect1.Width / 2, Y), xRect1);
                        aGrade.DrawInRect(rect, sAttribs);
                        if (rect.Left > dirtyRect.Width) break;
                    }
					// The rubric area is the margin column over the lower two thirds of the page,
					// and rows are laid out from its top edge downward.
					var PrintMsgSynip = new CoreGraphics.CGRect(0, 0, orgMarg, dirtyRect.Height * 2 / 3);
                    
					int iRemIdx, idx;
                    iRemIdx = ((NSControl)f.sl2).IntValue;
                    // The start index is read after the clamp at the top of DrawRect, so the
                    // second clamp below does not change it.
                    idx = -f.sl1.IntValue;
					var vColor3 = ModDeclare.fntCol[6];
					var vColor4 = ModDeclare.fntCol[7];
					var vColor5 = ModDeclare.fntCol[8];
					var vColor6 = ModDeclare.fntCol[9];
                    var vColor7 = ModDeclare.fntCol[10];

                    aString = (NSString)"W";
                    sizeSmall = aString.StringSize(sAttribs).Height;

                // This salmon fill is used behind highlighted labels and for grades outside 1 to
                // 5.
                vColor = NSColor.FromRgb(255, 127, 127);

                    sAttribs.Font = NSFont.FromFontName("Helvetica", 12);
					var attributesSmall = new AppKit.NSStringAttributes { ForegroundColor = NSColor.Black, Font = NSFont.FromFontName("Helvetica", 9.6f) };
                FormWidth = PrintMsgSynip.Width - 4;
                    // FormHeight is the area's top edge, and Y starts at 2 and drops by each row's
                    // height. A row's lower edge is Y + FormHeight - height, so a first 15-point
                    // row sits at 2H/3 - 13.
                    nfloat FormHeight = PrintMsgSynip.Height + PrintMsgSynip.Top;
                   nfloat MaxWidth = 2;
                    Y = PrintMsgSynip.Bottom + 2 - FormHeight;
                     nfloat yAdvance = 0;
					aString = (NSString)"W";
                
		            string[] sLastNode;

		            sLastNode = new string[5];
		            for (int jy = 0; jy <= 4; jy++)
		            {
			            sLastNode[jy] = "";
		            }


		            if (f.sl1.IntValue > 0)
		            {
			            f.sl1.IntValue = 0;
		            }

		            // Right alignment only affects labels drawn with DrawInRect, which are the
		            // wrapped ones; single-line labels are placed by hand so they end 4 points
		            // inside the margin.
		            paraStyle.Alignment = NSTextAlignment.Right;
		            sAttribs.ParagraphStyle = paraStyle;
		            try
		            {
					// The second pass rebuilds each label like the first pass and draws its row;
					// i2 indexes both the rubric array and the second dimension of l_aRSRem.
					for (long i2 = idx; i2 < vXRSRubric.GetLength(0); i2++)
					{
			            if (i2 > vXRSRubric.GetUpperBound(0)) break;
			            r = vXRSRubric[i2];
			            if (!(r == null))
			            {
				            s = new StringBuilder();
							if (ModDeclare.bRubNum) { s.Append(((long)(i2 + 1)).ToString() + ": "); }
							if (ModDeclare.bShowBkRep)
							{
								switch (r.Book)
								{
									case "Combined":
										s.Append("Cb, ");
										break;
									case "Murphy":
										s.Append("Mu, ");
										break;
									case "Complete":
										s.Append("Co, ");
										break;
									case "Boericke":
										s.Append("Bo, ");
										break;
									case "Boger":
										s.Append("Bg, ");
										break;
									case "Boenninghausen":
										s.Append("Bn, ");
										break;
									case "Phatak":
										s.Append("Ph, ");
										break;
									default:
										s.Append(r.Book.Substring(0, 1));
										if (r.Book.Split(' ').GetLength(0) > 1) { s.Append(r.Book.Split(' ')[1]); }
										s.Append(", ");
										break;
								}
							}

				            if (ModDeclare.bShowChapRep) { s.Append(r.Chapter + ", "); }

				            for (int i = 0; i <= 4; i++)
				            {
					            if (r.sNode[i].Length > 0)
					            {
						            if (sLastNode[i] == r.sNode[i])
						            {
							            s.Append("    ");
						            }
						            else
						            {
							            s.Append(r.sNode[i]);
							            if (i < 4)
							            {
								            s.Append(", ");
							            }
						            }
					            }
				            }


				            if (s.ToString().EndsWith(", "))
				            {
					            s.Replace(", ", ": ", s.ToString().LastIndexOf(", "), 2);
				            }
				            else
				            {
					            if (s.ToString().EndsWith(","))
					            {
						            s.Replace(",", ": ", s.ToString().LastIndexOf(","), 1);
					            }
					            else
					            {
						            s.Append(": ");
					            }
				            }

				            vColor.SetFill();
				            aString = (NSString)(ModDeclare.bShowRemCountRep ? (s.ToString() + "(" + r.oRem.Count.ToString() + ")") : (s.ToString()));
				            var returnSize = aString.StringSize(sAttribs);
				            // A label wider than the margin column is drawn in a two-line box from
				            // x 20 to just inside the margin, and the row advance doubles to
				            // match.
				            var bNewLine = returnSize.Width > orgMarg;
				            // Highlighted rubrics get a salmon rectangle behind the single-line
				            // label position.
				            if (r.bHighlight)
				            {
					            NSBezierPath.FillRect(new CoreGraphics.CGRect(PrintMsgSynip.Right - (returnSize.Width + 2 + MaxWidth), Y + FormHeight - returnSize.Height, returnSize.Width, returnSize.Height));
				            }

				            if (bNewLine)
				            { aString.DrawInRect(new CoreGraphics.CGRect(20, Y + FormHeight - returnSize.Height * 2, orgMarg - 22, returnSize.Height * 2), sAttribs); }
				            else
				            { aString.DrawAtPoint(new CoreGraphics.CGPoint(PrintMsgSynip.Right - (returnSize.Width + 2 + MaxWidth), Y + FormHeight - returnSize.Height), sAttribs); }

                            // The optional grid line runs under the row across the margin column
                            // only.
                            if (ModDeclare.bShowRubricGridLines)
							   NSBezierPath.StrokeLine(new CoreGraphics.CGPoint(0, Y + yAdvance + FormHeight - returnSize.Height - 2), new CoreGraphics.CGPoint(FormWidth , Y + yAdvance + FormHeight - returnSize.Height - 2));
				            //THIS IS GRID
				            
				            MaxWidth = orgMarg;
				            // Each remedy column from sl2 onward gets a 44-point cell starting at
				            // the margin; empty cells still advance MaxWidth, so later columns
				            // stay lined up.
				            for (int i5 = iRemIdx; i5 < f.l_aRSRem.GetLength(0); i5++)
				            {
					            if (!(f.l_aRSRem[i5, i2] == null))
					            {
						            var aframeSize = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(MaxWidth, Y + FormHeight - aString.StringSize(sAttribs).Height), new CoreGraphics.CGSize(44f - 4, sizeSmall));
						            // The grade is ICodeRem divided by 10000 in integer
						            // arithmetic, so 30512 gives 3, which picks fntCol[8]; grades
						            // 1 to 5 map to fntCol[6] through fntCol[10].
						            aString = (NSString)(f.l_aRSRem[i5, i2].ICodeRem / 10000).ToString();
						            switch (f.l_aRSRem[i5, i2].ICodeRem / 10000)
						            {
                                        case 1:
                                            vColor3.SetFill();
							                break;
                                        case 2:
                                            vColor4.SetFill();
							                break;
                                        case 3:
                                            vColor5.SetFill();
							                break;
                                        case 4:
                                            vColor6.SetFill();
							                break;
                                        case 5:
                                            vColor7.SetFill();
							                break;
						                default:
							                vColor.SetFill();
							                break;
				                       }
                                    cgPath.RemoveAllPoints();
                                    if (ModDeclare.nCaraBlock == 1)
                                        cgPath.AppendPathWithOvalInRect(aframeSize);
                                    else
                                        cgPath.AppendPathWithRoundedRect(aframeSize, 2, 2);
                                    cgPath.Fill();
							        // Unless grades are turned off, the grade digit is centred in
							        // its box using default text attributes.
							        if (ModDeclare.bGradesoff == false)
							        {
								        vColor.SetFill();
                                         var aSize = aString.StringSize(sAttribs);
                                         aString.DrawString(new CoreGraphics.CGPoint(aframeSize.Left + ((aframeSize.Width - aSize.Width)/2), aframeSize.Top + 1 + ((aframeSize.Height - aSize.Height) / 2)), new Foundation.NSDictionary());
							        }
						        }
						        else
						        {
							        // With bShowEmptyBoxes, cells that have no remedy entry get a
							        // white box outlined in black.
							        if (ModDeclare.bShowEmptyBoxes == true)
							        {
								        var aframeSize = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(MaxWidth, Y + FormHeight - aString.StringSize(sAttribs).Height), new CoreGraphics.CGSize(44f - 4, sizeSmall));
                                        NSColor.White.SetFill();
                                        cgPath.RemoveAllPoints();
                                        if (ModDeclare.nCaraBlock == 1 )
                                            cgPath.AppendPathWithOvalInRect(aframeSize);
                                        else
                                            cgPath.AppendPathWithRoundedRect(aframeSize, 2, 2);
                                        cgPath.Fill();
                                        NSColor.Black.SetStroke();
                                        cgPath.Stroke();
							        }
						        }

						        MaxWidth = MaxWidth + 44;
				            }

				            // The row advance is one label height plus 2, or two heights for a
				            // wrapped label.
				            if (bNewLine)
				            { Y = Y - 2 - aString.StringSize(sAttribs).Height * 2; }
				            else
				            { Y = Y - 2 - aString.StringSize(sAttribs).Height; }

				            MaxWidth = 2;

				            // Rows stop once Y + FormHeight drops below the page's lower edge, and
				            // since there is only one page, later rubrics are not printed.
				            if (Y + FormHeight < 0) break;
			            }
		            }
		            }
		            catch (Exception e)
		            {
			            string suspendErr;
			            suspendErr = e.Message;
		            }

				// The localised credit line is drawn at 16 points, near the top edge at 96 percent
				// of the page height.
				aString = new NSString(ModLocal.GetLocalString("Printed by Vision homeopathic software"));

                    sAttribs.Font = NSFont.FromFontName("Helvetica", 16);
			
				var aframeSize1 = new CoreGraphics.CGRect(new CoreGraphics.CGPoint(20, (double)dirtyRect.Height * 0.96 - (double)sAttribs.Font.PointSize), aString.StringSize(sAttribs));

				aString.DrawInRect(aframeSize1, sAttribs);
            }
            catch (Exception e)
            {
                string suspendErr;
                suspendErr = e.Message;
            }
		}
		/// <summary>
		/// Draws text at (40, 40) in 48-point bold green; the attribute dictionary is built from
		/// parallel value and key arrays, whose order must match.
		/// </summary>
		private void _PrintText(string sText)
		{
			var aColor = NSColor.Green;
			var aFont = NSFont.BoldSystemFontOfSize(48);
			 Foundation.NSObject[] keys = {aFont, aColor};
			 Foundation.NSObject[] dkeys = {AppKit.NSStringAttributeKey.Font, AppKit.NSStringAttributeKey.ForegroundColor};
            Foundation.NSDictionary aAttr = Foundation.NSDictionary.FromObjectsAndKeys(keys, dkeys); //attrsDictionary
            var aString = new Foundation.NSString(sText);
			aString.DrawAtPoint(new CoreGraphics.CGPoint(40, 40), aAttr);
		}
	}
}
