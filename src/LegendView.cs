/*
 * Draws a color key for seven categories as stacked 20-point bands on a white background, and
 * removes itself from its parent view when clicked. It holds no state: DrawRect repaints
 * everything on every call from fixed coordinates and localized labels, so a frame shorter than
 * 174 points leaves part of the band at y 154 outside it.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
	public class LegendView : NSView
	{
		public LegendView(CGRect rect) : base(rect)
		{
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			try
			{
				// One attribute set is shared by every label; only ForegroundColor changes, for
				// the yellow band.
				NSStringAttributes nsStrAtt = new NSStringAttributes
				{
					ForegroundColor = NSColor.White,
					Font = NSFont.FromFontName("Tahoma", 10)
				};

				NSColor.Black.SetStroke();

				NSBezierPath nsBP = new NSBezierPath();

				// The whole frame is painted white first, so the 2-point gaps between bands show
				// white.
				NSColor.White.SetFill();
				CGRect rectBG = new CGRect(0, 0, Frame.Width, Frame.Height);

				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();

				ModDeclare.cBackColorLeft.SetFill();

				// Band positions step down by 22 (154, 132, 110 … 0), which gives 20-point bands
				// with 2-point gaps; this heading band gets only a red dot and no label.
				rectBG = new CGRect(0, 154, Frame.Width, 20);
				// RemoveAllPoints clears the previous shape so the one path object can be reused;
				// without it each Fill would repaint the earlier rectangles in the new color.
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();

				NSColor.Red.SetFill();
				nsBP.RemoveAllPoints();
				// The 8-point dot sits at x 10, 6 points above the band's lower edge, which
				// centers it in the 20-point band.
				nsBP.AppendPathWithOvalInRect(new CGRect(10, 160, 8, 8));
				nsBP.Fill();

				nsStrAtt.ForegroundColor = NSColor.White;

				NSColor.Blue.SetFill();
				rectBG = new CGRect(0, 132, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				// Each label is the localized name passed through UpperLower, with a leading space
				// as a left margin, drawn inside its band's rectangle.
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Minerals"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.FromRgb(34, 139, 34).SetFill();
				rectBG = new CGRect(0, 110, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Plants"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.Red.SetFill();
				rectBG = new CGRect(0, 88, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Animals"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.Purple.SetFill();
				rectBG = new CGRect(0, 66, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Bacteria"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.Orange.SetFill();
				rectBG = new CGRect(0, 44, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Viruses"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.Brown.SetFill();
				rectBG = new CGRect(0, 22, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Fungi"))).DrawInRect(rectBG, nsStrAtt);

				NSColor.Yellow.SetFill();
				rectBG = new CGRect(0, 0, Frame.Width, 20);
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Fill();

				// Black text keeps the label readable on the yellow band.
				nsStrAtt.ForegroundColor = NSColor.Black;
				new NSString(" " + ModMain.UpperLower(ModLocal.GetLocalString("Other Energies"))).DrawInRect(rectBG, nsStrAtt);

				// Outlines the yellow band. The width is one less than the frame, and the height
				// is the band's Bottom (20) minus 2, which gives 18 points.
				rectBG = new CGRect(0, 0, Frame.Width - 1, rectBG.Bottom - 2);
				NSColor.Black.SetStroke();
				nsBP.RemoveAllPoints();
				nsBP.AppendPathWithRect(rectBG);
				nsBP.Stroke();
			}
			catch (Exception ex)
			{
				string sDummy = ex.Message;
			}
		}

		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);
			// Any click dismisses the legend by detaching it from its parent view.
			RemoveFromSuperview();
		}
	}
}
