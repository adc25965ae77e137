/*
 * Draws one colour theme as a row of filled, outlined ovals with its title at the top right.
 * Clicking the row makes that theme the chosen one and reapplies colours to the main window.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Drawing;


namespace GalroVex
{
	public class ColourSelector : NSView
    {

        /// <summary>
        /// One-based position of this row's theme in ModDeclare.MyColourThemes; it must be set to 1
        /// or more before the view draws or is clicked.
        /// </summary>
        internal int 	nTag;


        public ColourSelector(CGRect rect) : base(rect)
        {
            SetFrameOrigin(rect.Location);
            SetFrameSize(rect.Size);
        }

        void Initialize()
        {

        }

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		public override void MouseDown (NSEvent theEvent)
        {
            base.MouseDown( theEvent);

			ModDeclare.CTChosenColourTheme = ModDeclare.MyColourThemes[nTag-1];
			ModMain2.SetColours(ModDeclare.mainWindowController.Window.ContentView);
            return;
        }

		public override void  DrawRect(CGRect dirtyRect)
        {
            base.DrawRect(dirtyRect);

			// Draws nothing when nTag is larger than the theme count.
			if (nTag < ModDeclare.MyColourThemes.Count+1)
			{
				NSColor.Black.SetStroke();
				NSStringAttributes attrs = new NSStringAttributes();
				CGRect recs = new CGRect(0, 0, 0, 0);

				NSBezierPath aRect = new NSBezierPath();

				// The ovals share 65% of the width; a 720-wide row with 4 colours gives 468 / 4 =
				// 117 per oval, leaving the rest for the title.
				recs.Width = (nfloat)((double)Frame.Width * 0.65) / (nfloat)ModDeclare.MyColourThemes[nTag-1].Colors.Count;
				recs.Height = Frame.Height;

				for (int n = 0; n < ModDeclare.MyColourThemes[nTag - 1].Colors.Count; n++)
				{

					recs.X = (nfloat)(n * recs.Width);
					ModDeclare.MyColourThemes[nTag - 1].Colors[n].SetFill();

					var path = new NSBezierPath();

					path.AppendPathWithOvalInRect(new CGRect(recs.Left + 2, recs.Top + 2, recs.Width - 4, recs.Height - 4));

					path.Fill();
					NSColor.Black.SetFill();
					path.Stroke();

				}

				var str = new NSString(ModDeclare.MyColourThemes[nTag - 1].Title);
				attrs.Font = NSFont.FromFontName("Verdana", 12);
				// Right-aligns the title 16 points from the edge and places its origin so the text
				// box touches the top edge.
				NSStringDrawing_NSString.DrawAtPoint(str, new CGPoint(Frame.Width - NSStringDrawing_NSString.StringSize(str, attrs).Width - 16, Frame.Height - NSStringDrawing_NSString.StringSize(str, attrs).Height), attrs);
			}
		}

		public override void ViewDidEndLiveResize()
		{
			base.ViewDidEndLiveResize();

			SetNeedsDisplayInRect(Frame);
		}
	}
}
