/*
 * Draws one of four arrow glyphs on a button, chosen by its Tag. Tags 0 and 1 fill a triangle with
 * its base at two thirds of the height and its apex at one third. Tags 2 and 3 fill the mirrored
 * triangle. Tags 0 and 3 also fill a 2-point bar just past the apex. VisionSlider gives the barred
 * glyphs to its jump-to-end buttons and the plain ones to its step buttons.
 */
using AppKit;
using CoreGraphics;
namespace GalroVex
{
	class SliderButton : NSButton
    {
		public SliderButton (CGRect rect): base(rect)
        {
            this.SetFrameSize(new CGSize(rect.Width, rect.Height));
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(this.Frame);

            // A Tag outside 0 to 3 draws only the base button. For a 20-point-high button, the
            // triangle spans y 13.3 to 6.7, and the tag 0 bar spans y 4.7 to 6.7.
            switch (Tag)
            {
			case 0:
				NSColor.Black.SetFill();
				NSBezierPath p = new NSBezierPath();

				CGPoint[] pa = new CGPoint[3];
				pa[0] = new CGPoint(1, Frame.Height * 2 / 3);
				pa[1] = new CGPoint(Frame.Width - 1, Frame.Height * 2 / 3);
				pa[2] = new CGPoint(Frame.Width / 2, Frame.Height / 3);
				// Fill closes the open three-point path implicitly, so no closing segment is
				// appended.
				p.Append(pa);
				p.Fill();
				// The points are cleared so that the second Fill paints only the bar.
				p.RemoveAllPoints();
				p.AppendPathWithRect(new CGRect(1, Frame.Height / 3 - 2, Frame.Width - 2, 2));
				p.Fill();
				break;
			case 1:
				NSColor.Black.SetFill();
				p = new NSBezierPath();
				pa = new CGPoint[3];
				pa[0] = new CGPoint(1, Frame.Height * 2/3);
				pa[1] = new CGPoint(Frame.Width-1, Frame.Height * 2 / 3);
				pa[2] = new CGPoint(Frame.Width / 2, Frame.Height / 3);
				p.Append(pa);

				p.Fill();
                break;
            case 2:
					NSColor.Black.SetFill();
					p = new NSBezierPath();
					pa = new CGPoint[3];
					pa[0] = new CGPoint(1, Frame.Height / 3);
					pa[1] = new CGPoint(Frame.Width-1, Frame.Height / 3);
					pa[2] = new CGPoint(Frame.Width / 2, Frame.Height *2/ 3);
					p.Append(pa);

					p.Fill();
                break;
			case 3:
				NSColor.Black.SetFill();
				p = new NSBezierPath();
				pa = new CGPoint[3];
				pa[0] = new CGPoint(1, Frame.Height / 3);
				pa[1] = new CGPoint(Frame.Width - 1, Frame.Height / 3);
				pa[2] = new CGPoint(Frame.Width / 2, Frame.Height * 2 / 3);
				p.Append(pa);
				p.Fill();
				p.RemoveAllPoints();
				p.AppendPathWithRect(new CGRect(1, Frame.Height *2/ 3, Frame.Width - 2, 2));
				p.Fill();
				break;
			}		
        }

    }
}
