/*
 * Draws one column per remedy in the owning FrmRxComp window's aRx list, each with two filled
 * boxes: the upper shows the remedy's Count and the lower its SumGrade. Box width comes from the
 * shared ModDeclare.nRCRemSize, which this method may widen, so other code reading that value
 * afterwards sees the new width. Colors, box shape and highlight color come from ModDeclare, and
 * the font comes from the window's localfntRep.
 */
using System;
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	public class RxCompRemedyView : NSView
	{
		public RxCompRemedyView() : base()
		{
		}

		public RxCompRemedyView(CGRect rect) : base(rect)
		{
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			int sl = (((FrmRxComp)Window).sl2).IntValue;

			NSColor GroupColor = ModDeclare.fntCol[11];
			NSColor SumColor = ModDeclare.fntCol[12];

			NSBezierPath nsBP = new NSBezierPath();
			nsBP.AppendPathWithRect(Bounds);
			NSColor.White.DrawSwatchInRect(Bounds);
			nsBP.Fill();
			
			FrmRxComp window = (FrmRxComp)Window;
			// Nothing beyond the white background is drawn when the view has no window or the
			// window has no list.
			if (window == null) return;

			List<RCRemedy> aRx = window.aRx;

			if (aRx == null) return;

			NSStringAttributes nsStrAtt = new NSStringAttributes
			{
				ForegroundColor = NSColor.White,
				Font = NSFont.FromFontName(window.localfntRep.Name, (nfloat)window.localfntRep.Size)
			};

			NSString nsName;
			nfloat baseX;
			// Vertical positions are tied to the font size: counts sit at 2 × size and sums at
			// size − 8.
			nfloat baseY = (nfloat)window.localfntRep.Size;
			CGRect box;
			CGSize size;
			// Measuring "999" sizes the boxes for values of up to three digits. The width is
			// raised to nRCRemSize if it is smaller; otherwise nRCRemSize is raised to match, so
			// all columns share one width.
			CGSize GridSize = new NSString("999").StringSize(nsStrAtt);

			if (GridSize.Width < ModDeclare.nRCRemSize)
			{
				GridSize = new CGSize(ModDeclare.nRCRemSize, GridSize.Height);
			}
			else if (GridSize.Width > ModDeclare.nRCRemSize)
			{
				ModDeclare.nRCRemSize = GridSize.Width;
			}

			for (int i = 0; i < aRx.Count; i++)
			{
				nsName = new NSString(aRx[i].Count.ToString());

				// Each column's right edge is at (i + 1) × (nRCRemSize + 4). With nRCRemSize 20,
				// column 0 spans x 4–24 and column 1 spans 28–48, leaving 4-point gaps.
				baseX = (i + 1) * (ModDeclare.nRCRemSize + 4);
				if (aRx[i].BHighLight)
				{
					// A highlighted remedy gets a full-height band one point wider than its box on
					// each side. It is drawn before the box so it stays behind it.
					nfloat[] nf = { (nfloat)(baseX - GridSize.Width - 1), 0, GridSize.Width + 2, Frame.Height };
					ModDeclare.cForeColorRight.DrawSwatchInRect(new CGRect(nf[0], nf[1], nf[2], nf[3]));
				}

				box = new CGRect(new CGPoint(baseX - GridSize.Width, 2 * baseY), GridSize);

				GroupColor.SetFill();
				nsBP.RemoveAllPoints();
				// nCaraBlock 1 selects ovals; any other value selects rounded rectangles with
				// 2-point corners.
				if (ModDeclare.nCaraBlock == 1)
				{
					nsBP.AppendPathWithOvalInRect(box);
				}
				else
				{
					nsBP.AppendPathWithRoundedRect(box, 2, 2);
				}

				nsBP.Fill();

				NSColor.Black.SetStroke(); //RGB(0, 0, 0)
				nsBP.Stroke();
				
				size = nsName.StringSize(nsStrAtt);
				// The number is centered horizontally in the box using its own measured width.
				box = new CGRect(new CGPoint(box.Left + ((box.Width - size.Width) / 2), (2 * baseY)), size);
				nsName.DrawInRect(box, nsStrAtt);
			}

			// A second pass draws the SumGrade row with the same column positions, using SumColor
			// and no highlight.
			for (int i = 0; i < aRx.Count; i++)
			{
				nsName = new NSString(aRx[i].SumGrade.ToString());
				
				baseX = (i + 1) * (ModDeclare.nRCRemSize + 4);
				box = new CGRect(new CGPoint(baseX - GridSize.Width, baseY - 8), GridSize);

				SumColor.SetFill();
				nsBP.RemoveAllPoints();
				if (ModDeclare.nCaraBlock == 1)
				{
					nsBP.AppendPathWithOvalInRect(box);
				}
				else
				{
					nsBP.AppendPathWithRoundedRect(box, 2, 2);
				}

				nsBP.Fill();

				NSColor.Black.SetStroke(); //RGB(0, 0, 0)
				nsBP.Stroke();

				size = nsName.StringSize(nsStrAtt);
				box = new CGRect(new CGPoint(box.Left + ((box.Width - size.Width) / 2), baseY - 8), size);
				nsName.DrawInRect(box, nsStrAtt);
			}
		}
	}
}
