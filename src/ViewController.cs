/*
 * Paints the macOS views that show remedies against rubrics or symptoms. RCDataView draws a graded
 * block grid for FrmRepChart, RxCompDataView draws a similar grid for FrmRxComp, and RCRemedyView
 * draws the per-remedy header rows above the FrmRepChart grid. Each draw reads its start indices
 * from the window's sl1 and sl2, and scroll-wheel events are forwarded to one of them. The grade
 * shown in a cell is ICodeRem / 10000, coloured from ModDeclare.fntCol entries 6 to 10. Drawing
 * also rebuilds state used elsewhere: the window's aHS list and RCRemedyView's own LKingdoms
 * rectangles, which MouseDown tests against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Foundation;
using AppKit;
using Nevron.Nov.Chart;
using Nevron.Nov.Host.XamarinMac;
using CoreGraphics;
using Nevron.Nov.Text;
using Mono.Data.Sqlite;

namespace GalroVex
{
	public class RemedyCollectionView : NSCollectionView
	{
		public RemedyCollectionView()
		{
		}

		public RemedyCollectionView(CGRect aFrame) : base(aFrame)
		{
			SetFrameOrigin(aFrame.Location);
			SetFrameSize(aFrame.Size);
		}
	}

	/// <summary>
	/// Grid for FrmRepChart: the first index of controller.arRems picks the remedy column, and the
	/// second picks the rubric row.
	/// </summary>
	public class RCDataView : NSView 
	{
		public RCDataView()
		{
		}
		public RCDataView(CGRect rect) : base(rect)
			{
			}
		/// <summary>
		/// A wheel event with no horizontal delta, or with a larger vertical than horizontal
		/// magnitude, goes to sl1; otherwise it goes to sl2. Examples: dY 3 and dX 1 go to sl1, dY
		/// 1 and dX 3 go to sl2, and equal non-zero magnitudes go to sl2.
		/// </summary>
		public override void ScrollWheel(NSEvent theEvent)
		{
			if (theEvent.ScrollingDeltaX == 0 || Math.Abs(theEvent.ScrollingDeltaY) - Math.Abs(theEvent.ScrollingDeltaX) > 0)
				(((FrmRepChart)Window).sl1).ScrollWheel(theEvent); 
			else
				(((FrmRepChart)Window).sl2).ScrollWheel(theEvent); 
		}

	/// <summary>
	/// Columns run left to right from RemStart and rows run downward from RubricStart. An exception
	/// anywhere abandons the rest of the paint; the catch at the end keeps the message only in a
	/// local.
	/// </summary>
	public override void DrawRect(CGRect dirtyRect)
	{
		try
		{
			FrmRepChart frmRepChart = (FrmRepChart)Window;
			frmRepChartController controller = (frmRepChartController)Window.WindowController;
			int RemStart = frmRepChart.sl2.IntValue;
			// sl1's value is negated, so sl1 is expected to hold zero or negative values. For
			// example, -3 starts the rows at rubric 3.
			int RubricStart = -frmRepChart.sl1.IntValue;
			base.DrawRect(Frame);
				// Grades 1 to 5 map to fntCol[6] through fntCol[10]. colClear is opaque white,
				// since all its components are 1.
				NSColor colClear = NSColor.FromRgba(1, 1, 1, 1)
				, colGrade1 = ModDeclare.fntCol[6], colGrade2 = ModDeclare.fntCol[7], colGrade3 = ModDeclare.fntCol[8], colGrade4 = ModDeclare.fntCol[9], colGrade5 = ModDeclare.fntCol[10];
				colClear.SetFill();
				NSBezierPath path = new NSBezierPath();
				path.AppendPathWithRect(new CGRect(0, 0, Frame.Width, Frame.Height));
				path.Fill();
				NSStringAttributes attrs = new NSStringAttributes
				{
					ForegroundColor = NSColor.White,
					Font = NSFont.FromFontName(controller.localfntRep.Name, controller.localfntRep.Size)
				};
				// attrsSup uses 80% of the report font size for the labels beside cells, so a 12
				// pt report font gives 9.6 pt.
				NSStringAttributes attrsSup = new NSStringAttributes
				{
					ForegroundColor = NSColor.White,
					Font = NSFont.FromFontName(controller.localfntRep.Name, controller.localfntRep.Size * 0.8f)
				};
				// The white background is already filled at this point, so a missing matrix leaves
				// a blank white view.
				if (controller.arRems == null) { return; }
				NSString stRemAbb = (NSString)"W";
				// Each column advances dBlockSize, which is nRepRemSize + 4. Cells are drawn 4
				// narrower, which leaves a gap between columns.
				float dBlockSize = (float)ModDeclare.nRepRemSize + (float)4;
				nfloat x2 = Frame.Left + (nfloat)dBlockSize + 4;
				// sizestr, the height of "W" in the report font, is the row height. Rows step down
				// by sizestr + 2.
				nfloat y2 = Frame.Top + Frame.Bottom - NSStringDrawing_NSString.StringSize(stRemAbb, attrs).Height, YAx = Frame.Height, sizestr = NSStringDrawing_NSString.StringSize(stRemAbb, attrs).Height;

				// aHS is recreated on every paint, so it only holds the link rectangles laid out
				// by the latest draw.
				frmRepChart.aHS = new List<RxHyperLink>();
				for (int i = RemStart; i < controller.arRems.GetLength(0); i++)
				{
					// A highlighted remedy gets a full-height band drawn before its cells, so the
					// cells appear on top of it.
					if (controller.aRx[i].BHighLight)
						ModDeclare.cForeColorRight.DrawSwatchInRect(new CGRect(x2 - dBlockSize - 2, 0, dBlockSize + 1, Frame.Height));
					y2 = YAx - sizestr;
					CBRubric rub;
					for (int j = RubricStart; j < controller.aRubric.GetLength(0); j++)
					{
						rub = controller.aRubric[j];
						// A rubric with Weight 0 or less draws nothing, but its row height is
						// still subtracted after this block, so it leaves an empty row.
						if (rub.Weight > 0)
						{
							// The full-width row band is painted only during the first visible
							// column, so it is drawn once per row.
							if (rub.bHighlight && i == RemStart)
								ModDeclare.cForeColorRight.DrawSwatchInRect(new CGRect(0, y2 - 1, Frame.Width, sizestr));
						if (controller.arRems[i, j] != null)
                            {
							CGRect RectCell = new CGRect(new CGPoint(x2 - dBlockSize, y2), new CGSize(dBlockSize - 4, sizestr));
							// Integer division gives the grade. For example, ICodeRem 30123 draws
							// "3" on colGrade3. A quotient outside 1 to 5 gets a white fill but
							// still shows its number.
							stRemAbb = (NSString)(controller.arRems[i, j].ICodeRem / 10000).ToString();
							switch (controller.arRems[i, j].ICodeRem / 10000)
							{
								case 1:
									colGrade1.SetFill();
									break;
								case 2:
									colGrade2.SetFill();
									break;
								case 3:
									colGrade3.SetFill();
									break;
								case 4:
									colGrade4.SetFill();
									break;
								case 5:
									colGrade5.SetFill();
									break;
								default:
									colClear.SetFill();
									break;
							}

								path.RemoveAllPoints();
							// When nCaraBlock is 1 the cells are ovals; any other value gives
							// rounded rectangles with radius 2.
							if (ModDeclare.nCaraBlock == 1)
									path.AppendPathWithOvalInRect(RectCell);
							else
								path.AppendPathWithRoundedRect(RectCell, 2, 2);
							path.Fill();
							NSColor.Black.SetStroke();
								path.Stroke();
							NSColor.White.SetStroke();
								// With bGradesoff set, cells show only their colour and no digit.
								if (!ModDeclare.bGradesoff)
								{
									colClear.SetFill();
									CoreGraphics.CGSize sstr = NSStringDrawing_NSString.StringSize(stRemAbb, attrs);
									NSStringDrawing_NSString.DrawAtPoint(stRemAbb, new CGPoint(RectCell.Left + (RectCell.Width - sstr.Width) / 2, RectCell.Top + 1 + (RectCell.Height - sstr.Height) / 2), attrs);
								}
								try
								{
									// When bBgHShow is set and the rubric has oPol, a translucent
									// blue strip is drawn at lower y than the cell. y2 is then
									// lowered by font size + 4, so every following row moves down.
									if (frmRepChart.bBgHShow && rub.oPol != null)
									{
										CGRect RectCellS = new CGRect(x2 - dBlockSize, y2 - 4 - attrsSup.Font.PointSize, dBlockSize, attrsSup.Font.PointSize);
										NSColor.FromRgba(0f, 0.2f, 1, 0.2f).SetFill();
										NSBezierPath.FillRect(RectCellS);

										string stDF = "";
										// Entries are matched on ICodeRem % 10000, so the same
										// remedy matches regardless of grade. Only the first match
										// is used, because of the break below.
										for (int k = 0; k < rub.oPol.oRem.Count; k++)
										{
											if (controller.arRems[i, j].ICodeRem % 10000 == rub.oPol.oRem[k].ICodeRem % 10000)
											{
												stDF = Math.Truncate((double)rub.oPol.oRem[k].ICodeRem / 10000).ToString();
												RectCellS.Height = attrsSup.Font.PointSize + 2;
												if (controller.arRems[i, j] != null)
												{
													// Example: a cell holding 20045 against an oPol
													// entry 40045 gives label "4K" and an RxKeynote
													// link. 30045 against 30045 gives "3C" and
													// RxConcomitant. 30045 against 40045 gives "4E" and
													// RxEtherRx. 40045 against 50045 gives "5" with no
													// link.
													if (controller.arRems[i, j].ICodeRem / 10000 < 3 && rub.oPol.oRem[k].ICodeRem / 10000 > 2)
													{
														stDF += "K";
														// Each link records the strip rectangle together
														// with the cell's ICodeRem and SRem.
														frmRepChart.aHS.Add(new RxHyperLink(RectCellS, (int)RxHyperLinkType.RxKeynote, "", "", controller.arRems[i, j].ICodeRem, -1, controller.arRems[i, j].SRem));
													}
													else
													if ((controller.arRems[i, j].ICodeRem / 10000 == 3 && rub.oPol.oRem[k].ICodeRem / 10000 == 3) || (controller.arRems[i, j].ICodeRem / 10000 == 4 && rub.oPol.oRem[k].ICodeRem / 10000 == 4))
													{
														stDF += "C";
														frmRepChart.aHS.Add(new RxHyperLink(RectCellS, (int)RxHyperLinkType.RxConcomitant, "", "", controller.arRems[i, j].ICodeRem, -1, controller.arRems[i, j].SRem));
													}
													else
													if (controller.arRems[i, j].ICodeRem / 10000 == 3 && rub.oPol.oRem[k].ICodeRem / 10000 > 2)
													{
														stDF += "E";
														frmRepChart.aHS.Add(new RxHyperLink(RectCellS, (int)RxHyperLinkType.RxEtherRx, "", "", controller.arRems[i, j].ICodeRem, -1, controller.arRems[i, j].SRem));
													}
												}
												RectCellS.Y -= 1;
												// The label is centred in the strip when it fits;
												// otherwise it starts at the strip's left edge.
												if (RectCellS.Width > NSStringDrawing_NSString.StringSize((NSString)stDF, attrsSup).Width)
												{
													RectCellS.X =RectCellS.X+( RectCellS.Width - NSStringDrawing_NSString.StringSize((NSString)stDF, attrsSup).Width)/2;
													NSStringDrawing_NSString.DrawAtPoint((NSString)stDF, RectCellS.Location, attrsSup);
												}
												else
													NSStringDrawing_NSString.DrawAtPoint((NSString)stDF, RectCellS.Location, attrsSup);
												break;
											}
										}
										y2 -= (attrs.Font.PointSize + 4);
									}
								}
								catch (Exception ex)
								{
									// An error in the strip block shows a message box titled
									// "DrawData module", and drawing goes on with the next row.
									ModMain.ShowMessage(ex.Message, "DrawData module");
								}

						}
						else
						{
							// Empty cells are drawn as white outlined blocks only when
							// bShowEmptyBoxes is set.
							if (ModDeclare.bShowEmptyBoxes)
							{
									CGRect RectCell = new CGRect(new CGPoint(x2 - dBlockSize, y2), new CGSize(dBlockSize - 4, sizestr));
									NSColor.White.SetFill();
									path.RemoveAllPoints();
								if (ModDeclare.nCaraBlock == 1)
										path.AppendPathWithOvalInRect(RectCell);
								else
									path.AppendPathWithRoundedRect(RectCell, 2, 2);
								path.Fill();
								NSColor.Black.SetStroke();
									path.Stroke();
								}
							// The strip and its extra offset depend only on the rubric, not the
							// cell. Reserving them here too keeps each row at the same y in every
							// column.
							if (frmRepChart.bBgHShow && rub.oPol != null)
							{
								CGRect RectCellS = new CGRect(x2 - dBlockSize, y2 - 4 - attrsSup.Font.PointSize, dBlockSize, attrsSup.Font.PointSize);
								NSColor.FromRgba(0f, 0.2f, 1, 0.2f).SetFill();
								NSBezierPath.FillRect(RectCellS);
								y2 -= (attrs.Font.PointSize + 4);
							}
						}
					}
						// Once y2 drops below zero, the rest of the rubrics in this column are
						// skipped.
						NSColor.Black.SetStroke();y2 -= sizestr + 2;if (y2 < 0) { break; }
					}
	x2 += (nfloat)dBlockSize; 
				}
				// Grid lines are drawn once per rubric from RubricStart, spaced sizestr + 2,
				// starting sizestr + 2 below the top.
				if (ModDeclare.bShowRubricGridLines)
				{
					NSColor.Black.SetStroke();
					y2 = Frame.Height - sizestr - 2;
					for (int j = RubricStart; j < controller.aRubric.GetLength(0); j++)
					{
						NSBezierPath.StrokeLine(new CGPoint(0, (float)y2), new CGPoint(dirtyRect.Width, (float)y2));
						y2 -= (float)sizestr + 2;
					}
				}
			}
			catch (Exception ex)
			{
				string s = ex.Message;
			}
		}
	}

	/// <summary>
	/// Grid for FrmRxComp: the first index of l_aRSRem is the column, starting at sl2, and rows
	/// start at -sl1 over l_aRSSymp.
	/// </summary>
	public class RxCompDataView : NSView
	{
		public RxCompDataView()
		{

		}
		public RxCompDataView(CGRect rect) : base(rect)
        {
		}
		public override void ScrollWheel(NSEvent theEvent)
		{
			if (theEvent.ScrollingDeltaX == 0 || Math.Abs(theEvent.ScrollingDeltaY) - Math.Abs(theEvent.ScrollingDeltaX) > 0)
				(((FrmRxComp)Window).sl1).ScrollWheel(theEvent);
			else
				(((FrmRxComp)Window).sl2).ScrollWheel(theEvent);
		}
		public override void DrawRect(CGRect dirtyRect)
		{
			FrmRxComp frmRxComp = (FrmRxComp)Window;

			string lab;
			// All five grade colours are reloaded into fntCol[6] to fntCol[10] on every paint,
			// each under its "Rep Grade n" key with the listed colour passed as the default. A
			// changed colour therefore appears on the next redraw.
			for (int i = 6; i <= 10; i++)
			{
				switch (i)
				{
					case 6: lab = "Rep Grade 1"; break;
					case 7: lab = "Rep Grade 2"; break;
					case 8: lab = "Rep Grade 3"; break;
					case 9: lab = "Rep Grade 4"; break;
					case 10: lab = "Rep Grade 5"; break;
					default: lab = ""; break;
				}
				switch (i)
				{
					case 6: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.FromRgba(0.6f, 0.6f, 0.6f, 1)); break;
					case 7: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.FromRgba(0f, 0.5019608f, 1, 1)); break;
					case 8: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.FromRgba(1f, 0.4f, 0.4f, 1)); break;
					case 9: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.FromRgba(0.2509804f, 0.5019608f, 0, 1)); break;
					case 10: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.FromRgba(1, 0.5019608f, 0, 1)); break;
					default: ModDeclare.fntCol[i] = ModLoadSave.LoadColour(lab, NSColor.White); break;
				}
			}
			int symStart = ((FrmRxComp)Window).sl2.IntValue;
			int rxStart = -((FrmRxComp)Window).sl1.IntValue;
			base.DrawRect(dirtyRect);
				NSColor colClear = NSColor.FromRgba(1, 1, 1, 1)
				, colGrade1 = ModDeclare.fntCol[6], colGrade2 = ModDeclare.fntCol[7], colGrade3 = ModDeclare.fntCol[8], colGrade4 = ModDeclare.fntCol[9], colGrade5 = ModDeclare.fntCol[10];
				colClear.SetFill();
				NSBezierPath path = new NSBezierPath();
				path.AppendPathWithRect(Frame);
				path.Fill();
				// Text here is green, unlike the white text used in RCDataView.
				NSStringAttributes attrs = new NSStringAttributes
				{
					ForegroundColor = NSColor.Green,
					Font = NSFont.FromFontName(frmRxComp.localfntRep.Name, frmRxComp.localfntRep.Size)
				};
				if (frmRxComp == null) return;
				if (frmRxComp.l_aRSRem == null) return;

				NSString stRemAbb = (NSString)"W";
				nfloat sizestr = NSStringDrawing_NSString.StringSize(stRemAbb, attrs).Height;;
				float dBlockSize = (float)ModDeclare.nRCRemSize + (float)4;
				nfloat x2 = Frame.Left + (nfloat)dBlockSize + 4;
				nfloat y2 = Frame.Top + Frame.Bottom - NSStringDrawing_NSString.StringSize(stRemAbb, attrs).Height ;

			for (int i = symStart; i < frmRxComp.l_aRSRem.GetLength(0); i++)
			{
				// Each column restarts its rows one point below the top-row position.
				y2 = Frame.Bottom - NSStringDrawing_NSString.StringSize(stRemAbb, attrs).Height - 1;
				CGSize boundsize;
				for (int j = rxStart; j < frmRxComp.l_aRSSymp.GetLength(0); j++)
				{
					if (frmRxComp.l_aRSRem[i, j] != null)
					{
						// Cells here take the full dBlockSize width, and columns advance by the
						// same amount.
						CGRect RectCell = new CGRect(new CGPoint(x2 - dBlockSize, y2), new CGSize((nfloat)dBlockSize, sizestr));
						stRemAbb = (NSString)((int)(frmRxComp.l_aRSRem[i, j].ICodeRem / 10000)).ToString();
						switch (frmRxComp.l_aRSRem[i, j].ICodeRem / 10000)
						{
							case 1:
								colGrade1.SetFill();
								break;
							case 2:
								colGrade2.SetFill();
								break;
							case 3:
								colGrade3.SetFill();
								break;
							case 4:
								colGrade4.SetFill();
								break;
							case 5:
								colGrade5.SetFill();
								break;
							default:
								colClear.SetFill();
								break;
						}

							path.RemoveAllPoints();
						if (ModDeclare.nCaraBlock == 1)
								path.AppendPathWithOvalInRect(RectCell);
						else
							path.AppendPathWithRoundedRect(RectCell, 2, 2);
						path.Fill();
						NSColor.Black.SetStroke();
							path.Stroke();
						colClear.SetFill();
						boundsize = NSStringDrawing_NSString.StringSize(stRemAbb, attrs);
						NSColor.White.SetStroke();
						// Vertical centring uses the font point size rather than the measured
						// string height.
						NSStringDrawing_NSString.DrawAtPoint(stRemAbb, new CGPoint(RectCell.Left + (RectCell.Width - boundsize.Width) / 2, RectCell.Top + 1 + (RectCell.Height - attrs.Font.PointSize) / 2), attrs);
					}
						// The row step applies to empty cells too, so rows stay aligned across
						// columns.
						y2 -= (sizestr + 2); if (y2 < 0) { break; }
				}
				// This test runs before x2 advances, so drawing ends with the first column whose
				// x2 already lies beyond the right edge.
				if (x2 > Frame.Right) { break; }
				x2+= (nfloat) dBlockSize;
				// Because this block sits inside the column loop, the grid lines are redrawn after
				// every column, over the cells drawn so far.
				if (ModDeclare.bShowRubricGridLines)
				{
					NSColor.Black.SetStroke();
					y2 = Frame.Height;
					for (int k = rxStart; k < frmRxComp.l_aRSSymp.GetLength(0); k++)
					{
						NSBezierPath.StrokeLine(new CGPoint(0, (float)y2), new CGPoint((float)Frame.Width, (float)y2));
						y2 -= (float)sizestr + 2;
					}
				}
			}
		}
	}


	/// <summary>
	/// Header rows for FrmRepChart. LKingdoms holds the rectangles of the classification blocks
	/// from the last paint, and dvRem holds Classification and Abbreviation for every row of
	/// Remedies.
	/// </summary>
	public class RCRemedyView : NSView
	{
		List<CGRect> LKingdoms;
		System.Data.DataView dvRem;

		/// <summary>
		/// Both constructors load the whole Remedies table through ModDeclare.SQLiteConnection1 and
		/// keep it in memory for the life of the view.
		/// </summary>
		public RCRemedyView()
		{
			Mono.Data.Sqlite.SqliteCommand sqlRem = new Mono.Data.Sqlite.SqliteCommand("SELECT Classification, Abbreviation FROM Remedies;", ModDeclare.SQLiteConnection1);
			DataTable dt = new DataTable("R");
			new Mono.Data.Sqlite.SqliteDataAdapter(sqlRem).Fill(dt);
			dvRem = new System.Data.DataView(dt);
		}

		public RCRemedyView(CGRect rect) : base(rect)
        {
			Mono.Data.Sqlite.SqliteCommand sqlRem = new Mono.Data.Sqlite.SqliteCommand("SELECT Classification, Abbreviation FROM Remedies;", ModDeclare.SQLiteConnection1);
			DataTable dt = new DataTable("R");
			new Mono.Data.Sqlite.SqliteDataAdapter(sqlRem).Fill(dt);
			dvRem = new System.Data.DataView(dt);
        }

		/// <summary>
		/// Rows are placed at the window's rDisplay[0] to rDisplay[3] y values. Column x uses the
		/// absolute index m, so remedies before start are skipped rather than shifted left.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			try
			{
				int start = 0;
				start= ((FrmRepChart)Window).sl2.IntValue;
				base.DrawRect(dirtyRect);
				frmRepChartController ctrl = (frmRepChartController)Window.WindowController;
				ctrl.cRx.SetFill(); //colors the whole viewcell with the selected colour
				ctrl.cRx.DrawSwatchInRect(dirtyRect);
				NSBezierPath path = new NSBezierPath();

				// LKingdoms is reset before the null check on aRx, so a paint with no remedies
				// leaves MouseDown nothing to hit.
				LKingdoms = new List<CGRect>();

				List<RCRemedy> lRx = ctrl.aRx;
				if (lRx == null) return;
				NSString sStr = new NSString();
				NSStringAttributes mAttsLarge = new NSStringAttributes
				{
					ForegroundColor = NSColor.White,
					Font = NSFont.FromFontName(ctrl.localfntRep.Name, ctrl.localfntRep.Size)
				};
				sStr = (NSString)"W";
				nfloat fSize =(nfloat) ctrl.localfntRep.Size;

				nfloat x;
				// The block width is the width of "999", capped at the first subview's height and
				// raised to nRepRemSize if smaller. Example: "999" 20 wide with nRepRemSize 24
				// gives a block of 24 by the font size.
				CGSize boundsize = NSStringDrawing_NSString.StringSize((NSString)"999", mAttsLarge);
				if (this.Subviews.GetLength(0) > 0)
				{
					if (boundsize.Width > Subviews[0].Frame.Height) boundsize.Width = Subviews[0].Frame.Height;
				}
				if (boundsize.Width < ModDeclare.nRepRemSize)
					boundsize = new CGSize(ModDeclare.nRepRemSize, ctrl.localfntRep.Size);


				CGSize BSz;
				NSStringAttributes mAttsSmall = new NSStringAttributes
				{
					ForegroundColor = NSColor.White,
					Font = NSFont.FromFontName(ctrl.localfntRep.Name, ctrl.localfntRep.Size)
				};
				// mAttsSmall shrinks one point at a time until Count and SumGrade fit the block
				// width. Since the font carries over between remedies, the final size fits the
				// widest value. The loop stops once the size falls below 6.
				for (int m = start; m < lRx.Count; m++)
				{
					sStr = (NSString)(lRx[m].Count.ToString());
					BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
					while (boundsize.Width < BSz.Width)
					{
						mAttsSmall.Font = NSFont.FromFontName(ctrl.localfntRep.Name, mAttsSmall.Font.PointSize - 1);
						if (mAttsSmall.Font.PointSize < 6) break;
						BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
					}
					sStr = (NSString)(lRx[m].SumGrade.ToString());
					BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
					while (boundsize.Width < BSz.Width)
					{
						mAttsSmall.Font = NSFont.FromFontName(ctrl.localfntRep.Name, mAttsSmall.Font.PointSize - 1);
						if (mAttsSmall.Font.PointSize < 6) break;
						BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
					}
					if (mAttsSmall.Font.PointSize < 6) break;
				}

				// Half the difference between the two font sizes, used to lower small text so it
				// sits centred vertically.
				nfloat dOffset =(nfloat) (mAttsLarge.Font.PointSize - mAttsSmall.Font.PointSize) / 2;
				CGSize sizestr;
				for (int m = start; m < lRx.Count; m++)
				{
					sStr = (NSString)(lRx[m].Count.ToString());
					x = m * (nfloat) (ModDeclare.nRepRemSize + (nfloat)4) + 2;
					if (lRx[m].BHighLight)
						ModDeclare.cForeColorRight.DrawSwatchInRect(new CGRect(x - 1, 0, boundsize.Width + (nfloat)4, Frame.Height));

					CGRect RectCell = new CGRect(new CGPoint(x, ((FrmRepChart)Window).rDisplay[0]), boundsize);
						ctrl.cRx1.SetFill();
					path.RemoveAllPoints();
					if (ModDeclare.nCaraBlock == 1)
						path.AppendPathWithOvalInRect(RectCell);
					else
						path.AppendPathWithRoundedRect(RectCell, 2, 2);
					path.Fill();
					NSColor.Black.SetStroke();
					path.Stroke();
					BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsLarge);
					RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - BSz.Width) / 2, ((FrmRepChart)Window).rDisplay[0] - 1), BSz);
					// path.Bounds.Width is the block width. If the large-font text is narrower it
					// is drawn large; otherwise it is drawn in the small font, moved down by
					// dOffset.
					if (path.Bounds.Width > RectCell.Width)
						NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsLarge);
					else
					{
						sizestr = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
						RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - sizestr.Width) / 2 + 1, ((FrmRepChart)Window).rDisplay[0] - 1 - dOffset), BSz);
						NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsSmall);
					}
				}
				// The grade-sum row at rDisplay[1] appears only when bShowGradeTotals is set.
				if (ModDeclare.bShowGradeTotals)
				{
					for (int m = start; m < lRx.Count; m++)
					{
						sStr = (NSString)(lRx[m].SumGrade.ToString());
						x = m * (nfloat) (ModDeclare.nRepRemSize + (nfloat)4) + 2;

						CGRect RectCell = new CGRect(new CGPoint(x, ((FrmRepChart)Window).rDisplay[1]), boundsize);
						ctrl.cRx2.SetFill();
						path.RemoveAllPoints();
						if (ModDeclare.nCaraBlock == 1)
							path.AppendPathWithOvalInRect(RectCell);
						else
							path.AppendPathWithRoundedRect(RectCell, 2, 2);
						path.Fill();
						NSColor.Black.SetStroke();
						path.Stroke();
						BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsLarge);
						RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - BSz.Width) / 2, ((FrmRepChart)Window).rDisplay[1] - 1), BSz);
						if (path.Bounds.Width > RectCell.Width)
							NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsLarge);
						else
						{
							sizestr = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
							RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - sizestr.Width) / 2 + 1, ((FrmRepChart)Window).rDisplay[1] - 1 - dOffset), BSz);
							NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsSmall);
						}
					}
				}
				// The Pol row at rDisplay[2] appears only when bBgHShow is set.
				if (((FrmRepChart)Window).bBgHShow)
				{
					for (int m = start; m < lRx.Count; m++)
					{
						sStr = (NSString)(lRx[m].Pol.ToString());
						x = m * (ModDeclare.nRepRemSize + (nfloat)4) + 2;
						CGRect RectCell = new CGRect(new CGPoint(x, ((FrmRepChart)Window).rDisplay[2]), boundsize);
						ctrl.cRx2.SetFill();
						path.RemoveAllPoints();
						if (ModDeclare.nCaraBlock == 1)
							path.AppendPathWithOvalInRect(RectCell);
						else
							path.AppendPathWithRoundedRect(RectCell, 2, 2);
						path.Fill();
						NSColor.Black.SetStroke();
						path.Stroke();
						BSz = NSStringDrawing_NSString.StringSize(sStr, mAttsLarge);
						RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - BSz.Width) / 2, ((FrmRepChart)Window).rDisplay[2] - 2), BSz);
						if (path.Bounds.Width > RectCell.Width)
							NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsLarge);
						else
						{
							CGSize ssz = NSStringDrawing_NSString.StringSize(sStr, mAttsSmall);
							RectCell = new CGRect(new CGPoint(RectCell.Left + (RectCell.Width - ssz.Width) / 2 + 1, ((FrmRepChart)Window).rDisplay[2] - 2 - dOffset), BSz);
							NSStringDrawing_NSString.DrawInRect(sStr, RectCell, mAttsSmall);
						}
					}
				}
				// kingSize is nRepRemSize - 1 wide. iVOffset centres it in the block plus 1.5: a
				// block of 24 gives width 23 and offset 2.
				if (ModDeclare.bShowKingCol)
				{
					CGSize kingSize = new CGSize(ModDeclare.nRepRemSize - 1, ctrl.localfntRep.Size);
					nfloat iVOffset = (nfloat)(1.5f + (boundsize.Width - kingSize.Width) / 2);
					// DataView.Find searches on the sort key, so Sort must be set to Abbreviation
					// before the SRem lookups.
					dvRem.Sort = "Abbreviation";
					for (int m = start; m < lRx.Count; m++)
					{
						int nRow = dvRem.Find(lRx[m].SRem);
						if (nRow > -1)
						{
							// Classification codes "2" to "8" each have their own colour. "0",
							// "1", any other code, and a remedy missing from Remedies are all
							// drawn gray.
							switch (dvRem[nRow][0].ToString())
							{
								case "0":
								case "1":
									NSColor.Gray.SetFill();
									break;
								case "2":
									NSColor.Blue.SetFill();
									break;
								case "3":
									NSColor.FromRgb(32, 160, 32).SetFill();
									break;
								case "4":
									NSColor.Red.SetFill();
									break;
								case "5":
									NSColor.Yellow.SetFill();
									break;
								case "6":
									NSColor.Purple.SetFill();
									break;
								case "7":
									NSColor.Orange.SetFill();
									break;
								case "8":
									NSColor.Brown.SetFill();
									break;
								default:
									NSColor.Gray.SetFill();
									break;
							}
						}
						else
							NSColor.Gray.SetFill();
						CGRect RectCell = new CGRect(new CGPoint(m * (ModDeclare.nRepRemSize + (nfloat)4) + iVOffset, ((FrmRepChart)Window).rDisplay[3]), kingSize);
						path.RemoveAllPoints();
						if (ModDeclare.nCaraBlock == 1)
							path.AppendPathWithOvalInRect(RectCell);
						else
							path.AppendPathWithRoundedRect(RectCell, 2, 2);
						path.Fill();
						// The rectangles kept here are what MouseDown tests against.
						LKingdoms.Add(RectCell);
					}
				}
			}
			catch (Exception ex)
			{
				string hh = ex.Message;
			}
		}
		/// <summary>
		/// A click acts only when the kingdom row is shown or Command is held. The window point is
		/// shifted left by vwSettings' width and down by vwData's height + 15.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			if (ModDeclare.bShowKingCol || (theEvent.ModifierFlags & NSEventModifierMask.CommandKeyMask) == NSEventModifierMask.CommandKeyMask)
			{
				FrmRepChart win = (FrmRepChart)Window;
				CGPoint ptHit = new CGPoint(theEvent.LocationInWindow.X - win.vwSettings.Frame.Width, theEvent.LocationInWindow.Y - win.vwData.Frame.Height - 15);

				// Only the Y range of each kingdom rectangle is compared, so a click at any x
				// within a block's height shows the legend at the click location.
				foreach (CGRect r in LKingdoms)
				{
					CGPoint ptdecorated = ConvertPointToView(ptHit, this);
					if (ptdecorated.Y > r.Top && ptdecorated.Y < r.Bottom)
					{
						win.ShowLegend(theEvent.LocationInWindow);
						return;
					}
				}
				// With no kingdom hit, a new NSSlider and empty args are passed to
				// win.Sliderchanged.
				win.Sliderchanged(new NSSlider(), EventArgs.Empty);
			}
		}
		/// <summary>
		/// The comparisons are strict, so a point lying on the rectangle's border counts as
		/// outside.
		/// </summary>
		bool IsInRect(CGPoint pt, CGRect r)
		{
			CGPoint ptdecorated = ConvertPointToView(pt, this);
			if (ptdecorated.X > r.Left && ptdecorated.X < r.Right && ptdecorated.Y > r.Top && ptdecorated.Y < r.Bottom)
				return true;
			else
				return false;
		}
	}
}
