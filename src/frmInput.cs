/*
 * Builds a single-line input dialog in code after its nib loads, reading the title and starting
 * text from its frmInputController and writing the edited text back only when OK is clicked; bOK
 * tells the caller which button closed it.
 */
using System;

using AppKit;
using CoreGraphics;
using Foundation;
using GalroVex;

namespace GalroVex
{
	[Register("frmInput")]
	public class frmInput : NSWindow
	{
		internal bool bOK;
		NSTextField textBox;


		public frmInput (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public frmInput (NSCoder coder) : base (coder)
		{
		}

		public override void AwakeFromNib ()
		{
			base.AwakeFromNib ();

			Delegate = new FDelegate ();
			// The cast fails unless the window controller is a frmInputController, whose title and
			// input must be set before the window loads.
			Title = ((frmInputController)WindowController).title;

			textBox = new NSTextField (new CGRect (10, Frame.Height - 60, 300, 24));
			textBox.StringValue = ((frmInputController)WindowController).input;
			ContentView.AddSubview (textBox);

			NSButton b = new NSButton (new CGRect (Frame.Width - 160, 24, 75, 24));
			b.Title = ModLocal.GetLocalString ("OK");
			b.Activated += OkButton_Activated;
			ContentView.AddSubview (b);

			NSButton b1 = new NSButton (new CGRect (Frame.Width - 80, 24, 75, 24));
			b1.Title = ModLocal.GetLocalString ("Cancel");
			b1.Activated += CancelButton_Activated;
			ContentView.AddSubview (b1);

			ModMain.SetLocalText (this);
		}

		void CancelButton_Activated (object sender, EventArgs e)
		{
			bOK = false;
			Close ();
		}

		void OkButton_Activated (object sender, EventArgs e)
		{
			bOK = true;
			((frmInputController)WindowController).input = textBox.StringValue;
			Close ();

		}
	}
}
