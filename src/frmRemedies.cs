/*
 * Shows a RemView in a window centred on the main window's screen at half its width and height.
 * The window takes its title from its frmRemediesController, and Escape or Command-W closes it.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using GalroVex;

namespace GalroVex
{
	[Register("frmRemedies")]
	public class frmRemedies : NSWindow
	{
		#region Constructors

		// Called when created from unmanaged code
		public frmRemedies (IntPtr handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public frmRemedies (NSCoder coder) : base (coder)
		{
		}

		#endregion

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
			this.Delegate = new FDelegate();
			CGSize s = ModDeclare.mainWindowController.Window.Screen.Frame.Size;
			// For a 1440 by 900 screen, the frame is x 360, y 225, 720 wide and 450 high.
			this.SetFrame(new CGRect(s.Width /4, s.Height/4, s.Width /2, s.Height /2), true);
			RemView rem = new RemView(new CGRect(0, 0, this.Frame.Width, this.Frame.Height -40)) {AutoresizingMask = NSViewResizingMask.WidthSizable| NSViewResizingMask.HeightSizable };
			this.ContentView.AddSubview(rem);
			// WindowController must already be a frmRemediesController here. An nPopUpValue of 0
			// puts the rubric in the title, and any other value gives a generic title.
			if (((frmRemediesController)this.WindowController).nPopUpValue == 0)
			{
				this.Title = ModLocal.GetLocalString("Remedies for")+" "+ ((frmRemediesController)this.WindowController).r.sRubric;
			}
			else
			{
				this.Title = ModLocal.GetLocalString("Remedy Information");
			}
			
		}

		public override void KeyDown(NSEvent theEvent)
		{
			// Key code 53 is Escape and 13 is W. Every other key is consumed without reaching the
			// base class.
			if (theEvent.KeyCode == 53 || (theEvent.ModifierFlags.HasFlag(NSEventModifierMask.CommandKeyMask) && theEvent.KeyCode == 13))
			{
				this.Close();
			}
		}
	}
}
