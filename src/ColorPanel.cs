/*
 * Fills its area with a shared background colour and, when resized with its window, sizes the
 * window's second content subview to the window width and a fixed height before rearranging the
 * status bar.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace GalroVex
{
	public class ColorPanel : NSView
	{

		public ColorPanel(IntPtr handle) : base(handle)
		{
			Initialize();
		}

		[Export("initWithCoder:")]
		public ColorPanel(NSCoder coder) : base(coder)
		{
			Initialize();
		}

		public ColorPanel(CGRect rect)
		{
			SetFrameSize(new CGSize(rect.Width,rect.Height));
		}


		void Initialize()
		{
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			ModDeclare.cBackColorLeft.DrawSwatchInRect(dirtyRect);
		}

		public override void ResizeWithOldSuperviewSize(CGSize oldSize)
		{
			base.ResizeWithOldSuperviewSize(oldSize);
			// The cast throws if this view sits in any window other than a MainWindow.
			MainWindow mainWin = (MainWindow)Window;
			mainWin.ContentView.Subviews[1].SetFrameSize(new CGSize(mainWin.Frame.Width,30));
			mainWin.ArrangeStatusBar();
		}
	}
}
