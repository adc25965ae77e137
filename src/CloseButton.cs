/*
 * Draws a circular NSButton as a red filled oval over its bounds, then draws its Title near the
 * top-left corner with default text attributes.
 */
using AppKit;
using CoreGraphics;
using Foundation;

namespace GalroVex
{
    public class CloseButton:NSButton
    {
        public CloseButton(CoreGraphics.CGRect f)
        {
            Frame = f;
            BezelStyle = NSBezelStyle.Circular;
        }

        public override void DrawRect(CoreGraphics.CGRect dirtyRect)
        {
            base.DrawRect(Frame);
            NSColor.Red.SetFill();
            NSBezierPath roundedRect = new NSBezierPath();
            // Radii of half the width and half the height give an ellipse, or a circle for a
            // square button.
            roundedRect.AppendPathWithRoundedRect(Bounds, Bounds.Width/2,Bounds.Height/2);
            roundedRect.Fill();
            ((NSString)Title).DrawAtPoint(new CoreGraphics.CGPoint(Bounds.Left+1,Bounds.Top), new NSStringAttributes());
        }

    }
}
