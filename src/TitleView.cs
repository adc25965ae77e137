using System;
using AppKit;
using CoreGraphics;
using Foundation;
using static GalroVex.ModLoadSave;
using static GalroVex.ModMain;

namespace GalroVex
{
    /// <summary>
    /// Green bar with the rubric text. The bar starts 20 points in from the view's left edge.
    /// </summary>
    public class TitleView : NSView
    {
        internal string sRubric;
        public TitleView(CoreGraphics.CGRect f)
        {
            Frame = f;
        }

        public override void DrawRect(CoreGraphics.CGRect dirtyRect)
        {
            base.DrawRect(Frame);
            NSColor.Green.SetFill();
            NSColor.Black.SetStroke();
            // Uses the view's bounds, so the bar is drawn in the view's own drawing space wherever
            // the view is placed.
            CGRect frame = new CGRect(20, Bounds.Top, Bounds.Width-20, Bounds.Height);
            NSBezierPath.FillRect(frame);
            NSBezierPath.StrokeRect(frame);
            ((NSString)sRubric).DrawAtPoint(new CGPoint((nfloat)20.0, frame.Top), new NSStringAttributes());
        }

    }
}
