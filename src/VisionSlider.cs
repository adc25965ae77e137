/*
 * Builds a vertical integer picker from an NSSlider placed between four SliderButtons, two at each
 * end. At each end, one button jumps to MinValue or MaxValue and the other steps by the owning
 * MainWindow's nBigMove. IntValue is the shared state. Every button, slider and click handler
 * writes it and then calls MainWindow.Sliderchanged. Only the button handlers then push the value
 * back into the NSSlider through ChangeSlider. DrawRect marks IntValue with a yellow bar, and
 * ViewDidEndLiveResize repeats the layout.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace GalroVex
{
	public class VisionSlider : NSView
	{
		readonly SliderButton bUp;
		readonly SliderButton bDn;
		readonly SliderButton bTp;
		readonly SliderButton bBm;
		internal NSSlider sl;
		/// <summary>
		/// Starts at 0, as MinValue does. MaxValue is set to 24 only by the rectangle constructor.
		/// </summary>
		internal int IntValue;
		internal int MinValue;
		internal int MaxValue;


		public VisionSlider (CGRect rect): base(rect)
		{
			SetFrameSize(new CGSize(rect.Width, rect.Height));

			// Each button is 20 points tall. Tags 0 and 1 sit at y = Height-20 and Height-40, and
			// tags 2 and 3 sit at y = 20 and 0. The margin masks keep each pair on its own edge as
			// the view resizes, and the slider fills the 40 points left between the pairs.
			SliderButton ss = new SliderButton (new CGRect (0,rect.Height-20, rect.Width,20)) { AutoresizingMask = NSViewResizingMask.MinYMargin};
			ss.Tag = 0;
			ss.Title = "";
			bBm = ss;
			bBm.Activated += BBm_Activated;
			AddSubview (bBm);

			ss = new SliderButton (new CGRect (0, rect.Height-40, rect.Width, 20)) { AutoresizingMask = NSViewResizingMask.MinYMargin};
			ss.Tag = 1;
			ss.Title = "";
			bDn = ss;
			bDn.Activated += BDn_Activated;
			AddSubview (bDn);

			ss = new SliderButton (new CGRect (0, 20, rect.Width, 20)) { AutoresizingMask = NSViewResizingMask.MaxYMargin};
			ss.Tag = 2;
			ss.Title = "";
			bUp = ss;
			bUp.Activated += BUp_Activated;
			AddSubview (bUp);
			ss = new SliderButton(new CGRect(0, 0, rect.Width, 20))
			{ AutoresizingMask = NSViewResizingMask.MaxYMargin };
			ss.Tag = 3;
			ss.Title = "";
			bTp = ss;
			bTp.Activated += BTp_Activated;
			AddSubview(bTp);
	
			sl = new NSSlider (new CGRect (0, 40, rect.Width, rect.Height - 80));
			sl.Activated += Sl_Activated;
			AddSubview(sl);
			MaxValue = 24;
		}
		/// <summary>
		/// The handle and coder constructors run only the empty Initialize. They create no buttons
		/// or slider and leave MaxValue at 0.
		/// </summary>
		public VisionSlider (IntPtr handle) : base (handle)
		{
			Initialize ();
		}

		[Export ("initWithCoder:")]
		public VisionSlider (NSCoder coder) : base (coder)
		{
			Initialize ();
		}

		void Initialize ()
		{
		}

		void BTp_Activated(object sender, EventArgs e)
		{
			IntValue = MaxValue;
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
			ChangeSlider();
		}

		void BUp_Activated(object sender, EventArgs e)
		{
			if (IntValue < MaxValue) {
				// A step moves by nBigMove and is clamped, so IntValue stops at
				// MaxValue. For example, 23 + 10 gives 24 with the default 24.
				IntValue = Math.Min(IntValue + ((MainWindow)this.Window).nBigMove, MaxValue);
			}
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
			ChangeSlider ();
		}

		void BDn_Activated(object sender, EventArgs e)
		{
			if (IntValue > MinValue) {
				IntValue = Math.Max(IntValue - ((MainWindow)this.Window).nBigMove, MinValue);
			}
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
			ChangeSlider ();
		}

		void BBm_Activated(object sender, EventArgs e)
		{
			IntValue = MinValue;
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
			ChangeSlider ();
		}

		void Sl_Activated(object sender, EventArgs e)
		{
			// The slider holds the negation of IntValue, mirrored by ChangeSlider. For example, a
			// slider value of -5 gives IntValue 5.
			IntValue = -(int)sl.IntValue;
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
		}

		internal void ChangeSlider()
		{
			sl.IntValue = -IntValue;
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);

			NSColor.FromRgb (104, 141, 252).DrawSwatchInRect(Bounds);

			// The marker's y falls as IntValue grows. With height 200, IntValue 6 and a range of 0
			// to 24, it is 200 - 1200/24 = 150.
			NSColor.Yellow.DrawSwatchInRect(new CGRect(0, Bounds.Height - (Bounds.Height * IntValue) / (MaxValue - MinValue), Bounds.Width, 3));
		}

		/// <summary>
		/// The (int) cast truncates. In a 200-point-high frame, a click at y 150 gives 24 * 50 /
		/// 200 = 6, which DrawRect then marks at that same y.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			// A click maps linearly from the Y position in the view to 0..MaxValue.
			IntValue = (int)((float)MaxValue * (Frame.Height - ConvertPointFromView(theEvent.LocationInWindow, null).Y) / Frame.Height);
			((MainWindow)this.Window).Sliderchanged(this, new EventArgs());
			NeedsDisplay = true;
		}

		public override void ViewDidEndLiveResize()
		{
			bBm.SetFrameOrigin(new CGPoint(0, Frame.Height - 20));
			bDn.SetFrameOrigin(new CGPoint(0, Frame.Height - 40));
			bUp.SetFrameOrigin(new CGPoint(0, 20));
			bTp.SetFrameOrigin(new CGPoint(0, 0));
			// The slider keeps a 40-point gap at each end for the two 20-point buttons there.
			sl.SetFrameOrigin(new CGPoint(0, 40));
			sl.SetFrameSize(new CGSize(Frame.Width, Frame.Height - 80));
		}
    }
}
